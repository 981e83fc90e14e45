/*
 * Message carrying a User string and a DeviceId string, sent under the identifier "ReKeyDevice".
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_ReKeyDevice : JsonMessage
    {
        [DataMember(Name = "User")]
        public string User { get; set; }

        [DataMember(Name = "DeviceId")]
        public string DeviceId { get; set; }

        public JsonMessage_ReKeyDevice() : base()
        {
            messageIdentifier = "ReKeyDevice";
        }
    }
}
