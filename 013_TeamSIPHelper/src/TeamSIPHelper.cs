namespace TeamSIPHelper
{
    /// <summary>
    /// Common used defines
    /// </summary>
    public static class CommonDefines
    {
        /// <summary>
        /// Direction of STANZA [In, Out]
        /// </summary>
        public enum Direction { In, Out, Incoming = In, Outgoing = Out, INCOMING = In };

        /// <summary>
        /// Members take values from 0 in declaration order; inserting one in the middle shifts the
        /// numbers of all later members.
        /// </summary>
        public enum MessageType
        {
            /// <summary>
            /// Text message
            /// </summary>
            Text,
            /// <summary>
            /// Image or video message
            /// </summary>
            Media,
            /// <summary>
            /// File Attachment
            /// </summary>
            File,
            /// <summary>
            /// File transfer informations
            /// </summary>
            FileTransfer,
            /// <summary>
            /// File transfer information request
            /// </summary>
            FileTransferRequest,
            /// <summary>
            /// File transfer information request has been accepted
            /// </summary>
            FileTransferRequestAccepted,
            /// <summary>
            /// File transfer is done by a sibling
            /// </summary>
            FileTransferSibling,
            /// <summary>
            /// File transfer has thrown an error while transfering
            /// </summary>
            FileTransferError,
            /// <summary>
            /// This is or contains a subscription request
            /// </summary>
            SubscriptionRequest,
            FILETRANSFER_ACCEPTED = FileTransferRequestAccepted
        }

        /// <summary>
        /// Own availability as the PEP state numbers (PresenceDefines); XA (extended away) is away.
        /// </summary>
        public static class Availabilities
        {
            public const int AVAILABLE = PresenceDefines.PEP_STATE_AVAILABLE;
            public const int XA = PresenceDefines.PEP_STATE_AWAY;
        }

        /// <summary>
        /// Possible values if the xmpp connection is connected
        /// </summary>
        public const int DISCONNECTED = 0;
        /// <summary>
        /// Public constants are copied into referencing assemblies at build time, so changing a
        /// value here needs those rebuilt too.
        /// </summary>
        public const int DISCONNECTED_UNEXPECTED = 1;

        //registry keys / paths
        public const string REG_PATH_TELEPHONYCLIENT = @"Software\Quarolin\TeamSIP 2go\";
        /// <summary>
        /// Nested under REG_PATH_TELEPHONYCLIENT, and REG_PATH_LOGIN_PROFILES under this one; each
        /// path ends with a backslash.
        /// </summary>
        public const string REG_PATH_MESSENGER = @"Software\Quarolin\TeamSIP 2go\NET\";
        public const string TEA_ENCRYPTION_KEY = @"ENCRYPTION_KEY_PLACEHOLDER";
            
        public const string REG_KEY_CURRENT_LOGIN_PROFILE = "currentLoginProfile";
        public const string REG_KEY_LANGUAGE = "language";
        public const string REG_KEY_TIME_CALL_HISTORY_ITEMS = "timecallhistoryitems";
        public const string REG_KEY_NUM_CALL_HISTORY_ITEMS = "numcallhistoryitems";
        public const string REG_KEY_MAX_INTERN_LENGTH = "maxinternlength";
        public const string REG_KEY_SKIN_NAME = "skin";
        public const string REG_PATH_LOGIN_PROFILES = @"Software\Quarolin\TeamSIP 2go\NET\LoginProfiles\";

        /// <summary>
        /// Folder names, not full paths; the Sent Items name contains a space.
        /// </summary>
        public const string TEMPORARY_PATH_PREFIX = "Temporary";
        public const string ATTACHMENTS_PATH_PREFIX = "Attachments"; 
        public const string SENT_ITEMS_PATH_PREFIX = "Sent Items";
        public const string VOICEMESSAGES_PATH_PREFIX = "Voicemessages";                

        public const string REG_KEY_LOGIN_PROFILE_LOGINADDRESS = "loginAddress";
        public const string REG_KEY_LOGIN_PROFILE_LOGINPASSWORD = "loginPassword";
        public const string REG_KEY_LOGIN_PROFILE_LOGINUSERNAME = "loginUsername";
        public const string REG_KEY_LOGIN_PROFILE_USERNAME = "username";
        public const string REG_KEY_LOGIN_PROFILE_PASSWORD = "password";
        public const string REG_KEY_LOGIN_PROFILE_ADDRESS = "address";
        public const string REG_KEY_LOGIN_PROFILE_ACCESSTOKEN = "accessToken";
        public const string REG_KEY_LOGIN_PROFILE_REFRESHTOKEN = "refreshToken";
        public const string REG_KEY_LOGIN_PROFILE_JID = "jid";
        public const string INVALID_PASSWORD = "XXXXXXXXXXXXXXX";
    }

    public static class PresenceDefines
    {
        /// <summary>
        /// Two separate scales: PEP_STATE runs 0 to 5 and PEP_PHONE_STATE 0 to 2, both with 0 as
        /// unknown.
        /// </summary>
        public const int PEP_STATE_UNKNOWN = 0;
        public const int PEP_STATE_AVAILABLE = 1;
        public const int PEP_STATE_AWAY = 2;
        public const int PEP_STATE_DND = 3;
        public const int PEP_STATE_ONPHONE = 4;
        public const int PEP_STATE_RINGING = 5;

        public const int PEP_PHONE_STATE_UNKNOWN = 0;
        public const int PEP_PHONE_STATE_FREE = 1;
        public const int PEP_PHONE_STATE_CALL = 2;

        /// <summary>
        /// These phone states use -1 and 10 to 12, so they never coincide with the PEP values
        /// above.
        /// </summary>
        public const int PHONE_STATE_UNKNOWN = -1;
        public const int PHONE_STATE_IDLE = 10;
        public const int PHONE_STATE_RINGING = 11;
        public const int PHONE_STATE_BUSY = 12;
    }

    public static class SettingsDefines
    {
        public const int IDLE_AUTO_AWAY_TIME = 1;
    }
}
