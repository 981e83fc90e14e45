/*
 * A COM-visible struct combining two caller records with call-level integers, a BOOL flag and two
 * BSTR strings.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    [ComVisible(true)]
    [Guid("3CD48FEF-4A34-40FF-8660-3C27D7B32CE6")]
    public struct TfOLECallInfo
    {
        /// <summary>
        /// CallerA and CallerB have no MarshalAs and are embedded by value, so each adds its four
        /// BSTR fields inline to this layout.
        /// </summary>
        public TfOLECallerInfo CallerA;
        public TfOLECallerInfo CallerB;
        [MarshalAs(UnmanagedType.I4)]
        public int Calltime;
        [MarshalAs(UnmanagedType.I4)]
        public int Direction;
        [MarshalAs(UnmanagedType.Bool)]
        public bool Forbidden;
        [MarshalAs(UnmanagedType.I4)]
        public int Linestatus;
        [MarshalAs(UnmanagedType.BStr)]
        public string SipUsername;
        [MarshalAs(UnmanagedType.BStr)]
        public string Codec;
    }
}
