/*
 * A COM-visible struct of four BSTR strings; TfOLECallInfo embeds two of these by value.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    [ComVisible(true)]
    [Guid("C5B92BD3-D4F3-4631-877E-22406CD14DEB")]
    public struct TfOLECallerInfo
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string Number;
        [MarshalAs(UnmanagedType.BStr)]
        public string Name;
        [MarshalAs(UnmanagedType.BStr)]
        public string ChannelCode;
        [MarshalAs(UnmanagedType.BStr)]
        public string Queue;
    }
}
