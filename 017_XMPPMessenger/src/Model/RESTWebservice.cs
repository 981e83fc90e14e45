/*
 * Connects to the REST service and turns its responses into the app's participant, login,
 * call-history, voicemail, speed-dial, settings and phonebook types, and sends the app's own speed
 * dials and settings back. LoginAsync must run first. It writes the base URL and credentials onto
 * the single shared service instance that every later call uses, and it stores the caller's
 * callback, which ConnectCallback later receives with a translated status code. Each data method
 * awaits the service and maps the result. On an unauthorized-retry error it saves the refreshed
 * tokens to the current login profile and calls itself once more with isRetrying set, so a request
 * is sent at most twice. An invalid-grant error raises the login-failed event through
 * applicationBase instead.
 */
using log4net;
using PluginBase;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using static TeamSIPHelper.CommonDefines;

namespace XMPPMessenger.Model
{
    /// <summary>
    /// Adapts the generated BelroRa client to the app's IWebservice model. Every public call
    /// follows the same pattern. Service types are mapped into app DTOs. A WebserviceException is
    /// caught and reported through the log or the login-failed event, never rethrown. Any other
    /// exception type propagates to the caller unchanged.
    /// </summary>
    public class RESTWebservice : IWebservice
    {
        #region fields
        /// <summary>
        /// Caller's login callback, stored by LoginAsync and invoked by ConnectCallback. Each
        /// LoginAsync call overwrites it, so only the callback from the most recent login is
        /// notified.
        /// </summary>
        private Action<string[], object, int> callbackFunc;
        /// <summary>
        /// One client instance shared by every method. Only LoginAsync sets its BaseUrl, Username
        /// and Password, so all data calls depend on a login having configured it first.
        /// </summary>
        private BelroRa.Service service = new BelroRa.Service();
        /// <summary>
        /// Path segment that LoginAsync appends after the server address. For example, a server
        /// ending in "host" becomes "host/" and then "host/teamsiprestservice".
        /// </summary>
        private readonly string urlPath = "teamsiprestservice";
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Gives HandleInvalidGrant access to the application's EVENTS. It is read once in the
        /// constructor and never reassigned.
        /// </summary>
        private ApplicationBase applicationBase;
        #endregion


        #region constants
        /// <summary>
        /// Integer status codes this class hands back. ConnectCallback produces 0, 1 and 3.
        /// LoginAsync returns 2. HandleInvalidGrant puts 5 into the login-failed event.
        /// </summary>
        public static int ERROR_CODE_WEBSERVICECALL_CONNECT_OK = 0;
        public static int ERROR_CODE_WEBSERVICECALL_FAILED = 1;
        public static int ERROR_CODE_WEBSERVICECALL_PENDING = 2;
        public static int ERROR_CODE_WEBSERVICECALL_INVALID_CERTIFICATE = 3;
        public static int ERROR_CODE_WEBSERVICECALL_INVALID_SERVER = 4;
        public static int ERROR_CODE_WEBSERVICECALL_INVALID_GRANT = 5;
        #endregion


        /// <summary>
        /// Requires App.Current to be the app's App type when the object is created. The cast
        /// throws for any other Application type, so no instance is built.
        /// </summary>
        public RESTWebservice()
        {
            this.applicationBase = ((App)App.Current).ApplicationBase;
        }


        #region callback
        /// <summary>
        /// Maps the service's connect status onto this class's codes and forwards args and userdata
        /// unchanged. CALL_FAILED becomes 1 and INVALID_CERTIFICATE becomes 3. Every other status,
        /// including success, becomes 0.
        /// </summary>
        private void ConnectCallback(string[] args, object userdata, int status)
        {
            int returnCode = ERROR_CODE_WEBSERVICECALL_CONNECT_OK;

            if (status == BelroRa.Service.WEBSERVICE_RETURN_VALUE_CALL_FAILED)
                returnCode = ERROR_CODE_WEBSERVICECALL_FAILED;
            else if (status == BelroRa.Service.WEBSERVICE_RETURN_VALUE_INVALID_CERTIFICATE)
                returnCode = ERROR_CODE_WEBSERVICECALL_INVALID_CERTIFICATE;

            // Calls the delegate that LoginAsync stored just before starting ConnectAsync, so a
            // callback fired by that connect reaches the caller of that login.
            callbackFunc(args, userdata, returnCode);
        }
        #endregion


        /// <summary>
        /// Writes the refreshed access and refresh tokens into the current login profile and saves
        /// it. LoginAsync sends a profile's stored tokens to ConnectAsync. When no profile is
        /// current, the tokens are dropped, and the calling method still goes ahead with its single
        /// retry.
        /// </summary>
        private void SaveNewLoginTokens(string accessToken, string refreshToken)
        {
            LoginProfile loginProfile = LoginProfile.GetCurrentLoginProfile();
            if (loginProfile != null)
            {
                loginProfile.AccessToken = accessToken;
                loginProfile.RefreshToken = refreshToken;
                loginProfile.Save();
            }
        }
        /// <summary>
        /// Reports an invalid grant as a failed login with an empty first argument and code 5. It
        /// neither retries nor touches tokens, so the calling method returns its default result: an
        /// empty list, or null for GetAuthInfoAsync and GetVoicemessageDataAsync.
        /// </summary>
        private void HandleInvalidGrant()
        {
            applicationBase.EVENTS.RaiseLoginFailed(new AppEvents.LoginFailedEventArgs("", ERROR_CODE_WEBSERVICECALL_INVALID_GRANT));
        }


