// Stands in for Outlook's contact item (Microsoft.Office.Interop.Outlook): the properties the
// connectors read; an unset property is null.
namespace Microsoft.Office.Interop.Outlook
{
    public class ContactItem
    {
        public string FirstName { get; set; }
        /// <summary>
        /// First and last name as Outlook composes them.
        /// </summary>
        public string FullName => ((FirstName ?? "") + " " + (LastName ?? "")).Trim();
        /// <summary>
        /// FullName above cannot be set here and joins only first and last name; in Outlook it is
        /// writable and also takes in title, middle name and suffix.
        /// </summary>
        public string LastName { get; set; }
        public string CompanyName { get; set; }
        public string FileAs { get; set; }
        public string IMAddress { get; set; }
        public string Email1Address { get; set; }
        public string Email2Address { get; set; }
        public string Email3Address { get; set; }
        public string BusinessAddressCity { get; set; }
        public string HomeAddressCity { get; set; }
        public string OtherAddressCity { get; set; }
        public string AssistantTelephoneNumber { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string CallbackTelephoneNumber { get; set; }
        public string CarTelephoneNumber { get; set; }
        public string CompanyMainTelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string ISDNNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
        public string PagerNumber { get; set; }
        public string PrimaryTelephoneNumber { get; set; }
        public string RadioTelephoneNumber { get; set; }
        public string TelexNumber { get; set; }
        public string TTYTDDTelephoneNumber { get; set; }
    }
}
