/*
 * Carries no data members; only its "GetRoster" identifier distinguishes it.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_GetRoster : JsonMessage
    {
        public JsonMessage_GetRoster() : base()
        {
            messageIdentifier = "GetRoster";
        }
    }
}