        #region publicmethods
        /// <summary>
        /// Configures the shared client and starts the connect. When no exception occurs, the
        /// return value is always 2 (pending). The real outcome reaches the caller only through
        /// callbackFunc, by way of ConnectCallback.
        /// </summary>
        public async Task<int> LoginAsync(LoginProfile loginProfile, Action<string[], object, int> callbackFunc, object userdata)
        {
            string baseUrl = loginProfile.Server.Replace("http://", "https://");
            if (baseUrl.Substring(baseUrl.Length - 1) != "/")
                baseUrl += "/";

            // Stored before ConnectAsync runs so that ConnectCallback can forward to it whenever
            // the service reports the connect result.
            this.callbackFunc = callbackFunc;

            // These three assignments persist on the shared client. Every later data call runs
            // against this address and these credentials until the next login.
            this.service.BaseUrl = baseUrl + this.urlPath;
            this.service.Username = loginProfile.LoginUsername;
            this.service.Password = loginProfile.Password;
            

            // Passes the profile's saved tokens together with the userdata that ConnectCallback
            // hands back untouched. The empty fourth argument is passed as it stands.
            await service.ConnectAsync(new Action<string[], object, int>(ConnectCallback), loginProfile.AccessToken, loginProfile.RefreshToken, "", userdata);

            return ERROR_CODE_WEBSERVICECALL_PENDING;
        }


        /// <summary>
        /// Looks up participants by number and maps each one to DTO.Participant. Only Business and
        /// Mobile numbers are kept; numbers of any other type are dropped.
        /// </summary>
        public async Task<ICollection<DTO.Participant>> FindParticipantsAsync(string number, CancellationToken cancellationToken, bool isRetrying = false)
        {
            log.Debug("FindParticipantsAsync");
            // Starts empty, so a null response or a handled service error yields an empty
            // collection, never null.
            ICollection<DTO.Participant> partcipants = new List<DTO.Participant>();
            try
            {
                // ConfigureAwait(false) lets the mapping below continue without returning to the
                // captured synchronization context. The same pattern is used in every data method.
                ICollection<BelroRa.ParticipantResponse> teamsipParticipants = await this.service.FindParticipantsAsync(number).ConfigureAwait(false);
                if (teamsipParticipants != null)
                {
                    foreach (BelroRa.ParticipantResponse p in teamsipParticipants)
                    {
                        DTO.Participant participant = new DTO.Participant();
                        participant.Email = p.Email;
                        participant.Firstname = p.FirstName;
                        participant.Lastname = p.LastName;
                        participant.Jid = p.ImAddress;
                        // Each participant gets its own new list, so a participant with no
                        // Business or Mobile numbers ends up with an empty list rather than null.
                        participant.Numbers = new List<DTO.ParticipantNumber>();

                        // A null Numbers collection throws NullReferenceException here. That
                        // exception is not a WebserviceException, so it propagates to the caller.
                        foreach (BelroRa.ParticipantNumber pn in p.Numbers)
                        {
                            if ((pn.Type == BelroRa.ParticipantNumberType.Business)
                                || (pn.Type == BelroRa.ParticipantNumberType.Mobile))
                            {
                                DTO.ParticipantNumber participantNumber = new DTO.ParticipantNumber();
                                string number1 = pn.Number;
                               
                                // The two fixed prefixes are exchanged for each other. A number
                                // containing the first gets the second; otherwise, a number
                                // containing the second gets the first. The else-if keeps a number
                                // that was just rewritten from being rewritten back.
                                if (number1.IndexOf("+49301234560") != -1)
                                {
                                    number1 = number1.Replace("+49301234560", "+4930765432");
                                }
                                else if (number1.IndexOf("+4930765432") != -1)
                                {
                                    number1 = number1.Replace("+4930765432", "+49301234560");
                                }
                                participantNumber.Number = number1;
                                // Stores the service enum's underlying integer value, not a value
                                // of an app-side enum.
                                participantNumber.Type = (int)pn.Type;
                                participant.Numbers.Add(participantNumber);
                            }
                        }

                        partcipants.Add(participant);
                    }
                }
            }
            catch (BelroRa.WebserviceException ex)
            {
                // The first unauthorized-retry saves the new tokens and repeats the call with
                // isRetrying true. If the repeat fails the same way, it logs an error and returns
                // the collection it holds, which is empty.
                if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                {
                    if (ex.ExtendedData != null)
                    {
                        // ExtendedData carries the access token as Item1 and the refresh token as
                        // Item2, the order SaveNewLoginTokens expects. The catch blocks of all the
                        // other methods read it the same way.
                        Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                        SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                    }
                    // The retried call's result replaces the local list, so the caller receives
                    // the second attempt's participants.
                    if (!isRetrying)
                        partcipants = await FindParticipantsAsync(number, cancellationToken, true).ConfigureAwait(false);
                    else
                        log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                }
                else if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    HandleInvalidGrant();
                else
                    log.Error("Fehler beim Aufruf von FindParticipants");
            }

            return partcipants;
        }


