namespace TfJSONWebserviceClient
{
    public class JSONRPC_SearchPhoneBookGlobalRequest : JSONRPC_PhonebookRequest
    {
        public JSONRPC_SearchPhoneBookGlobalRequest_Params params_;

        public JSONRPC_SearchPhoneBookGlobalRequest()
        {
            method = "searchPhoneBookGlobal";
        }

        public class JSONRPC_SearchPhoneBookGlobalRequest_Params
        {
            public string searchValue;
            public int maxResultSize;
            public JSONRPC_ReverseSearchPhoneBookGlobalRequest_Params_SearchParam[] searchParams;

            public class JSONRPC_ReverseSearchPhoneBookGlobalRequest_Params_SearchParam
            {
                public int searchParameter;
                public string searchValue;
            }
        }
    }
}
