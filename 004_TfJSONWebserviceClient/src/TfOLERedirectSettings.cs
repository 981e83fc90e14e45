/*
 * Bundles call redirection options into one COM-visible value type in which every field except
 * VoicemailAvailable is one half of an Intern and Extern pair. Flags marshal as 4-byte Win32 BOOL,
 * numbers and descriptions as BSTR, and template types and second counts as 32-bit integers.
 */
using System;
using System.Runtime.InteropServices;

namespace TfJSONWebserviceClient
{
    /// <summary>
    /// Fields are laid out sequentially in declaration order, so inserting or reordering members
    /// shifts the offsets that COM clients built against this Guid expect.
    /// </summary>
    [ComVisible(true)]
    [Guid("FCAB6608-B76E-4902-A0AF-763BE75445CA")]
    public struct TfOLERedirectSettings
    {
        /// <summary>
        /// UnmanagedType.Bool is a 4-byte value where any nonzero value reads as true, not a 1-byte
        /// bool.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool BusyExtern;
        [MarshalAs(UnmanagedType.Bool)]
        public bool BusyIntern;
        [MarshalAs(UnmanagedType.Bool)]
        public bool SpecialDialplanExtern;
        [MarshalAs(UnmanagedType.Bool)]
        public bool SpecialDialplanIntern;
        [MarshalAs(UnmanagedType.BStr)]
        public string TargetNumberBusyExtern;
        [MarshalAs(UnmanagedType.BStr)]
        public string TargetNumberBusyIntern;
        [MarshalAs(UnmanagedType.BStr)]
        public string TargetNumberUnaccessibleExtern;
        [MarshalAs(UnmanagedType.BStr)]
        public string TargetNumberUnaccessibleIntern;
        [MarshalAs(UnmanagedType.BStr)]
        public string TemplateDescriptionExtern;
        [MarshalAs(UnmanagedType.BStr)]
        public string TemplateDescriptionIntern;
        [MarshalAs(UnmanagedType.I4)]
        public int TemplateTypeExtern;
        [MarshalAs(UnmanagedType.I4)]
        public int TemplateTypeIntern;
        [MarshalAs(UnmanagedType.Bool)]
        public bool UnaccessibleExtern;
        [MarshalAs(UnmanagedType.Bool)]
        public bool UnaccessibleIntern;
        /// <summary>
        /// Both second counts are signed 32-bit, and nothing in the struct rejects zero or negative
        /// values.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int UnaccessibleSecondsExtern;
        [MarshalAs(UnmanagedType.I4)]
        public int UnaccessibleSecondsIntern;
        [MarshalAs(UnmanagedType.Bool)]
        public bool VoicemailAvailable;
        [MarshalAs(UnmanagedType.Bool)]
        public bool VoicemailBusyExtern;
        [MarshalAs(UnmanagedType.Bool)]
        public bool VoicemailBusyIntern;
        [MarshalAs(UnmanagedType.Bool)]
        public bool VoicemailUnaccessibleExtern;
        [MarshalAs(UnmanagedType.Bool)]
        public bool VoicemailUnaccessibleIntern;
        /// <summary>
        /// Unlike the earlier pairs, the Intern member comes before the Extern one here, and that
        /// order is part of the marshaled layout.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool RingAdditionalNumberIntern;
        [MarshalAs(UnmanagedType.BStr)]
        public string AdditionalNumberIntern;
        [MarshalAs(UnmanagedType.Bool)]
        public bool RingAdditionalNumberExtern;
        [MarshalAs(UnmanagedType.BStr)]
        public string AdditionalNumberExtern;
    }

}
