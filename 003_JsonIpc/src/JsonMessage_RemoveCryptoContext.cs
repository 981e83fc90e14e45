/*
 * Carries no data members; the "RemoveCryptoContext" identifier alone selects this class.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_RemoveCryptoContext : JsonMessage
    {
        public JsonMessage_RemoveCryptoContext() : base()
        {
            messageIdentifier = "RemoveCryptoContext";
        }
    }
}
