/*
 * Message with a MessageId string, a DateTime Senttime and a boolean RetVal, sent under
 * "SendTextMessage_Result". Until set, Senttime is DateTime.MinValue and RetVal is false.
 */
using System;
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_SendTextMessage_Result : JsonMessage
    {
        [DataMember(Name = "MessageId")]
        public string MessageId { get; set; }

        [DataMember(Name = "Senttime")]
        public DateTime Senttime { get; set; }

        [DataMember(Name = "RetVal")]
        public bool RetVal { get; set; }

        public JsonMessage_SendTextMessage_Result() : base()
        {
            messageIdentifier = "SendTextMessage_Result";
        }
    }
}
