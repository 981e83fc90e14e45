/*
 * Exception carrying one of the Service result codes plus optional extra data, such as refreshed
 * tokens for a repeated request.
 */
using System;

namespace BelroRa
{
    public class WebserviceException : Exception
    {
        public int ErrorCode { get; private set; }
        public object ExtendedData { get; private set; }
        public WebserviceException(int errorCode, object extendedData = null)
        {
            ErrorCode = errorCode;
            ExtendedData = extendedData;
        }
    }
}
