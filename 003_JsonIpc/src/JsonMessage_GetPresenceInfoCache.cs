/*
 * Carries no data members; the "GetPresenceInfoCache" identifier alone selects this class.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_GetPresenceInfoCache : JsonMessage
    {
        public JsonMessage_GetPresenceInfoCache() : base()
        {
            messageIdentifier = "GetPresenceInfoCache";
        }
    }
}