        /// <summary>
        /// Returns null when the service returns nothing, or when any handled error occurs,
        /// including a failed retry. Callers must check for null before reading the credentials.
        /// </summary>
        public async Task<DTO.AuthInfo> GetAuthInfoAsync(CancellationToken cancellationToken, bool isRetrying = false)
        {
            log.Debug("GetAuthInfoAsync");
            // Stays null unless a response arrives, which is how every failure path is signalled
            // to the caller.
            DTO.AuthInfo authInfo = null;
            try
            {
                BelroRa.AuthenticationInfoResponse teamsipAuthInfo = await this.service.GetAuthInfoAsync().ConfigureAwait(false);
                if (teamsipAuthInfo != null)
                {
                    authInfo = new DTO.AuthInfo();
                    authInfo.DisplayName = teamsipAuthInfo.DisplayName;
                    authInfo.ImServer = teamsipAuthInfo.ImServer;
                    authInfo.ImUserName = teamsipAuthInfo.ImUserName;
                    authInfo.ImPassword = teamsipAuthInfo.ImPassword;
                    authInfo.SipPassword = teamsipAuthInfo.SipPassword;
                    authInfo.SipServer = teamsipAuthInfo.SipServer;
                    authInfo.SipUsername = teamsipAuthInfo.SipUserName;
                    authInfo.WsUrl = teamsipAuthInfo.WsUrl;
                    // The customer id is converted to a string to fill Context.
                    authInfo.Context = Convert.ToString(teamsipAuthInfo.CustomerId);
                    // The attachment server is a fixed string assigned for every response, not a
                    // value taken from the service.
                    authInfo.AttachmentServer = "http://chatfileserver-dev.example/chat/attachment/file/";
                }
            }
            catch (BelroRa.WebserviceException ex)
            {
                if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                {
                    if (ex.ExtendedData != null)
                    {
                        Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                        SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                    }
                    // The retried result replaces the null local value, so a successful second
                    // attempt returns a filled AuthInfo.
                    if (!isRetrying)
                        authInfo = await GetAuthInfoAsync(cancellationToken, true).ConfigureAwait(false);
                    else
                        log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                }
                else if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    HandleInvalidGrant();
                else
                    log.Error("Fehler beim Aufruf von GetAuthInfoAsync");
            }

            return authInfo;
        }


        /// <summary>
        /// Here type is a bitmask of call kinds, translated by the integer overload of
        /// TranslateCallType. The hoursBack and numberItems limits go straight to the service.
        /// </summary>
        public async Task<ICollection<CallHistoryItem>> GetCallHistoryAsync(int type, int hoursBack, int numberItems, CancellationToken cancellationToken, bool isRetrying = false)
        {
            log.Debug("GetCallHistoryAsync");
            // Starts empty, so a null response or a handled error returns an empty collection.
            ICollection<CallHistoryItem> callHistoryItems = new List<CallHistoryItem>();
            try
            {
                // The integer overload turns the bitmask into the service's status list. For
                // example, type 5 (1|4) sends Incoming_Missed and Incoming_Received, and type 0
                // sends an empty list.
                ICollection<BelroRa.CallHistoryResponse> callHistoryResponses = await service.GetCallHistoryAsync(TranslateCallType(type), hoursBack, numberItems).ConfigureAwait(false);
                if (callHistoryResponses != null)
                {
                    foreach (BelroRa.CallHistoryResponse callHistoryResponse in callHistoryResponses)
                    {
                        CallHistoryItem callHistoryItem = new CallHistoryItem();
                        callHistoryItem.Id = callHistoryResponse.CallerHistoryID;
                        // A missing duration becomes 0 instead of throwing.
                        callHistoryItem.Dauer = callHistoryResponse.Duration.GetValueOrDefault();
                        callHistoryItem.Enumcall = callHistoryResponse.EnumCall;
                        callHistoryItem.Privatecall = callHistoryResponse.PrivateCall;
                        callHistoryItem.JabberID = callHistoryResponse.JabberID;
                        callHistoryItem.JabberName = callHistoryResponse.JabberName;
                        callHistoryItem.Name = callHistoryResponse.Name;
                        callHistoryItem.Nummer = callHistoryResponse.Number;
                        callHistoryItem.Read = callHistoryResponse.Read;
                        // The status overload of TranslateCallType turns the status back into an
                        // integer code. For example, Incoming_Received gives 4 and
                        // Outgoing_Forbidden gives 1.
                        callHistoryItem.Type = TranslateCallType(callHistoryResponse.Status);
                        // Parses with the current culture. AssumeUniversal treats a date with no
                        // zone as UTC and yields local time. An unparsable date throws
                        // FormatException, which is not caught here and propagates.
                        callHistoryItem.SentTime = DateTime.Parse(callHistoryResponse.Date, null, DateTimeStyles.AssumeUniversal);

                        // A status matched by no case leaves Status at the default value of
                        // CallStatusType.
                        switch(callHistoryResponse.Status)
                        {
                            case BelroRa.CallHistoryResponseStatus.Incoming_Missed:
                                callHistoryItem.Status = CallHistoryItem.CallStatusType.Missed;
                                break;
                            case BelroRa.CallHistoryResponseStatus.Incoming_Received:
                                callHistoryItem.Status = CallHistoryItem.CallStatusType.Incoming;
                                break;
                            case BelroRa.CallHistoryResponseStatus.Outgoing:
                                callHistoryItem.Status = CallHistoryItem.CallStatusType.Outgoing;
                                break;
                            case BelroRa.CallHistoryResponseStatus.Outgoing_Forbidden:
                                callHistoryItem.Status = CallHistoryItem.CallStatusType.OutgoingForbidden;
                                break;
                        }

                        // Only the two incoming statuses count as inbound. Outgoing,
                        // Outgoing_Forbidden and any other status are marked Out.
                        if ((callHistoryResponse.Status == BelroRa.CallHistoryResponseStatus.Incoming_Received)
                            || (callHistoryResponse.Status == BelroRa.CallHistoryResponseStatus.Incoming_Missed))
                            callHistoryItem.Direction = Direction.In;
                        else
                            callHistoryItem.Direction = Direction.Out;

                        callHistoryItems.Add(callHistoryItem);
                    }
                }

            }
            catch (BelroRa.WebserviceException ex)
            {
                if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                {
                    if (ex.ExtendedData != null)
                    {
                        Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                        SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                    }
                    // A successful retry replaces the empty list with the second attempt's items.
                    if (!isRetrying)
                        callHistoryItems = await GetCallHistoryAsync(type, hoursBack, numberItems, cancellationToken, true).ConfigureAwait(false);
                    else
                        log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                }
                else if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    HandleInvalidGrant();
                else
                    log.Error("Fehler beim Aufruf von GetCallHistoryAsync");
            }

            return callHistoryItems;
        }


