/*
 * Message holding a List of GetPresenceInfo_Result entries, sent under
 * "GetPresenceInfoCache_Result". The list is null until assigned, so readers must allow for that.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_GetPresenceInfoCache_Result : JsonMessage
    {
        [DataMember(Name = "List")]
        public List<JsonMessage_GetPresenceInfo_Result> List { get; set; }
        
        public JsonMessage_GetPresenceInfoCache_Result() : base()
        {
            messageIdentifier = "GetPresenceInfoCache_Result";
        }
    }
}
