using System;
using System.Runtime.InteropServices;

namespace TeamSIPDatevAdapter
{
    /// <summary>
    /// This class is a COM Adapter for the .NET Version of the DATEVAdressat class
    /// </summary>
    [ComVisible(true)]
    [Guid("BAD6E8DA-0A8A-44BD-A050-CF0178DCCC39")]
    public struct TfOLEAdressat
    {
        /// <summary>
        /// The adressat id
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string Id;

        /// <summary>
        /// The adressat name
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string Name;

        /// <summary>
        /// The adressat datasource
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string DataSource;
    }
}
