/*
 * Reply whose result carries only strings: context, display name, web service URL, SIP server, SIP
 * user name and password, IM server and IM user name.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetAuthInfoResponse : JsonRpcResponse
    {
        public JSONRPC_GetAuthInfoResponse_Result result;

        public class JSONRPC_GetAuthInfoResponse_Result
        {
            public string context;
            public string displayName;
            public string wsUrl;
            public string sipServer;
            public string sipUserName;
            public string sipPassword;

            public string imServer;
            public string imUserName;
        }
    }
}
