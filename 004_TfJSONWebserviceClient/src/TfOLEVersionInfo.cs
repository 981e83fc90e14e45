/*
 * Pairs a Version string with a DownloadLink string, both marshaled as BSTR, in a COM-visible
 * struct.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    [ComVisible(true)]
    [Guid("0B7E63D2-1AC7-462A-B266-1BF0F34D04FB")]
    public struct TfOLEVersionInfo
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string DownloadLink;
        [MarshalAs(UnmanagedType.BStr)]
        public string Version;
    }
}
