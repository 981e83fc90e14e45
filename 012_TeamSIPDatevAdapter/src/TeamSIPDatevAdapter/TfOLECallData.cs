using System;
using System.Runtime.InteropServices;

namespace TeamSIPDatevAdapter
{
    /// <summary>
    /// This class is a COM-Adapter for the .NET-Version of the CallData class
    /// </summary>
    [ComVisible(true)]
    [Guid("12A58B83-97AE-4DA3-9AFD-2A39688E0B7A")]
    public struct TfOLECallData
    {
        /// <summary>
        /// The adressaten id
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string AdressatenId;

        /// <summary>
        /// The adressaten name
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string AdressatenName;

        /// <summary>
        /// The call start time
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string Begin;

        /// <summary>
        /// The call end time
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string End;

        /// <summary>
        /// Comment
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string Note;

        /// <summary>
        /// The Synchronisation Id
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string SyncID;

        /// <summary>
        /// The DATEV Call Id
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string DatevCallID;

        /// <summary>
        /// The adressatens DataSource
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string DataSource;

        /// <summary>
        /// The called number
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string CalledNumber;

        /// <summary>
        /// The CallState
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int CallState;

        /// <summary>
        /// The call direction
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int CallDirection;
    }
}
