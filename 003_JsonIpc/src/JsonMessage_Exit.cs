/*
 * Carries no data members; only its "Exit" identifier distinguishes it.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_Exit : JsonMessage
    {
        public JsonMessage_Exit() : base()
        {
            messageIdentifier = "Exit";
        }
    }
}
