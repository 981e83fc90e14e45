/*
 * Tests the JSON web-service client against an in-process WebService on a free loopback port.
 * xUnit creates the class once per test, so each test gets its own server. Login takes two steps:
 * LoginUnPw with user and password returns a session id and a key string, and Login with those
 * opens the session. LoggedIn does both, and most tests work on the client it returns. Start can
 * replace the server with another RPC version or key lifetime, which the expiry and version tests
 * use. The last test round-trips the client's AES helper.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using JsonRpcService;
using TfJSONWebserviceClient;
using Xunit;

namespace Tests
{
    public class TfJSONWebserviceClientTests : IDisposable
    {
        private WebService server;
        private string url;

        public TfJSONWebserviceClientTests()
        {
            // RPC version "12" with a key lifetime of 3600 seconds, long enough not to expire
            // within a test.
            url = Start("12", 3600);
        }

        public void Dispose()
        {
            server.Stop();
        }

        private string Start(string rpcVersion, int keySeconds)
        {
            // Binding port 0 lets the system pick a free port. The listener is stopped again so
            // WebService can bind that port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // When a test restarts the server with other settings, the one from the constructor is
            // stopped first.
            server?.Stop();
            server = new WebService("anna", "geheim", rpcVersion, keySeconds);
            return server.Start(port);
        }

        private TfTeamSIP LoggedIn()
        {
            var client = new TfTeamSIP();
            int sessionId;
            string s1;
            // Both steps return 0 on success. The true in Login marks this as the master login,
            // while the slave test passes false.
            Assert.Equal(0, client.LoginUnPw(url, "anna", "geheim", out sessionId, out s1));
            Assert.Equal(0, client.Login(url, sessionId, s1, true));
            return client;
        }

        [Fact]
        public void AgentRedirectSettingsAndQueues()
        {
            var client = LoggedIn();
            Assert.True(client.GetAgentInfo().IsAgent);

            var redirect = client.GetRedirectSettings();
            // Changes three fields of the redirect for unreachable internal calls, saves them and
            // reads them back.
            redirect.UnaccessibleIntern = true;
            redirect.VoicemailUnaccessibleIntern = false;
            redirect.TargetNumberUnaccessibleIntern = "0301112223";
            client.SetRedirectSettings(redirect);
            redirect = client.GetRedirectSettings();
            Assert.True(redirect.UnaccessibleIntern);
            Assert.Equal("0301112223", redirect.TargetNumberUnaccessibleIntern);
            Assert.True(client.IsCallerRedirectEnabled());

            // The online-agent count before the change is kept, because setting agent status 2 for
            // queue 1 must not change it.
            int online = client.GetQueueStatus(new[] { 1 }).Single().AgentsOnline;
            Assert.Equal(2, client.SetQueueStatus(new[] { 1 }, 2).Single().AgentStatus);
            var queue = client.GetQueueStatus(new[] { 1 }).Single();
            Assert.Equal((2, online), (queue.AgentStatus, queue.AgentsOnline));
        }

        [Fact]
        public void CallHistoryItemIsDeleted()
        {
            var client = LoggedIn();
            var items = client.GetAnruferHistory(0, 10, 0);
            Assert.True(items.Length > 1);
            // Newest entry first; timestamps are Unix seconds in the past.
            Assert.True(items[0].Zeitpunkt > items[1].Zeitpunkt && items[0].Zeitpunkt < DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            client.DeleteAnruferHistory(items[0].Id);
            Assert.DoesNotContain(client.GetAnruferHistory(0, 10, 0), c => c.Id == items[0].Id);
        }

        [Fact]
        public void VoiceMessageIsFetchedAndDeleted()
        {
            var client = LoggedIn();
            var message = client.GetVoicemessages(0).First();
            byte[] data;
            int size;
            client.GetVoiceMessageData(message.Id, out data, out size);
            // The audio data starts with a RIFF header, and size equals the array length.
            Assert.Equal("RIFF", Encoding.ASCII.GetString(data, 0, 4));
            Assert.Equal(data.Length, size);
            client.SetVoicemessageRead(message.Id);
            client.DeleteVoiceMessage(message.Id);
            Assert.DoesNotContain(client.GetVoicemessages(0), m => m.Id == message.Id);
            // Once the message is deleted, fetching its data surfaces as a COMException.
            Assert.Throws<COMException>(() => client.GetVoiceMessageData(message.Id, out data, out size));
        }

        [Fact]
        public void PrivateEntryIsListedFoundAndDeleted()
        {
            var client = LoggedIn();
            // The returned item carries the PhoneBookID the service assigned, which the listing
            // and delete use.
            var item = client.UpdatePhoneBookPrivate(new TfOLEPhoneBookItem
            {
                Firstname = "Karl", Lastname = "Klammer",
                Numbers = new[] { new TfOLEPhoneNumber { Number = "030 1112223", Type = 1, IsDefault = 1 } }
            });
            Assert.Contains(client.ListPhoneBookPrivate(), e => e.PhoneBookID == item.PhoneBookID && e.Lastname == "Klammer");
            // A digits-only number finds the entry stored as "030 1112223", so the space does not
            // prevent the match.
            Assert.Equal("Karl", client.ReverseSearchPhoneBookGlobal("0301112223").Single().Firstname);
            // Parameter 1 with a lower-case value finds the preset entry Mustermann, so the search
            // ignores case.
            Assert.Equal(new[] { "Mustermann" }, client.SearchPhoneBookGlobal(new[] { new TfOLEPhoneBookSR { parameter = 1, wert = "mustermann" } }).Select(e => e.Lastname));
            Assert.Single(client.ListPhoneBookGlobal(1, 1));
            client.DeletePhoneBookPrivate(item.PhoneBookID);
            // After deletion, the reverse search that found Karl comes back empty.
            Assert.Empty(client.ReverseSearchPhoneBookGlobal("0301112223"));
        }

        [Fact]
        public void SettingsVersionAuthAndCallInfo()
        {
            var client = LoggedIn();
            var settings = client.GetSettings();
            for (int i = 0; i < settings.Settings.Length; i++)
                settings.Settings[i].Value = "changed";
            client.SaveSettings(settings);
            var saved = client.GetSettings().Settings;
            // read-only settings keep their value
            Assert.All(saved, s => Assert.Equal(!s.Readonly, s.Value == "changed"));
            // Makes sure at least one read-only setting exists, so the check above cannot pass
            // without testing it.
            Assert.Contains(saved, s => s.Readonly);

            Assert.Equal("12", client.GetVersion().RpcVersion);
            Assert.False(string.IsNullOrEmpty(client.GetVersionInfo().Version));
            Assert.Equal("anna", client.GetAuthInfo().SipUsername);
            // The formatted number yields exactly one call-info record; "999" yields none.
            Assert.Single(client.GetCallInfo("+49 30 123456"));
            Assert.Empty(client.GetCallInfo("999"));
        }

        [Fact]
        public void ChatroomsAreSavedAndDeleted()
        {
            var client = LoggedIn();
            // The local application data folder the chatroom calls use is made beforehand.
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Quarolin", "TeamSIP 2go"));
            client.SaveChatrooms(new[] { new TfOLEChatroom { Id = "r1", Name = "Team" }, new TfOLEChatroom { Id = "r2", Name = "Support" }, new TfOLEChatroom { Id = "r3", Name = "Küche" } });
            Assert.Equal("Support", client.GetChatrooms(new[] { "r2" }).Single().Name);
            // "Küche" checks that a non-ASCII name survives saving and reading.
            Assert.Equal("Küche", client.GetChatrooms(new[] { "r3" }).Single().Name);
            client.DeleteChatrooms(new[] { "r1", "r3" });
            // An empty id list returns every saved room; after r1 and r3 are deleted only r2 is
            // left.
            Assert.Equal(new[] { "r2" }, client.GetChatrooms(new string[0]).Select(r => r.Id));
            // Deletes the last room, so no rooms are left behind after this test.
            client.DeleteChatrooms(new[] { "r2" });
        }

        [Fact]
        public void SmsIsSentAndEmptyNumberRefused()
        {
            var client = LoggedIn();
            client.SendSMS("+491701234567", "Hallo");
            // The server records each SMS as "number: text".
            Assert.Equal("+491701234567: Hallo", server.Data.SentSms.Single());
            Assert.Throws<COMException>(() => client.SendSMS("", "Hallo"));
        }

        [Fact]
        public void WrongPasswordOrUserIsRefused()
        {
            var client = new TfTeamSIP();
            int sessionId;
            string s1;
            // A wrong password and an unknown user both give 4.
            Assert.Equal(4, client.LoginUnPw(url, "anna", "falsch", out sessionId, out s1));
            Assert.Equal(4, client.LoginUnPw(url, "bob", "geheim", out sessionId, out s1));
            Assert.Equal(0, client.LoginUnPw(url, "anna", "geheim", out sessionId, out s1));
            // A valid LoginUnPw followed by Login with a made-up key in place of s1 also gives 4.
            Assert.Equal(4, client.Login(url, sessionId, Convert.ToBase64String(new byte[32]), true));
        }

        [Fact]
        public void ExpiredSessionLogsInAgain()
        {
            // Restarts with a key lifetime of 1 second. After sleeping 1.5 s, the second call must
            // still succeed, so the client logs in again by itself.
            url = Start("12", 1);
            var client = LoggedIn();
            Assert.True(client.GetAgentInfo().IsAgent);
            Thread.Sleep(1500);
            Assert.True(client.GetAgentInfo().IsAgent);
        }

        [Fact]
        public void RpcVersionBelowMinimumIsRefused()
        {
            // A server reporting RPC version "11" still accepts LoginUnPw, but Login returns 7.
            url = Start("11", 3600);
            var client = new TfTeamSIP();
            int sessionId;
            string s1;
            Assert.Equal(0, client.LoginUnPw(url, "anna", "geheim", out sessionId, out s1));
            Assert.Equal(7, client.Login(url, sessionId, s1, true));
        }

        [Fact]
        public void SlaveLoginUsesTheMastersKey()
        {
            var master = new TfTeamSIP();
            int sessionId;
            string s1;
            master.LoginUnPw(url, "anna", "geheim", out sessionId, out s1);
            master.Login(url, sessionId, s1, true);
            master.Logout();

            var slave = new TfTeamSIP();
            // After the master logs out, a slave login with the same session id and key, passing
            // false, still succeeds and can make calls.
            Assert.Equal(0, slave.Login(url, sessionId, s1, false));
            Assert.True(slave.GetAgentInfo().IsAgent);
        }

        [Fact]
        public void EncryptionRoundTrips()
        {
            // Key bytes 1 to 32, a 256-bit key.
            byte[] key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
            byte[] cipher = TfJSONWebserviceClient.AES.Encrypt(key, "{\"text\":\"Grüße\"}");
            Assert.Equal("{\"text\":\"Grüße\"}", TfJSONWebserviceClient.AES.Decrypt(key, cipher));
            key[0] ^= 1;
            // One flipped key bit must either make Decrypt throw or give other text. Wrapping
            // Assert.Equal in ThrowsAny accepts both outcomes.
            Assert.ThrowsAny<Exception>(() => Assert.Equal("{\"text\":\"Grüße\"}", TfJSONWebserviceClient.AES.Decrypt(key, cipher)));
        }
    }
}
