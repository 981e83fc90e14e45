/*
 * Message carrying a Jid and a Message string, sent under the identifier "CancelSubscription".
 * Neither value is checked here.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_CancelSubscription : JsonMessage
    {
        [DataMember(Name = "Jid")]
        public string Jid { get; set; }

        [DataMember(Name = "Message")]
        public string Message { get; set; }

        public JsonMessage_CancelSubscription() : base()
        {
            messageIdentifier = "CancelSubscription";
        }
    }
}
