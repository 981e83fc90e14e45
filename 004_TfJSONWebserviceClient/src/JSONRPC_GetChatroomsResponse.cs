/*
 * Reply whose result holds an array of chat rooms. Each room has string id, jid, password, name,
 * subject, description and owner fields, an int user limit, two access flags and an int creation
 * date.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetChatroomsResponse : JsonRpcResponse
    {
        public JSONRPC_GetChatroomsResponse_Result result;

        public class JSONRPC_GetChatroomsResponse_Result
        {
            /// <summary>
            /// Has the same room fields as the nested type in JSONRPC_GetChatroomsMockResponse, but
            /// is a separate type, so a change to one does not reach the other.
            /// </summary>
            public JSONRPC_GetChatroomsResponse_Result_Chatroom[] chatrooms;

            public class JSONRPC_GetChatroomsResponse_Result_Chatroom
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
}
