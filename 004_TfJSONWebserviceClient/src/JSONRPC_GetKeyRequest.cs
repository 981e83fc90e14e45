namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetKeyRequest : JsonRpcRequest
    {
        public JSONRPC_GetKeyRequest_Params params_;

        public JSONRPC_GetKeyRequest()
        {
            method = "getKey";
        }

        public class JSONRPC_GetKeyRequest_Params
        {
            /// <summary>User name in the first step, session id in the second.</summary>
            public string user;
            public bool firstStep;
            public string p;
            public string g;
            public string publicKey;
        }
    }
}
