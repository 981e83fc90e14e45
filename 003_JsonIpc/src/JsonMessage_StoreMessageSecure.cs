/*
 * Message carrying ChatName, Message and MessageId strings, sent under the identifier
 * "StoreMessageSecure". None of these values is checked here.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_StoreMessageSecure : JsonMessage
    {
        [DataMember(Name = "ChatName")]
        public string ChatName { get; set; }

        [DataMember(Name = "Message")]
        public string Message { get; set; }

        [DataMember(Name = "MessageId")]
        public string MessageId { get; set; }

        public JsonMessage_StoreMessageSecure() : base()
        {
            messageIdentifier = "StoreMessageSecure";
        }
    }
}
