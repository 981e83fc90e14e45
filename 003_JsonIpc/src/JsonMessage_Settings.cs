/*
 * Message carrying a single Value string, sent under the identifier "Settings"; unlike in Setting,
 * this Value is a string rather than an object.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_Settings : JsonMessage
    {
        [DataMember(Name = "Value")]
        public string Value { get; set; }

        public JsonMessage_Settings() : base()
        {
            messageIdentifier = "Settings";
        }
    }
}
