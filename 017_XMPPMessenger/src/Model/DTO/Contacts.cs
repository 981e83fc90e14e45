using System.Collections.Generic;

namespace XMPPMessenger.Model.DTO
{
    /// <summary>
    /// The contact file the phone writes (debug data read by ContactManager).
    /// </summary>
    public class JSONContactRepository
    {
        public List<JSONContact> Contacts { get; set; } = new List<JSONContact>();
    }

    public class JSONContact
    {
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Jid { get; set; }
        public int Source { get; set; }
        public int SourceType { get; set; }
        public List<JSONNumber> Numbers { get; set; } = new List<JSONNumber>();
    }

    public class JSONNumber
    {
        public string Number { get; set; }
    }

    /// <summary>
    /// A roster entry; SubscriptionType holds a RosterStates.SubscriptionType value.
    /// </summary>
    public class RosterItem
    {
        public string Jid { get; set; }
        public string Name { get; set; }
        public int SubscriptionType { get; set; }
        public bool InitialSubscriptionDone { get; set; }

        public RosterItem(string jid, string name, int subscriptionType, bool initialSubscriptionDone)
        {
            Jid = jid;
            Name = name;
            SubscriptionType = subscriptionType;
            InitialSubscriptionDone = initialSubscriptionDone;
        }

        public RosterItem(RosterItemJSON json)
            : this(json.Jid, json.Name, json.SubscriptionType, false)
        {
        }
    }

    /// <summary>
    /// A roster entry as the service sends it.
    /// </summary>
    public class RosterItemJSON
    {
        public string Jid { get; set; }
        public string Name { get; set; }
        public int SubscriptionType { get; set; }
    }
}
