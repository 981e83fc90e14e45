/*
 * Builds an isVoicemailAvailable call that takes no parameters.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_IsVoicemailAvailableRequest : JsonRpcRequest
    {
        public JSONRPC_IsVoicemailAvailableRequest()
        {
            method = "isVoicemailAvailable";
        }
    }
}
