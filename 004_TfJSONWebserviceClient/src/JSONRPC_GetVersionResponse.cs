/*
 * Reply whose result holds two strings: an RPC version and a version.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetVersionResponse : JsonRpcResponse
    {
        public JSONRPC_GetVersionResponse_Result result;

        public class JSONRPC_GetVersionResponse_Result
    	{
    		public string rpcVersion;
    		public string version;
    	}
    }
}
