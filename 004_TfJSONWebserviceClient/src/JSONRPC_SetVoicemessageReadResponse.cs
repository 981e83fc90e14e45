namespace TfJSONWebserviceClient
{
    public class JSONRPC_SetVoicemessageReadResponse : JsonRpcResponse
    {
    }
}
