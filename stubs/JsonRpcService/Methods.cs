// Stands in for the web service's methods (see WebService.cs): the user's data, held in memory and
// changed by the calls; element types are the client's own DTOs.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using TfJSONWebserviceClient;
using CallInfo = TfJSONWebserviceClient.JSONRPC_GetCallInfoResponse.JSONRPC_GetCallInfoResponse_Result.JSONRPC_GetCallInfoResponse_Result_CallInfo;
using Caller = TfJSONWebserviceClient.JSONRPC_GetCallInfoResponse.JSONRPC_GetCallInfoResponse_Result.JSONRPC_GetCallInfoResponse_Result_CallInfo.JSONRPC_GetCallInfoResponse_Result_CallInfo_Caller;
using CallItem = TfJSONWebserviceClient.JSONRPC_GetCallHistoryResponse.JSONRPC_GetCallHistoryResponse_Result.JSONRPC_GetCallHistoryResponse_Result_CallItem;
using Entry = TfJSONWebserviceClient.JSONRPC_PhonebookResponse.JSONRPC_PhonebookResponse_Result.JSONRPC_PhonebookResponse_Result_PhoneBookEntry;
using Number = TfJSONWebserviceClient.JSONRPC_PhonebookResponse.JSONRPC_PhonebookResponse_Result.JSONRPC_PhonebookResponse_Result_PhoneBookEntry.JSONRPC_PhonebookResponse_Result_PhoneBookEntry_Number;
using QueueStatus = TfJSONWebserviceClient.JSONRPC_GetQueueStatusResponse.JSONRPC_GetQueueStatusResponse_Result.JSONRPC_GetQueueStatusResponse_Result_QueueStatus;
using Redirect = TfJSONWebserviceClient.JSONRPC_GetRedirectSettingsResponse.JSONRPC_GetRedirectSettings_Result;
using Settings = TfJSONWebserviceClient.JSONRPC_SettingsResponse.JSONRPC_SettingsResponse_Result;
using VoiceMessage = TfJSONWebserviceClient.JSONRPC_GetVoicemessagesResponse.JSONRPC_GetVoicemessagesResponse_Result.JSONRPC_GetVoicemessagesResponse_Result_Message;

namespace JsonRpcService
{
    public class Methods
    {
        // agent status of a queue: 0 offline, 1 online, 2 paused, 3 reworking
        private readonly string user;
        private readonly string rpcVersion;
        private readonly List<QueueStatus> queues = new List<QueueStatus>();
        private readonly Dictionary<int, DateTime> statusSince = new Dictionary<int, DateTime>();
        private readonly List<CallItem> callHistory = new List<CallItem>();
        private readonly List<VoiceMessage> voiceMessages = new List<VoiceMessage>();
        private readonly Dictionary<int, byte[]> voiceData = new Dictionary<int, byte[]>();
        private readonly List<Entry> phoneBookGlobal = new List<Entry>();
        private readonly List<Entry> phoneBookPrivate = new List<Entry>();
        private readonly List<CallInfo> activeCalls = new List<CallInfo>();
        private readonly DateTime callStart = DateTime.UtcNow;
        private Redirect[] redirect;
        private Settings settings;
        private int lastPrivateId;

        public string Url;
        public readonly List<string> SentSms = new List<string>();

