/*
 * Each web service command logs in afresh through WsLogin, then runs a short read-change-read
 * round against one area of the service. The first three arguments are URL, user and password, and
 * command-specific values start at index 3. Login takes two steps: LoginUnPw returns a session id
 * and a string, and both are passed on to Login. A failed login makes WsLogin return null, and the
 * command then exits with 1. After a change, most commands read the data again, so the output
 * shows what the service stored rather than what was sent.
 */
using System;
using System.IO;
using System.Linq;
using WS = TfJSONWebserviceClient;

namespace SoftphoneHost
{
    // The softphone's part for 004: log in to the web service, then call the component.
    // Every command takes <url> <user> <password> first, e.g. http://127.0.0.1:8090/jsonrpc anna geheim.
    static partial class Program
    {
        static WS.TfTeamSIP WsLogin(string[] args)
        {
            var client = new WS.TfTeamSIP();
            int sessionId;
            string s1;
            // Step one of the login; the session id and s1 are only set for the second step.
            int result = client.LoginUnPw(args[0], args[1], args[2], out sessionId, out s1);
            // The second step runs only when the first returned 0, and its result replaces the
            // first one.
            if (result == 0)
                result = client.Login(args[0], sessionId, s1, true);
            Console.WriteLine(result == 0 ? $"logged in, session {sessionId}" : $"login failed: {result}");
            return result == 0 ? client : null;
        }

        // ws-agent <url> <user> <password> [queue status]: agent info, redirect settings, queues
        static int WsAgent(string[] args)
        {
            var client = WsLogin(args);
            if (client == null) return 1;
            Console.WriteLine($"agent={client.GetAgentInfo().IsAgent}");
            var redirect = client.GetRedirectSettings();
            // BusyExtern is flipped on every run, so repeated runs alternate it;
            // VoicemailBusyExtern is always cleared.
            redirect.BusyExtern = !redirect.BusyExtern;
            redirect.VoicemailBusyExtern = false;
            client.SetRedirectSettings(redirect);
            // The settings are read again, so the line below prints the stored values.
            redirect = client.GetRedirectSettings();
            Console.WriteLine($"redirect busy extern={redirect.BusyExtern} unaccessible extern after {redirect.UnaccessibleSecondsExtern}s; redirect enabled={client.IsCallerRedirectEnabled()} voicemail={client.IsVoicemailAvailable()}");
            // The status given at index 3 (default 1) is set for queue 1, and the result is
            // followed by the status read for queue 2.
            foreach (var q in client.SetQueueStatus(new[] { 1 }, args.Length > 3 ? int.Parse(args[3]) : 1).Concat(client.GetQueueStatus(new[] { 2 })))
                Console.WriteLine($"queue {q.Id} {q.Bezeichnung}: status={q.AgentStatus} online={q.AgentsOnline} paused={q.AgentsPaused} offline={q.AgentsOffline} waiting={q.WaitingCallers}");
            return 0;
        }

        // ws-history <url> <user> <password>: call history, deletes the newest item
        static int WsHistory(string[] args)
        {
            var client = WsLogin(args);
            if (client == null) return 1;
            var items = client.GetAnruferHistory(0, 10, 0);
            foreach (var c in items)
                Console.WriteLine($"{c.Id} {DateTimeOffset.FromUnixTimeSeconds(c.Zeitpunkt):u} type={c.Type} {c.Nummer} {c.Name} {c.Dauer}s");
            if (items.Length > 0)
            {
                // Removes the first item of the returned page; the count shows how many of at most
                // ten are left.
                client.DeleteAnruferHistory(items[0].Id);
                Console.WriteLine($"deleted {items[0].Id}, {client.GetAnruferHistory(0, 10, 0).Length} left");
            }
            return 0;
        }

        // ws-voicemail <url> <user> <password> [queue]: voice messages; fetches, marks read and deletes the first
        static int WsVoicemail(string[] args)
        {
            var client = WsLogin(args);
            if (client == null) return 1;
            // Queue 0 is used when no queue argument is given.
            int queue = args.Length > 3 ? int.Parse(args[3]) : 0;
            var messages = client.GetVoicemessages(queue);
            foreach (var m in messages)
                Console.WriteLine($"{m.Id} {DateTimeOffset.FromUnixTimeSeconds(m.Zeitpunkt):u} {m.CallerID} {m.Duration}s queue={m.QueueID} {m.QueueName}");
            if (messages.Length > 0)
            {
                byte[] data;
                int size;
                client.GetVoiceMessageData(messages[0].Id, out data, out size);
                client.SetVoicemessageRead(messages[0].Id);
                client.DeleteVoiceMessage(messages[0].Id);
                // The first four bytes of the message data are shown as ASCII text next to the
                // reported size.
                Console.WriteLine($"message {messages[0].Id}: {size} bytes ({System.Text.Encoding.ASCII.GetString(data, 0, 4)}), read, deleted, {client.GetVoicemessages(queue).Length} left");
            }
            return 0;
        }

