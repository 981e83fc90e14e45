/*
 * Reply whose result is a bare boolean rather than an object.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_IsVoicemailAvailableResponse : JsonRpcResponse
    {
        public bool result;
    }
}
