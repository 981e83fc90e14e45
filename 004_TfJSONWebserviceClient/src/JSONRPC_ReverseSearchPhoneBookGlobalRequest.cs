/*
 * Builds a reverseSearchPhoneBook call whose parameters nest a filter holding an int phonebook
 * type and the number to look up.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_ReverseSearchPhoneBookGlobalRequest : JsonRpcRequest
    {
        public JSONRPC_ReverseSearchPhoneBookGlobalRequest_Params params_;

        public JSONRPC_ReverseSearchPhoneBookGlobalRequest()
        {
            method = "reverseSearchPhoneBook";
        }

        public class JSONRPC_ReverseSearchPhoneBookGlobalRequest_Params
        {
            public JSONRPC_ReverseSearchPhoneBookGlobalRequest_Params_Filter filter;
            public class JSONRPC_ReverseSearchPhoneBookGlobalRequest_Params_Filter
            {
                /// <summary>
                /// The int phonebookType stays 0 unless it is set, so it is always sent with some
                /// value.
                /// </summary>
                public int phonebookType;
                public string number;
            }
        }
    }
}
