namespace TfJSONWebserviceClient
{
    public class JSONRPC_SetVoicemessageReadRequest : JsonRpcRequest
    {
        public JSONRPC_SetVoicemessageReadRequest_Params params_;

        public JSONRPC_SetVoicemessageReadRequest()
        {
            method = "setVoiceMessageRead";
        }

        public class JSONRPC_SetVoicemessageReadRequest_Params
        {
            public int voiceMessageID;
            public bool read;
        }
    }
}