        /// <summary>
        /// Sends the invisible and read flags for one call-history entry. There is no return value,
        /// so a handled failure is visible only in the log or the login-failed event.
        /// </summary>
        public async Task SetCallhistoryReadAsync(long callHistoryId, bool invisible, bool read, CancellationToken cancellationToken, bool isRetrying = false)
        {
            log.Debug("SetCallhistoryReadAsync");
            try
            {
                await service.SetCallhistoryReadAsync(callHistoryId, invisible, read).ConfigureAwait(false);
            }
            catch (BelroRa.WebserviceException ex)
            {
                if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                {
                    if (ex.ExtendedData != null)
                    {
                        Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                        SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                    }
                    // The retry sends the same id and flags once more with isRetrying true.
                    if (!isRetrying)
                        await SetCallhistoryReadAsync(callHistoryId, invisible, read, cancellationToken, true).ConfigureAwait(false);
                    else
                        log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                }
                else if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    HandleInvalidGrant();
                else
                    log.Error("Fehler beim Aufruf von SetCallhistoryReadAsync");
            }
        }


        /// <summary>
        /// Fetches the voicemails of one queue. Only queueId is sent to the service.
        /// </summary>
        public async Task<ICollection<VoicemessageItem>> GetVoicemessagesAsync(int queueId, int hoursBack, CancellationToken cancellationToken, bool isRetrying = false)
        {
            log.Debug("GetVoicemessagesAsync");
            // Starts empty, so failures return an empty collection, not null.
            ICollection<VoicemessageItem> voicemessages = new List<VoicemessageItem>();
            try
            {
                ICollection<BelroRa.VoiceMessageResponse> _voicemessages = await service.GetVoicemessagesAsync(queueId).ConfigureAwait(false);
                if (_voicemessages != null)
                {
                    foreach (BelroRa.VoiceMessageResponse voicemessage in _voicemessages)
                    {
                        VoicemessageItem vm = new VoicemessageItem();
                        // The explicit cast narrows the service's Id to int. MessageNumber is
                        // narrowed the same way below.
                        vm.Id = (int)voicemessage.Id;
                        vm.Duration = voicemessage.Duration;
                        // A missing queue id becomes 0.
                        vm.QueueID = voicemessage.QueueId.GetValueOrDefault();
                        vm.QueueName = voicemessage.QueueName;
                        vm.CallerID = voicemessage.CallerId;
                        vm.CallerName= voicemessage.CallerName;
                        vm.CallerNumber = voicemessage.CallerNumber;
                        vm.MsgNum = (int)voicemessage.MessageNumber;
                        vm.EstimatedEmail = voicemessage.EstimatedEmail;
                        vm.EstimatedFullNumber = voicemessage.EstimatedFullNumber;
                        vm.NewMessage = voicemessage.NewMessage;
                        // Parsed the same way as call-history dates, with the same FormatException
                        // behaviour.
                        vm.SentTime = DateTime.Parse(voicemessage.OriginTime, null, DateTimeStyles.AssumeUniversal);
                        voicemessages.Add(vm);
                    }
                }
            }
            catch (BelroRa.WebserviceException ex)
            {
                if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                {
                    if (ex.ExtendedData != null)
                    {
                        Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                        SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                    }
                    if (!isRetrying)
                        voicemessages = await GetVoicemessagesAsync(queueId, hoursBack, cancellationToken, true).ConfigureAwait(false);
                    else
                        log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                }
                else if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    HandleInvalidGrant();
                else
                    log.Error("Fehler beim Aufruf von GetVoicemessagesAsync");
            }

            return voicemessages;
        }


