/*
 * Carries one queue's status to COM clients as a flat value type: an Id plus thirteen further
 * 32-bit integer counts and durations, and two BSTR strings, Nummer and Bezeichnung.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    /// <summary>
    /// The fixed Guid is the type's COM identity, and a C# struct defaults to sequential layout, so
    /// adding, removing or reordering fields changes what existing COM callers read.
    /// </summary>
    [ComVisible(true)]
    [Guid("83C7380B-65BE-430E-A406-6A90AD5142BA")]
    public struct TfOLEQueueStatus
    {
        [MarshalAs(UnmanagedType.I4)]
        public int Id;
        [MarshalAs(UnmanagedType.BStr)]
        public string Nummer;
        [MarshalAs(UnmanagedType.BStr)]
        public string Bezeichnung;
        [MarshalAs(UnmanagedType.I4)]
        public int AgentsOnline;
        [MarshalAs(UnmanagedType.I4)]
        public int AgentsPaused;
        [MarshalAs(UnmanagedType.I4)]
        public int AgentsReworking;
        [MarshalAs(UnmanagedType.I4)]
        public int AgentsOffline;
        [MarshalAs(UnmanagedType.I4)]
        public int AgentsBusy;
        [MarshalAs(UnmanagedType.I4)]
        public int WaitingCallers;
        [MarshalAs(UnmanagedType.I4)]
        public int ActiveCalls;
        /// <summary>
        /// AgentStatus is passed as a plain integer; no mapping of its values is defined in this
        /// struct.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int AgentStatus;
        [MarshalAs(UnmanagedType.I4)]
        public int StatusTimeSeconds;
        [MarshalAs(UnmanagedType.I4)]
        public int TotalCallsSeconds;
        [MarshalAs(UnmanagedType.I4)]
        public int TotalCalls;
        [MarshalAs(UnmanagedType.I4)]
        public int TotalPauseSeconds;
        [MarshalAs(UnmanagedType.I4)]
        public int TotalReworkingSeconds;
    }
}
