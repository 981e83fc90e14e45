/*
 * Reply whose result holds an array of queue status records. Each record has a queue id and a
 * bezeichnung string, then ints for agent counts by state, waiting callers, active calls, the
 * agent's status, and time and call totals.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetQueueStatusResponse : JsonRpcResponse
    {
        public JSONRPC_GetQueueStatusResponse_Result result;

        public class JSONRPC_GetQueueStatusResponse_Result
        {
            /// <summary>
            /// Any int field that is missing from the JSON stays 0 in the record.
            /// </summary>
            public JSONRPC_GetQueueStatusResponse_Result_QueueStatus[] queueStatus;

            public class JSONRPC_GetQueueStatusResponse_Result_QueueStatus
            {
                public int queue_id;
                public string bezeichnung;
                public int agentsOnline;
                public int agentsPaused;
                public int agentsReworking;
                public int agentsOffline;
                public int waitingCallers;
                public int activeCalls;
                public int agentStatus;
                public int statusTimeSeconds;
                public int totalCallsSeconds;
                public int totalCalls;
                public int totalPauseSeconds;
                public int totalReworkingSeconds;
            }
        }
    }
}
