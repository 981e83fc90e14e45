using System;
using System.IO;
using System.Threading;

namespace SoftphoneHost
{
    static partial class Program
    {
        // messenger <server> <username> <password> [contact1] [contact2]
        // Does the phone's part with MessengerAdapter.TfTeamSIP: prints its events, starts or finds
        // XMPPService, logs in, sets the presence, adds two contacts, reads the roster, sends a
        // message to the own JID, logs out and disconnects (the service ends after its last client). Start XMPPService first under Mono (see README).
        static int Messenger(string[] args)
        {
            string jid = args[1] + "@" + args[0];
            var received = new AutoResetEvent(false);
            var adapter = new MessengerAdapter.TfTeamSIP();
            adapter.OnConnected += j => { Console.WriteLine("OnConnected " + j); received.Set(); };
            adapter.OnConnectionFailed += reason => { Console.WriteLine("OnConnectionFailed " + reason); received.Set(); };
            adapter.OnDisconnected += (reason, code) => Console.WriteLine("OnDisconnected " + reason + " " + code);
            adapter.OnPresenceNotification += (from, message, state, source, onPhone) => Console.WriteLine($"OnPresenceNotification {from} '{message}' state={state} source={source} onPhone={onPhone}");
            adapter.OnSubscriptionRequest += (from, message) => Console.WriteLine("OnSubscriptionRequest " + from + " " + message);
            adapter.OnTextMessage += (id, from, text, subject, sent, sibling) => { Console.WriteLine($"OnTextMessage {id} from {from}: {text} ({sent})"); received.Set(); };
            adapter.OnFileMessage += (id, from, path, name, size, sent, sibling) => Console.WriteLine("OnFileMessage " + name);
            adapter.OnHealthStatus += (reason, error, type, code) => Console.WriteLine("OnHealthStatus " + reason);
            adapter.OnSetting += (key, value) => Console.WriteLine("OnSetting " + key + "=" + value);
            adapter.OnDial += number => Console.WriteLine("OnDial " + number);

            Console.WriteLine("Start: " + adapter.Start());
            adapter.Login(args[0], args[1], args[2], 5222, Path.GetTempPath());
            if (!received.WaitOne(10000))
                return 1;
            adapter.SetPresence(jid, 2, "in a meeting", 1, 0);
            adapter.AddToRoster(args.Length > 3 ? args[3] : "abcdemary@" + args[0], "Mary");
            adapter.AddToRoster(args.Length > 4 ? args[4] : "abcdepaul@" + args[0], "Paul");
            Console.WriteLine("GetRoster: " + adapter.GetRoster());
            adapter.SendTextMessage(jid, "hello me", "");
            bool echoed = received.WaitOne(10000);
            Console.WriteLine("Ping Messenger: " + adapter.Ping("Messenger", "Phone"));
            adapter.Logout();
            Thread.Sleep(500);
            adapter.Disconnect();
            return echoed ? 0 : 1;
        }
    }
}
