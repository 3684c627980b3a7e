/*
 * An exception type that carries only a message text.
 */
using System;

namespace Bueffeln.Shared
{
    public class ReadException : Exception
    {
        public ReadException(string text) : base(text)
        {
        }
    }
}
