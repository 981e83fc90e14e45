/*
 * Message carrying a Jid string and a Name string under "SubscribeToRoster". It has the same
 * members as AddToRoster and differs only by identifier.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_SubscribeToRoster : JsonMessage
    {
        [DataMember(Name = "Jid")]
        public string Jid { get; set; }

        [DataMember(Name = "Name")]
        public string Name { get; set; }

        public JsonMessage_SubscribeToRoster() : base()
        {
            messageIdentifier = "SubscribeToRoster";
        }
    }
}
