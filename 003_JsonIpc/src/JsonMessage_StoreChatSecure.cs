/*
 * Message carrying a Chat string and an OtherParty string, sent under the identifier
 * "StoreChatSecure".
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_StoreChatSecure : JsonMessage
    {
        [DataMember(Name = "Chat")]
        public string Chat { get; set; }

        [DataMember(Name = "OtherParty")]
        public string OtherParty { get; set; }

        public JsonMessage_StoreChatSecure() : base()
        {
            messageIdentifier = "StoreChatSecure";
        }
    }
}
