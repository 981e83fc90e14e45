/*
 * Runs the BelroRa Service client against an in-process RestServer that serves a shared State
 * holding one account under "anna". Each test first fills that account or the state's lists, then
 * calls Connect, which starts the server on a free loopback port with a chosen access-token
 * lifetime and logs in through ConnectAsync, keeping the returned tokens and status code. The
 * tests then check what the client's calls return and which error code a WebserviceException
 * carries. xunit builds a new instance for every test, so each one gets fresh state, and Dispose
 * stops that test's server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using BelroRa;
using RestService;
using Xunit;

namespace Tests
{
    /// <summary>BelroRa.Service against the REST service stand-in, started in-process on a free port.</summary>
    public class BelroRaTests : IDisposable
    {
        /// <summary>
        /// Connect hands this same object to the RestServer, so whatever a test adds to it is what
        /// the service answers with.
        /// </summary>
        private readonly State state = new State();
        /// <summary>
        /// The password must match Connect's default "geheim" for the login to succeed;
        /// WrongPasswordReportsInvalidGrant passes another one.
        /// </summary>
        private readonly Account account = new Account { Password = "geheim" };
        private RestServer server;
        private Service service;
        /// <summary>
        /// Set by the ConnectAsync callback; tokens[0] is later compared with the first token of a
        /// renewed pair.
        /// </summary>
        private string[] tokens;

        public BelroRaTests()
        {
            state.Accounts["anna"] = account;
        }

        public void Dispose()
        {
            // The server is still null if a test ended before Connect ran.
            server?.Stop();
        }

        private async Task<int> Connect(string password = "geheim", int tokenSeconds = 3600)
        {
            // Binding to port 0 lets the system pick a free port; the probe is stopped again so
            // that the RestServer can bind that port itself.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // tokenSeconds sets how long an access token stays valid; the expiry test passes 2.
            server = new RestServer(state, TimeSpan.FromSeconds(tokenSeconds));
            server.Start(port);

            service = new Service { BaseUrl = "http://127.0.0.1:" + port + "/rest", Username = "anna", Password = password };
            // It stays -1 if the callback never runs, so a missing callback fails any comparison
            // with an expected code.
            int status = -1;
            await service.ConnectAsync((args, userdata, code) => { tokens = args; status = code; }, null, null, "", null);
            return status;
        }

        [Fact]
        public async Task ConnectGetsTokensAndAuthInfo()
        {
            account.AuthenticationInfo.DisplayName = "Anna Schmidt";
            Assert.Equal(Service.WEBSERVICE_RETURN_VALUE_CALL_OK, await Connect());
            // A successful login is expected to deliver exactly two non-empty tokens.
            Assert.Equal(2, tokens.Count(t => !string.IsNullOrEmpty(t)));
            Assert.Equal("Anna Schmidt", (await service.GetAuthInfoAsync()).DisplayName);
        }

        [Fact]
        public async Task WrongPasswordReportsInvalidGrant()
        {
            Assert.Equal(Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT, await Connect("falsch"));
            // A refused login still calls back, but with an empty token array.
            Assert.Empty(tokens);
        }

        [Fact]
        public async Task ExpiredAccessTokenIsRefreshedAndTheCallSucceeds()
        {
            account.AuthenticationInfo.DisplayName = "Anna Schmidt";
            await Connect(tokenSeconds: 2);
            // With a 2-second token lifetime, waiting 2.5 seconds means the access token has
            // expired before the next call.
            await Task.Delay(2500);

            WebserviceException e = await Assert.ThrowsAsync<WebserviceException>(() => service.GetAuthInfoAsync());
            // The first call after expiry fails with RETRY_NEEDED and carries the renewed token
            // pair in ExtendedData; its first item must differ from the original tokens[0].
            Assert.Equal(Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED, e.ErrorCode);
            Tuple<string, string> renewed = (Tuple<string, string>)e.ExtendedData;
            Assert.NotEqual(tokens[0], renewed.Item1);
            // The repeated call succeeds without another Connect, so the client has already
            // switched to the renewed token.
            Assert.Equal("Anna Schmidt", (await service.GetAuthInfoAsync()).DisplayName);
        }

        [Fact]
        public async Task FindsParticipantsByNumber()
        {
            state.Participants.Add(new ParticipantResponse { LastName = "Huber", Numbers = { new ParticipantNumber { Number = "+49 170 5550123", Type = ParticipantNumberType.Mobile } } });
            state.Participants.Add(new ParticipantResponse { LastName = "Weiss", Numbers = { new ParticipantNumber { Number = "+49 30 1234567", Type = ParticipantNumberType.Business } } });
            await Connect();

            // "5550123" is only the tail of Huber's number and does not occur in Weiss's, so
            // exactly one participant is expected.
            ParticipantResponse found = (await service.FindParticipantsAsync("5550123")).Single();
            Assert.Equal("Huber", found.LastName);
            Assert.Equal(ParticipantNumberType.Mobile, found.Numbers.Single().Type);
        }

        [Fact]
        public async Task CallHistoryIsFilteredAndAnEntryMadeInvisibleIsGone()
        {
            // Each entry gets Number "0" + id and a round-trip ("o") date that lies hoursAgo hours
            // before now.
            Func<int, CallHistoryResponseStatus, int, CallHistoryResponse> call = (id, status, hoursAgo) =>
                new CallHistoryResponse { CallerHistoryID = id, Status = status, Number = "0" + id, Date = DateTime.Now.AddHours(-hoursAgo).ToString("o") };
            account.CallHistories.AddRange(new[] { call(1, CallHistoryResponseStatus.Incoming_Missed, 2), call(2, CallHistoryResponseStatus.Outgoing, 1),
                call(3, CallHistoryResponseStatus.Incoming_Received, 1), call(4, CallHistoryResponseStatus.Incoming_Missed, 48) });
            await Connect();

            // Worked example: asking for missed and outgoing calls from the last 24 hours, at most
            // 10, excludes entry 3 (received) and entry 4 (48 hours old). That leaves 2 (1 hour
            // ago) and 1 (2 hours ago), expected newest first.
            ICollection<CallHistoryResponse> calls = await service.GetCallHistoryAsync(new[] { Anonymous.Incoming_Missed, Anonymous.Outgoing }, 24, 10);
            Assert.Equal(new[] { 2, 1 }, calls.Select(c => c.CallerHistoryID));

            await service.SetCallhistoryReadAsync(2, true, true);
            // After the call on entry 2, the same query returns only entry 1.
            Assert.Equal(new[] { 1 }, (await service.GetCallHistoryAsync(new[] { Anonymous.Incoming_Missed, Anonymous.Outgoing }, 24, 10)).Select(c => c.CallerHistoryID));
        }

        [Fact]
        public async Task VoiceMessageDataAndReadFlag()
        {
            // Id 7 ties this message to VoiceMessageData[7], and QueueId 1 matches the queue that
            // GetVoicemessagesAsync(1) asks for.
            account.VoiceMessages.Add(new VoiceMessageResponse { Id = 7, QueueId = 1, NewMessage = true, CallerId = "", CallerName = "Bernd", CallerNumber = "0170", EstimatedEmail = "", EstimatedFullNumber = "", QueueName = "Anna" });
            account.VoiceMessageData[7] = new byte[] { 1, 2, 3 };
            await Connect();

            Assert.True((await service.GetVoicemessagesAsync(1)).Single().NewMessage);
            Assert.Equal(new byte[] { 1, 2, 3 }, await service.GetVoicemessageDataAsync(7));
            await service.SetVoicemessageReadAsync(7, true);
            // Marking message 7 as read turns NewMessage from true to false.
            Assert.False((await service.GetVoicemessagesAsync(1)).Single().NewMessage);

            // A call the service refuses with another status than 401 ends as CALL_FAILED.
            WebserviceException e = await Assert.ThrowsAsync<WebserviceException>(() => service.SetVoicemessageReadAsync(8, true));
            Assert.Equal(Service.WEBSERVICE_RETURN_VALUE_CALL_FAILED, e.ErrorCode);
        }

        [Fact]
        public async Task QuickDiallingsByPhoneTypeAndProvisionedOnesComeBack()
        {
            // On the server, quick diallings are kept per PhoneClassifier; the client asks with
            // Service.PhoneType, and PhoneA has no list, so it gets an empty result.
            account.QuickDiallings[PhoneClassifier.PhoneC] = new List<QuickDiallingResponse> { new QuickDiallingResponse { Caption = "Empfang" } };
            await Connect();

            Assert.Equal("Empfang", (await service.GetQuickDiallingsAsync(Service.PhoneType.PhoneC)).Single().Caption);
            Assert.Empty(await service.GetQuickDiallingsAsync(Service.PhoneType.PhoneA));

            await service.SaveProvisionedQuickDiallingsAsync(new[] { new ProvisionedQuickDiallingRequest { ButtonId = 3, Caption = "Mailbox", PhoneNumber = "*98", DiallingNow = true } });
            QuickDiallingResponse saved = (await service.GetProvisionedQuickDiallingsAsync()).Single();
            // ButtonId is compared with 3L because it comes back as a long.
            Assert.Equal((3L, "Mailbox", "*98", true), (saved.ButtonId, saved.Caption, saved.PhoneNumber, saved.DiallingNow));
        }

        [Fact]
        public async Task SavedSettingsComeBack()
        {
            await Connect();

            // Settings are sent as key/value pairs with a value type; the same key and value must
            // come back from GetProvisionedSettingsAsync.
            await service.SaveProvisionedSettingsAsync(new[] { new ProvisionSettingUpdateRequest { KeyName = "SettingIdleAutoAwayTime", Value = "15", ValueType = ProvisionSettingUpdateRequestValueType.Number } });
            ProvisionSettingResponse setting = (await service.GetProvisionedSettingsAsync()).Single();
            Assert.Equal(("SettingIdleAutoAwayTime", "15"), (setting.KeyName, setting.Value));

            // A save that doesn't reach the service is reported, not taken for stored.
            server.Stop();
            WebserviceException failed = await Assert.ThrowsAsync<WebserviceException>(() => service.SaveProvisionedSettingsAsync(new[] { new ProvisionSettingUpdateRequest { KeyName = "SettingIdleAutoAwayTime", Value = "20", ValueType = ProvisionSettingUpdateRequestValueType.Number } }));
            Assert.Equal(Service.WEBSERVICE_RETURN_VALUE_CALL_FAILED, failed.ErrorCode);
        }

        [Fact]
        public async Task PrivatePhonebookIsRead()
        {
            // PhoneNumbers is filled through a collection initializer, so the number is added to
            // the list the response object already holds.
            account.PhoneBookPrivate.Add(new PhoneBookPrivateResponse { Id = 5, LastName = "Weiss", PhoneNumbers = { new PhoneBookPrivatePhoneNumber { Number = "0301234567", Type = PhoneBookPrivatePhoneNumberType.MOBILE, DefaultNumber = true } } });
            await Connect();

            PhoneBookPrivatePhoneNumber number = (await service.GetPhonebookPrivateAsync()).Single().PhoneNumbers.Single();
            // The number type must survive the trip through the service unchanged.
            Assert.Equal(PhoneBookPrivatePhoneNumberType.MOBILE, number.Type);
        }
    }
}
