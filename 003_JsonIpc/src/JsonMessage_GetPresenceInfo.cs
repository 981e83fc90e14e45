/*
 * Message carrying only a Jid string, sent under the identifier "GetPresenceInfo".
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_GetPresenceInfo : JsonMessage
    {
        [DataMember(Name = "Jid")]
        public string Jid { get; set; }

        public JsonMessage_GetPresenceInfo() : base()
        {
            messageIdentifier = "GetPresenceInfo";
        }
    }
}
