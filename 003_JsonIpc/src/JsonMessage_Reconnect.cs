/*
 * Carries no data members; only its "Reconnect" identifier distinguishes it.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_Reconnect : JsonMessage
    {
        public JsonMessage_Reconnect() : base()
        {
            messageIdentifier = "Reconnect";
        }
    }
}
