/*
 * Replays cached phone states, each a number mapped to an integer state fetched asynchronously
 * from the XMPP layer, to a caller's handler. One method replays every cached entry and then
 * subscribes the handler to live notifications, while the other delivers only the entry for one
 * number. Both rely on the ApplicationBase given at construction for the cache and the event hub.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace XMPPMessenger.Model
{
    public class PhoneStateHandler
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ApplicationBase applicationBase;
        public PhoneStateHandler(ApplicationBase applicationBase)
        {
            this.applicationBase = applicationBase;
        }

        // Sends every cached phonestate to the event handler
        public async System.Threading.Tasks.Task RegisterForPhoneStateEvents(AppEvents.PhoneStateNotificationEventHandler registeredEvt)
        {
            Dictionary<string, int> cachedPhoneStates = await applicationBase.XMPP.GetPhoneStateInfoCacheAsync();
            foreach (KeyValuePair<string, int> phonestate in cachedPhoneStates)
            {
                AppEvents.PhoneStateNotificationEventArgs e = new AppEvents.PhoneStateNotificationEventArgs(phonestate.Key, phonestate.Value);
                registeredEvt(this, e);
            }
            // Subscribing after the replay loop means the handler first receives every cached
            // state, then later live notifications.
            applicationBase.EVENTS.PhoneStateNotification += registeredEvt;
        }
        public async System.Threading.Tasks.Task RequestPhoneStateInfos(AppEvents.PhoneStateNotificationEventHandler handler, string number)
        {
            // A null, empty or whitespace number returns before the cache is read, so the handler
            // is never called.
            if (String.IsNullOrWhiteSpace(number))
            {
                return;
            }
            Dictionary<string, int> cachedPhoneStates = await applicationBase.XMPP.GetPhoneStateInfoCacheAsync();
            foreach (KeyValuePair<string, int> phonestate in cachedPhoneStates)
            {
                // Exact string match; for a cache of {"123": 2} and number "123", the handler runs
                // once with ("123", 2), and an absent number gives no call.
                if (phonestate.Key == number)
                {
                    AppEvents.PhoneStateNotificationEventArgs e = new AppEvents.PhoneStateNotificationEventArgs(phonestate.Key, phonestate.Value);
                    handler(this, e);
                    break;
                }
            }
        }
    }
}
