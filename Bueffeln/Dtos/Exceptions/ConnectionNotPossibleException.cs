/*
 * Exception that carries only a message and has no constructor taking an inner exception.
 */
using System;

namespace Bueffeln.Dtos.Exceptions
{
    public class ConnectionNotPossibleException : Exception
    {
        public ConnectionNotPossibleException(string message)
            : base(message)
        {
        }
    }
}
