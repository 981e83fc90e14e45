/*
 * Builds a deletePhoneBookPrivate call whose parameters wrap the entry in a nested object that
 * carries only its phonebookId.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_DeletePhoneBookPrivateRequest : JsonRpcRequest
    {
        public JSONRPC_DeletePhoneBookPrivateRequest_Params params_;

        public JSONRPC_DeletePhoneBookPrivateRequest()
        {
            method = "deletePhoneBookPrivate";
        }

        public class JSONRPC_DeletePhoneBookPrivateRequest_Params
        {
            public JSONRPC_DeletePhoneBookPrivateRequest_Params_PhoneBookEntry phoneBookEntry;

            public class JSONRPC_DeletePhoneBookPrivateRequest_Params_PhoneBookEntry
            {
                /// <summary>
                /// An int left unset stays 0.
                /// </summary>
                public int phonebookId;
            }
        }
    }
}
