/*
 * A COM-visible struct of eight string fields, each marshalled as a BSTR so COM callers get
 * length-prefixed Unicode strings. The fields are laid out in declaration order, so reordering
 * them changes the unmanaged layout that COM code depends on.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    [ComVisible(true)]
    [Guid("B21A812A-355D-4C0E-BE6F-7FFFA4DF5DBD")]
    public struct TfOLEAuthInfo
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string Context;
        [MarshalAs(UnmanagedType.BStr)]
        public string DisplayName;
        [MarshalAs(UnmanagedType.BStr)]
        public string WsUrl;
        [MarshalAs(UnmanagedType.BStr)]
        public string SipServer;
        [MarshalAs(UnmanagedType.BStr)]
        public string SipUsername;
        [MarshalAs(UnmanagedType.BStr)]
        public string SipPassword;
        [MarshalAs(UnmanagedType.BStr)]
        public string ImServer;
        [MarshalAs(UnmanagedType.BStr)]
        public string ImUserName;
    }
}