        // ws-phonebook <url> <user> <password> <firstname> <lastname> <number>: adds a private entry, finds it, deletes it
        static int WsPhonebook(string[] args)
        {
            var client = WsLogin(args);
            if (client == null) return 1;
            var item = new WS.TfOLEPhoneBookItem
            {
                Firstname = args[3], Lastname = args[4], DisplayAs = args[4] + ", " + args[3],
                Numbers = new[] { new WS.TfOLEPhoneNumber { Number = args[5], Type = 1, IsDefault = 1 } }
            };
            // The returned item replaces the local one, so its PhoneBookID is used for the delete
            // below.
            item = client.UpdatePhoneBookPrivate(item);
            Console.WriteLine($"added private entry {item.PhoneBookID}; private: " + string.Join(", ", client.ListPhoneBookPrivate().Select(e => e.DisplayAs)));
            Console.WriteLine("reverse search " + args[5] + ": " + string.Join(", ", client.ReverseSearchPhoneBookGlobal(args[5]).Select(e => e.PhoneBookID + " " + e.DisplayAs)));
            Console.WriteLine("global: " + string.Join(", ", client.ListPhoneBookGlobal(0, 10).Select(e => e.PhoneBookID + " " + e.DisplayAs)));
            // The search uses parameter 4 with the value "muster".
            Console.WriteLine("search 'muster': " + string.Join(", ", client.SearchPhoneBookGlobal(new[] { new WS.TfOLEPhoneBookSR { parameter = 4, wert = "muster" } }).Select(e => e.DisplayAs)));
            client.DeletePhoneBookPrivate(item.PhoneBookID);
            // The reverse search is repeated after the delete to show how many entries still match
            // the number.
            Console.WriteLine($"deleted {item.PhoneBookID}; reverse search {args[5]}: {client.ReverseSearchPhoneBookGlobal(args[5]).Length} found");
            return 0;
        }

        // ws-settings <url> <user> <password> [language]: settings, version, auth and call info
        static int WsSettings(string[] args)
        {
            var client = WsLogin(args);
            if (client == null) return 1;
            var settings = client.GetSettings();
            // Only entries with Key "language" change, to the argument or "en"; without such a key
            // the settings are saved as they were read.
            for (int i = 0; i < settings.Settings.Length; i++)
                if (settings.Settings[i].Key == "language")
                    settings.Settings[i].Value = args.Length > 3 ? args[3] : "en";
            // The saved settings the service returns replace the local copy and are what gets
            // printed.
            settings = client.SaveSettings(settings);
            foreach (var s in settings.Settings)
                Console.WriteLine($"setting {s.Key}={s.Value}{(s.Readonly ? " (read-only)" : "")}");
            Console.WriteLine($"{settings.Hotkeys.Length} hotkey(s), {settings.Connectors.Length} connector(s), {settings.Kurzwahlen.Length} speed dial(s), {settings.Awaymessages.Length} away message(s)");
            var version = client.GetVersion();
            var info = client.GetVersionInfo();
            var auth = client.GetAuthInfo();
            Console.WriteLine($"rpc version {version.RpcVersion}, {version.Version}; client {info.Version} at {info.DownloadLink}");
            Console.WriteLine($"sip {auth.SipUsername}@{auth.SipServer}, im {auth.ImUserName}@{auth.ImServer}, ws {auth.WsUrl}");
            // GetCallInfo is called with an empty string, and each returned call prints both
            // parties, call time and codec.
            foreach (var c in client.GetCallInfo(""))
                Console.WriteLine($"call {c.CallerA.Number} -> {c.CallerB.Number} ({c.CallerB.Name}) {c.Calltime}s {c.Codec}");
            return 0;
        }

        // ws-chatrooms <url> <user> <password> <room id> <name>: saves a chat room, lists, deletes it
        static int WsChatrooms(string[] args)
        {
            var client = WsLogin(args);
            if (client == null) return 1;
            // the softphone's data folder, where the component keeps its chat rooms
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Quarolin", "TeamSIP 2go"));
            // The room's Jid is its id plus "@conference.127.0.0.1", and the same id is used to
            // delete it below.
            client.SaveChatrooms(new[] { new WS.TfOLEChatroom { Id = args[3], Name = args[4], Jid = args[3] + "@conference.127.0.0.1", MaxUsers = 10 } });
            Console.WriteLine("rooms: " + string.Join(", ", client.GetChatrooms(new string[0]).Select(r => r.Id + " " + r.Name)));
            client.DeleteChatrooms(new[] { args[3] });
            Console.WriteLine($"deleted {args[3]}, {client.GetChatrooms(new string[0]).Length} left");
            return 0;
        }

        // ws-sms <url> <user> <password> <number> <text>
        static int WsSms(string[] args)
        {
            var client = WsLogin(args);
            if (client == null) return 1;
            // "sent" is printed once SendSMS returns without throwing; its result is not checked.
            client.SendSMS(args[3], args[4]);
            Console.WriteLine("sent");
            return 0;
        }
    }
}
