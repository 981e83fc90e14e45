/*
 * Builds a deleteVoiceMessage call whose only parameter is the int voiceMessageID.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_DeleteVoiceMessageRequest : JsonRpcRequest
    {
        public JSONRPC_DeleteVoiceMessageRequest_Params params_;

        public JSONRPC_DeleteVoiceMessageRequest()
        {
            method = "deleteVoiceMessage";
        }

        public class JSONRPC_DeleteVoiceMessageRequest_Params
        {
            public int voiceMessageID;
        }
    }
}
