using System;
using System.Runtime.InteropServices;

namespace TeamSIPDatevAdapter
{
    /// <summary>
    /// A tfOLECallHistoryItem
    /// </summary>
    [ComVisible(true)]
    [Guid("E4C14FEF-94FA-4F82-95D7-A4E4CB27BF60")]
    public struct TfOLECallHistoryItem
    {
        /// <summary>
        /// Creation date
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string Zeitpunkt;

        /// <summary>
        /// Duration in seconds
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int Dauer;

        /// <summary>
        /// Call direction
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int Richtung;

        /// <summary>
        /// Phone number
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string Nummer;

        /// <summary>
        /// Formatted phone number
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string FormatierteNummer;

        /// <summary>
        /// The addressaten name
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string Name;

        /// <summary>
        /// The addressaten id
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string Id;
    }
}
