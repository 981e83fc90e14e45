/*
 * Message carrying a single int LastQueryTime, sent under "QueryMessages"; the value defaults to 0
 * until set.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_QueryMessages : JsonMessage
    {
        [DataMember(Name = "LastQueryTime")]
        public int LastQueryTime { get; set; }

        public JsonMessage_QueryMessages() : base()
        {
            messageIdentifier = "QueryMessages";
        }
    }
}
