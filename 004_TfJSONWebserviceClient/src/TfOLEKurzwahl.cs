/*
 * A COM-visible struct of a 32-bit integer id, three BSTR strings and three 4-byte BOOL flags,
 * each with an explicit MarshalAs.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    [ComVisible(true)]
    [Guid("AE8077C9-6A24-4EF5-8397-EB38A2EF1E58")]
    public struct TfOLEKurzwahl
    {
        [MarshalAs(UnmanagedType.I4)]
        public int Id;
        [MarshalAs(UnmanagedType.BStr)]
        public string Caption;
        [MarshalAs(UnmanagedType.BStr)]
        public string Phonenumber;
        [MarshalAs(UnmanagedType.BStr)]
        public string IMAddress;
        [MarshalAs(UnmanagedType.Bool)]
        public bool Intern;
        [MarshalAs(UnmanagedType.Bool)]
        public bool Dialnow;
        [MarshalAs(UnmanagedType.Bool)]
        public bool Readonly;
    }
}
