/*
 * Shared constants: a file name prefix, phone, chat and roster states, call list flags, formats,
 * Windows message codes, app arguments, event names and a load chunk size.
 */
namespace XMPPMessenger.Tools
{
    public static class Defines
    {
        public const string VOICEMESSAGE_FILENAME_PREFIX = "VM~";

        public const int PEP_PHONE_STATE_UNKNOWN = 0;
        public const int PEP_PHONE_STATE_FREE = 1;
        public const int PEP_PHONE_STATE_CALL = 2;

        public const int CHAT_STATE_ACTIVE = 5;
        public const int CHAT_STATE_COMPOSING = 6;
        public const int CHAT_STATE_PAUSED = 7;
        public const int CHAT_STATE_INACTIVE = 8;
        public const int CHAT_STATE_GONE = 9;

        /// <summary>
        /// Roster subscription states run from -1 for unknown up to 8 for both directions.
        /// </summary>
        public const int ROSTER_SUBSCRIPTION_STATE_UNKNOWN = -1;
        public const int ROSTER_SUBSCRIPTION_STATE_NONE = 0;
        public const int ROSTER_SUBSCRIPTION_STATE_NONE_OUT = 1;
        public const int ROSTER_SUBSCRIPTION_STATE_NONE_IN = 2;
        public const int ROSTER_SUBSCRIPTION_STATE_NONE_OUT_IN = 3;
        public const int ROSTER_SUBSCRIPTION_STATE_TO = 4;
        public const int ROSTER_SUBSCRIPTION_STATE_TO_IN = 5;
        public const int ROSTER_SUBSCRIPTION_STATE_FROM = 6;
        public const int ROSTER_SUBSCRIPTION_STATE_FROM_OUT = 7;
        public const int ROSTER_SUBSCRIPTION_STATE_BOTH = 8;

        public const double TOUCH_HOLD_DELAY_TIME = 0.4;

        /// <summary>
        /// The CLE_ values are powers of two, so they combine as bit flags; for example, CLE_MISSED
        /// | CLE_PRIVATE is 10.
        /// </summary>
        public const int CLE_OUTGOING = 1;
        public const int CLE_MISSED = 2;
        public const int CLE_INCOMING = 4;
        public const int CLE_PRIVATE = 8;
        public const int CLE_ENUM = 16;
        public const int CLE_LESS_PERMISSIONS = 32;

        /// <summary>
        /// Custom .NET format with a two-digit day and month, a four-digit year, and 24-hour hours
        /// and minutes.
        /// </summary>
        public const string DATE_TIME_FORMAT = "dd.MM.yyyy HH:mm";
        public const string NOT_AVAILABLE = "N/A";

        /// <summary>
        /// These are the standard Win32 values: WM_SYSCOMMAND is 0x0112, and the SC_ codes are
        /// 0xF060 for close, 0xF020 for minimize and 0xF030 for maximize.
        /// </summary>
        public const uint WM_SYSCOMMAND = 274;
        public const uint SC_CLOSE = 61536;
        public const uint SC_MINIMIZE = 61472;
        public const uint SC_MAXIMIZE = 61488;

        /// <summary>
        /// Win32 message sent on session changes such as a lock or unlock.
        /// </summary>
        public const int WM_WTSSESSION_CHANGE = 0x02B1;

        public const string APP_ARG_MINIMIZE = "minimize";
        public const string APP_ARG_MICROMIZE = "micromize";
        public const string APP_ARG_STARTPAGE = "startpage";

        public const string APPCENTER_EVENT_XMPPCONNECTED = "XMPPConnected";
        public const string APPCENTER_EVENT_XMPPDISCONNECTED = "XMPPDisconnected";
        public const string APPCENTER_EVENT_RECEIVED_TEXTMESSAGE = "ReceivedTextmessage";
        public const string APPCENTER_EVENT_RECEIVED_FILEMESSAGE = "ReceivedFilemessage";
        public const string APPCENTER_EVENT_SENT_TEXTMESSAGE = "SentTextmessage";
        public const string APPCENTER_EVENT_SENT_FILEMESSAGE = "SentFilemessage";


        /// <summary>
        /// Messages are loaded in chunks of this many items.
        /// </summary>
        public const int MESSAGE_LOAD_CHUNK_SIZE = 20;
    }
}
