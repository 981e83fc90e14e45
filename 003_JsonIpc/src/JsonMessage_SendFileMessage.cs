/*
 * Message carrying a Recipient, a Name and a Fullname, a product name, roaming and temporary path
 * strings, and an AttachmentServer string, sent under the identifier "SendFileMessage". Every
 * value is a string and none is checked here, so any of them may be null when serialized.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_SendFileMessage : JsonMessage
    {
        [DataMember(Name = "Recipient")]
        public string Recipient { get; set; }

        [DataMember(Name = "Name")]
        public string Name { get; set; }

        [DataMember(Name = "Fullname")]
        public string Fullname { get; set; }

        [DataMember(Name = "Productname")]
        public string Productname { get; set; }

        [DataMember(Name = "RoamingPath")]
        public string RoamingPath { get; set; }

        [DataMember(Name = "TemporaryPath")]
        public string TemporaryPath { get; set; }

        [DataMember(Name = "AttachmentServer")]
        public string AttachmentServer { get; set; }

        public JsonMessage_SendFileMessage() : base()
        {
            messageIdentifier = "SendFileMessage";
        }
    }
}
