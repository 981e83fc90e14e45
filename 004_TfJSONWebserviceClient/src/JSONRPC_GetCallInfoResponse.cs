/*
 * Reply whose result holds an array of call infos. Each has a forbidden flag, the call time in an
 * int, a codec string, int line status and direction codes, two party records and a SIP user name.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetCallInfoResponse : JsonRpcResponse
    {
        public JSONRPC_GetCallInfoResponse_Result result;

        public class JSONRPC_GetCallInfoResponse_Result
        {
            public JSONRPC_GetCallInfoResponse_Result_CallInfo[] callInfos;

            public class JSONRPC_GetCallInfoResponse_Result_CallInfo
            {
                public bool forbidden;
                public int callTimeSeconds;
                public string codec;
                public int linestatus;
                public int callDirection;
                /// <summary>
                /// callerA and callerB share one nested type holding number, name, channel and
                /// queue, all as strings.
                /// </summary>
                public JSONRPC_GetCallInfoResponse_Result_CallInfo_Caller callerA;
                public JSONRPC_GetCallInfoResponse_Result_CallInfo_Caller callerB;
                public string sipUsername;

                public class JSONRPC_GetCallInfoResponse_Result_CallInfo_Caller
                {
                    public string number;
                    public string name;
                    public string channel;
                    public string queue;
                }
            }
        }
    }
}
