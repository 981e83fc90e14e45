/*
 * A COM-visible struct pairing a 32-bit integer id with two BSTR strings, laid out in declaration
 * order.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    [ComVisible(true)]
    [Guid("40EDEF7C-3DC7-433A-80B2-718DD054373D")]
    public struct TfOLEAwaymessage
    {
        [MarshalAs(UnmanagedType.I4)]
        public int Id;
        [MarshalAs(UnmanagedType.BStr)]
        public string Name;
        [MarshalAs(UnmanagedType.BStr)]
        public string Text;
    }
}
