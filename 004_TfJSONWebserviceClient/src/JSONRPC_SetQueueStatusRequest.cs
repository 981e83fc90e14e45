namespace TfJSONWebserviceClient
{
    public class JSONRPC_SetQueueStatusRequest : JsonRpcRequest
    {
        public JSONRPC_SetQueueStatusRequest_Params params_;

        public JSONRPC_SetQueueStatusRequest()
        {
            method = "setQueueStatus";
        }

        public class JSONRPC_SetQueueStatusRequest_Params
        {
            public JSONRPC_SetQueueStatusRequest_Params_Param param;

            public class JSONRPC_SetQueueStatusRequest_Params_Param
            {
                public int[] queueIDs;
                public int status;
                public bool loadQueueStatus;
            }
        }
    }
}
