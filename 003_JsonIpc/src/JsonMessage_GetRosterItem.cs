/*
 * Message carrying only a Jid string, sent under the identifier "GetRosterItem".
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_GetRosterItem : JsonMessage
    {
        [DataMember(Name = "Jid")]
        public string Jid { get; set; }

        public JsonMessage_GetRosterItem() : base()
        {
            messageIdentifier = "GetRosterItem";
        }
    }
}
