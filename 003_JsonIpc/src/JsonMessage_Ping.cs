/*
 * Message carrying only a Sender string, sent under the identifier "Ping".
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_Ping : JsonMessage
    {
        [DataMember(Name = "Sender")]
        public string Sender { get; set; }

        public JsonMessage_Ping() : base()
        {
            messageIdentifier = "Ping";
        }
    }
}
