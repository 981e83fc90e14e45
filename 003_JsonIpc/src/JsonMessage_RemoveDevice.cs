/*
 * Message carrying only a DeviceId string, sent under the identifier "RemoveDevice".
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_RemoveDevice : JsonMessage
    {
        [DataMember(Name = "DeviceId")]
        public string DeviceId { get; set; }

        public JsonMessage_RemoveDevice() : base()
        {
            messageIdentifier = "RemoveDevice";
        }
    }
}
