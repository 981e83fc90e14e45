/*
 * Exposes two version strings, RpcVersion and Version, to COM as BSTR fields of one value type.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    [ComVisible(true)]
    [Guid("CD2B552F-14D2-41E6-9E8F-3FDE73E2121B")]
    public struct TfOLEVersion
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string RpcVersion;
        [MarshalAs(UnmanagedType.BStr)]
        public string Version;
    }

}
