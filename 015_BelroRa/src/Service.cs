/*
 * Wraps a generated REST client for one web service. ConnectAsync builds a shared HttpClient and
 * the generated Client. When no access token is given, it gets OAuth tokens by password grant,
 * then reports the outcome through a callback. Each API method runs its call under a short Polly
 * retry and hands a SwaggerException to HandleSwaggerExceptionAsync. That method turns it into a
 * WebserviceException carrying one of the integer result codes; on a 401 it first refreshes the
 * token, falling back to the password grant. The token methods update the token fields and the
 * bearer header in place. Until ConnectAsync has run, the API methods return null or do nothing.
 */
using log4net;
using IdentityModel.Client;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Polly;
using Polly.Retry;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;

namespace BelroRa
{
    public class Service
    {
        /// <summary>
        /// Logger named after the declaring type, found by reflection so the line needs no type
        /// name.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Caller-facing phone category; ServiceUtils.TranslatePhoneType maps it onto the generated
        /// PhoneClassifier for GetQuickDiallingsAsync.
        /// </summary>
        public enum PhoneType
        {
            PhoneA,
            PhoneB,
            PhoneC,
            PhoneD
        };

        /// <summary>
        /// Result codes shared by the ConnectAsync callback and WebserviceException.ErrorCode;
        /// callers compare against these values, so renumbering them changes what callers see.
        /// </summary>
        public static readonly int WEBSERVICE_RETURN_VALUE_CALL_OK = 0;
        public static readonly int WEBSERVICE_RETURN_VALUE_CALL_FAILED = 1;
        /// <summary>
        /// Thrown only after a 401 led to a successful token refresh; the new tokens travel in
        /// ExtendedData so the caller can store them and repeat its request.
        /// </summary>
        public static readonly int WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED = 2;
        public static readonly int WEBSERVICE_RETURN_VALUE_INVALID_CERTIFICATE = 3;
        public static readonly int WEBSERVICE_RETURN_VALUE_INVALID_GRANT = 4;
        /// <summary>
        /// Returned by RetrieveTokensAsync when a WebException appears in the inner-exception
        /// chain, with that exception's message as the info string.
        /// </summary>
        public static readonly int WEBSERVICE_RETURN_VALUE_INVALID_SERVER = 5;

        /// <summary>
        /// Created in ConnectAsync; its default bearer header authenticates every call made through
        /// swaggerClient, and the token methods replace that header.
        /// </summary>
        private HttpClient httpClient;
        /// <summary>
        /// Null until ConnectAsync runs; most API methods check it and return null or do nothing
        /// while it is null.
        /// </summary>
        private Client swaggerClient;

        /// <summary>
        /// Current tokens; overwritten by RetrieveTokensAsync and RefreshTokenAsync, and handed
        /// back to the caller through the callback or WebserviceException.ExtendedData.
        /// </summary>
        private string accessToken;
        private string refreshToken;

        /// <summary>
        /// Invoked once per ConnectAsync with (info strings, userdata, result code); userdata is
        /// passed back unchanged.
        /// </summary>
        private Action<string[], object, int> callbackFunc;
        private object userdata;
        /// <summary>
        /// Sent as the extra device_id form parameter on every token request.
        /// </summary>
        private string deviceId;
        private string username;
        private string password;
        private string baseUrl;
        /// <summary>
        /// OAuth client id used for both the password grant and the refresh-token grant.
        /// </summary>
        private readonly string clientId = "app";

