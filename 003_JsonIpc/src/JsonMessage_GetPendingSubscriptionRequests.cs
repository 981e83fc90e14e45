/*
 * Carries no data members; the "GetPendingSubscriptionRequests" identifier alone selects this
 * class during deserialization.
 */
using System.Runtime.Serialization;

namespace JsonIpc
{
    [DataContract]
    public class JsonMessage_GetPendingSubscriptionRequests : JsonMessage
    {
        public JsonMessage_GetPendingSubscriptionRequests() : base()
        {
            messageIdentifier = "GetPendingSubscriptionRequests";
        }
    }
}
