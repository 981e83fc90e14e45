/*
 * Declares two more message contracts in the same pattern: each constructor fixes
 * messageIdentifier, and only the DataMember properties, Jid and Message, become JSON keys under
 * those exact names.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_UnsubscribeFromRoster : JsonMessage
    {
        [DataMember(Name = "Jid")]
        public string Jid { get; set; }

        [DataMember(Name = "Message")]
        public string Message { get; set; }

        public JsonMessage_UnsubscribeFromRoster()
        {
            messageIdentifier = "UnsubscribeFromRoster";
        }
    }

    [DataContract]
    public class JsonMessage_UpdateChat : JsonMessage
    {
        [DataMember(Name = "Jid")]
        public string Jid { get; set; }

        public JsonMessage_UpdateChat()
        {
            messageIdentifier = "UpdateChat";
        }
    }
}
