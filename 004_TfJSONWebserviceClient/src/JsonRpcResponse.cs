/*
 * Base reply with the version, the id and an error object.
 */
namespace TfJSONWebserviceClient
{
    public class JsonRpcResponse
    {
        public string jsonrpc;
        public string id;

        /// <summary>
        /// Filled from the error member of the reply, and stays null when the reply has none.
        /// </summary>
        public JsonRpcResponse_Error error;


		public class JsonRpcResponse_Error
		{
			public int code;
			public string message;

            public JsonRpcResponse_Error_Data data;

			public class JsonRpcResponse_Error_Data
			{
				public string exceptionTypeName;
				public string message;
			}
		}
    }
}
