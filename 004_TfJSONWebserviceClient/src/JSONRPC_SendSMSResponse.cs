namespace TfJSONWebserviceClient
{
    public class JSONRPC_SendSMSResponse : JsonRpcResponse
    {
    }
}
