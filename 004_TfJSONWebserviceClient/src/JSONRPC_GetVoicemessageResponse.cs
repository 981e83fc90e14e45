/*
 * Reply whose result holds the message content as a single string.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetVoicemessageResponse : JsonRpcResponse
    {
        public JSONRPC_GetVoicemessageResponse_Result result;

        public class JSONRPC_GetVoicemessageResponse_Result
        {
            public string content;
        }
    }
}
