namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetKeyResponse : JsonRpcResponse
    {
        public JSONRPC_GetKeyResponse_Result result;

        public class JSONRPC_GetKeyResponse_Result
        {
            public int sessionId;
            public string publicKey;
            /// <summary>S1 (first step) or K1 (second step), Base64, AES-encrypted with the exchange key.</summary>
            public string key;
        }
    }
}
