/*
 * Describes one voice message entry for COM clients, mixing 32-bit integer identifiers and counts,
 * one 64-bit integer and BSTR strings for caller, queue, mailbox and context details.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    [ComVisible(true)]
    [Guid("7EEB44D1-E3F6-42A2-8BD5-5140B73E9890")]
    public struct TfOLEVoiceMessageItem
    {
        [MarshalAs(UnmanagedType.I4)]
        public int Id;
        /// <summary>
        /// Zeitpunkt is the only 64-bit field; marshaling it as I8 keeps values beyond the 32-bit
        /// range intact.
        /// </summary>
        [MarshalAs(UnmanagedType.I8)]
        public long Zeitpunkt;
        [MarshalAs(UnmanagedType.BStr)]
        public string CallerID;
        [MarshalAs(UnmanagedType.I4)]
        public int Duration;
        [MarshalAs(UnmanagedType.I4)]
        public int MsgNum;
        /// <summary>
        /// QueueID and QueueName are independent fields, and nothing here keeps them consistent
        /// with each other.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int QueueID;
        [MarshalAs(UnmanagedType.BStr)]
        public string QueueName;
        [MarshalAs(UnmanagedType.BStr)]
        public string MailboxUser;
        [MarshalAs(UnmanagedType.BStr)]
        public string MailboxContext;
        [MarshalAs(UnmanagedType.BStr)]
        public string MacroContext;
        [MarshalAs(UnmanagedType.BStr)]
        public string Context;
        [MarshalAs(UnmanagedType.BStr)]
        public string Dir;
    }
}
