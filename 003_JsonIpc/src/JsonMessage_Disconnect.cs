/*
 * Carries no data members; only its "Disconnect" identifier distinguishes it.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_Disconnect : JsonMessage
    {
        public JsonMessage_Disconnect() : base()
        {
            messageIdentifier = "Disconnect";
        }
    }
}
