/*
 * Names the current-user registry keys and values the adapter reads: the chosen calendar folders,
 * the presence display settings and the logging switch.
 */
namespace TeamSIPOutlookAdapter 
{
    class TfDefines
    {
        // REGISTRY 
        public static readonly string APP_REGISTRY_PATH = @"Software\Quarolin\TeamSIP 2go\Outlook";
        /// <summary>
        /// Comma-separated Outlook entry IDs, parsed by TfUtil.ReadActiveCalendarsFromRegistry.
        /// </summary>
        public static readonly string REGISTRY_KEY_CALENDAR_FOLDERS = "calendarPresenceFolder";

        /// <summary>
        /// Values under this key are read by TfAdapter.LoadSettings; the flag values count only
        /// when they equal "true".
        /// </summary>
        public static readonly string TS2G_APP_REGISTRY_PATH = @"Software\Quarolin\TeamSIP 2go";
        public static readonly string TS2G_APP_OUTLOOK_PRESENCE_IMTEXT = "outlookPresenceIMText";
        public static readonly string TS2G_APP_OUTLOOK_PRESENCE_SHOW_DETAILS = "outlookPresenceShowDetails";
        public static readonly string TS2G_APP_OUTLOOK_PRESENCE_SHOW_DATETIME = "outlookPresenceShowDateTime";
        public static readonly string TS2G_APP_OUTLOOK_PRESENCE_SHOW_ENDTIME = "outlookPresenceShowEndTime";
        public static readonly string TS2G_APP_OUTLOOK_PRESENCE_IMSTATUS = "outlookPresenceIMStatus";
        public static readonly string TS2G_APP_OUTLOOK_PRESENCE_SHOW_PRIVATE = "outlookPresenceShowPrivate";
        public static readonly string TS2G_APP_OUTLOOK_PRESENCE_SHOW_FREE = "outlookPresenceShowFree";
        public static readonly string TS2G_APP_OUTLOOK_PRESENCE_IMTEXT_PRIVATE = "outlookPresenceIMTextPrivate";
        
        /// <summary>
        /// Read once in the TfAdapter constructor; any-case "true" turns on TfUtil.Log.
        /// </summary>
        public static readonly string HIDDEN_ADMIN_REGISTRY_PATH = @"Software\Quarolin\TeamSIP 2go\Admin";
        public static readonly string HIDDEN_ADMIN_ENABLE_LOG = "enableOutlookAdapterLog";
    }
}
