/*
 * A COM-visible struct for one record: three 32-bit ids, eleven BSTR text fields and an array of
 * TfOLEPhoneNumber structs, so one record can carry any number of phone numbers.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    [ComVisible(true)]
    [Guid("CBA9C8E6-32B2-4574-9683-9E173D09DE80")]
    public struct TfOLEPhoneBookItem
    {
        [MarshalAs(UnmanagedType.I4)]
        public int PhoneBookID;
        [MarshalAs(UnmanagedType.I4)]
        public int CustomerID;
        [MarshalAs(UnmanagedType.I4)]
        public int BereichID;
        [MarshalAs(UnmanagedType.BStr)]
        public string Firstname;
        [MarshalAs(UnmanagedType.BStr)]
        public string Lastname;
        [MarshalAs(UnmanagedType.BStr)]
        public string DisplayAs;
        [MarshalAs(UnmanagedType.BStr)]
        public string Company;
        [MarshalAs(UnmanagedType.BStr)]
        public string Address1;
        [MarshalAs(UnmanagedType.BStr)]
        public string Address2;
        [MarshalAs(UnmanagedType.BStr)]
        public string PostalCode;
        [MarshalAs(UnmanagedType.BStr)]
        public string City;
        [MarshalAs(UnmanagedType.BStr)]
        public string Notes;
        [MarshalAs(UnmanagedType.BStr)]
        public string Email;
        [MarshalAs(UnmanagedType.BStr)]
        public string Imcontact;
        /// <summary>
        /// Numbers has no MarshalAs, so it is marshalled by the default rules for array fields,
        /// unlike the explicitly tagged fields above.
        /// </summary>
        public TfOLEPhoneNumber[] Numbers;
    }
}
