/*
 * Builds a getSettings call that takes no parameters.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetSettingsRequest : JsonRpcRequest
    {
        public JSONRPC_GetSettingsRequest()
        {
            method = "getSettings";
        }
    }
}
