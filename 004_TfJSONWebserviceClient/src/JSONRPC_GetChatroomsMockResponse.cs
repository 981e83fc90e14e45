/*
 * Reply type whose rooms array sits directly on the reply, not under a result field as in
 * JSONRPC_GetChatroomsResponse.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetChatroomsMockResponse : JsonRpcResponse
    {
        /// <summary>
        /// This fills only from JSON that has its rooms key at the top level; the nested type keeps
        /// its name as it stands.
        /// </summary>
        public JSONRPC_SaveChatroomsMockResponse_Params_Chatroom[] rooms;

        public class JSONRPC_SaveChatroomsMockResponse_Params_Chatroom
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
