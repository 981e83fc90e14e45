/*
 * Base of the request types here; each new instance sets jsonrpc to 2.0 and takes an id from a
 * shared static counter, for example req-id-0 and then req-id-1.
 */
using System;

namespace TfJSONWebserviceClient
{
    public class JsonRpcRequest
    {
        private static int _requestID = 0;

        public string id;
        public string jsonrpc;
        public string method;

        public JsonRpcRequest()
        {
            id = "req-id-" + Convert.ToString(_requestID++);
            jsonrpc = "2.0";
        }
    }
}
