/*
 * Builds a getRedirectSettings call with one boolean parameter, intern.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetRedirectSettingsRequest : JsonRpcRequest
    {
        public JSONRPC_GetRedirectSettings_Params params_;

        public JSONRPC_GetRedirectSettingsRequest()
        {
            method = "getRedirectSettings";
        }
        public class JSONRPC_GetRedirectSettings_Params
        {
            public bool intern;
        }
    }
}
