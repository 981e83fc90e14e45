/*
 * Asynchronous contract for the server web service. It covers a login with a profile and an
 * optional callback, then reads and writes of participants, auth info, call history, voice
 * messages, speed dials, provisioned settings and the private phonebook. Every call except login
 * takes a CancellationToken and an isRetrying flag that defaults to false.
 */
using PluginBase;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using XMPPMessenger.Model.DTO;

namespace XMPPMessenger.Model
{
    public interface IWebservice
    {
        /// <summary>
        /// Returns an int result; the optional callback receives a string array, the userdata
        /// object and an int.
        /// </summary>
        Task<int> LoginAsync(LoginProfile loginProfile, Action<string[], object, int> callbackFunc = null, object userdata = null);
        Task<ICollection<Participant>> FindParticipantsAsync(string number, CancellationToken cancellationToken, bool isRetrying = false);

        Task<AuthInfo> GetAuthInfoAsync(CancellationToken cancellationToken, bool isRetrying = false);

        Task<ICollection<CallHistoryItem>> GetCallHistoryAsync(int type, int hoursBack, int numberItems, CancellationToken cancellationToken, bool isRetrying = false);

        Task<ICollection<VoicemessageItem>> GetVoicemessagesAsync(int queueId, int hoursBack, CancellationToken cancellationToken, bool isRetrying = false);

        Task<byte[]> GetVoicemessageDataAsync(long voicemessageId, CancellationToken cancellationToken, bool isRetrying = false);

        Task<ICollection<Kurzwahl>> GetProvisionedQuickdiallingsAsync(CancellationToken cancellationToken, bool isRetrying = false);

        Task SetProvisionedQuickdiallingsAsync(ICollection<Kurzwahl> speeddials,CancellationToken cancellationToken, bool isRetrying = false);

        Task SetVoicemessageReadAsync(long voicemessageId, bool read, CancellationToken cancellationToken, bool isRetrying = false);

        /// <summary>
        /// Takes separate flags for hiding a call history entry and for marking it as read.
        /// </summary>
        Task SetCallhistoryReadAsync(long callHistoryId, bool invisible, bool read, CancellationToken cancellationToken, bool isRetrying = false);

        Task<ICollection<Setting>> GetProvisionedSettingsAsync(CancellationToken cancellationToken, bool isRetrying = false);

        Task SetProvisionedSettingsAsync(ICollection<Setting> settings, CancellationToken cancellationToken, bool isRetrying = false);

        Task<ICollection<PhonebookEntry>> GetPhonebookPrivateAsync(CancellationToken cancellationToken, bool isRetrying = false);
    }
}
