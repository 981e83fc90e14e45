/*
 * Plain data row for a roster entry: Jid, display name, and numeric InitialSubscriptionDone and
 * SubscriptionState values.
 */
namespace XMPPMessenger.SQLite
{
    public class RosterItem
    {
        public long Id { get; set; }
        public string Jid { get; set; }
        public long InitialSubscriptionDone { get; set; }
        public long SubscriptionState { get; set; }
        public string Name { get; set; }

    }
}
