/*
 * Message with an Error flag, a MessageId string and a DateTime Senttime, sent under
 * "SendFileMessage_Result". Senttime stays at DateTime.MinValue until set.
 */
using System;
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_SendFileMessage_Result : JsonMessage
    {
        [DataMember(Name = "Error")]
        public bool Error { get; set; }

        [DataMember(Name = "MessageId")]
        public string MessageId { get; set; }

        [DataMember(Name = "Senttime")]
        public DateTime Senttime { get; set; }

        public JsonMessage_SendFileMessage_Result() : base()
        {
            messageIdentifier = "SendFileMessage_Result";
        }
    }
}
