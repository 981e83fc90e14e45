/*
 * Message describing one Jid with an integer State and an integer Source, a StateMessage string, a
 * 64-bit ValidUntil and an OnPhone flag. It is sent under "GetPresenceInfo_Result" and is also the
 * element type of GetPresenceInfoCache_Result.
 */
using System;
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_GetPresenceInfo_Result : JsonMessage
    {
        [DataMember(Name = "Jid")]
        public string Jid { get; set; }

        [DataMember(Name = "State")]
        public int State { get; set; }

        [DataMember(Name = "StateMessage")]
        public string StateMessage { get; set; }

        [DataMember(Name = "Source")]
        public int Source { get; set; }

        [DataMember(Name = "ValidUntil")]
        public Int64 ValidUntil { get; set; }

        [DataMember(Name = "OnPhone")]
        public bool OnPhone { get; set; }

        public JsonMessage_GetPresenceInfo_Result() : base()
        {
            messageIdentifier = "GetPresenceInfo_Result";
        }
    }
}
