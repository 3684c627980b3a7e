/*
 * Exception that carries a caller-supplied message, passed unchanged to Exception.
 */
using System;

namespace Bueffeln.Dtos.Exceptions {
    public class ToLessQuestionInSourceException : Exception {
        public ToLessQuestionInSourceException(string message) : base(message) {
        }
    }
}
