/*
 * An Exception subclass whose one constructor passes a message and an inner exception to the base
 * class.
 */
using System;

namespace TfJSONWebserviceClient
{
    public class TfNoServiceException : Exception
    {
        public TfNoServiceException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
