/*
 * Builds a setCallHistoryInvisible call. The base constructor sets id and version, and the
 * parameters carry one int, callHistorieId.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_DeleteAnruferHistoryRequest : JsonRpcRequest
    {
        public JSONRPC_DeleteAnruferHistoryRequest_Params params_;

        public JSONRPC_DeleteAnruferHistoryRequest()
        {
            method = "setCallHistoryInvisible";
        }

        public class JSONRPC_DeleteAnruferHistoryRequest_Params
        {
            public int callHistorieId;
        }
    }
}
