/*
 * Message carrying a Jid and a Name string, sent under the identifier "AddToRoster". Neither value
 * is checked here, so either may be null.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_AddToRoster : JsonMessage
    {
        [DataMember(Name = "Jid")]
        public string Jid { get; set; }

        [DataMember(Name = "Name")]
        public string Name { get; set; }

        public JsonMessage_AddToRoster() : base()
        {
            messageIdentifier = "AddToRoster";
        }
    }
}
