// Stands in for the EWS managed API's autodiscover client (Microsoft.Exchange.WebServices.Autodiscover):
// it looks the address up in the in-memory ExchangeServer. Called members only.
using System;
using Microsoft.Exchange.WebServices.Data;

namespace Microsoft.Exchange.WebServices.Autodiscover
{
    public enum AutodiscoverErrorCode { NoError, RedirectAddress, RedirectUrl, InvalidUser }

    public enum UserSettingName { ExternalEwsUrl }

    public class GetUserSettingsResponse
    {
        public AutodiscoverErrorCode ErrorCode { get; internal set; }
        public string RedirectTarget { get; internal set; }
    }

    public class AutodiscoverService
    {
        public Uri Url { get; set; }
        public bool EnableScpLookup { get; set; }

        public GetUserSettingsResponse GetUserSettings(string userSmtpAddress, params UserSettingName[] userSettingNames)
        {
            return new GetUserSettingsResponse { ErrorCode = ExchangeServer.Find(userSmtpAddress) == null ? AutodiscoverErrorCode.InvalidUser : AutodiscoverErrorCode.NoError };
        }
    }
}
