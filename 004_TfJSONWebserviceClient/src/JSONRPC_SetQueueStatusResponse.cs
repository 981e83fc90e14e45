namespace TfJSONWebserviceClient
{
    public class JSONRPC_SetQueueStatusResponse : JSONRPC_GetQueueStatusResponse
    {
    }
}
