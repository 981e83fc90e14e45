/*
 * A COM-visible struct pairing a 32-bit integer with a BSTR string, laid out in that order.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    [ComVisible(true)]
    [Guid("4755D541-54A9-4D69-8A6E-26187E00EC8B")]
    public struct TfOLEPhoneBookSR
    {
        [MarshalAs(UnmanagedType.I4)]
        public int parameter;
        [MarshalAs(UnmanagedType.BStr)]
        public string wert;
    }
}