        /// <summary>
        /// Downloads the binary content of one voicemail. It is the only fetch method here without
        /// a debug log entry.
        /// </summary>
        public async Task<byte[]> GetVoicemessageDataAsync(long voicemessageId, CancellationToken cancellationToken, bool isRetrying = false)
        {
            // Null is the result for every failure path, including a failed retry, so callers must
            // check it before use.
            byte[] payload = null;
            try
            {
                payload = await service.GetVoicemessageDataAsync(voicemessageId).ConfigureAwait(false);
            }
            catch (BelroRa.WebserviceException ex)
            {
                if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                {
                    if (ex.ExtendedData != null)
                    {
                        Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                        SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                    }
                    // The retry's byte array replaces the null payload.
                    if (!isRetrying)
                        payload = await GetVoicemessageDataAsync(voicemessageId, cancellationToken, true).ConfigureAwait(false);
                    else
                        log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                }
                else if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    HandleInvalidGrant();
                else
                    log.Error("Fehler beim Aufruf von GetVoicemessagesAsync");
            }

            return payload;
        }


        /// <summary>
        /// Sends the read flag for one voicemail. Handled failures are only logged or raised as
        /// login-failed.
        /// </summary>
        public async Task SetVoicemessageReadAsync(long voicemessageId, bool read, CancellationToken cancellationToken, bool isRetrying = false)
        {
            log.Debug("SetVoicemessageReadAsync");
            try
            {
                await service.SetVoicemessageReadAsync(voicemessageId, read).ConfigureAwait(false);
            }
            catch (BelroRa.WebserviceException ex)
            {
                if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                {
                    if (ex.ExtendedData != null)
                    {
                        Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                        SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                    }
                    if (!isRetrying)
                        await SetVoicemessageReadAsync(voicemessageId, read, cancellationToken, true).ConfigureAwait(false);
                    else
                        log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                }
                else if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    HandleInvalidGrant();
                else
                    log.Error("Fehler beim Aufruf von SetVoicemessageReadAsync");
            }
        }


        /// <summary>
        /// Fetches the provisioned speed-dial buttons and maps each one into a Kurzwahl.
        /// </summary>
        public async Task<ICollection<Kurzwahl>> GetProvisionedQuickdiallingsAsync(CancellationToken cancellationToken, bool isRetrying = false)
        {
            log.Debug("GetProvisionedQuickdiallingsAsync");
            // Starts empty, so a null response or a handled error returns an empty collection.
            ICollection<Kurzwahl> quickdiallings = new List<Kurzwahl>();
            try
            {
                ICollection<BelroRa.QuickDiallingResponse> _quickdiallings = await service.GetProvisionedQuickDiallingsAsync().ConfigureAwait(false);
                if (_quickdiallings != null)
                {
                    foreach (BelroRa.QuickDiallingResponse quickdialling in _quickdiallings)
                    {
                        Kurzwahl kurzwahl = new Kurzwahl();
                        kurzwahl.Bezeichnung = quickdialling.Caption;
                        // ButtonId is narrowed to int by an explicit cast.
                        kurzwahl.Id = (int)quickdialling.ButtonId;
                        kurzwahl.Intern = quickdialling.Internal;
                        // PhoneNumber must not be null here. Trim would throw
                        // NullReferenceException, which is not caught.
                        kurzwahl.Nummer = quickdialling.PhoneNumber.Trim();
                        kurzwahl.EstimatedEmail = quickdialling.EstimatedEmail;
                        kurzwahl.EstimatedFullNumber = quickdialling.EstimatedFullNumber;
                        kurzwahl.Dialnow = quickdialling.DiallingNow;
                        // Awaited once per entry, so the entries are filled one after another. The
                        // Trim here also requires a non-null ImAddress.
                        await kurzwahl.SetJidAsync(quickdialling.ImAddress.Trim());

                        quickdiallings.Add(kurzwahl);
                    }
                }
            }
            catch (BelroRa.WebserviceException ex)
            {
                if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                {
                    if (ex.ExtendedData != null)
                    {
                        Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                        SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                    }
                    // The retried list replaces the empty one.
                    if (!isRetrying)
                        quickdiallings = await GetProvisionedQuickdiallingsAsync(cancellationToken, true).ConfigureAwait(false);
                    else
                        log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                }
                else if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    HandleInvalidGrant();
                else
                    log.Error("Fehler beim Aufruf von GetProvisionedQuickdiallingsAsync");
            }

            return quickdiallings;
        }


