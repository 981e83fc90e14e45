/*
 * Base for phonebook calls; it adds nothing to JsonRpcRequest and leaves method for subclasses to
 * set.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_PhonebookRequest : JsonRpcRequest
    {
        public JSONRPC_PhonebookRequest()
        {
        }
    }
}
