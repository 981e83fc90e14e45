/*
 * Builds a getVoiceMessages call whose only parameter is the int queueId.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetVoicemessagesRequest : JsonRpcRequest
    {
        public JSONRPC_GetVoicemessagesRequest_Params params_;

        public JSONRPC_GetVoicemessagesRequest()
        {
            method = "getVoiceMessages";
        }

        public class JSONRPC_GetVoicemessagesRequest_Params
        {
            public int queueId;
        }
    }
}