        /// <summary>
        /// Username and Password feed the password grant, both at connect time and as the fallback
        /// when a refresh fails, so they must stay valid for the life of the instance.
        /// </summary>
        public string Username
        {
            get { return username; }
            set { username = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// Copied into swaggerClient by ConnectAsync and read again on every token request as
        /// BaseUrl + "/oauth/token"; changing it after connecting affects token requests but not
        /// the client already built.
        /// </summary>
        public string BaseUrl
        {
            get { return baseUrl; }
            set { baseUrl = value; }
        }

        /// <summary>
        /// Retries token requests on HttpRequestException, waiting one second before each of two
        /// retries: at most three attempts, then the last exception goes to the caller's catch.
        /// Token error responses are converted to HttpRequestException, so they are retried too.
        /// </summary>
        private readonly AsyncRetryPolicy retryPolicyAsync =
                    Policy.Handle<HttpRequestException>().
                    WaitAndRetryAsync(new[]
                    {
                        TimeSpan.FromSeconds(1),
                        TimeSpan.FromSeconds(1)
                    });

        /// <summary>
        /// Retries an API call once after one second on SwaggerException, so a 401 is tried twice
        /// before HandleSwaggerExceptionAsync refreshes the token; other exception types are not
        /// retried.
        /// </summary>
        private readonly AsyncRetryPolicy retryPolicyMethodCallAsync =
                    Policy.Handle<SwaggerException>().
                    WaitAndRetryAsync(new[]
                    {
                        TimeSpan.FromSeconds(1)
                    });

        public Service()
        {

        }

        /// <summary>
        /// Stores the caller's state and builds the HTTP and API clients. It then uses the given
        /// tokens as they are, or fetches new ones with Username and Password when accessToken is
        /// null or blank. The callback gets [access, refresh] on success and an empty array on
        /// invalid grant. Otherwise it gets a one-element array with RetrieveTokensAsync's info
        /// string, either a WebException message or "". Set BaseUrl before calling, because it is
        /// copied into the client here.
        /// </summary>
        public async Task ConnectAsync(Action<string[], object, int> callbackFunc, string accessToken, string refreshToken, string deviceId, object userdata)
        {
            log.Debug("");

            this.deviceId = deviceId;
            this.userdata = userdata;

            this.callbackFunc = callbackFunc;
            this.accessToken = accessToken;
            this.refreshToken = refreshToken;

            // Each call replaces both clients, so a reconnect starts with a fresh bearer header.
            httpClient = new HttpClient();
            swaggerClient = new Client(httpClient) { BaseUrl = baseUrl };

            if (string.IsNullOrWhiteSpace(this.accessToken))
            {
                // RetrieveTokensAsync writes this.accessToken and this.refreshToken itself on
                // success, which is why the header and callback below read the fields rather than
                // retVal.
                Tuple<string, int> retVal = await RetrieveTokensAsync(username, password);
                if (retVal.Item2 == WEBSERVICE_RETURN_VALUE_CALL_OK)
                {
                    httpClient.SetBearerToken(this.accessToken);
                    callbackFunc(new string[] { this.accessToken, this.refreshToken }, this.userdata, WEBSERVICE_RETURN_VALUE_CALL_OK);
                }
                else if (retVal.Item2 == WEBSERVICE_RETURN_VALUE_INVALID_GRANT)
                {
                    callbackFunc(new string[] { }, this.userdata, WEBSERVICE_RETURN_VALUE_INVALID_GRANT);
                }
                else
                {
                    callbackFunc(new string[] { retVal.Item1 }, this.userdata, retVal.Item2);
                }
            }
            else
            {
                // Supplied tokens are not checked here; an expired one surfaces later as a 401
                // handled by HandleSwaggerExceptionAsync.
                httpClient.SetBearerToken(this.accessToken);
                callbackFunc(new string[] { this.accessToken, this.refreshToken }, this.userdata, WEBSERVICE_RETURN_VALUE_CALL_OK);
            }
        }

        /// <summary>
        /// Opens a request to the scheme and authority of url, then reads the certificate the
        /// connection presented from its ServicePoint. certInfos receives issuer, subject, expiry,
        /// public key and serial number, and the return value is X509Certificate2.Verify's chain
        /// check. Any exception yields false, with certInfos still null if it happened before they
        /// were filled.
        /// </summary>
        private bool CheckServerCertificate(string url, out string[] certInfos)
        {
            certInfos = null;
            try
            {
                Uri serverUrl = new Uri(url);
                HttpWebRequest serverCert = (HttpWebRequest)HttpWebRequest.Create(serverUrl.GetLeftPart(UriPartial.Authority));

                HttpWebResponse response = (HttpWebResponse)serverCert.GetResponse();

                // The response body is not needed; the certificate stays available on the
                // ServicePoint after closing.
                response.Close();

                X509Certificate2 x509 = new X509Certificate2(serverCert.ServicePoint.Certificate);

                certInfos = new string[] { x509.Issuer, x509.Subject, x509.GetExpirationDateString(), x509.GetPublicKeyString(), x509.GetSerialNumberString() };

                return x509.Verify();
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Password grant against BaseUrl + "/oauth/token"; on success it sets the token fields but
        /// not the bearer header, which callers set. Returns (info, code): ("", 0) on success, ("",
        /// 4) for invalid_grant, (message, 5) when a WebException is in the chain, otherwise ("",
        /// 1).
        /// </summary>
        private async Task<Tuple<string, int>> RetrieveTokensAsync(string username, string password)
        {
            try
            {
                await retryPolicyAsync.ExecuteAsync(
                    async () =>
                    {
                        TokenResponse tokenResponse = await httpClient.RequestPasswordTokenAsync(
                        new PasswordTokenRequest()
                        {
                            Address = baseUrl + "/oauth/token",
                            ClientId = clientId,
                            UserName = username,
                            Password = password,
                            Parameters = { { "device_id", deviceId } }
                        }).ConfigureAwait(false);

                        // Throwing turns an error response into HttpRequestException so
                        // retryPolicyAsync retries it and the catch below can classify it; the
                        // OAuth error string becomes the exception message.
                        if (tokenResponse.IsError)
                        {
                            throw new HttpRequestException(tokenResponse.Error, tokenResponse.Exception);
                        }
                        // These writes happen only on a successful attempt; a failed attempt
                        // leaves the previous tokens in place.
                        accessToken = tokenResponse.AccessToken;
                        refreshToken = tokenResponse.RefreshToken;
                    });
            }
            catch (HttpRequestException e)
            {
                log.Error("unable requesting access token");
                int retVal = WEBSERVICE_RETURN_VALUE_CALL_FAILED;
                string certInfo = string.Empty;
                // The message equals the OAuth error code, so a rejected password gives
                // "invalid_grant"; this check runs only after all three attempts have failed.
                if (e.Message == "invalid_grant")
                {
                    retVal = WEBSERVICE_RETURN_VALUE_INVALID_GRANT;
                }
                else
                {
                    // Walks the whole inner chain, and a later WebException overwrites an earlier
                    // one. Example: HttpRequestException, then WebException, then
                    // AuthenticationException gives code 5 with the WebException's message.
                    for (Exception ex = e.InnerException; ex != null; ex = ex.InnerException)
                    { 
                        //hack because java would throw a CertPathValidatorException - but this does not exist in .net 
                        if (ex is System.Net.WebException)
                        {
                            retVal = WEBSERVICE_RETURN_VALUE_INVALID_SERVER;
                            certInfo = ex.Message;
                        }
                    }
                }
                return new Tuple<string, int>(certInfo, retVal);
            }
            catch (Exception)
            {
                // Non-HTTP failures are not retried by retryPolicyAsync and map to the generic
                // failure code with an empty info string.
                log.Error("unable requesting access token");

                return new Tuple<string, int>("", WEBSERVICE_RETURN_VALUE_CALL_FAILED);
            }

            return new Tuple<string, int>("", WEBSERVICE_RETURN_VALUE_CALL_OK);
        }

        /// <summary>
        /// Refresh-token grant that updates the fields and the bearer header on success, returning
        /// (ok, access, refresh). With no refresh token it fails at once, without trying the
        /// password grant.
        /// </summary>
        private async Task<Tuple<bool, string, string>> RefreshTokenAsync()
        {
            if (string.IsNullOrEmpty(refreshToken))
            {
                log.Error("refresh token is empty");
                return new Tuple<bool, string, string>(false, "", "");
            }
            log.Debug("");

            try
            {
                await retryPolicyAsync.ExecuteAsync(
                       async () =>
                       {
                           TokenResponse tokenResponse = await httpClient.RequestRefreshTokenAsync(
                            new RefreshTokenRequest()
                            {
                                Address = baseUrl + "/oauth/token",
                                ClientId = clientId,
                                RefreshToken = refreshToken,
                                Parameters = { { "device_id", deviceId } }
                            }).ConfigureAwait(false);
                           if (tokenResponse.IsError)
                           {
                               throw new HttpRequestException(tokenResponse.Error, tokenResponse.Exception);
                           }
                           httpClient.SetBearerToken(tokenResponse.AccessToken);

                           accessToken = tokenResponse.AccessToken;
                           refreshToken = tokenResponse.RefreshToken;
                       });
            }
            catch (Exception e)
            {
                // Any refresh failure, after its retries, falls back to the password grant with
                // the stored credentials; that grant's detailed result code is reduced to a plain
                // false.
                log.Error("unable refreshing token", e);

                log.Info("retry with username/password");

                        Tuple<string, int> retVal = await RetrieveTokensAsync(username, password);
                        if (retVal.Item2 == WEBSERVICE_RETURN_VALUE_CALL_OK)
                        {
                            // Needed because RetrieveTokensAsync sets only the token fields, not
                            // the header.
                            httpClient.SetBearerToken(accessToken);
                        }
                        else
                        {
                            return new Tuple<bool, string, string>(false, "", "");
                        }
            }

            return new Tuple<bool, string, string>(true, accessToken, refreshToken);
        }

        /// <summary>
        /// Always throws a WebserviceException, so the API methods' catch blocks never return
        /// normally after calling it. A 401 triggers a token refresh: success gives code 2 with
        /// (access, refresh) in ExtendedData, and failure gives code 4. Any other status gives code
        /// 1.
        /// </summary>
        private async Task HandleSwaggerExceptionAsync(SwaggerException e)
        {
            log.Warn("SwaggerException occurred");

            if (e.StatusCode == 401)
            {
                log.Debug("Try refreshing token");
                Tuple<bool, string, string> refreshResult = await RefreshTokenAsync().ConfigureAwait(false);
                if (refreshResult.Item1)
                {
                    throw new WebserviceException(WEBSERVICE_RETURN_VALUE_UNAUTHORIZED_RETRY_NEEDED, new Tuple<string, string>(refreshResult.Item2, refreshResult.Item3));
                }
                else
                {
                    throw new WebserviceException(WEBSERVICE_RETURN_VALUE_INVALID_GRANT);
                }
            }

            throw new WebserviceException(WEBSERVICE_RETURN_VALUE_CALL_FAILED);
        }

        /// <summary>
        /// Runs the call under retryPolicyMethodCallAsync and sends a SwaggerException through
        /// HandleSwaggerExceptionAsync. Other exceptions are swallowed, so a null result means
        /// either no client or a non-API failure. The WebserviceException raised inside the
        /// SwaggerException catch is not caught by the sibling catch (Exception), so it reaches the
        /// caller.
        /// </summary>
        public async Task<ICollection<ParticipantResponse>> FindParticipantsAsync(string number)
        {
            ICollection<ParticipantResponse> result = null;

            if (swaggerClient != null)
            {
                try
                {
                    await retryPolicyMethodCallAsync.ExecuteAsync(
                    async () =>
                    {
                        result = await swaggerClient.FindParticipantsUsingGETAsync(number).ConfigureAwait(false);
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception)
                {
                }
            }

            return result;
        }

        /// <summary>
        /// The inner catch only rethrows, so behaviour matches the other getters.
        /// </summary>
        public async Task<AuthenticationInfoResponse> GetAuthInfoAsync()
        {
            AuthenticationInfoResponse result = null;

            if (swaggerClient != null)
            {
                try
                {
                    await retryPolicyMethodCallAsync.ExecuteAsync(
                    async () =>
                    {
                        result = await swaggerClient.GetAuthenticationInfoUsingGETAsync().ConfigureAwait(false);
                    });
                }
                catch (SwaggerException e)
                {
                    try
                    {
                        await HandleSwaggerExceptionAsync(e);
                    }
                    catch (WebserviceException)
                    {
                        throw;
                    }
                }
                catch (Exception)
                {
                }
            }

            return result;
        }

        /// <summary>
        /// callType, hoursBack and numberItems are passed unchanged to the generated call.
        /// </summary>
        public async Task<ICollection<CallHistoryResponse>> GetCallHistoryAsync(IEnumerable<Anonymous> callType, int hoursBack, int numberItems)
        {
            ICollection<CallHistoryResponse> result = null;

            if (swaggerClient != null)
            {
                try
                {
                    await retryPolicyMethodCallAsync.ExecuteAsync(
                    async () =>
                    {
                        result = await swaggerClient.FindCallHistoriesUsingGETAsync(callType, hoursBack, numberItems).ConfigureAwait(false);
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception)
                {
                }
            }

            return result;
        }

        public async Task<ICollection<VoiceMessageResponse>> GetVoicemessagesAsync(int queueId)
        {
            ICollection<VoiceMessageResponse> result = null;

            if (swaggerClient != null)
            {
                try
                {
                    await retryPolicyMethodCallAsync.ExecuteAsync(
                    async () =>
                    {
                        result = await swaggerClient.FindVoiceMessagesUsingGETAsync(queueId).ConfigureAwait(false);
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception)
                {
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the raw message bytes, or null when the client is missing or a non-API failure
        /// was swallowed.
        /// </summary>
        public async Task<byte []> GetVoicemessageDataAsync(long voiceMessageId)
        {
            byte[] result = null;

            if (swaggerClient != null)
            {
                try
                {
                    await retryPolicyMethodCallAsync.ExecuteAsync(
                    async () =>
                    {
                        result = await swaggerClient.GetVoiceMessageDataUsingGETAsync(voiceMessageId).ConfigureAwait(false);
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception)
                {
                }
            }

            return result;
        }

        /// <summary>
        /// The id goes both into the request body and as the separate argument of the update call.
        /// </summary>
        public async Task SetVoicemessageReadAsync(long voicemessageId, bool read)
        {
            if (swaggerClient != null)
            {
                try
                {
                    await retryPolicyMethodCallAsync.ExecuteAsync(
                    async () =>
                    {
                        VoiceMessageUpdateRequest voiceMessageUpdateRequest = new VoiceMessageUpdateRequest();
                        voiceMessageUpdateRequest.Id = voicemessageId;               
                        voiceMessageUpdateRequest.Read = read;
                        await swaggerClient.UpdateVoiceMessageReadFlagsUsingPUTAsync(voiceMessageUpdateRequest, voicemessageId).ConfigureAwait(false);
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Unlike the voice message update, the id is passed only as the argument, not in the
        /// request body.
        /// </summary>
        public async Task SetCallhistoryReadAsync(long callHistoryId, bool invisible, bool read)
        {
            if (swaggerClient != null)
            {
                try
                {
                    await retryPolicyMethodCallAsync.ExecuteAsync(
                    async () =>
                    {
                        CallHistoryUpdateRequest callHistoryUpdateRequest = new CallHistoryUpdateRequest();
                        callHistoryUpdateRequest.Read = read;
                        callHistoryUpdateRequest.Invisible = invisible;
                        await swaggerClient.UpdateCallHistoryFlagsUsingPUTAsync(callHistoryId, callHistoryUpdateRequest).ConfigureAwait(false);
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The translation runs inside the retried lambda, so it is repeated on each attempt.
        /// </summary>
        public async Task<ICollection<QuickDiallingResponse>> GetQuickDiallingsAsync(PhoneType phoneType)
        {
            ICollection<QuickDiallingResponse> result = null;

            if (swaggerClient != null)
            {
                try
                {
                    await retryPolicyMethodCallAsync.ExecuteAsync(
                    async () =>
                    {
                        result = await swaggerClient.FindQuickDiallingsUsingGETAsync(ServiceUtils.TranslatePhoneType(phoneType)).ConfigureAwait(false);
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception)
                {
                }
            }

            return result;
        }

        public async Task<ICollection<QuickDiallingResponse>> GetProvisionedQuickDiallingsAsync()
        {
            ICollection<QuickDiallingResponse> result = null;

            if (swaggerClient != null)
            {
                try
                {
                    await retryPolicyMethodCallAsync.ExecuteAsync(
                    async () =>
                    {
                        result = await swaggerClient.FindProvisionedQuickDiallingsUsingGETAsync().ConfigureAwait(false);
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception)
                {
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike the getters, other exceptions are logged and rethrown as code 1, so a failed save
        /// is reported; with no client it returns without doing anything.
        /// </summary>
        public async Task SaveProvisionedQuickDiallingsAsync(ICollection<ProvisionedQuickDiallingRequest> quickDiallings)
        {
            if (swaggerClient != null)
            {
                try
                {
                    await retryPolicyMethodCallAsync.ExecuteAsync(
                    async () =>
                    {
                        ProvisionedQuickDiallingsRequest request = new ProvisionedQuickDiallingsRequest();
                        request.ProvisionedQuickDiallings = quickDiallings;
                        await swaggerClient.SaveProvisionedQuickDiallingsUsingPOSTAsync(request).ConfigureAwait(false);
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                    log.Error("unable saving provisioned quick diallings", e);
                    throw new WebserviceException(WEBSERVICE_RETURN_VALUE_CALL_FAILED);
                }
            }
        }

        /// <summary>
        /// Requests only the Setting category of provision settings, the same category
        /// SaveProvisionedSettingsAsync writes.
        /// </summary>
        public async Task<ICollection<ProvisionSettingResponse>> GetProvisionedSettingsAsync()
        {
            ICollection<ProvisionSettingResponse> result = null;

            if (swaggerClient != null)
            {
                try
                {
                    await retryPolicyMethodCallAsync.ExecuteAsync(
                    async () =>
                    {
                        result = await swaggerClient.FindProvisionSettingsUsingGETAsync(SettingType.Setting).ConfigureAwait(false);
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception)
                {
                }
            }

            return result;
        }

        public async Task SaveProvisionedSettingsAsync(ICollection<ProvisionSettingUpdateRequest> settings)
        {
            if (swaggerClient != null)
            {
                try
                {
                    await retryPolicyMethodCallAsync.ExecuteAsync(
                    async () =>
                    {
                        ProvisionSettingUpdatesRequest request = new ProvisionSettingUpdatesRequest();
                        request.ProvisionSettings = settings;
                        await swaggerClient.SaveProvisionSettingsUsingPOSTAsync(request, SettingType2.Setting).ConfigureAwait(false);
                    });
                }
                catch (SwaggerException e)
                {
                    await HandleSwaggerExceptionAsync(e);
                }
                catch (Exception e)
                {
                    log.Error("unable saving provisioned settings", e);
                    throw new WebserviceException(WEBSERVICE_RETURN_VALUE_CALL_FAILED);
                }
            }
        }

        /// <summary>
        /// Has no client check; before ConnectAsync the call fails inside the lambda, catch
        /// (Exception) absorbs that, and null is returned as in the other getters.
        /// </summary>
        public async Task<ICollection<PhoneBookPrivateResponse>> GetPhonebookPrivateAsync()
        {
            ICollection<PhoneBookPrivateResponse> result = null;

            try
            {
                await retryPolicyMethodCallAsync.ExecuteAsync(
                async () =>
                {
                    result = await swaggerClient.FindPhoneBookPrivateUsingGETAsync().ConfigureAwait(false);
                });
            }
            catch (SwaggerException e)
            {
                await HandleSwaggerExceptionAsync(e);
            }
            catch (Exception)
            {
            }

            return result;
        }
    }

    /// <summary>
    /// Maps PhoneType one-to-one onto the generated PhoneClassifier; values outside the four named
    /// members, e.g. (PhoneType)7, fall back to PhoneA.
    /// </summary>
    public static class ServiceUtils
    {
        public static PhoneClassifier TranslatePhoneType(Service.PhoneType phoneType)
        {
            switch (phoneType)
            {
                case Service.PhoneType.PhoneA:
                    return PhoneClassifier.PhoneA;
                case Service.PhoneType.PhoneB:
                    return PhoneClassifier.PhoneB;
                case Service.PhoneType.PhoneC:
                    return PhoneClassifier.PhoneC;
                case Service.PhoneType.PhoneD:
                    return PhoneClassifier.PhoneD;
                default:
                    return PhoneClassifier.PhoneA;
            }
        }
    }
}
