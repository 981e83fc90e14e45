using System;
using System.Collections.Concurrent;
using TeamSIPUtilities;

namespace XMPPService
{
    /// <summary>
    /// The service's state: the XMPP interface, the settings the clients send (Setting/Settings
    /// messages) and what is known of the own account.
    /// </summary>
    public class ApplicationData
    {
        public XMPPInterface xmppInterface;

        private readonly ConcurrentDictionary<string, object> settings = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// The first five characters of the own user name and the own server, taken from the JID
        /// on connect.
        /// </summary>
        public string MyContext { get; set; }
        public string MyServer { get; set; }
        public bool StoreInitialized { get; set; }
        public bool XmppConnected { get; set; }
        public bool ForceExitApp { get; set; }

        private ApplicationData()
        {
            xmppInterface = new XMPPInterface(this);
        }

        public static ApplicationData Instance()
        {
            return Singleton<ApplicationData>.Instance;
        }

        public void SetSetting(string key, object value)
        {
            settings[key] = value;
        }

        /// <summary>
        /// True for a stored true, "true" (any case) or "1"; false when the key was never set.
        /// </summary>
        public bool GetBoolSetting(string key)
        {
            string value = GetStringSetting(key);
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        public string GetStringSetting(string key)
        {
            object value;
            return settings.TryGetValue(key, out value) ? Convert.ToString(value) : string.Empty;
        }
    }
}
