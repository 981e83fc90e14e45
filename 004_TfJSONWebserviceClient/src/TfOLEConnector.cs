/*
 * A COM-visible struct of one BSTR string, two 32-bit integers and a 4-byte BOOL flag, laid out in
 * declaration order.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    [ComVisible(true)]
    [Guid("C36114FC-93FF-449D-A112-00D055170AB5")]
    public struct TfOLEConnector
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string ProgId;
        [MarshalAs(UnmanagedType.I4)]
        public int Status;
        [MarshalAs(UnmanagedType.I4)]
        public int Typ;
        [MarshalAs(UnmanagedType.Bool)]
        public bool Readonly;
    }
}
