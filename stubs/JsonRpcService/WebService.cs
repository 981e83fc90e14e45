// Stands in for the softphone's JSON-RPC web service (the server side of 004_TfJSONWebserviceClient),
// which can't be had here. Listens on 127.0.0.1; speaks the client's protocol with the client's own
// DTOs, DiffieHellman and AES: the two-step key exchange ("getKey", plain), then AES-encrypted
// JSON-RPC 2.0 on POST {url}?sessionId=N. One user, given on the command line; all data in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using TfJSONWebserviceClient;

namespace JsonRpcService
{
    /// <summary>
    /// Main builds one WebService from the command line, starts it and then blocks forever, while a
    /// single background thread takes HTTP requests one after another. A request without a
    /// sessionId query parameter is read as plain JSON; getKey is answered, and any other method
    /// gets error 2. getKey's first step checks the user name, opens a numbered session and sends
    /// S1 under the user's secret; its second step sends a new K1 under S1 and starts K1's
    /// lifetime. Once a session has a K1, its body is decrypted with K1 and handed to Methods.Call,
    /// or answered with error 1 after K1 expires, and the answer is encrypted with K1. Errors for
    /// an unknown session, or one with no K1 yet, go out unencrypted.
    /// </summary>
    public class Program
    {
        // JsonRpcService <port> <user> <password> [rpcVersion (12)] [key lifetime in seconds (3600)]
        static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: JsonRpcService <port> <user> <password> [rpcVersion] [keySeconds]");
                return 2;
            }
            WebService service = new WebService(args[1], args[2], args.Length > 3 ? args[3] : "12", args.Length > 4 ? int.Parse(args[4]) : 3600);
            Console.WriteLine("listening on " + service.Start(int.Parse(args[0])));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }

    public class WebService
    {
        // error codes as the client reads them
        public const int RPC_ERROR_SESSION_EXPIRED = 1;
        public const int RPC_ERROR_SESSION_ID_IS_ABSENT = 2;
        public const int RPC_ERROR_SESSION_DOES_NOT_EXISTS = 3;
        public const int RPC_ERROR_EXCEPTION = 4;
        public const int RPC_ERROR_LOGIN_INCORRECT = -32001;
        public const int RPC_ERROR_METHOD_NOT_FOUND = -32601;

        private class Session
        {
            public byte[] S1;
            public byte[] K1;
            public DateTime K1Expires;
        }

        private readonly string user;
        private readonly byte[] secret;
        private readonly TimeSpan keyLifetime;
        private readonly Dictionary<int, Session> sessions = new Dictionary<int, Session>();
        private readonly RandomNumberGenerator random = RandomNumberGenerator.Create();
        private HttpListener listener;

        public readonly Methods Data;

        public WebService(string user, string password, string rpcVersion, int keySeconds)
        {
            this.user = user;
            secret = SecurityUtils.getSha3Secret(512, user, password);
            keyLifetime = TimeSpan.FromSeconds(keySeconds);
            Data = new Methods(user, rpcVersion);
        }

        /// <summary>Starts listening; returns the URL the client logs in to.</summary>
        public string Start(int port)
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Data.Url = "http://127.0.0.1:" + port + "/jsonrpc";
            new Thread(Serve) { IsBackground = true }.Start();
            return Data.Url;
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    byte[] answer = Handle(context.Request);
                    context.Response.ContentType = "application/json-rpc";
                    context.Response.ContentLength64 = answer.Length;
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                }
                catch (Exception e)
                {
                    Console.WriteLine("request failed: " + e.Message);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private byte[] Handle(HttpListenerRequest request)
        {
            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }

            int sessionId;
            Session session;
            string sessionParam = request.QueryString["sessionId"];
            if (sessionParam == null)
            {
                JObject plain = JObject.Parse(Encoding.UTF8.GetString(body));
                string answer = (string)plain["method"] == "getKey"
                    ? GetKey(plain)
                    : Error(plain["id"], RPC_ERROR_SESSION_ID_IS_ABSENT, "Session id is absent");
                return Encoding.UTF8.GetBytes(answer);
            }
            if (!int.TryParse(sessionParam, out sessionId) || !sessions.TryGetValue(sessionId, out session) || session.K1 == null)
            {
                // no key to encrypt with: the answer goes out plain
                return Encoding.UTF8.GetBytes(Error(null, RPC_ERROR_SESSION_DOES_NOT_EXISTS, "Session does not exist"));
            }

            JObject call = JObject.Parse(AES.Decrypt(session.K1, body));
            string response;
            if (DateTime.UtcNow > session.K1Expires)
            {
                Console.WriteLine("session " + sessionId + ": key expired");
                response = Error(call["id"], RPC_ERROR_SESSION_EXPIRED, "Session expired");
            }
            else
            {
                response = Dispatch(sessionId, call);
            }
            return AES.Encrypt(session.K1, response);
        }

        private string Dispatch(int sessionId, JObject call)
        {
            string method = (string)call["method"];
            Console.WriteLine("session " + sessionId + ": " + method);
            try
            {
                object result;
                if (!Data.Call(method, call["params"] ?? new JObject(), out result))
                {
                    return Error(call["id"], RPC_ERROR_METHOD_NOT_FOUND, "Method not found: " + method);
                }
                string json = JsonConvert.SerializeObject(new JObject(
                    new JProperty("jsonrpc", "2.0"), new JProperty("id", call["id"]),
                    new JProperty("result", result == null ? null : JToken.FromObject(result))));
                // the client reads the voice message flag "new" into its field "new_"
                return method == "getVoiceMessages" ? json.Replace("\"new_\":", "\"new\":") : json;
            }
            catch (Exception e)
            {
                JsonRpcResponse response = new JsonRpcResponse { jsonrpc = "2.0", id = (string)call["id"] };
                response.error = new JsonRpcResponse.JsonRpcResponse_Error { code = RPC_ERROR_EXCEPTION, message = e.Message };
                response.error.data = new JsonRpcResponse.JsonRpcResponse_Error.JsonRpcResponse_Error_Data { exceptionTypeName = e.GetType().Name, message = e.Message };
                return JsonConvert.SerializeObject(response);
            }
        }

        /// <summary>
        /// Server half of the key exchange: the client's group, a key pair of ours in it, the shared
        /// secret; step 1 (user name) opens a session and hands out S1 under the user's secret,
        /// step 2 (session id) hands out a fresh K1 under S1.
        /// </summary>
        private string GetKey(JObject request)
        {
            JSONRPC_GetKeyRequest.JSONRPC_GetKeyRequest_Params keyParams = request["params"].ToObject<JSONRPC_GetKeyRequest.JSONRPC_GetKeyRequest_Params>();
            DHParameters group = new DHParameters(new BigInteger(keyParams.p), new BigInteger(keyParams.g));
            AsymmetricCipherKeyPair keyPair = DiffieHellman.GenerateKeys(group);
            BigInteger shared = DiffieHellman.ComputeSharedSecret(new DHPublicKeyParameters(new BigInteger(keyParams.publicKey), group), keyPair.Private);

            int sessionId;
            Session session;
            byte[] exchangeSecret, key;
            if (keyParams.firstStep)
            {
                if (keyParams.user != user)
                {
                    return Error(request["id"], RPC_ERROR_LOGIN_INCORRECT, "Unknown user");
                }
                session = new Session { S1 = NewKey() };
                sessionId = sessions.Count + 1;
                sessions[sessionId] = session;
                exchangeSecret = secret;
                key = session.S1;
                Console.WriteLine("session " + sessionId + ": opened for " + user);
            }
            else
            {
                if (!int.TryParse(keyParams.user, out sessionId) || !sessions.TryGetValue(sessionId, out session))
                {
                    return Error(request["id"], RPC_ERROR_SESSION_DOES_NOT_EXISTS, "Session does not exist");
                }
                session.K1 = NewKey();
                session.K1Expires = DateTime.UtcNow + keyLifetime;
                exchangeSecret = session.S1;
                key = session.K1;
                Console.WriteLine("session " + sessionId + ": new key");
            }

            JSONRPC_GetKeyResponse response = new JSONRPC_GetKeyResponse { jsonrpc = "2.0", id = (string)request["id"] };
            response.result = new JSONRPC_GetKeyResponse.JSONRPC_GetKeyResponse_Result
            {
                sessionId = sessionId,
                publicKey = DiffieHellman.GetPublicKey(keyPair),
                key = Convert.ToBase64String(AES.Encrypt(TfJsonRpcHandler.GetExchangeKey(shared, exchangeSecret), Convert.ToBase64String(key)))
            };
            return JsonConvert.SerializeObject(response);
        }

        private byte[] NewKey()
        {
            byte[] key = new byte[32];
            random.GetBytes(key);
            return key;
        }

        private static string Error(JToken id, int code, string message)
        {
            JsonRpcResponse response = new JsonRpcResponse { jsonrpc = "2.0", id = (string)id };
            response.error = new JsonRpcResponse.JsonRpcResponse_Error { code = code, message = message };
            return JsonConvert.SerializeObject(response);
        }
    }
}
