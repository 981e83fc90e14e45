/*
 * Carries no data members; the "GetPhoneStateInfoCache" identifier alone selects this class.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_GetPhoneStateInfoCache : JsonMessage
    {
        public JsonMessage_GetPhoneStateInfoCache() : base()
        {
            messageIdentifier = "GetPhoneStateInfoCache";
        }
    }
}
