/*
 * Message carrying a Recipient string and a MessageId string, sent under "SendDeliveryReceipt". It
 * has the same members as SendReadReceipt and differs only by identifier.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_SendDeliveryReceipt : JsonMessage
    {
        [DataMember(Name = "Recipient")]
        public string Recipient { get; set; }

        [DataMember(Name = "MessageId")]
        public string MessageId { get; set; }

        public JsonMessage_SendDeliveryReceipt() : base()
        {
            messageIdentifier = "SendDeliveryReceipt";
        }
    }
}
