/*
 * Carries no members; only its "ReadOwnDeviceList" identifier distinguishes it.
 */
namespace JsonIpc
{
    public class JsonMessage_ReadOwnDeviceList : JsonMessage
    {
        public JsonMessage_ReadOwnDeviceList() : base()
        {
            messageIdentifier = "ReadOwnDeviceList";
        }
    }
}
