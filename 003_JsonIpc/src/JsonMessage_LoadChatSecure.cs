/*
 * Message carrying only an OtherParty string, sent under the identifier "LoadChatSecure".
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_LoadChatSecure : JsonMessage
    {
        [DataMember(Name = "OtherParty")]
        public string OtherParty { get; set; }

        public JsonMessage_LoadChatSecure() : base()
        {
            messageIdentifier = "LoadChatSecure";
        }
    }
}
