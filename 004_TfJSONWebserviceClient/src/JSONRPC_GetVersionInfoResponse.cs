/*
 * Reply whose result holds two strings: teamCenterDownloadLink and teamCenterVersion.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetVersionInfoResponse : JsonRpcResponse
    {
        public JSONRPC_GetVersionInfoResponse_Result result;

        public class JSONRPC_GetVersionInfoResponse_Result
    	{
    		public string teamCenterDownloadLink;
    		public string teamCenterVersion;
    	}
    }
}
