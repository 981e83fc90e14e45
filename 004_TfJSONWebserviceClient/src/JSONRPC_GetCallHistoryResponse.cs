/*
 * Reply whose result holds an array of call items. Each item has a name and number, an int status,
 * a datum, private and enum flags, a jabber id and name, an int history id and an int duration.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetCallHistoryResponse : JsonRpcResponse
    {
        public JSONRPC_GetCallHistoryResponse_Result result;

        public class JSONRPC_GetCallHistoryResponse_Result
        {
            public JSONRPC_GetCallHistoryResponse_Result_CallItem[] callItems;

            public class JSONRPC_GetCallHistoryResponse_Result_CallItem
            {
                public string name;
                public string nummer;
                public int status;
                /// <summary>
                /// Stored as a long rather than an int, so values above 2,147,483,647 fit.
                /// </summary>
                public long datum;
                public bool privatecall;
                public bool enumcall;
                public string jabberID;
                public string jabberName;
                public int anruferHistoryID;
                public int duration;
            }
        }
    }
}
