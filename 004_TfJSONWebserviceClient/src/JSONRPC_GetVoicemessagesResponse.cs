/*
 * Reply whose result holds an array of voice messages. Each message has int ids, caller name,
 * number and id, a time, a duration, an estimated email and number, a queue id and name, and a
 * flag.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetVoicemessagesResponse : JsonRpcResponse
    {
        public JSONRPC_GetVoicemessagesResponse_Result result;

        public class JSONRPC_GetVoicemessagesResponse_Result
        {
            public JSONRPC_GetVoicemessagesResponse_Result_Message[] messages;

            public class JSONRPC_GetVoicemessagesResponse_Result_Message
            {
                public int id;
                public int msgnum;
                public string callername;
                public string callernum;
                public string callerid;
                /// <summary>
                /// Stored as a long, so values beyond the int range fit.
                /// </summary>
                public long origtime;
                public int duration;
                public string estimatedEmail;
                public string estimatedFullNumber;
                public int queue_id;
                public string queue_name;
                /// <summary>
                /// The trailing underscore is there because new is a C# keyword.
                /// </summary>
                public bool new_;
            }
        }
    }
}
