/*
 * A COM-visible struct holding one flag, marshalled as a 4-byte Win32 BOOL.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    [ComVisible(true)]
    [Guid("00A4C196-0E88-4111-8D64-9AA79084FA7C")]
    public struct TfOLEAgentInfo
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool IsAgent;
    }
}
