/*
 * Builds an isCallerRedirectEnabled call that takes no parameters.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_IsCallerRedirectEnabledRequest : JsonRpcRequest
    {
        public JSONRPC_IsCallerRedirectEnabledRequest()
        {
            method = "isCallerRedirectEnabled";
        }
    }
}
