/*
 * Message pairing a Key string with a Value declared as object, sent under "Setting". Because
 * Value is declared as object, the serializer decides its runtime type after deserialization.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_Setting : JsonMessage
    {
        [DataMember(Name = "Key")]
        public string Key { get; set; }

        [DataMember(Name = "Value")]
        public object Value { get; set; }

        public JsonMessage_Setting() : base()
        {
            messageIdentifier = "Setting";
        }
    }
}
