namespace TfJSONWebserviceClient
{
    public class JSONRPC_SaveSettingsRequest : JsonRpcRequest
    {
        public JSONRPC_SaveSettingsRequest_Params params_;

        public JSONRPC_SaveSettingsRequest()
        {
            method = "saveSettings";
        }

        public class JSONRPC_SaveSettingsRequest_Params
        {
            public JSONRPC_SaveSettingsRequest_Params_Settings settings;
            public bool loadSettingsAfterSaving;

            public class JSONRPC_SaveSettingsRequest_Params_Settings
            {
                public JSONRPC_SaveSettingsRequest_Params_Setting[] listSettings;
                public JSONRPC_SaveSettingsRequest_Params_Hotkey[] listHotkeys;
                public JSONRPC_SaveSettingsRequest_Params_Konnektor[] listKonnektoren;
                public JSONRPC_SaveSettingsRequest_Params_Kurzwahl[] listKurzwahlen;
                public JSONRPC_SaveSettingsRequest_Params_AwayMessage[] listMsgs;

                public class JSONRPC_SaveSettingsRequest_Params_Setting
                {
                    public string key_name;
                    public string value;
                }

                public class JSONRPC_SaveSettingsRequest_Params_Hotkey
                {
                    public int actionCode;
                    public string value;
                }

                public class JSONRPC_SaveSettingsRequest_Params_Konnektor
                {
                    public string progID;
                    public int status;
                    public int konnektorTyp;
                    public bool useForSearch;
                    public bool useForReverseSearch;
                }

                public class JSONRPC_SaveSettingsRequest_Params_Kurzwahl
                {
                    public int button_id;
                    public string caption;
                    public string phonenumber;
                    public string imaddress;
                    public bool intern;
                    public bool dialnow;
                }

                public class JSONRPC_SaveSettingsRequest_Params_AwayMessage
                {
                    public int id;
                    public string name;
                    public string msgText;
                }
            }
        }
    }
}
