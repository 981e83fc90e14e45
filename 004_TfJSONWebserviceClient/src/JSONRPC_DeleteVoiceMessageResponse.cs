/*
 * Reply type with no fields beyond those of JsonRpcResponse.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_DeleteVoiceMessageResponse : JsonRpcResponse
    {
    }
}
