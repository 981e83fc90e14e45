/*
 * Message pairing a Jid string with a boolean Ack, sent under the identifier
 * "AckSubscriptionRequest"; Ack defaults to false until set.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_AckSubscriptionRequest : JsonMessage
    {
        [DataMember(Name = "Jid")]
        public string Jid { get; set; }

        [DataMember(Name = "Ack")]
        public bool Ack { get; set; }

        public JsonMessage_AckSubscriptionRequest() : base()
        {
            messageIdentifier = "AckSubscriptionRequest";
        }
    }
}
