/*
 * Message carrying a Message string, an integer State and an integer Source, and a 64-bit
 * ValidUntil, sent under "SetPEPStatus". The numeric members share names and types with
 * GetPresenceInfo_Result.
 */
using System;
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_SetPEPStatus : JsonMessage
    {
        [DataMember(Name = "Message")]
        public string Message { get; set; }

        [DataMember(Name = "State")]
        public int State { get; set; }

        [DataMember(Name = "Source")]
        public int Source { get; set; }

        [DataMember(Name = "ValidUntil")]
        public Int64 ValidUntil { get; set; }

        public JsonMessage_SetPEPStatus() : base()
        {
            messageIdentifier = "SetPEPStatus";
        }
    }
}
