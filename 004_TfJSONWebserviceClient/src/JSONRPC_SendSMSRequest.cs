namespace TfJSONWebserviceClient
{
    public class JSONRPC_SendSMSRequest : JsonRpcRequest
    {
        public JSONRPC_SendSMSRequest_Params params_;

        public JSONRPC_SendSMSRequest()
        {
            method = "sendSMS";
        }

        public class JSONRPC_SendSMSRequest_Params
        {
            public JSONRPC_SendSMSRequest_Params_Sms sms;

            public class JSONRPC_SendSMSRequest_Params_Sms
            {
                public string recipientNumber;
                public string text;
            }
        }
    }
}
