namespace TfJSONWebserviceClient
{
    public class JSONRPC_SetRedirectSettingsRequest : JsonRpcRequest
    {
        public JSONRPC_SetRedirectSettingsRequest_Params params_;

        public JSONRPC_SetRedirectSettingsRequest()
        {
            method = "setRedirectSettings";
        }

        public class JSONRPC_SetRedirectSettingsRequest_Params
        {
            public JSONRPC_SetRedirectSettingsRequest_Params_Settings[] settings;

            public class JSONRPC_SetRedirectSettingsRequest_Params_Settings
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
}
