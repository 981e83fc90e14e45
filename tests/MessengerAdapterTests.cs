/*
 * Runs the phone-side messenger adapter against a live XMPP service taken from XMPPServiceTests.
 * The Phone fixture is created once for the whole class. It writes the service's port into the
 * registry, turns the adapter's events into strings in a locked list, then starts the adapter,
 * logs in and waits for OnConnected. Each test triggers an action and waits for its event through
 * Next. Next consumes the event it finds, so a second wait for the same text needs a second event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MessengerAdapter;
using TeamSIPUtilities;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The phone's adapter against the real XMPPService, started first (Mono shares no named
    /// events between processes) and found by the adapter's "already running" path.
    /// </summary>
    public class MessengerAdapterTests : IClassFixture<MessengerAdapterTests.Phone>
    {
        /// <summary>
        /// The logged-in account's own bare JID, so that messages and presence sent by these tests
        /// come back to the same adapter.
        /// </summary>
        const string Me = XMPPServiceTests.Me;

        public sealed class Phone : IDisposable
        {
            public readonly XMPPServiceTests.Service Service = new XMPPServiceTests.Service();
            public readonly TfTeamSIP Adapter = new TfTeamSIP();
            public readonly bool Started, Connected;
            private readonly List<string> events = new List<string>();

            public Phone()
            {
                // Written before Start and Login, so the adapter looks for the service on the
                // fixture's port.
                RegistryUtils.SetRegistryValue("Software\\Quarolin\\TeamSIP 2go\\", "XmppServicePort", Service.Port());
                // Each handler reduces its event to a fixed text format. Tests build the same text
                // and wait for it, so a format change here must be matched in the assertions.
                Adapter.OnConnected += jid => Add("OnConnected " + jid);
                Adapter.OnPresenceNotification += (from, message, state, source, onPhone) => Add($"OnPresenceNotification {from} {message} {state}");
                Adapter.OnTextMessage += (id, otherParty, text, subject, senttime, sibling) => Add($"OnTextMessage {otherParty} {text}");
                // Started and Connected are only stored here; LoginFiresOnConnected asserts them.
                Started = Adapter.Start();
                Adapter.Login("example.test", "abcdejohn", "secret", 5222, Path.GetTempPath());
                // Waits up to 10 s for the login to raise OnConnected with the account's bare JID.
                Connected = Next("OnConnected " + Me) != null;
            }

            private void Add(string e)
            {
                // PulseAll wakes every waiting Next, and each one rechecks the list for its own
                // expected text.
                lock (events)
                {
                    events.Add(e);
                    Monitor.PulseAll(events);
                }
            }

            /// <summary>
            /// The first event that is <paramref name="expected"/>, waited for up to 10 s; null if none came.
            /// </summary>
            public string Next(string expected)
            {
                lock (events)
                {
                    DateTime end = DateTime.Now.AddSeconds(10);
                    // Each wait is bounded by the time left until the deadline. The loop stops
                    // once the text is in the list or the deadline has passed, and an early
                    // wake-up simply loops again.
                    while (!events.Contains(expected) && end > DateTime.Now)
                        Monitor.Wait(events, end - DateTime.Now);
                    // Remove takes out only the first equal entry, so two identical events are
                    // consumed one per call.
                    return events.Remove(expected) ? expected : null;
                }
            }

            public void Dispose()
            {
                // The adapter logs out before the service it talks to is disposed.
                Adapter.Logout();
                Service.Dispose();
            }
        }

        private readonly Phone phone;

        public MessengerAdapterTests(Phone phone)
        {
            this.phone = phone;
        }

        [Fact]
        public void LoginFiresOnConnected()
        {
            Assert.True(phone.Started);
            Assert.True(phone.Connected);
        }

        [Fact]
        public void RosterAddThenGetListsTheContact()
        {
            phone.Adapter.AddToRoster("abcdemary@example.test", "Mary");
            Assert.Contains("abcdemary@example.test", phone.Adapter.GetRoster().Split(','));
        }

        [Fact]
        public void MessageToSelfRaisesOnTextMessage()
        {
            // A message to one's own JID comes back as an incoming text message with the same
            // text.
            phone.Adapter.SendTextMessage(Me, "hello me", "");
            Assert.NotNull(phone.Next("OnTextMessage " + Me + " hello me"));
        }

        [Fact]
        public void PresenceSetThenGetRaisesOnPresenceNotification()
        {
            phone.Adapter.SetPresence(Me, 3, "busy", 1, 0);
            // The second argument, 3, reappears as the state and "busy" as the message in the
            // notification text.
            Assert.NotNull(phone.Next("OnPresenceNotification " + Me + " busy 3"));
            phone.Adapter.GetPresence(Me);
            // The first notification was consumed by Next, so this wait needs a fresh one raised
            // by GetPresence.
            Assert.NotNull(phone.Next("OnPresenceNotification " + Me + " busy 3"));
        }

        [Fact]
        public void RelayToAbsentMessengerDoesNotThrow()
        {
            phone.Adapter.Chat(Me, "John", "hi");
            // No messenger is attached, so Chat must return without throwing, and Ping reports
            // false.
            Assert.False(phone.Adapter.Ping("Messenger", "Phone"));
        }
    }
}
