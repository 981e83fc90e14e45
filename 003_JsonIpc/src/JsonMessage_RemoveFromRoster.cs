/*
 * Message carrying only a Jid string, sent under the identifier "RemoveFromRoster".
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_RemoveFromRoster : JsonMessage
    {
        [DataMember(Name = "Jid")]
        public string Jid { get; set; }

        public JsonMessage_RemoveFromRoster() : base()
        {
            messageIdentifier = "RemoveFromRoster";
        }
    }
}
