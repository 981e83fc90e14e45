/*
 * Builds a listPhoneBookPrivate call, with no parameters, through JSONRPC_PhonebookRequest.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_ListPhoneBookPrivateRequest : JSONRPC_PhonebookRequest
    {

        public JSONRPC_ListPhoneBookPrivateRequest()
        {
            method = "listPhoneBookPrivate";
        }
    }
}
