/*
 * Wraps a single int Value under the identifier "Integer"; it defaults to 0 until set.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_Integer : JsonMessage
    {
        [DataMember(Name = "Value")]
        public int Value { get; set; }

        public JsonMessage_Integer() : base()
        {
            messageIdentifier = "Integer";
        }
    }
}
