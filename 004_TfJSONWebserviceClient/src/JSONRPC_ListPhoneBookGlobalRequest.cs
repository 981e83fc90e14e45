/*
 * Builds a listPhoneBookGlobal call through JSONRPC_PhonebookRequest; its parameters are two ints,
 * startIndex and chunkSize.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_ListPhoneBookGlobalRequest : JSONRPC_PhonebookRequest
    {
        public JSONRPC_ListPhoneBookGlobalRequest_Params params_;

        public JSONRPC_ListPhoneBookGlobalRequest()
        {
            method = "listPhoneBookGlobal";
        }

        public class JSONRPC_ListPhoneBookGlobalRequest_Params
        {
    		public int startIndex;
    		public int chunkSize;
        }
    }
}
