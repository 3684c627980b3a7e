/*
 * Exception type that takes only a message and adds no members.
 */
using System;

namespace Bueffeln.Dtos.Exceptions
{
    public class WebServiceException : Exception
    {
        public WebServiceException(string message)
            : base(message)
        {
        }

    }
}
