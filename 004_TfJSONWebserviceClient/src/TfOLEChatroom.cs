/*
 * A COM-visible struct of BSTR text fields, two 32-bit integers and two 4-byte BOOL flags, each
 * with an explicit MarshalAs so its unmanaged size is fixed.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    [ComVisible(true)]
    [Guid("AE8BC51D-F069-4CF0-B16C-6821EC1F9497")]
    public struct TfOLEChatroom
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string Id;
        [MarshalAs(UnmanagedType.BStr)]
        public string Jid;
        [MarshalAs(UnmanagedType.BStr)]
        public string Password;
        [MarshalAs(UnmanagedType.BStr)]
        public string Name;
        [MarshalAs(UnmanagedType.BStr)]
        public string ObfuscatedName;
        [MarshalAs(UnmanagedType.BStr)]
        public string Subject;
        [MarshalAs(UnmanagedType.BStr)]
        public string Description;
        [MarshalAs(UnmanagedType.I4)]
        public int MaxUsers;
        [MarshalAs(UnmanagedType.BStr)]
        public string OwnerJid;
        [MarshalAs(UnmanagedType.Bool)]
        public bool MembersOnly;
        [MarshalAs(UnmanagedType.Bool)]
        public bool NeedPassword;
        /// <summary>
        /// CreationDate is marshalled as a plain 32-bit integer, so COM callers receive a number,
        /// not a DATE value.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int CreationDate;
    }
}
