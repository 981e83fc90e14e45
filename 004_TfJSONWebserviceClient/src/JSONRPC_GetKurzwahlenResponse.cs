/*
 * Reply whose result holds its own code and message plus an array of entries. Each entry has a
 * button id, estimated number and email, a caption, a phone number, an int status, an intern flag,
 * an IM address and an IM status object.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_GetKurzwahlenResponse : JsonRpcResponse
    {
        public JSONRPC_GetKurzwahlen_Result result;

        public class JSONRPC_GetKurzwahlen_Result
    	{
    		/// <summary>
    		/// This code and message live inside result, separate from the error field inherited
    		/// from the base reply.
    		/// </summary>
    		public int resultCode;
    		public string resultMessage;
    		public JSONRPC_GetKurzwahlen_Result_Kurzwahl[] kurzwahlen;

    		public class JSONRPC_GetKurzwahlen_Result_Kurzwahl
    		{
    			public int button_id;
                public string estimatedFullNumber;
                public string estimatedEmail;
    			public string caption;
    			public string phonenumber;
    			public int status;
    			public bool intern;
    			public string imAddress;

    			/// <summary>
    			/// The nested status here is a string, while the entry's own status above is an
    			/// int.
    			/// </summary>
    			public JSONRPC_GetKurzwahlen_Result_Kurzwahl_ImStatus imStatus;

    			public class JSONRPC_GetKurzwahlen_Result_Kurzwahl_ImStatus
    			{
    				public string status;
    				public string message;
    			}
    		}
    	}
    }
}
