/*
 * Message carrying Recipient, Text and Subject strings and a Secure flag, sent under the
 * identifier "SendTextMessage". Secure defaults to false unless set.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_SendTextMessage : JsonMessage
    {
        [DataMember(Name = "Recipient")]
        public string Recipient { get; set; }

        [DataMember(Name = "Text")]
        public string Text { get; set; }

        [DataMember(Name = "Subject")]
        public string Subject { get; set; }

        [DataMember(Name = "Secure")]
        public bool Secure { get; set; }

        public JsonMessage_SendTextMessage() : base()
        {
            messageIdentifier = "SendTextMessage";
        }
    }
}