        public Methods(string user, string rpcVersion)
        {
            this.user = user;
            this.rpcVersion = rpcVersion;
            long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;

            queues.Add(new QueueStatus { queue_id = 1, bezeichnung = "Support", agentsOnline = 2, agentsOffline = 1, waitingCallers = 3, activeCalls = 2, totalCalls = 41, totalCallsSeconds = 5120 });
            queues.Add(new QueueStatus { queue_id = 2, bezeichnung = "Vertrieb", agentsOnline = 1, agentsPaused = 1, waitingCallers = 0, activeCalls = 1, totalCalls = 17, totalCallsSeconds = 2300 });
            queues.ForEach(q => { q.agentsOffline++; statusSince[q.queue_id] = DateTime.UtcNow; });

            callHistory.Add(new CallItem { anruferHistoryID = 1, name = "Erika Mustermann", nummer = "+4930123456", status = 1, datum = now - 3600000L, duration = 125 });
            callHistory.Add(new CallItem { anruferHistoryID = 2, name = "Max Muster", nummer = "+498912345", status = 2, datum = now - 7200000L, duration = 0 });
            callHistory.Add(new CallItem { anruferHistoryID = 3, name = "Hans Meier", nummer = "+4940987654", status = 3, datum = now - 30L * 3600000L, duration = 61, privatecall = true });

            AddVoiceMessage(1, 0, "Erika Mustermann", "+4930123456", now - 600000L, 14);
            AddVoiceMessage(2, 0, "Max Muster", "+498912345", now - 5400000L, 32);
            AddVoiceMessage(3, 1, "Hans Meier", "+4940987654", now - 86400000L, 8);

            phoneBookGlobal.Add(NewEntry(1001, "Erika", "Mustermann", "Muster AG", "Berlin", "+4930123456"));
            phoneBookGlobal.Add(NewEntry(1002, "Max", "Muster", "Beispiel GmbH", "München", "+498912345"));
            phoneBookGlobal.Add(NewEntry(1003, "Hans", "Meier", "Meier & Söhne", "Hamburg", "+4940987654"));
            phoneBookPrivate.Add(NewEntry(++lastPrivateId, "Anna", "Schmidt", "", "Köln", "+4922155555"));

            activeCalls.Add(new CallInfo
            {
                callerA = new Caller { number = "201", name = user, channel = "SIP/201-00000001", queue = "" },
                callerB = new Caller { number = "+4930123456", name = "Erika Mustermann", channel = "SIP/trunk-00000002", queue = "Support" },
                linestatus = 1, callDirection = 1, codec = "G722", sipUsername = user
            });

            redirect = new[]
            {
                new Redirect { intern = true, action = 1, mode = 0, unaccessibleSeconds = 20, actionBelegt = 0, redirectSip = "", redirectSipBelegt = "", mobileNumber = "" },
                new Redirect { intern = false, action = 1, mode = 0, unaccessibleSeconds = 30, actionBelegt = 1, redirectSip = "", redirectSipBelegt = "", mobileNumber = "" }
            };

            settings = new Settings
            {
                listSettings = new[]
                {
                    new Settings.JSONRPC_SettingsResponse_Result_Setting { key_name = "language", value = "de" },
                    new Settings.JSONRPC_SettingsResponse_Result_Setting { key_name = "provisioningServer", value = "127.0.0.1", pflicht = true }
                },
                listHotkeys = new[] { new Settings.JSONRPC_SettingsResponse_Result_Hotkey { actionCode = 1, value = "Ctrl+F9" } },
                listKonnektoren = new[] { new Settings.JSONRPC_SettingsResponse_Result_Konnektor { progID = "Quarolin.TeamserverGlobal", status = 1, pflicht = true } },
                listKurzwahlen = new[] { new Settings.JSONRPC_SettingsResponse_Result_Kurzwahl { button_id = 1, caption = "Zentrale", phonenumber = "100", intern = true } },
                listMsgs = new[] { new Settings.JSONRPC_SettingsResponse_Result_AwayMessage { id = 1, name = "Mittag", msgText = "Bin zu Tisch" } }
            };
        }