        /// <summary>
        /// The reverse of the fetch: it builds one request per Kurzwahl and sends the whole set in
        /// a single save call.
        /// </summary>
        public async Task SetProvisionedQuickdiallingsAsync(ICollection<Kurzwahl> speeddials, CancellationToken cancellationToken, bool isRetrying = false)
        {
            log.Debug("SetProvisionedQuickdiallingsAsync");
            try
            {
                // The list is built inside the try block, so a retry rebuilds it from the same
                // speeddials collection. A null speeddials throws NullReferenceException, which
                // propagates.
                ICollection<BelroRa.ProvisionedQuickDiallingRequest> _speeddials = new List<BelroRa.ProvisionedQuickDiallingRequest>();
                foreach (Kurzwahl speeddial in speeddials)
                {
                    BelroRa.ProvisionedQuickDiallingRequest _speeddial = new BelroRa.ProvisionedQuickDiallingRequest();
                    _speeddial.Caption = speeddial.Bezeichnung;
                    _speeddial.ButtonId = speeddial.Id;
                    _speeddial.DiallingNow = speeddial.Dialnow;
                    // The null-conditional keeps a missing Jid as null instead of throwing. Nummer
                    // is handled the same way below.
                    _speeddial.ImAddress = speeddial.Jid?.Trim();
                    _speeddial.Internal = speeddial.Intern;
                    _speeddial.PhoneNumber = speeddial.Nummer?.Trim();
                    _speeddials.Add(_speeddial);
                }

                await service.SaveProvisionedQuickDiallingsAsync(_speeddials).ConfigureAwait(false);
            }
            catch (BelroRa.WebserviceException ex)
            {
                if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                {
                    if (ex.ExtendedData != null)
                    {
                        Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                        SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                    }
                    if (!isRetrying)
                        await SetProvisionedQuickdiallingsAsync(speeddials, cancellationToken, true).ConfigureAwait(false);
                    else
                        log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                }
                else if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    HandleInvalidGrant();
                else
                    log.Error("Fehler beim Aufruf von SetProvisionedQuickdiallingsAsync");
            }
        }


        /// <summary>
        /// Fetches the provisioned settings and converts each value from the service's string into
        /// int, bool or string.
        /// </summary>
        public async Task<ICollection<Setting>> GetProvisionedSettingsAsync(CancellationToken cancellationToken, bool isRetrying = false)
        {
            log.Debug("GetProvisionedSettingsAsync");
            // Starts empty, so failures yield an empty collection.
            ICollection<Setting> settings = new List<Setting>();
            try
            {
                ICollection<BelroRa.ProvisionSettingResponse> _settings = await service.GetProvisionedSettingsAsync().ConfigureAwait(false);
                if (_settings != null)
                {
                    foreach (BelroRa.ProvisionSettingResponse setting in _settings)
                    {
                        Setting s = new Setting(setting.KeyName);
                        s.ClientOnly = setting.ClientOnly;
                        s.KeyId = setting.KeyId;
                        s.KeyName = setting.KeyName;
                        // Readonly is taken from the response's Required flag.
                        s.Readonly = setting.Required;

                        // Sip and any level with no case of its own both map to User.
                        switch (setting.ProvisionLevel)
                        {
                            case BelroRa.ProvisionSettingResponseProvisionLevel.Global:
                                s.ProvisionLevel = Setting.ProvisionLevelType.Global;
                                break;
                            case BelroRa.ProvisionSettingResponseProvisionLevel.Customer:
                                s.ProvisionLevel = Setting.ProvisionLevelType.Customer;
                                break;
                            case BelroRa.ProvisionSettingResponseProvisionLevel.Section:
                                s.ProvisionLevel = Setting.ProvisionLevelType.Section;
                                break;
                            case BelroRa.ProvisionSettingResponseProvisionLevel.Sip:
                                s.ProvisionLevel = Setting.ProvisionLevelType.User;
                                break;
                            default:
                                s.ProvisionLevel = Setting.ProvisionLevelType.User;
                                break;
                        }

                        // A value that Tools.Utils.IsNumeric accepts becomes Int32, so "42"
                        // becomes 42. Exactly "true" or "false" becomes bool. Anything else stays
                        // a string, so "True" remains text.
                        if (Tools.Utils.IsNumeric(setting.Value))
                            s.Value = Convert.ToInt32(setting.Value);
                        else if (setting.Value == "true" || setting.Value == "false")
                            s.Value = Convert.ToBoolean(setting.Value);
                        else
                            s.Value = setting.Value;

                        settings.Add(s);
                    }
                }
            }
            catch (BelroRa.WebserviceException ex)
            {
                if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                {
                    if (ex.ExtendedData != null)
                    {
                        Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                        SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                    }
                    // The retried settings replace the empty collection.
                    if (!isRetrying)
                        settings = await GetProvisionedSettingsAsync(cancellationToken, true).ConfigureAwait(false);
                    else
                        log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                }
                else if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    HandleInvalidGrant();
                else
                    log.Error("Fehler beim Aufruf von GetProvisionedSettingsAsync");
            }

            return settings;
        }


