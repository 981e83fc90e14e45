/*
 * Builds a getAgentInfo call that takes no parameters.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetAgentInfoRequest : JsonRpcRequest
    {
        public JSONRPC_GetAgentInfoRequest()
        {
            method = "getAgentInfo";
        }
    }
}
