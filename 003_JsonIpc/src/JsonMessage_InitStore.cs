/*
 * Message carrying only a WorkingFolder string, sent under the identifier "InitStore".
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_InitStore : JsonMessage
    {
        [DataMember(Name = "WorkingFolder")]
        public string WorkingFolder { get; set; }

        public JsonMessage_InitStore() : base()
        {
            messageIdentifier = "InitStore";
        }
    }
}
