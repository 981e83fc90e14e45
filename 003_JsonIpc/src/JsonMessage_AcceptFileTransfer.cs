/*
 * Message carrying a message id, an attachment descriptor, a Sibling flag, a product name, and
 * roaming and temporary path strings, sent under the identifier "AcceptFileTransfer".
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_AcceptFileTransfer : JsonMessage
    {
        [DataMember(Name = "MessageId")]
        public string MessageId { get; set; }

        [DataMember(Name = "AttachmentDescriptor")]
        public string AttachmentDescriptor { get; set; }

        [DataMember(Name = "Sibling")]
        public bool Sibling { get; set; }

        [DataMember(Name = "Productname")]
        public string Productname { get; set; }

        [DataMember(Name = "RoamingPath")]
        public string RoamingPath { get; set; }

        [DataMember(Name = "TemporaryPath")]
        public string TemporaryPath { get; set; }

        /// <summary>
        /// The identifier must match the "AcceptFileTransfer" case in GetTypeForIdentifier for the
        /// text to deserialize into this class.
        /// </summary>
        public JsonMessage_AcceptFileTransfer() : base()
        {
            messageIdentifier = "AcceptFileTransfer";
        }
    }
}
