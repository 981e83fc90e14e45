/*
 * Builds a deleteChatrooms call whose parameters hold a string array in the field param.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_DeleteChatroomsRequest : JsonRpcRequest
    {
        public JSONRPC_DeleteChatroomsRequest_Params params_;

        public JSONRPC_DeleteChatroomsRequest()
        {
            method = "deleteChatrooms";
        }

        public class JSONRPC_DeleteChatroomsRequest_Params
        {
            public string[] param;
        }
    }
}