        /// <summary>Runs a method; false if there is none of that name.</summary>
        public bool Call(string method, JToken p, out object result)
        {
            result = null;
            switch (method)
            {
                case "getVersion":
                    result = new { rpcVersion = rpcVersion, version = "stand-in " + typeof(Methods).Assembly.GetName().Version };
                    break;
                case "getVersionInfo":
                    result = new { teamCenterVersion = "3.0.0", teamCenterDownloadLink = Url + "/download" };
                    break;
                case "getAuthInfo":
                    result = new { context = "default", displayName = user, wsUrl = Url, sipServer = "127.0.0.1", sipUserName = user, sipPassword = user.GetHashCode().ToString("x8"), imServer = "127.0.0.1", imUserName = user };
                    break;
                case "getAgentInfo":
                    result = new { agent = queues.Count > 0 };
                    break;
                case "getRedirectSettings":
                    result = redirect;
                    break;
                case "setRedirectSettings":
                    Redirect[] set = p["settings"].ToObject<Redirect[]>();
                    redirect = new[] { set.Single(r => r.intern), set.Single(r => !r.intern) };
                    break;
                case "isCallerRedirectEnabled":
                    result = redirect.Any(r => r.action == 2 || r.actionBelegt == 2 || r.mobileStatus);
                    break;
                case "isVoicemailAvailable":
                    result = redirect.Any(r => r.action == 1 || r.actionBelegt == 1);
                    break;
                case "getQueueStatus":
                    result = new { queueStatus = Queues(p["queueIds"].ToObject<int[]>()) };
                    break;
                case "setQueueStatus":
                    result = new { queueStatus = SetQueueStatus(p["param"]["queueIDs"].ToObject<int[]>(), (int)p["param"]["status"]) };
                    break;
                case "getCallHistory":
                    result = new { callItems = CallHistory((int)p["filter"]["type"], (int)p["filter"]["numItems"], (int)p["filter"]["hours"]) };
                    break;
                case "setCallHistoryInvisible":
                    Remove(callHistory, c => c.anruferHistoryID == (int)p["callHistorieId"], "call history item");
                    break;
                case "getVoiceMessages":
                    result = new { messages = voiceMessages.Where(m => m.queue_id == (int)p["queueId"]).ToArray() };
                    break;
                case "getVoiceMessageData":
                    result = new { content = Convert.ToBase64String(voiceData[Find(voiceMessages, m => m.id == (int)p["voiceMessageID"], "voice message").id]) };
                    break;
                case "setVoiceMessageRead":
                    Find(voiceMessages, m => m.id == (int)p["voiceMessageID"], "voice message").new_ = !(bool)p["read"];
                    break;
                case "deleteVoiceMessage":
                    Remove(voiceMessages, m => m.id == (int)p["voiceMessageID"], "voice message");
                    break;
                case "sendSMS":
                    string recipient = (string)p["sms"]["recipientNumber"];
                    if (Digits(recipient).Length == 0)
                    {
                        throw new ArgumentException("No recipient number");
                    }
                    SentSms.Add(recipient + ": " + (string)p["sms"]["text"]);
                    Console.WriteLine("SMS to " + SentSms.Last());
                    break;
                case "listPhoneBookPrivate":
                    result = new { phoneBookEntries = phoneBookPrivate };
                    break;
                case "updatePhoneBookPrivate":
                    result = new { phoneBookEntry = UpdatePhoneBookPrivate(p["phoneBookEntry"].ToObject<Entry>()) };
                    break;
                case "deletePhoneBookPrivate":
                    Remove(phoneBookPrivate, e => e.phonebookId == (int)p["phoneBookEntry"]["phonebookId"], "phone book entry");
                    break;
                case "listPhoneBookGlobal":
                    result = new { phoneBookEntries = phoneBookGlobal.Skip((int)p["startIndex"]).Take((int)p["chunkSize"]) };
                    break;
                case "searchPhoneBookGlobal":
                    result = new { phoneBookEntries = SearchPhoneBookGlobal(p) };
                    break;
                case "reverseSearchPhoneBook":
                    result = ReverseSearch((int)p["filter"]["phonebookType"], Digits((string)p["filter"]["number"]));
                    break;
                case "getSettings":
                    result = settings;
                    break;
                case "saveSettings":
                    SaveSettings(p["settings"].ToObject<Settings>());
                    result = (bool)p["loadSettingsAfterSaving"] ? settings : null;
                    break;
                case "getCallInfo":
                    string tnr = Digits((string)p["tnrNumber"]);
                    result = new { callInfos = activeCalls.Where(c => tnr.Length == 0 || Digits(c.callerA.number) == tnr || Digits(c.callerB.number) == tnr).Select(CallTime) };
                    break;
                default:
                    return false;
            }
            return true;
        }

