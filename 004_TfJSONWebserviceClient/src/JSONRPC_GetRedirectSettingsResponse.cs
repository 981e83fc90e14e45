/*
 * Reply holding redirect settings records, each with an intern flag, int action and mode codes,
 * SIP targets, a mobile number and a mobile status.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetRedirectSettingsResponse : JsonRpcResponse
    {
        /// <summary>
        /// Here result is an array rather than a single object, so several records can come back.
        /// </summary>
        public JSONRPC_GetRedirectSettings_Result[] result;

        public class JSONRPC_GetRedirectSettings_Result
        {
            public bool intern;
            public int action;
            public int mode;
            public int unaccessibleSeconds;
            public string redirectSip;
            public bool mobileStatus;
            public string mobileNumber;
            public int actionBelegt;
            public string redirectSipBelegt;
        }
    }
}
