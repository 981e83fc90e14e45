/*
 * Builds a getChatRooms call whose parameters list room ids as strings.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetChatroomRequest : JsonRpcRequest
    {
        public JSONRPC_GetChatroomRequest_Params params_;

        public JSONRPC_GetChatroomRequest()
        {
            method = "getChatRooms";
        }

        public class JSONRPC_GetChatroomRequest_Params
        {
            public string[] roomIds;
        }
    }
}