        private IEnumerable<QueueStatus> Queues(int[] ids)
        {
            foreach (QueueStatus q in queues.Where(q => ids == null || ids.Length == 0 || ids.Contains(q.queue_id)))
            {
                q.statusTimeSeconds = (int)(DateTime.UtcNow - statusSince[q.queue_id]).TotalSeconds;
                yield return q;
            }
        }

        private QueueStatus[] SetQueueStatus(int[] ids, int status)
        {
            QueueStatus[] changed = Queues(ids).ToArray();
            if (changed.Length == 0 || status < 0 || status > 3)
            {
                throw new ArgumentException("Unknown queue or status");
            }
            foreach (QueueStatus q in changed)
            {
                // the user is one of the agents counted: move him from the old count to the new one
                Count(q, q.agentStatus, -1);
                Count(q, status, 1);
                q.agentStatus = status;
                q.statusTimeSeconds = 0;
                statusSince[q.queue_id] = DateTime.UtcNow;
            }
            return changed;
        }

        private static void Count(QueueStatus q, int status, int delta)
        {
            switch (status)
            {
                case 0: q.agentsOffline += delta; break;
                case 1: q.agentsOnline += delta; break;
                case 2: q.agentsPaused += delta; break;
                case 3: q.agentsReworking += delta; break;
            }
        }

        // type 0: all; numItems and hours 0: no limit; newest first
        private CallItem[] CallHistory(int type, int numItems, int hours)
        {
            long since = hours > 0 ? (long)(DateTime.UtcNow.AddHours(-hours) - new DateTime(1970, 1, 1)).TotalMilliseconds : 0;
            IEnumerable<CallItem> items = callHistory.Where(c => (type == 0 || c.status == type) && c.datum >= since).OrderByDescending(c => c.datum);
            return (numItems > 0 ? items.Take(numItems) : items).ToArray();
        }

        private void AddVoiceMessage(int id, int queueId, string name, string number, long origtime, int seconds)
        {
            voiceMessages.Add(new VoiceMessage
            {
                id = id, msgnum = id - 1, callername = name, callernum = number, callerid = "\"" + name + "\" <" + number + ">",
                origtime = origtime, duration = seconds, queue_id = queueId, queue_name = queueId == 0 ? "" : queues.First(q => q.queue_id == queueId).bezeichnung, new_ = true
            });
            voiceData[id] = Wave(seconds);
        }

        // 8 kHz 8 bit mono PCM silence of the given length
        private static byte[] Wave(int seconds)
        {
            int size = seconds * 8000;
            List<byte> wav = new List<byte>();
            Action<string> text = s => wav.AddRange(System.Text.Encoding.ASCII.GetBytes(s));
            Action<int, int> number = (v, n) => wav.AddRange(BitConverter.GetBytes(v).Take(n));
            text("RIFF"); number(36 + size, 4); text("WAVEfmt "); number(16, 4); number(1, 2); number(1, 2);
            number(8000, 4); number(8000, 4); number(1, 2); number(8, 2); text("data"); number(size, 4);
            wav.AddRange(Enumerable.Repeat((byte)128, size));
            return wav.ToArray();
        }

        private static Entry NewEntry(int id, string firstname, string lastname, string company, string city, string number)
        {
            return new Entry
            {
                phonebookId = id, customerId = 0, bereichId = 0, firstname = firstname, lastname = lastname, displayAs = lastname + ", " + firstname,
                company = company, city = city, address1 = "", address2 = "", postalCode = "", notes = "", email = (firstname + "." + lastname + "@example.org").ToLower(), imcontact = "",
                numbers = new[] { new Number { type = 1, number = number, unknownTypeString = "", isdefault = true } }
            };
        }