        /// <summary>
        /// The reverse of GetProvisionedSettingsAsync: it tags each value with a ValueType and
        /// sends all of them in one save call.
        /// </summary>
        public async Task SetProvisionedSettingsAsync(ICollection<Setting> settings, CancellationToken cancellationToken, bool isRetrying = false)
        {
            log.Debug("SetProvisionedSettingsAsync");
            try
            {
                ICollection<BelroRa.ProvisionSettingUpdateRequest> _settings = new List<BelroRa.ProvisionSettingUpdateRequest>();
                foreach (Setting s in settings)
                {
                    BelroRa.ProvisionSettingUpdateRequest _setting = new BelroRa.ProvisionSettingUpdateRequest();
                    _setting.KeyName = s.KeyName;

                    // String values are sent as they are, with ValueType String.
                    if (s.Value is string)
                    {
                        _setting.Value = (string)s.Value;
                        _setting.ValueType = BelroRa.ProvisionSettingUpdateRequestValueType.String;
                    }
                    else if (s.Value is Int64 || s.Value is Int32)
                    {
                        _setting.Value = Convert.ToString(s.Value);
                        _setting.ValueType = BelroRa.ProvisionSettingUpdateRequestValueType.Number;
                    }
                    else if (s.Value is bool)
                    {
                        // Convert.ToString on a bool gives "True" or "False". Lowercasing yields
                        // "true" or "false", the exact spellings GetProvisionedSettingsAsync turns
                        // back into bool.
                        _setting.Value = Convert.ToString(s.Value).ToLower();
                        _setting.ValueType = BelroRa.ProvisionSettingUpdateRequestValueType.Boolean;
                    }
                    
                    // A value of any other type, or a null value, still adds a request that
                    // carries only KeyName.
                    _settings.Add(_setting);
                }

                await service.SaveProvisionedSettingsAsync(_settings).ConfigureAwait(false);
            }
            catch (BelroRa.WebserviceException ex)
            {
                if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                {
                    if (ex.ExtendedData != null)
                    {
                        Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                        SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                    }
                    if (!isRetrying)
                        await SetProvisionedSettingsAsync(settings, cancellationToken, true).ConfigureAwait(false);
                    else
                        log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                }
                else if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    HandleInvalidGrant();
                else
                    log.Error("Fehler beim Aufruf von SetProvisionedSettingsAsync");
            }
        }


        /// <summary>
        /// Decodes the call-type bitmask. Bit 1 means missed, 4 received, 2 outgoing and 32
        /// forbidden; other bits are ignored. For example, 7 gives missed, received and outgoing,
        /// always in that order.
        /// </summary>
        private ICollection<BelroRa.Anonymous> TranslateCallType(int type)
        {
            ICollection<BelroRa.Anonymous> types = new List<BelroRa.Anonymous>();
            if ((type & 1) == 1)
                types.Add(BelroRa.Anonymous.Incoming_Missed);
            if ((type & 4) == 4)
                types.Add(BelroRa.Anonymous.Incoming_Received);
            if ((type & 2) == 2)
                types.Add(BelroRa.Anonymous.Outgoing);
            if ((type & 32) == 32)
                types.Add(BelroRa.Anonymous.Outgoing_Forbidden);

            return types;
        }


        /// <summary>
        /// Fetches the private phonebook and maps each entry with all its numbers.
        /// </summary>
        public async Task<ICollection<PhonebookEntry>> GetPhonebookPrivateAsync(CancellationToken cancellationToken, bool isRetrying = false)
        {
            log.Debug("GetPhonebookPrivateAsync");
            // Starts empty, so failures return an empty collection.
            ICollection<PhonebookEntry> phonebookEntries = new List<PhonebookEntry>();
            try
            {
                ICollection<BelroRa.PhoneBookPrivateResponse> _entries = await this.service.GetPhonebookPrivateAsync().ConfigureAwait(false);
                if (_entries != null)
                {
                    foreach (BelroRa.PhoneBookPrivateResponse _entry in _entries)
                    {
                        PhonebookEntry entry = new PhonebookEntry();
                        entry.Address1 = _entry.Address1;
                        entry.Address2 = _entry.Address2;
                        entry.City = _entry.City;
                        entry.Company = _entry.Company;
                        entry.DisplayAs = _entry.DisplayAs;
                        entry.Email = _entry.Email;
                        entry.Firstname = _entry.FirstName;
                        // The numeric id is converted to a string for PhonebookEntry.
                        entry.Id = Convert.ToString(_entry.Id);
                        entry.ImAddress = _entry.ImContact;
                        entry.Lastname = _entry.LastName;
                        entry.Notes = _entry.Notes;
                        entry.PostalCode = _entry.PostalCode;
                        List<PhoneNumber> numbers = new List<PhoneNumber>();
                        // A null PhoneNumbers collection throws NullReferenceException, which is
                        // not caught here.
                        foreach (BelroRa.PhoneBookPrivatePhoneNumber _number in _entry.PhoneNumbers)
                        {
                            PhoneNumber number = new PhoneNumber();
                            number.IsDefault = _number.DefaultNumber;
                            number.Number = _number.Number;
                            // Each number type goes through TranslateNumberType, which falls back
                            // to Unknown.
                            number.Type = TranslateNumberType(_number.Type);
                            numbers.Add(number);
                        }
                        entry.Numbers = numbers;
                        phonebookEntries.Add(entry);
                    }
                }
            }
            catch (BelroRa.WebserviceException ex)
            {
                if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED)
                {
                    if (ex.ExtendedData != null)
                    {
                        Tuple<string, string> tokens = ex.ExtendedData as Tuple<string, string>;
                        SaveNewLoginTokens(tokens.Item1, tokens.Item2);
                    }
                    // The retried entries replace the empty collection.
                    if (!isRetrying)
                        phonebookEntries = await GetPhonebookPrivateAsync(cancellationToken, true).ConfigureAwait(false);
                    else
                        log.Error("Aufruf trotz Token-Refresh fehlgeschlagen");
                }
                else if (ex.ErrorCode == BelroRa.Service.WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                    HandleInvalidGrant();
                else
                    log.Error("Fehler beim Aufruf von GetPhonebookPrivate");
            }
            
            return phonebookEntries;
        }
        #endregion


