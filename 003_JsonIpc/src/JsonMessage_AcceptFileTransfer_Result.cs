/*
 * Message with an Error flag, a temporary file path and an original file name, sent under the
 * identifier "AcceptFileTransfer_Result".
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_AcceptFileTransfer_Result : JsonMessage
    {
        [DataMember(Name = "Error")]
        public bool Error { get; set; }

        [DataMember(Name = "TemporaryFilePath")]
        public string TemporaryFilePath { get; set; }

        [DataMember(Name = "OriginalFileName")]
        public string OriginalFileName { get; set; }

        /// <summary>
        /// The identifier matches its case in GetTypeForIdentifier.
        /// </summary>
        public JsonMessage_AcceptFileTransfer_Result() : base()
        {
            messageIdentifier = "AcceptFileTransfer_Result";
        }
    }
}
