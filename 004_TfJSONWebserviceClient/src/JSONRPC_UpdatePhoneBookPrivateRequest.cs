namespace TfJSONWebserviceClient
{
    public class JSONRPC_UpdatePhoneBookPrivateRequest : JSONRPC_PhonebookRequest
    {
        public JSONRPC_UpdatePhoneBookPrivateRequest_Params params_;

        public JSONRPC_UpdatePhoneBookPrivateRequest()
        {
            method = "updatePhoneBookPrivate";
        }

        public class JSONRPC_UpdatePhoneBookPrivateRequest_Params
        {
            public JSONRPC_UpdatePhoneBookPrivateRequest_Params_PhoneBookEntry phoneBookEntry;

            public class JSONRPC_UpdatePhoneBookPrivateRequest_Params_PhoneBookEntry
            {
                public int phonebookId;
                public int customerId;
                public int bereichId;
                public string firstname;
                public string lastname;
                public string displayAs;
                public string company;
                public string address1;
                public string address2;
                public string postalCode;
                public string city;
                public string notes;
                public string email;
                public string imcontact;

                public JSONRPC_UpdatePhoneBookPrivateRequest_Params_PhoneBookEntry_Number[] numbers;

                public class JSONRPC_UpdatePhoneBookPrivateRequest_Params_PhoneBookEntry_Number
                {
                    public int type;
                    public string number;
                    public string unknownTypeString;
                    public bool isdefault;
                }
            }
        }
    }
}
