/*
 * Wraps a single boolean Value under the identifier "Bool"; it defaults to false until set.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_Bool : JsonMessage
    {
        [DataMember(Name = "Value")]
        public bool Value { get; set; }

        public JsonMessage_Bool() : base()
        {
            messageIdentifier = "Bool";
        }
    }
}
