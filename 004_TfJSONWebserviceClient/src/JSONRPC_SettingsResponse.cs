namespace TfJSONWebserviceClient
{
    public class JSONRPC_SettingsResponse : JsonRpcResponse
    {
        public JSONRPC_SettingsResponse_Result result;

        public class JSONRPC_SettingsResponse_Result
        {
            public JSONRPC_SettingsResponse_Result_Setting[] listSettings;
            public JSONRPC_SettingsResponse_Result_Hotkey[] listHotkeys;
            public JSONRPC_SettingsResponse_Result_Konnektor[] listKonnektoren;
            public JSONRPC_SettingsResponse_Result_Kurzwahl[] listKurzwahlen;
            public JSONRPC_SettingsResponse_Result_AwayMessage[] listMsgs;

            public class JSONRPC_SettingsResponse_Result_Setting
            {
                public string key_name;
                public string value;
                public bool pflicht;
            }

            public class JSONRPC_SettingsResponse_Result_Hotkey
            {
                public int actionCode;
                public string value;
                public bool pflicht;
            }

            public class JSONRPC_SettingsResponse_Result_Konnektor
            {
                public string progID;
                public int status;
                public int konnektorTyp;
                public bool pflicht;
            }

            public class JSONRPC_SettingsResponse_Result_Kurzwahl
            {
                public int button_id;
                public string caption;
                public string phonenumber;
                public string imaddress;
                public bool intern;
                public bool dialnow;
                public bool pflicht;
            }

            public class JSONRPC_SettingsResponse_Result_AwayMessage
            {
                public int id;
                public string name;
                public string msgText;
            }
        }
    }
}
