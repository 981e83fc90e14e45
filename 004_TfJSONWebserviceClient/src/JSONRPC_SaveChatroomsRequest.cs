namespace TfJSONWebserviceClient
{
    public class JSONRPC_SaveChatroomsRequest : JsonRpcRequest
    {
        public JSONRPC_SaveChatroomsMockRequest_Params_Chatroom[] rooms;

        public JSONRPC_SaveChatroomsRequest()
        {
            method = "saveChatRooms";
        }

        public class JSONRPC_SaveChatroomsMockRequest_Params_Chatroom
        {
            public string id;
            public string jid;
            public string password;
            public string name;
            public string obfuscatedName;
            public string subject;
            public string description;
            public int maxUsers;
            public string ownerJid;
            public bool membersOnly;
            public bool needPassword;
            public int creationDate;
        }
    }
}
