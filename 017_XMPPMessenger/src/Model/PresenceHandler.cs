/*
 * Tracks presence for the messenger and passes it from the XMPP layer to subscribers on the
 * application's event hub, filling empty status texts with a localized default for the state.
 * Incoming notifications go through HandlePresenceNotification, which also records the user's own
 * status before raising the event. Registration first replays cached presence to the new handler
 * and then subscribes it, falling back to a direct query for a single contact that is not cached.
 * It also converts between chat-state and local presence numbers, and reads the list of preset
 * status messages from settings.
 */
using log4net;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TeamSIPHelper;
using XMPPMessenger.Model.AppEvents;
using XMPPMessenger.Tools;
using NotConnectedException = XMPPService.NotConnectedException;

namespace XMPPMessenger.Model
{
    public class PresenceHandler
    {
        /// <summary>
        /// Source of the XMPP connection, event hub, own JID and settings that every instance
        /// method here depends on.
        /// </summary>
        private ApplicationBase applicationBase;
        /// <summary>
        /// In this class these two properties are set only by HandlePresenceNotification, when a
        /// notification arrives for the user's own bare JID.
        /// </summary>
        public string CurrentPEPStatusMessage { get; set; }
        public int CurrentPEPStatus { get; set; }

        private Dictionary<PresenceHelper.StateSource, Tuple<int, string>> sourceData = new Dictionary<PresenceHelper.StateSource, Tuple<int, string>>();

        public PresenceHandler(ApplicationBase applicationBase)
        {
            this.applicationBase = applicationBase;
        }

        public void HandlePresenceNotification(Jid jid, string message, int state, bool onPhone)
        {
            // The raw message is stored before the default is filled in, so
            // CurrentPEPStatusMessage stays empty when the server sent no text.
            if (applicationBase.AppData.MyJid?.Bare == jid.Bare)
            {
                CurrentPEPStatusMessage = message;
                CurrentPEPStatus = state;
            }
            // Subscribers never see a blank message for states 1 to 4, but for any other state the
            // default is an empty string, so they can still get one.
            if (String.IsNullOrWhiteSpace(message))
            {
                message = GetStateMessageDefault(state);
            }
            applicationBase.EVENTS.RaiseXmppPresenceNotification(new XmppPresenceNotificationEventArgs(jid, message, state, onPhone));
        }

        /// <summary>
        /// Local values of the chat states (TranslateChatState2LocalPresence).
        /// </summary>
        public enum PresenceReasonCode
        {
            Active = 5,
            Composing = 6,
            Paused = 7,
            Inactive = 8,
            Gone = 9
        }

        public async Task<PresenceHelper.ReturnCode> SetPEPStatusAsync(int state, string message, TeamSIPHelper.PresenceHelper.StateSource source, long validUntilTimestamp = 0)
        {
            log.Debug("SetPEPStatusAsync   source: " + source.ToString() + "   state: " + Convert.ToString(state) + "   message: " + (message));
            // When there is no connection, the status is dropped without a retry and the caller
            // gets NotConnected, not an exception.
            try
            {
                // The source enum is sent as its integer value. Only NotConnectedException is
                // turned into a return code, and any other exception reaches the caller.
                await applicationBase.XMPP.SetPEPStatusAsync(state, message, (int)source, validUntilTimestamp);
            }
            catch (NotConnectedException)
            {
                return PresenceHelper.ReturnCode.NotConnected;
            }
            return PresenceHelper.ReturnCode.OK;
        }

        public async Task<PresenceInfo> GetPresenceInfoAsync(string jid)
        {
            // A null or whitespace JID returns null without querying the connection. A null result
            // from the connection is also passed through unchanged.
            if (String.IsNullOrWhiteSpace(jid))
            {
                return null;
            }
            var result = await applicationBase.XMPP.GetPresenceInfoAsync(jid);
            if (result != null && String.IsNullOrWhiteSpace(result.Statemessage))
            {
                result.Statemessage = GetStateMessageDefault(result.State);
            }
            return result;
        }

        public static string GetStateMessageDefault(int state)
        {
            // States 1 to 4 each map to a language-resource key, and every other value yields
            // String.Empty.
            switch (state)
            {
                case 1:
                    return XMPPMessenger.Tools.Language.GetString("PresenceAvailableMessage");
                case 2:
                    return XMPPMessenger.Tools.Language.GetString("PresenceAwayMessage");
                case 3:
                    return XMPPMessenger.Tools.Language.GetString("PresenceDnDMessage");
                case 4:
                    return XMPPMessenger.Tools.Language.GetString("PresenceInCall");
            }
            return String.Empty;
        }

