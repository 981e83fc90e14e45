/*
 * Builds a getCallInfo call whose only parameter is the string tnrNumber.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetCallInfoRequest : JsonRpcRequest
    {
        public JSONRPC_GetCallInfoRequest_Params params_;

        public JSONRPC_GetCallInfoRequest()
        {
            method = "getCallInfo";
        }

        public class JSONRPC_GetCallInfoRequest_Params
        {
            public string tnrNumber;
        }
    }
}
