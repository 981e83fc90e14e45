// Stand-in for the REST service that 015_BelroRa's Client talks to, which can't be had here.
// Serves /oauth/token (password and refresh grants, access tokens that expire) and the routes the
// Client calls, below any base path, on 127.0.0.1. Everything is answered from the in-memory
// State, which the PUT and POST routes change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using BelroRa;
using Newtonsoft.Json;

namespace RestService
{
    /// <summary>The data of one user; the password is the one the password grant checks.</summary>
    public class Account
    {
        public string Password;
        public AuthenticationInfoResponse AuthenticationInfo = new AuthenticationInfoResponse();
        public List<CallHistoryResponse> CallHistories = new List<CallHistoryResponse>();
        public List<VoiceMessageResponse> VoiceMessages = new List<VoiceMessageResponse>();
        public Dictionary<long, byte[]> VoiceMessageData = new Dictionary<long, byte[]>();
        public Dictionary<PhoneClassifier, List<QuickDiallingResponse>> QuickDiallings = new Dictionary<PhoneClassifier, List<QuickDiallingResponse>>();
        public List<QuickDiallingResponse> ProvisionedQuickDiallings = new List<QuickDiallingResponse>();
        public List<ProvisionSettingResponse> ProvisionSettings = new List<ProvisionSettingResponse>();
        public List<PhoneBookPrivateResponse> PhoneBookPrivate = new List<PhoneBookPrivateResponse>();
    }

    /// <summary>The participants are shared by all users.</summary>
    public class State
    {
        public List<ParticipantResponse> Participants = new List<ParticipantResponse>();
        public Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
    }

    public class RestServer
    {
        private readonly State state;
        private readonly TimeSpan tokenLifetime;
        private readonly Dictionary<string, Tuple<string, DateTime>> accessTokens = new Dictionary<string, Tuple<string, DateTime>>();
        private readonly Dictionary<string, string> refreshTokens = new Dictionary<string, string>();
        private HttpListener listener;

        public RestServer(State state, TimeSpan tokenLifetime)
        {
            this.state = state;
            this.tokenLifetime = tokenLifetime;
        }

