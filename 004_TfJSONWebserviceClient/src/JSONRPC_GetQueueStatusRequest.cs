/*
 * Builds a getQueueStatus call whose parameters list queue ids as ints.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetQueueStatusRequest : JsonRpcRequest
    {
        public JSONRPC_GetQueueStatusRequest_Params params_;

        public JSONRPC_GetQueueStatusRequest()
        {
            method = "getQueueStatus";
        }

        public class JSONRPC_GetQueueStatusRequest_Params
        {
            public int[] queueIds;
        }
    }
}
