/*
 * Builds a getVersion call that takes no parameters.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetVersionRequest : JsonRpcRequest
    {
        public JSONRPC_GetVersionRequest()
        {
            method = "getVersion";
        }
    }
}
