/*
 * Reply whose result wraps an array of phonebook entries. Each entry has nullable ids, name and
 * address strings, notes, email, an IM contact and numbers with a type, a number, an
 * unknownTypeString and a default flag.
 */
namespace TfJSONWebserviceClient
{
    public class JSONRPC_PhonebookResponse : JsonRpcResponse
    {
        public JSONRPC_PhonebookResponse_Result result;

        public class JSONRPC_PhonebookResponse_Result
        {
    		public JSONRPC_PhonebookResponse_Result_PhoneBookEntry[] phoneBookEntries;

    		public class JSONRPC_PhonebookResponse_Result_PhoneBookEntry
    		{
    			/// <summary>
    			/// These nullable ids stay null when the JSON omits them, which tells an absent id
    			/// apart from 0.
    			/// </summary>
    			public int? phonebookId;
    			public int? customerId;
    			public int? bereichId;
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

    			public JSONRPC_PhonebookResponse_Result_PhoneBookEntry_Number[] numbers;

    			public class JSONRPC_PhonebookResponse_Result_PhoneBookEntry_Number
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
