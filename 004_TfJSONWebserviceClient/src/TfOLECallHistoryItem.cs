/*
 * A COM-visible struct that mixes 32-bit integers, one 64-bit integer, BSTR strings and 4-byte
 * BOOL flags, each with an explicit MarshalAs so its unmanaged size is fixed.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    [ComVisible(true)]
    [Guid("C15843F0-19B8-4A94-996E-B8AFE68012A5")]
    public struct TfOLECallHistoryItem
    {
        [MarshalAs(UnmanagedType.I4)]
        public int Id;
        /// <summary>
        /// Zeitpunkt is the only 64-bit field, so COM callers must read it as an 8-byte integer,
        /// not as an int.
        /// </summary>
        [MarshalAs(UnmanagedType.I8)]
        public long Zeitpunkt;
        [MarshalAs(UnmanagedType.I4)]
        public int Dauer;
        [MarshalAs(UnmanagedType.I4)]
        public int Type;
        [MarshalAs(UnmanagedType.BStr)]
        public string Nummer;
        [MarshalAs(UnmanagedType.BStr)]
        public string Name;
        [MarshalAs(UnmanagedType.Bool)]
        public bool Privatecall;
        [MarshalAs(UnmanagedType.Bool)]
        public bool Enumcall;
        [MarshalAs(UnmanagedType.BStr)]
        public string JabberID;
        [MarshalAs(UnmanagedType.BStr)]
        public string JabberName;
    }
}