        /// <summary>
        /// convert a chat state value to a local xmpp Presence value
        /// </summary>
        public static int TranslateChatState2LocalPresence(int chatState)
        {
            // Chat states are single bits (1, 2, 4, 8, 16) that map to the local codes 5 to 9 of
            // PresenceReasonCode. Any other input, including a combination such as 3, gives 0.
            switch (chatState)
            {
                case 1:
                    return 5;
                case 2:
                    return 6;
                case 4:
                    return 7;
                case 8:
                    return 8;
                case 16:
                    return 9;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// convert a local xmpp Presence value to a chat state value
        /// </summary>
        public static int TranslateLocalPresence2ChatState(int value)
        {
            // This is the inverse of TranslateChatState2LocalPresence for 5 to 9, but unknown
            // input gives 32 rather than 0. So a chat state of 3 becomes 0 and then 32, not 3
            // again.
            switch (value)
            {
                case 5:
                    return 1;
                case 6:
                    return 2;
                case 7:
                    return 4;
                case 8:
                    return 8;
                case 9:
                    return 16;
                default:
                    return 32;
            }
        }

        public async Task RegisterForPresenceEventsAsync(XmppPresenceNotificationEventHandler handler, Jid jid = null)
        {
            // Cached entries are passed to the handler with their Statemessage unchanged, unlike
            // the fallback query below, which fills in a default text. With a null JID, every
            // cached entry is delivered. With a JID, only the first entry that matches its bare
            // form is delivered.
            var result = await applicationBase.XMPP.GetPresenceInfoCacheAsync();
            var found = false;
            foreach (var presenceInfo in result)
            {
                if (jid == null || jid.Bare == presenceInfo.Jid)
                {
                    XmppPresenceNotificationEventArgs e = new XmppPresenceNotificationEventArgs(new Jid(presenceInfo.Jid), presenceInfo.Statemessage, presenceInfo.State, presenceInfo.OnPhone);
                    handler(this, e);
                    if (jid != null)
                    {
                        found = true;
                        break;
                    }
                }
            }

            // The subscription happens after the cache replay and before the direct query. This
            // means the handler can receive a live notification for the contact in addition to the
            // query result.
            applicationBase.EVENTS.XmppPresenceNotification += new XmppPresenceNotificationEventHandler(handler);

            // An invalid JID that is missing from the cache produces no call to the handler at
            // all.
            if (!found && jid != null && jid.IsValid())
            {
                var presenceInfo = await GetPresenceInfoAsync(jid.Bare);
                if (presenceInfo != null)
                {
                    XmppPresenceNotificationEventArgs e = new XmppPresenceNotificationEventArgs(new Jid(presenceInfo.Jid), presenceInfo.Statemessage, presenceInfo.State, presenceInfo.OnPhone);
                    handler(this, e);
                }
            }
        }

        /// <summary>
        /// Same delivery as RegisterForPresenceEventsAsync, but the handler is not subscribed to
        /// later notifications.
        /// </summary>
        public async Task RequestPresenceInfos(XmppPresenceNotificationEventHandler handler, Jid jid)
        {
            var result = await applicationBase.XMPP.GetPresenceInfoCacheAsync();
            var found = false;
            foreach (var presenceInfo in result)
            {
                if (jid == null || jid.Bare == presenceInfo.Jid)
                {
                    XmppPresenceNotificationEventArgs e = new XmppPresenceNotificationEventArgs(new Jid(presenceInfo.Jid), presenceInfo.Statemessage, presenceInfo.State, presenceInfo.OnPhone);
                    handler(this, e);
                    if (jid != null)
                    {
                        found = true;
                        break;
                    }
                }
            }

            if (!found && jid != null && jid.IsValid())
            {
                var presenceInfo = await GetPresenceInfoAsync(jid.Bare);
                if (presenceInfo != null)
                {
                    XmppPresenceNotificationEventArgs e = new XmppPresenceNotificationEventArgs(new Jid(presenceInfo.Jid), presenceInfo.Statemessage, presenceInfo.State, presenceInfo.OnPhone);
                    handler(this, e);
                }
            }
        }


        public void UnregisterForPresenceEvents(XmppPresenceNotificationEventHandler handler)
        {
            // Removal works even though registration wrapped the handler in a new delegate,
            // because delegates compare equal by target and method.
            applicationBase.EVENTS.XmppPresenceNotification -= handler;
        }

        public List<string> GetPepMessages()
        {
            List<string> result = null;
            // The setting holds Base64-encoded UTF-8 JSON for a string array. Whitespace or the
            // literal "empty" selects the three localized defaults instead.
            var defaultPEPMessagesString = applicationBase.Settings.GetStringValue(typeof(SettingPepDefaultMessages));
            if (!String.IsNullOrWhiteSpace(defaultPEPMessagesString) && defaultPEPMessagesString != "empty")
            {
                try
                {
                    log.Info("Reading PEP messages");
                    var data = System.Convert.FromBase64String(defaultPEPMessagesString);
                    result = JsonConvert.DeserializeObject<List<string>>(System.Text.Encoding.UTF8.GetString(data, 0, data.Length));
                }
                catch (Exception ex)
                {
                    log.Error("Unable reading PEP messages", ex);
                }
            }
            else
            {
                log.Info("Setting default PEP messages");
                result = new List<string>();
                result.Add(XMPPMessenger.Tools.Language.GetString("Settings_Default_PEPMessage_1"));
                result.Add(XMPPMessenger.Tools.Language.GetString("Settings_Default_PEPMessage_2"));
                result.Add(XMPPMessenger.Tools.Language.GetString("Settings_Default_PEPMessage_3"));
            }
            return result;
        }

        /// <summary>
        /// The logger is named after the declaring type, which is resolved by reflection when the
        /// class is initialized.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public enum StateType
        {
            Global = 0,
            Auto = 1,
            Phone = 2
        }
    }
}
