/*
 * Defines the value types for passing phone book data across a COM boundary: a search request
 * entry, a phone number, a phone book entry that holds an array of numbers, and descriptive
 * connector information. Each struct is laid out sequentially with 4-byte packing, and every
 * string field is marshalled as a BSTR, so field order and types must match the native side
 * exactly.
 */
using System;
using System.Runtime.InteropServices;


namespace NordaRel
{
    /// <summary>
    /// Pack = 4 caps field alignment at 4 bytes, and Size = 0 lets the size come from the fields.
    /// Reordering or inserting a field shifts every later offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4, Size = 0)]
    [Guid("3D010FBB-241D-4A44-BE21-50A5BE64DFC7")]
    public struct OLEPhoneBookSearchRequestEntry
    {
        /// <summary>
        /// Together with value, forms one entry of a search request.
        /// </summary>
        public int field;
        [MarshalAs(UnmanagedType.BStr)]
        public String value;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4, Size = 0)]
    [Guid("F2DD850C-DADF-46BB-B398-E1EDD28D571A")]
    public struct OLEPhoneNumber
    {
        /// <summary>
        /// Kept as a 4-byte int, like the other int fields in these structs.
        /// </summary>
        public int isDefault;
        public int type;
        [MarshalAs(UnmanagedType.BStr)]
        public String unknownTypeString;
        [MarshalAs(UnmanagedType.BStr)]
        public String number;

    }

    [StructLayout(LayoutKind.Sequential, Pack = 4, Size = 0)]
    [Guid("753D8519-6EB4-4BFB-9A06-48F2C7175C46")]
    public struct OLEPhoneBookEntry
    {
        /// <summary>
        /// Holds this entry's phone numbers, each laid out as OLEPhoneNumber.
        /// </summary>
        public OLEPhoneNumber[] numbers;
        [MarshalAs(UnmanagedType.BStr)]
        public String address1;
        [MarshalAs(UnmanagedType.BStr)]
        public String address2;
        public int bereichID;
        [MarshalAs(UnmanagedType.BStr)]
        public String city;
        [MarshalAs(UnmanagedType.BStr)]
        public String company;
        public int customerID;
        [MarshalAs(UnmanagedType.BStr)]
        public String displayAs;
        [MarshalAs(UnmanagedType.BStr)]
        public String firstname;
        [MarshalAs(UnmanagedType.BStr)]
        public String lastname;
        [MarshalAs(UnmanagedType.BStr)]
        public String notes;
        public int phoneBookID;
        [MarshalAs(UnmanagedType.BStr)]
        public String postalCode;
        [MarshalAs(UnmanagedType.BStr)]
        public String imAddress;
        [MarshalAs(UnmanagedType.BStr)]
        public String email;        
        public int source;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4, Size = 0)]
    [Guid("369A12B8-45C5-4C48-9FDC-6AA78EE02FFB")]
    public struct OLEConnectorInfo
    {
        /// <summary>
        /// Each of these text fields is passed as a BSTR, like the strings in the other structs.
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public String connectorname;
        [MarshalAs(UnmanagedType.BStr)]
        public String author;
        [MarshalAs(UnmanagedType.BStr)]
        public String date;
        [MarshalAs(UnmanagedType.BStr)]
        public String version;
        [MarshalAs(UnmanagedType.BStr)]
        public String description;
        [MarshalAs(UnmanagedType.BStr)]
        public String logfileName;

    }

}
