/*
 * Builds a getKurzwahlen call that takes no parameters.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetKurzwahlenRequest : JsonRpcRequest
    {
        public JSONRPC_GetKurzwahlenRequest()
        {
            method = "getKurzwahlen";
        }
    }
}
