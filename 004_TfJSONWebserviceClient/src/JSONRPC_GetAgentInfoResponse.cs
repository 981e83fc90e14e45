/*
 * Reply whose result object holds a single boolean, agent.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetAgentInfoResponse : JsonRpcResponse
    {
        public JSONRPC_GetAgentInfoResponse_Result result;

        public class JSONRPC_GetAgentInfoResponse_Result
    	{
    		public bool agent;
    	}
    }
}
