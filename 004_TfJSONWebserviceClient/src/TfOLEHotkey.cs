/*
 * A COM-visible struct of a 32-bit integer, a BSTR string and a 4-byte BOOL, laid out in
 * declaration order.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    [ComVisible(true)]
    [Guid("ECBFB368-F774-4E7C-86CE-2C1A268A8504")]
    public struct TfOLEHotkey
    {
        [MarshalAs(UnmanagedType.I4)]
        public int Action;
        [MarshalAs(UnmanagedType.BStr)]
        public string Hotkey;
        [MarshalAs(UnmanagedType.Bool)]
        public bool Readonly;
    }
}