        #region translation
        /// <summary>
        /// Turns a call status into the integer code stored in CallHistoryItem.Type. Outgoing and
        /// Outgoing_Forbidden share 1, Incoming_Received gives 4, Incoming_Missed gives 2, and any
        /// other status gives 0.
        /// </summary>
        private int TranslateCallType(BelroRa.CallHistoryResponseStatus type)
        {
            switch (type)
            {
                case BelroRa.CallHistoryResponseStatus.Outgoing:
                case BelroRa.CallHistoryResponseStatus.Outgoing_Forbidden:
                    return 1;
                case BelroRa.CallHistoryResponseStatus.Incoming_Received:
                    return 4;
                case BelroRa.CallHistoryResponseStatus.Incoming_Missed:
                    return 2;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Maps each service number type to the app type of the same name.
        /// </summary>
        private PhoneNumberType TranslateNumberType(BelroRa.PhoneBookPrivatePhoneNumberType type)
        {
            switch(type)
            {
                case BelroRa.PhoneBookPrivatePhoneNumberType.UNKNOWN:
                    return PhoneNumberType.Unknown;
                case BelroRa.PhoneBookPrivatePhoneNumberType.ASSISTANT:
                    return PhoneNumberType.Assistant;
                case BelroRa.PhoneBookPrivatePhoneNumberType.FAX_BUSINESS:
                    return PhoneNumberType.FaxBusiness;
                case BelroRa.PhoneBookPrivatePhoneNumberType.BUSINESS:
                    return PhoneNumberType.Business;
                case BelroRa.PhoneBookPrivatePhoneNumberType.BUSINESS_2:
                    return PhoneNumberType.Business2;
                case BelroRa.PhoneBookPrivatePhoneNumberType.CAR:
                    return PhoneNumberType.Car;
                case BelroRa.PhoneBookPrivatePhoneNumberType.COMPANY:
                    return PhoneNumberType.Company;
                case BelroRa.PhoneBookPrivatePhoneNumberType.PRIVATE:
                    return PhoneNumberType.Private;
                case BelroRa.PhoneBookPrivatePhoneNumberType.FAX_PRIVATE:
                    return PhoneNumberType.FaxPrivate;
                case BelroRa.PhoneBookPrivatePhoneNumberType.ISDN:
                    return PhoneNumberType.Isdn;
                case BelroRa.PhoneBookPrivatePhoneNumberType.MOBILE:
                    return PhoneNumberType.Mobile;
                case BelroRa.PhoneBookPrivatePhoneNumberType.OTHER:
                    return PhoneNumberType.Other;
                case BelroRa.PhoneBookPrivatePhoneNumberType.FAX_OTHER:
                    return PhoneNumberType.FaxOther;
                case BelroRa.PhoneBookPrivatePhoneNumberType.PAGER:
                    return PhoneNumberType.Pager;
                case BelroRa.PhoneBookPrivatePhoneNumberType.MAIN:
                    return PhoneNumberType.Main;
                case BelroRa.PhoneBookPrivatePhoneNumberType.RADIO:
                    return PhoneNumberType.Radio;
                case BelroRa.PhoneBookPrivatePhoneNumberType.TELEX:
                    return PhoneNumberType.Telex;
                case BelroRa.PhoneBookPrivatePhoneNumberType.TEXTPHONE:
                    return PhoneNumberType.Textphone;
                case BelroRa.PhoneBookPrivatePhoneNumberType.INTERN:
                    return PhoneNumberType.Intern;
        }
            // Reached only for values with no case above, which are then treated as Unknown.
            return PhoneNumberType.Unknown;
        }
        #endregion
    }
}