        public void Start(int port)
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Run) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        /// <summary>One request at a time, so the state needs no lock.</summary>
        private void Run()
        {
            while (listener.IsListening)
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
                    Handle(context);
                }
                catch (Exception e)
                {
                    Send(context, e is JsonException || e is FormatException ? 400 : 500, JsonConvert.SerializeObject(new { error = e.Message }));
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.TrimEnd('/');
            string route = request.HttpMethod + " " + path;
            Match match;

            if (Is(route, "POST", "oauth/token", out match))
            {
                Token(context);
                return;
            }

            Account account = Authorize(request);
            if (account == null)
            {
                Send(context, 401, JsonConvert.SerializeObject(new { error = "invalid_token" }));
                return;
            }

            string number = Digits(request.QueryString["number"]);
            if (Is(route, "GET", "participants", out match))
            {
                Json(context, state.Participants.Where(p => number.Length > 0 && p.Numbers.Any(n => Digits(n.Number).Contains(number))));
            }
            else if (Is(route, "GET", "authenticationInfo", out match))
            {
                Json(context, account.AuthenticationInfo);
            }
            else if (Is(route, "GET", "callHistories", out match))
            {
                string[] types = request.QueryString.GetValues("callType") ?? new string[0];
                int hoursBack = int.Parse(request.QueryString["hoursBack"] ?? "0");
                int numberItems = int.Parse(request.QueryString["numberItems"] ?? "0");
                // hoursBack and numberItems of 0 set no limit; no callType asks for every kind.
                IEnumerable<CallHistoryResponse> calls = account.CallHistories
                    .Where(c => !c.Invisible)
                    .Where(c => types.Length == 0 || types.Contains(c.Status.ToString())
                        || (c.PrivateCall && types.Contains("Private_Call")) || (c.EnumCall && types.Contains("Enum_Call")))
                    .Where(c => hoursBack <= 0 || DateTime.Parse(c.Date) >= DateTime.Now.AddHours(-hoursBack))
                    .OrderByDescending(c => DateTime.Parse(c.Date));
                Json(context, numberItems > 0 ? calls.Take(numberItems) : calls);
            }
            else if (Is(route, "PUT", @"callHistories/(\d+)", out match))
            {
                CallHistoryResponse call = account.CallHistories.FirstOrDefault(c => c.CallerHistoryID == long.Parse(match.Groups[1].Value));
                CallHistoryUpdateRequest update = Read<CallHistoryUpdateRequest>(request);
                if (call == null)
                {
                    Send(context, 404, null);
                    return;
                }
                call.Read = update.Read;
                call.Invisible = update.Invisible;
                Send(context, 204, null);
            }
            else if (Is(route, "GET", "voiceMessages", out match))
            {
                int queueId = int.Parse(request.QueryString["queueId"] ?? "0");
                Json(context, account.VoiceMessages.Where(v => v.QueueId == queueId).OrderByDescending(v => v.OriginTime));
            }
            else if (Is(route, "GET", @"voiceMessages/(\d+)/data", out match))
            {
                byte[] data;
                if (!account.VoiceMessageData.TryGetValue(long.Parse(match.Groups[1].Value), out data))
                {
                    Send(context, 404, null);
                    return;
                }
                context.Response.ContentType = "audio/wav";
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
            else if (Is(route, "PUT", @"voiceMessages/(\d+)", out match))
            {
                VoiceMessageResponse message = account.VoiceMessages.FirstOrDefault(v => v.Id == long.Parse(match.Groups[1].Value));
                VoiceMessageUpdateRequest update = Read<VoiceMessageUpdateRequest>(request);
                // Only true is allowed: a message once read stays read.
                if (message == null || update.Id != message.Id || !update.Read)
                {
                    Send(context, message == null ? 404 : 400, null);
                    return;
                }
                message.NewMessage = false;
                Send(context, 204, null);
            }
            else if (Is(route, "GET", "quickDiallings", out match))
            {
                List<QuickDiallingResponse> list;
                account.QuickDiallings.TryGetValue((PhoneClassifier)Enum.Parse(typeof(PhoneClassifier), request.QueryString["phoneClassifier"]), out list);
                Json(context, list ?? new List<QuickDiallingResponse>());
            }
            else if (Is(route, "GET", "quickDiallings/provisioned", out match))
            {
                Json(context, account.ProvisionedQuickDiallings);
            }
            else if (Is(route, "POST", "quickDiallings/provisioned", out match))
            {
                account.ProvisionedQuickDiallings = Read<ProvisionedQuickDiallingsRequest>(request).ProvisionedQuickDiallings.Select(q => new QuickDiallingResponse
                {
                    ButtonId = q.ButtonId,
                    Caption = q.Caption,
                    DiallingNow = q.DiallingNow,
                    ImAddress = q.ImAddress,
                    Internal = q.Internal,
                    PhoneNumber = q.PhoneNumber,
                    EstimatedFullNumber = Estimate(q.PhoneNumber)?.Number ?? q.PhoneNumber,
                    EstimatedEmail = state.Participants.FirstOrDefault(p => (!string.IsNullOrEmpty(q.ImAddress) && p.ImAddress == q.ImAddress)
                        || p.Numbers.Contains(Estimate(q.PhoneNumber)))?.Email ?? ""
                }).ToList();
                Send(context, 204, null);
            }
            else if (Is(route, "GET", "provisionSettings", out match))
            {
                Enum.Parse(typeof(SettingType), request.QueryString["settingType"]);
                Json(context, account.ProvisionSettings);
            }
            else if (Is(route, "POST", "provisionSettings", out match))
            {
                Enum.Parse(typeof(SettingType2), request.QueryString["settingType"]);
                SaveSettings(context, account, Read<ProvisionSettingUpdatesRequest>(request).ProvisionSettings);
            }
            else if (Is(route, "GET", "phoneBookPrivate", out match))
            {
                Json(context, account.PhoneBookPrivate);
            }
            else
            {
                Send(context, 404, null);
            }
        }

        /// <summary>
        /// All or nothing: a value that does not fit its type or a required setting refuses the
        /// whole request. A saved value becomes the user's own (provision level Sip).
        /// </summary>
        private void SaveSettings(HttpListenerContext context, Account account, ICollection<ProvisionSettingUpdateRequest> updates)
        {
            long number;
            foreach (ProvisionSettingUpdateRequest update in updates)
            {
                ProvisionSettingResponse setting = account.ProvisionSettings.FirstOrDefault(s => s.KeyName == update.KeyName);
                if (string.IsNullOrEmpty(update.KeyName) || update.Value == null || (setting != null && setting.Required)
                    || (update.ValueType == ProvisionSettingUpdateRequestValueType.Number && !long.TryParse(update.Value, out number))
                    || (update.ValueType == ProvisionSettingUpdateRequestValueType.Boolean && update.Value != "true" && update.Value != "false"))
                {
                    Send(context, 400, JsonConvert.SerializeObject(new { error = "invalid setting " + update.KeyName }));
                    return;
                }
            }
            foreach (ProvisionSettingUpdateRequest update in updates)
            {
                ProvisionSettingResponse setting = account.ProvisionSettings.FirstOrDefault(s => s.KeyName == update.KeyName);
                if (setting == null)
                {
                    setting = new ProvisionSettingResponse { KeyName = update.KeyName, KeyId = account.ProvisionSettings.Select(s => s.KeyId).DefaultIfEmpty(0).Max() + 1 };
                    account.ProvisionSettings.Add(setting);
                }
                setting.Value = update.Value;
                setting.ProvisionLevel = ProvisionSettingResponseProvisionLevel.Sip;
            }
            Send(context, 204, null);
        }

        /// <summary>OAuth2 token endpoint: password and refresh_token grants; a refresh token is used once.</summary>
        private void Token(HttpListenerContext context)
        {
            Dictionary<string, string> form = new StreamReader(context.Request.InputStream).ReadToEnd()
                .Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .ToDictionary(pair => Unescape(pair[0]), pair => pair.Length > 1 ? Unescape(pair[1]) : "");
            string grantType, user = null, password, refreshToken;
            Account account;
            form.TryGetValue("grant_type", out grantType);

            if (grantType == "password")
            {
                form.TryGetValue("username", out user);
                form.TryGetValue("password", out password);
                if (user == null || !state.Accounts.TryGetValue(user, out account) || account.Password != password)
                {
                    user = null;
                }
            }
            else if (grantType == "refresh_token")
            {
                if (form.TryGetValue("refresh_token", out refreshToken) && refreshTokens.TryGetValue(refreshToken, out user))
                {
                    refreshTokens.Remove(refreshToken);
                }
            }
            else
            {
                Send(context, 400, JsonConvert.SerializeObject(new { error = "unsupported_grant_type" }));
                return;
            }

            if (user == null)
            {
                Send(context, 400, JsonConvert.SerializeObject(new { error = "invalid_grant" }));
                return;
            }

            string access = Guid.NewGuid().ToString("N"), refresh = Guid.NewGuid().ToString("N");
            accessTokens[access] = Tuple.Create(user, DateTime.UtcNow + tokenLifetime);
            refreshTokens[refresh] = user;
            Send(context, 200, JsonConvert.SerializeObject(new { access_token = access, token_type = "bearer", expires_in = (int)tokenLifetime.TotalSeconds, refresh_token = refresh }));
        }

        /// <summary>The account of a known, unexpired bearer token, else null.</summary>
        private Account Authorize(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"] ?? "";
            Tuple<string, DateTime> token;
            if (!header.StartsWith("Bearer ") || !accessTokens.TryGetValue(header.Substring(7), out token))
            {
                return null;
            }
            if (token.Item2 < DateTime.UtcNow)
            {
                accessTokens.Remove(header.Substring(7));
                return null;
            }
            return state.Accounts[token.Item1];
        }

        /// <summary>Matches the end of "METHOD /path", so the service may sit below any base path.</summary>
        private static bool Is(string route, string method, string pattern, out Match match)
        {
            match = Regex.Match(route, "^" + method + " .*/" + pattern + "$");
            return match.Success;
        }

        /// <summary>The participant number that ends with the digits of a short or full number.</summary>
        private ParticipantNumber Estimate(string number)
        {
            return Digits(number).Length == 0 ? null
                : state.Participants.SelectMany(p => p.Numbers).FirstOrDefault(n => Digits(n.Number).EndsWith(Digits(number)));
        }

        private static string Digits(string number)
        {
            return new string((number ?? "").Where(char.IsDigit).ToArray());
        }

        private static string Unescape(string value)
        {
            return Uri.UnescapeDataString(value.Replace('+', ' '));
        }

        private static T Read<T>(HttpListenerRequest request)
        {
            return JsonConvert.DeserializeObject<T>(new StreamReader(request.InputStream).ReadToEnd());
        }

        private static void Json(HttpListenerContext context, object value)
        {
            Send(context, 200, JsonConvert.SerializeObject(value));
        }

        private static void Send(HttpListenerContext context, int status, string json)
        {
            context.Response.StatusCode = status;
            if (json != null)
            {
                byte[] body = Encoding.UTF8.GetBytes(json);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            context.Response.Close();
        }
    }

    public static class Program
    {
        /// <summary>RestService.exe PORT STATE.json [ACCESS_TOKEN_SECONDS]</summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: RestService.exe PORT STATE.json [ACCESS_TOKEN_SECONDS]");
                return 2;
            }
            State state = JsonConvert.DeserializeObject<State>(File.ReadAllText(args[1]));
            RestServer server = new RestServer(state, TimeSpan.FromSeconds(args.Length > 2 ? int.Parse(args[2]) : 3600));
            server.Start(int.Parse(args[0]));
            Console.WriteLine("REST service stand-in on http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
