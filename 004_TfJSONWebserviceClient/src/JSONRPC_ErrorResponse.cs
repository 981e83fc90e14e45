/*
 * Adds nothing to JsonRpcResponse; its inherited error field carries the failure.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_ErrorResponse : JsonRpcResponse
    {
    }
}
