/*
 * Message carrying only a Jid string, sent under the identifier "HasCryptoContext".
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_HasCryptoContext : JsonMessage
    {
        [DataMember(Name = "Jid")]
        public string Jid { get; set; }

        public JsonMessage_HasCryptoContext() : base()
        {
            messageIdentifier = "HasCryptoContext";
        }
    }
}
