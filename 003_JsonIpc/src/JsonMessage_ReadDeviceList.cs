/*
 * Message carrying only a User string, sent under the identifier "ReadDeviceList".
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_ReadDeviceList : JsonMessage
    {
        [DataMember(Name = "User")]
        public string User { get; set; }

        public JsonMessage_ReadDeviceList() : base()
        {
            messageIdentifier = "ReadDeviceList";
        }
    }
}
