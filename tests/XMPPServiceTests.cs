/*
 * Runs XMPPService.exe as a child process and drives it over WCF net.tcp as one or more clients.
 * Service starts the process with its own HOME. It then polls the port the process writes into
 * Mono's file-backed registry under that HOME, and it kills the process and deletes the folder on
 * disposal. Client registers under a name, sends JSON messages and gets the raw reply. Callbacks
 * from the service are queued in a locked list that Next waits on by type. The tests log in
 * against example.test and check messaging, roster, presence, relaying between named clients,
 * refusal of unnamed callers and shutdown after the last disconnect.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using JsonIpc;
using JsonIpc.Callbacks;
using JsonIpc.PhoneMessages;
using NamedPipeServiceLibrary;
using Newtonsoft.Json;
using TeamSIPHelper;
using Xunit;

namespace Tests
{
    public class XMPPServiceTests
    {
        public const string Me = "abcdejohn@example.test";

        /// <summary>
        /// XMPPService.exe as a child process with a HOME of its own, so its registry is its own.
        /// </summary>
        public sealed class Service : IDisposable
        {
            /// <summary>
            /// A fresh folder per Service, so each process starts with an empty registry and no
            /// port left over from another run.
            /// </summary>
            public readonly string Home = Path.Combine(Path.GetTempPath(), "xmppservice-" + Guid.NewGuid().ToString("N"));
            public readonly Process Process;

            public Service()
            {
                // the build's Mono launcher, so the process is named XMPPService as 006 looks for it
                string folder = AppDomain.CurrentDomain.BaseDirectory;
                // Runs the launcher with the quoted .exe path as its only argument, so paths with
                // spaces stay whole.
                var start = new ProcessStartInfo(Path.Combine(folder, "XMPPService"), "\"" + Path.Combine(folder, "XMPPService.exe") + "\"") { UseShellExecute = false };
                start.EnvironmentVariables["HOME"] = Home;
                Process = Process.Start(start);
                // Polls for up to 200 × 100 ms = 20 s. If no port appears, the constructor still
                // returns, and the later Connect fails instead.
                for (int i = 0; i < 200 && Port() <= 0; i++)
                    Thread.Sleep(100);
            }

            public int Port()
            {
                try
                {
                    // Reads the port straight from the registry's values.xml, since the child
                    // process owns that registry. A missing file or directory throws an
                    // IOException subtype and gives -1; an unmatched file gives -1 too.
                    Match m = Regex.Match(File.ReadAllText(Path.Combine(Home, ".mono/registry/CurrentUser/software/quarolin/teamsip 2go/values.xml")), "XmppServicePort\"\\s+type=\"int\">(-?\\d+)<");
                    return m.Success ? int.Parse(m.Groups[1].Value) : -1;
                }
                catch (IOException)
                {
                    return -1;
                }
            }

            public Client Connect(string name) => new Client(Port(), name);

            public void Dispose()
            {
                // Kill only when the process is still running; the shutdown test may already have
                // ended it.
                if (!Process.HasExited)
                    Process.Kill();
                // Recursive delete, which also removes the child's registry files.
                Directory.Delete(Home, true);
            }
        }

        /// <summary>
        /// A client of the service registered under a name (none for null), keeping its callbacks.
        /// </summary>
        [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
        public sealed class Client : INamedPipeBindingCallbackService, IDisposable
        {
            /// <summary>
            /// Filled on WCF threads and drained by Next; every access holds the lock on this list.
            /// </summary>
            private readonly List<JsonMessage> callbacks = new List<JsonMessage>();
            public readonly INamedPipeBindingService Proxy;

            public Client(int port, string name)
            {
                // The channel is duplex, with this object as the callback target, so Message
                // receives whatever the service pushes to this client.
                Proxy = new DuplexChannelFactory<INamedPipeBindingService>(this, new NetTcpBinding(SecurityMode.None),
                    new EndpointAddress($"net.tcp://127.0.0.1:{port}/XMPPService/NamedPipeBindingService")).CreateChannel();
                // A null name skips registration; this is how the test builds a caller the service
                // doesn't know.
                if (name != null)
                    Proxy.Connect(name);
            }

            public void Message(CommunicationUnit composite)
            {
                lock (callbacks)
                {
                    // PulseAll wakes every waiting Next, since a waiter can't tell which type
                    // arrived until it checks.
                    callbacks.Add(JsonMessage.Deserialize(composite.Message));
                    Monitor.PulseAll(callbacks);
                }
            }

            /// <summary>
            /// Returns the service's reply as raw JSON, or null, which the tests compare directly.
            /// </summary>
            public string Send(JsonMessage message) => Proxy.Message(new CommunicationUnit { Message = message.Serialize() });

            /// <summary>
            /// The cast throws InvalidCastException when the reply deserializes to another message
            /// type.
            /// </summary>
            public T Send<T>(JsonMessage message) where T : JsonMessage => (T)JsonMessage.Deserialize(Send(message));

            /// <summary>
            /// The first callback of type T, waited for up to 10 s.
            /// </summary>
            public T Next<T>() where T : JsonMessage
            {
                lock (callbacks)
                {
                    // The deadline is fixed once, so repeated wake-ups for other types don't
                    // extend the 10 s. Monitor.Wait releases the lock while waiting and returns
                    // false on timeout, which ends the loop.
                    DateTime end = DateTime.Now.AddSeconds(10);
                    // The remaining time is clamped to zero because Monitor.Wait throws on
                    // negative spans other than -1 ms.
                    while (!callbacks.OfType<T>().Any() && Monitor.Wait(callbacks, end - DateTime.Now > TimeSpan.Zero ? end - DateTime.Now : TimeSpan.Zero)) { }
                    // Only the first callback of type T is removed; callbacks of other types stay
                    // queued for later Next calls.
                    T found = callbacks.OfType<T>().FirstOrDefault() ?? throw new TimeoutException(typeof(T).Name);
                    callbacks.Remove(found);
                    return found;
                }
            }

            /// <summary>
            /// Abort closes the channel without the graceful shutdown of Close and doesn't throw on
            /// a faulted channel.
            /// </summary>
            public void Dispose() => ((IClientChannel)Proxy).Abort();
        }

        static void Login(Client client)
        {
            // Connect is expected to reply null. The Jid in the callback is the user name joined
            // to the server, which equals Me.
            Assert.Null(client.Send(new JsonMessage_Connect { Server = "example.test", Username = "abcdejohn", Password = "secret", Port = 5222, WorkingFolder = Path.GetTempPath() }));
            Assert.Equal(Me, client.Next<JsonMessage_OnConnected>().Jid);
        }

        [Fact]
        public void LoginCallsBackConnectedAndQueriesMessages()
        {
            using (var service = new Service())
            using (var client = service.Connect("Messenger"))
            {
                Login(client);
                // From a LastQueryTime of 0, the reply is an integer that must be positive.
                Assert.True(client.Send<JsonMessage_Integer>(new JsonMessage_QueryMessages { LastQueryTime = 0 }).Value > 0);
            }
        }

        [Fact]
        public void RosterAddThenGetListsTheContact()
        {
            using (var service = new Service())
            using (var client = service.Connect("Messenger"))
            {
                Login(client);
                client.Send(new JsonMessage_AddToRoster { Jid = "abcdemary@example.test", Name = "Mary" });
                // GetRoster replies with a JSON list of bare Jids, not a typed message.
                Assert.Equal(new[] { "abcdemary@example.test" }, JsonConvert.DeserializeObject<List<string>>(client.Send(new JsonMessage_GetRoster())));
            }
        }

        [Fact]
        public void PresenceSetIsNotifiedAndAnswered()
        {
            using (var service = new Service())
            using (var client = service.Connect("Messenger"))
            {
                Login(client);
                client.Send(new JsonMessage_SetPEPStatus { State = PresenceDefines.PEP_STATE_AWAY, Message = "lunch", Source = (int)PresenceHelper.StateSource.Manually });
                // The presence change comes back as a callback for our own Jid, and the stored
                // state is then readable through a query.
                var notification = client.Next<JsonMessage_OnPresenceNotification>();
                Assert.Equal(Me, notification.From);
                Assert.Equal(PresenceDefines.PEP_STATE_AWAY, notification.State);
                Assert.Equal("lunch", client.Send<JsonMessage_GetPresenceInfo_Result>(new JsonMessage_GetPresenceInfo { Jid = Me }).StateMessage);
            }
        }

        [Fact]
        public void MessageToSelfComesBackStoredAndReceipted()
        {
            using (var service = new Service())
            using (var client = service.Connect("Messenger"))
            {
                Login(client);
                // Sending to our own Jid makes the service deliver the text back to this client as
                // a callback.
                var sent = client.Send<JsonMessage_SendTextMessage_Result>(new JsonMessage_SendTextMessage { Recipient = Me, Text = "hello", Subject = "", Secure = true });
                Assert.True(sent.RetVal);
                Assert.Equal("hello", client.Next<JsonMessage_OnTextMessage>().Text);
                var receipt = client.Next<JsonMessage_OnDeliveryReceipt>();
                Assert.Equal(sent.MessageId, receipt.MessageId);
                // the receipt's time is set only on a message that was stored
                Assert.NotEqual(DateTime.MinValue, receipt.Timestamp);
            }
        }

        [Fact]
        public void RelaysToANamedClientAndAnswersNullForAnUnknownOne()
        {
            using (var service = new Service())
            using (var phone = service.Connect("Phone"))
            using (var messenger = service.Connect("Messenger"))
            {
                var chat = new CommunicationUnit { Message = new JsonMessage_Chat { OtherParty = Me, Message = "hi" }.Serialize() };
                // Relaying to a registered name replies with an empty string and delivers the
                // message as a callback to the named client; an unknown name replies null.
                Assert.Equal(string.Empty, phone.Proxy.MessageToSomeone(chat, "Messenger"));
                Assert.Equal("hi", messenger.Next<JsonMessage_Chat>().Message);
                Assert.Null(phone.Proxy.MessageToSomeone(chat, "Nobody"));
            }
        }

        // The phone and the messenger connect at once, as both do when the service starts; each
        // presence change of a burst is broadcast to both and reaches both.
        [Fact]
        public void BurstOfBroadcastsReachesTwoClientsConnectedAtOnce()
        {
            using (var service = new Service())
            {
                // Both connects run on pool threads at the same time to reproduce two clients
                // registering together.
                var connecting = new[] { "Phone", "Messenger" }.Select(name => Task.Run(() => service.Connect(name))).ToArray();
                using (var phone = connecting[0].Result)
                using (var messenger = connecting[1].Result)
                {
                    Login(messenger);
                    var burst = Enumerable.Range(1, 30).Select(i => "burst-" + i).ToList();
                    foreach (string text in burst)
                        messenger.Send(new JsonMessage_SetPEPStatus { State = PresenceDefines.PEP_STATE_AWAY, Message = text, Source = (int)PresenceHelper.StateSource.Manually });
                    foreach (var client in new[] { phone, messenger })
                        Assert.Equal(burst.OrderBy(text => text), burst.Select(_ => client.Next<JsonMessage_OnPresenceNotification>().Message).OrderBy(text => text));
                }
            }
        }

        [Fact]
        public void UnregisteredCallerIsNotServed()
        {
            using (var service = new Service())
            using (var messenger = service.Connect("Messenger"))
            using (var stranger = service.Connect(null))
            {
                Assert.NotNull(messenger.Send(new JsonMessage_Ping()));
                // An unregistered client gets null for a Ping, and its relay to a registered name
                // also returns null.
                Assert.Null(stranger.Send(new JsonMessage_Ping()));
                Assert.Null(stranger.Proxy.MessageToSomeone(new CommunicationUnit { Message = new JsonMessage_Ping().Serialize() }, "Messenger"));
            }
        }

        [Fact]
        public void LastDisconnectWritesPortZeroAndEndsTheService()
        {
            using (var service = new Service())
            using (var phone = service.Connect("Phone"))
            using (var messenger = service.Connect("Messenger"))
            {
                phone.Proxy.Disconnect("Phone");
                // After one of two clients disconnects, the process must still be running one
                // second later.
                Assert.False(service.Process.WaitForExit(1000));
                messenger.Proxy.Disconnect("Messenger");
                // The last disconnect must end the process within 10 s, leaving port 0 in the
                // registry for Port to read.
                Assert.True(service.Process.WaitForExit(10000));
                Assert.Equal(0, service.Port());
            }
        }
    }
}
