/*
 * Groups proxy connection values into one COM-visible value type whose strings marshal as BSTR and
 * whose port marshals as a 32-bit signed integer, with no range check.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    [ComVisible(true)]
    [Guid("4B2F17A0-F208-4936-A186-4FF85F083388")]
    public struct TfOLEProxyInfo
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string Address;
        [MarshalAs(UnmanagedType.I4)]
        public int Port;
        [MarshalAs(UnmanagedType.BStr)]
        public string Username;
        [MarshalAs(UnmanagedType.BStr)]
        public string Password;
    }

}
