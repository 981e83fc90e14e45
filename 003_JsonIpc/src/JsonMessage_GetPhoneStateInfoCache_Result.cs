/*
 * Message holding a List of GetPhoneStateInfo_Result entries, sent under
 * "GetPhoneStateInfoCache_Result". Each entry is itself a full message type, and the list is null
 * until assigned.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_GetPhoneStateInfoCache_Result : JsonMessage
    {
        [DataMember(Name = "List")]
        public List<JsonMessage_GetPhoneStateInfo_Result> List { get; set; }

        public JsonMessage_GetPhoneStateInfoCache_Result() : base()
        {
            messageIdentifier = "GetPhoneStateInfoCache_Result";
        }
    }
}
