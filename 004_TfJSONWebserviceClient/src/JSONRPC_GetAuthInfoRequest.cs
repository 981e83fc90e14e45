/*
 * Builds a getAuthInfo call that takes no parameters.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetAuthInfoRequest : JsonRpcRequest
    {
        public JSONRPC_GetAuthInfoRequest()
        {
            method = "getAuthInfo";
        }
    }
}
