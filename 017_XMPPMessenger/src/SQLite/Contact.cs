/*
 * Plain data row for a contact: its Jid, display name and nullable numeric PermanentMUC, Type,
 * State and LastChatTime values.
 */
namespace XMPPMessenger.SQLite
{
    public class Contact
    {
        public long Id { get; set; }
        public string Jid { get; set; }
        public string Name { get; set; }
        public long? PermanentMUC { get; set; }
        public long? Type { get; set; }
        public long? State { get; set; }
        public long? LastChatTime { get; set; }
    }
}
