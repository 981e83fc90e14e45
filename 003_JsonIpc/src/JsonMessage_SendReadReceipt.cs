/*
 * Message carrying a Recipient string and a MessageId string under "SendReadReceipt". It has the
 * same members as SendDeliveryReceipt and differs only by identifier.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_SendReadReceipt : JsonMessage
    {
        [DataMember(Name = "Recipient")]
        public string Recipient { get; set; }

        [DataMember(Name = "MessageId")]
        public string MessageId { get; set; }

        public JsonMessage_SendReadReceipt() : base()
        {
            messageIdentifier = "SendReadReceipt";
        }
    }
}
