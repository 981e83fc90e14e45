/*
 * Carries no members; only its "RescanAndRepairEncryption" identifier distinguishes it.
 */
namespace JsonIpc
{
    public class JsonMessage_RescanAndRepairEncryption : JsonMessage
    {
        public JsonMessage_RescanAndRepairEncryption() : base()
        {
            messageIdentifier = "RescanAndRepairEncryption";
        }
    }
}
