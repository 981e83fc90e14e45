/*
 * Message carrying an OtherParty string and a MessageId string, sent under the identifier
 * "DeleteMessage".
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_DeleteMessage : JsonMessage
    {
        [DataMember(Name = "OtherParty")]
        public string OtherParty { get; set; }

        [DataMember(Name = "MessageId")]
        public string MessageId { get; set; }

        public JsonMessage_DeleteMessage() : base()
        {
            messageIdentifier = "DeleteMessage";
        }
    }
}
