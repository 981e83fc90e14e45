/*
 * Message pairing a Number string with an integer State, sent under the identifier
 * "GetPhoneStateInfo_Result". It is also the element type of GetPhoneStateInfoCache_Result.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_GetPhoneStateInfo_Result : JsonMessage
    {
        [DataMember(Name = "Number")]
        public string Number { get; set; }

        [DataMember(Name = "State")]
        public int State { get; set; }

        public JsonMessage_GetPhoneStateInfo_Result() : base()
        {
            messageIdentifier = "GetPhoneStateInfo_Result";
        }
    }
}
