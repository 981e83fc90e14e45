namespace XMPPMessenger.Model
{
    /// <summary>
    /// What ContactManager's indexes keep beside a contact's id: the source it came from.
    /// </summary>
    public class ContactIndexInfo
    {
        public ContactInfo.ContactSourceType ContactSource { get; set; }
    }

    /// <summary>
    /// A history entry that shows a contact (call, voice message) with the contact it was matched to.
    /// </summary>
    public class VerlaufKontaktItem : VerlaufItem
    {
        public ContactInfo ContactInfo { get; set; }
    }
}
