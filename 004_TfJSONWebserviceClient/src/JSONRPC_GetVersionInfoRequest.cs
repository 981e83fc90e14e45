/*
 * Builds a getVersionInfo call that takes no parameters.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetVersionInfoRequest : JsonRpcRequest
    {
        public JSONRPC_GetVersionInfoRequest()
        {
            method = "getVersionInfo";
        }
    }
}
