/*
 * Pairs a Name and a Nummer, both marshaled as BSTR, in a COM-visible value type with a fixed
 * Guid.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    [ComVisible(true)]
    [Guid("E4D0CDDB-D6B1-4D20-9841-8E1DD173237A")]
    public struct TfOLESonderwahl
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string Name;
        [MarshalAs(UnmanagedType.BStr)]
        public string Nummer;
    }

}
