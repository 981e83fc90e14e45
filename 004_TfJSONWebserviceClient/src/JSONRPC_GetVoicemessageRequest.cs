/*
 * Builds a getVoiceMessageData call that asks for one message by its int voiceMessageID.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetVoicemessageRequest : JsonRpcRequest
    {
        public JSONRPC_GetVoicemessageRequest_Params params_;

        public JSONRPC_GetVoicemessageRequest()
        {
            method = "getVoiceMessageData";
        }

        public class JSONRPC_GetVoicemessageRequest_Params
        {
            public int voiceMessageID;
        }
    }
}
