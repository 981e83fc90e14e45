/*
 * A COM-visible struct of two 32-bit integers and two BSTR strings, laid out in declaration order.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    [ComVisible(true)]
    [Guid("5E4BCDEB-854E-4800-9B30-EC96E26EF576")]
    public struct TfOLEPhoneNumber
    {
        [MarshalAs(UnmanagedType.I4)]
        public int Type;
        [MarshalAs(UnmanagedType.BStr)]
        public string Number;
        [MarshalAs(UnmanagedType.BStr)]
        public string UnknownTypeString;
        /// <summary>
        /// IsDefault is a 32-bit int, not a BOOL, so callers test it as a number.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int IsDefault;
    }
}
