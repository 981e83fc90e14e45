using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BelroRa
{
    /// <summary>
    /// Client of the REST service: JSON over HTTP, one method per route, relative to BaseUrl. The
    /// bearer token is whatever the given HttpClient carries.
    /// </summary>
    public partial class Client
    {
        private readonly HttpClient _httpClient;

        public Client(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public string BaseUrl { get; set; } = "";

        public Task<ICollection<ParticipantResponse>> FindParticipantsUsingGETAsync(string number)
        {
            return SendAsync<ICollection<ParticipantResponse>>(HttpMethod.Get, "participants?number=" + Uri.EscapeDataString(number ?? ""), null);
        }

        public Task<AuthenticationInfoResponse> GetAuthenticationInfoUsingGETAsync()
        {
            return SendAsync<AuthenticationInfoResponse>(HttpMethod.Get, "authenticationInfo", null);
        }

        public Task<ICollection<CallHistoryResponse>> FindCallHistoriesUsingGETAsync(IEnumerable<Anonymous> callType, int hoursBack, int numberItems)
        {
            string query = string.Concat((callType ?? Enumerable.Empty<Anonymous>()).Select(t => "callType=" + ConvertToString(t) + "&"));
            return SendAsync<ICollection<CallHistoryResponse>>(HttpMethod.Get, "callHistories?" + query + "hoursBack=" + hoursBack + "&numberItems=" + numberItems, null);
        }

        public Task UpdateCallHistoryFlagsUsingPUTAsync(long id, CallHistoryUpdateRequest request)
        {
            return SendAsync<object>(HttpMethod.Put, "callHistories/" + id, request);
        }

        public Task<ICollection<VoiceMessageResponse>> FindVoiceMessagesUsingGETAsync(int queueId)
        {
            return SendAsync<ICollection<VoiceMessageResponse>>(HttpMethod.Get, "voiceMessages?queueId=" + queueId, null);
        }

        public Task<byte[]> GetVoiceMessageDataUsingGETAsync(long id)
        {
            return SendAsync<byte[]>(HttpMethod.Get, "voiceMessages/" + id + "/data", null);
        }

        public Task UpdateVoiceMessageReadFlagsUsingPUTAsync(VoiceMessageUpdateRequest request, long id)
        {
            return SendAsync<object>(HttpMethod.Put, "voiceMessages/" + id, request);
        }

        public Task<ICollection<QuickDiallingResponse>> FindQuickDiallingsUsingGETAsync(PhoneClassifier phoneClassifier)
        {
            return SendAsync<ICollection<QuickDiallingResponse>>(HttpMethod.Get, "quickDiallings?phoneClassifier=" + ConvertToString(phoneClassifier), null);
        }

        public Task<ICollection<QuickDiallingResponse>> FindProvisionedQuickDiallingsUsingGETAsync()
        {
            return SendAsync<ICollection<QuickDiallingResponse>>(HttpMethod.Get, "quickDiallings/provisioned", null);
        }

        public Task SaveProvisionedQuickDiallingsUsingPOSTAsync(ProvisionedQuickDiallingsRequest request)
        {
            return SendAsync<object>(HttpMethod.Post, "quickDiallings/provisioned", request);
        }

        public Task<ICollection<ProvisionSettingResponse>> FindProvisionSettingsUsingGETAsync(SettingType settingType)
        {
            return SendAsync<ICollection<ProvisionSettingResponse>>(HttpMethod.Get, "provisionSettings?settingType=" + ConvertToString(settingType), null);
        }

        public Task SaveProvisionSettingsUsingPOSTAsync(ProvisionSettingUpdatesRequest request, SettingType2 settingType)
        {
            return SendAsync<object>(HttpMethod.Post, "provisionSettings?settingType=" + ConvertToString(settingType), request);
        }

        public Task<ICollection<PhoneBookPrivateResponse>> FindPhoneBookPrivateUsingGETAsync()
        {
            return SendAsync<ICollection<PhoneBookPrivateResponse>>(HttpMethod.Get, "phoneBookPrivate", null);
        }

        /// <summary>The enum member's name on the wire (its EnumMember value).</summary>
        private static string ConvertToString(Enum value)
        {
            return Uri.EscapeDataString(JsonConvert.SerializeObject(value, new StringEnumConverter()).Trim('"'));
        }

        /// <summary>
        /// Any status but 200 and 204 throws a SwaggerException with the status.
        /// </summary>
        private async Task<T> SendAsync<T>(HttpMethod method, string path, object body)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(method, BaseUrl.TrimEnd('/') + "/" + path))
            {
                if (body != null)
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                }
                using (HttpResponseMessage response = await _httpClient.SendAsync(request).ConfigureAwait(false))
                {
                    int status = (int)response.StatusCode;
                    if (status != 200 && status != 204)
                    {
                        throw new SwaggerException("The HTTP status code of the response was not expected (" + status + ").", status);
                    }
                    if (typeof(T) == typeof(byte[]))
                    {
                        return (T)(object)await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    }
                    string json = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return string.IsNullOrEmpty(json) ? default(T) : JsonConvert.DeserializeObject<T>(json);
                }
            }
        }
    }

    /// <summary>A call that the REST service answered with an unexpected status.</summary>
    public class SwaggerException : Exception
    {
        public int StatusCode { get; private set; }

        public SwaggerException(string message, int statusCode)
            : base(message)
        {
            StatusCode = statusCode;
        }
    }
}
