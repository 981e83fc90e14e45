/*
 * Builds a getCallHistory call whose parameters nest a filter object.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetCallHistoryRequest : JsonRpcRequest
    {
        public JSONRPC_GetCallHistoryRequest_Params params_;

        public JSONRPC_GetCallHistoryRequest()
        {
            method = "getCallHistory";
        }

        public class JSONRPC_GetCallHistoryRequest_Params
        {
            public JSONRPC_GetCallHistoryRequest_Params_Filter filter;

            public class JSONRPC_GetCallHistoryRequest_Params_Filter
            {
                /// <summary>
                /// The filter holds three ints, type, numItems and hours, and each stays 0 if the
                /// caller does not set it.
                /// </summary>
                public int type;
                public int numItems;
                public int hours;
            }
        }
    }
}
