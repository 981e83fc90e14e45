/*
 * Carries no data members; only its "LoadChatsSecure" identifier distinguishes it.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_LoadChatsSecure : JsonMessage
    {
        public JsonMessage_LoadChatsSecure() : base()
        {
            messageIdentifier = "LoadChatsSecure";
        }
    }
}
