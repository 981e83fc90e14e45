/*
 * Holds one Key and Value as BSTR strings plus a Readonly flag marshaled as a 4-byte BOOL, for
 * exposure to COM clients.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    [ComVisible(true)]
    [Guid("F2A27A51-7140-49C8-A209-BDA1A40F9367")]
    public struct TfOLESetting
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string Key;
        [MarshalAs(UnmanagedType.BStr)]
        public string Value;
        [MarshalAs(UnmanagedType.Bool)]
        public bool Readonly;
    }

}