        // id 0 adds an entry, another id replaces that entry
        private Entry UpdatePhoneBookPrivate(Entry entry)
        {
            if (entry.phonebookId.GetValueOrDefault() == 0)
            {
                entry.phonebookId = ++lastPrivateId;
                phoneBookPrivate.Add(entry);
            }
            else
            {
                phoneBookPrivate[phoneBookPrivate.IndexOf(Find(phoneBookPrivate, e => e.phonebookId == entry.phonebookId, "phone book entry"))] = entry;
            }
            return entry;
        }

        // searchValue searches every field (the client's parameter 4); otherwise each search
        // parameter must match its field: 0 first name, 1 last name, 2 company, 3 city, 5 number
        private Entry[] SearchPhoneBookGlobal(JToken p)
        {
            string all = (string)p["searchValue"];
            Func<Entry, int, string> field = (e, parameter) =>
                parameter == 0 ? e.firstname : parameter == 1 ? e.lastname : parameter == 2 ? e.company : parameter == 3 ? e.city
                : parameter == 5 ? string.Join(" ", e.numbers.Select(n => n.number))
                : string.Join(" ", e.firstname, e.lastname, e.displayAs, e.company, e.city, e.email, string.Join(" ", e.numbers.Select(n => n.number)));
            Func<string, string, bool> contains = (text, value) => (text ?? "").IndexOf(value ?? "", StringComparison.OrdinalIgnoreCase) >= 0;
            return phoneBookGlobal.Where(e => contains(field(e, 4), all)
                    && p["searchParams"].All(s => contains(field(e, (int)s["searchParameter"]), (string)s["searchValue"])))
                .Take((int)p["maxResultSize"]).ToArray();
        }

        // phonebookType 0: global, 1: private, 2: both
        private Entry[] ReverseSearch(int phonebookType, string digits)
        {
            IEnumerable<Entry> entries = phonebookType == 0 ? phoneBookGlobal : phonebookType == 1 ? phoneBookPrivate : phoneBookPrivate.Concat(phoneBookGlobal);
            return entries.Where(e => digits.Length > 0 && e.numbers.Any(n => Digits(n.number) == digits)).ToArray();
        }

        // read-only (pflicht) entries stay as they are; the others are taken from the request
        private void SaveSettings(Settings changed)
        {
            settings.listSettings = Merge(settings.listSettings, changed.listSettings, s => s.pflicht, s => s.key_name);
            settings.listHotkeys = Merge(settings.listHotkeys, changed.listHotkeys, h => h.pflicht, h => h.actionCode);
            settings.listKonnektoren = Merge(settings.listKonnektoren, changed.listKonnektoren, k => k.pflicht, k => k.progID);
            settings.listKurzwahlen = Merge(settings.listKurzwahlen, changed.listKurzwahlen, k => k.pflicht, k => k.button_id);
            settings.listMsgs = changed.listMsgs ?? settings.listMsgs;
        }

        private static T[] Merge<T, K>(T[] current, T[] changed, Func<T, bool> pflicht, Func<T, K> key)
        {
            T[] kept = current.Where(pflicht).ToArray();
            return kept.Concat((changed ?? new T[0]).Where(c => !kept.Any(k => Equals(key(k), key(c))))).ToArray();
        }

        private CallInfo CallTime(CallInfo call)
        {
            call.callTimeSeconds = (int)(DateTime.UtcNow - callStart).TotalSeconds;
            return call;
        }

        private static T Find<T>(List<T> list, Func<T, bool> match, string what)
        {
            T item = list.FirstOrDefault(match);
            if (item == null)
            {
                throw new KeyNotFoundException("No such " + what);
            }
            return item;
        }

        private static void Remove<T>(List<T> list, Func<T, bool> match, string what)
        {
            list.Remove(Find(list, match, what));
        }

        private static string Digits(string number)
        {
            return new string((number ?? "").Where(char.IsDigit).ToArray());
        }
    }
}
