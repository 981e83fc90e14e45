using System;
using System.IO;
using TeamSIPHelper;

namespace XMPPMessenger.Tools
{
    /// <summary>
    /// Folders of the app under the user's roaming profile and fixed keys.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Key of the Globals row that holds the database schema version.
        /// </summary>
        public const string DatabaseVersion = "DatabaseVersion";

        /// <summary>
        /// Ends with a separator, so the user name can be appended directly.
        /// </summary>
        public static string AppDataRoamingPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TeamSIP 2go", "Messenger") + Path.DirectorySeparatorChar;

        public static string TemporaryPath => UserPath(CommonDefines.TEMPORARY_PATH_PREFIX);
        public static string AttachmentsPath => UserPath(CommonDefines.ATTACHMENTS_PATH_PREFIX);
        public static string SentAttachmentsPath => UserPath(CommonDefines.SENT_ITEMS_PATH_PREFIX);
        public static string VoicemessagesPath => UserPath(CommonDefines.VOICEMESSAGES_PATH_PREFIX);

        /// <summary>
        /// A folder of the logged-in user (AppData.MyUsername); without an app the user part is empty.
        /// </summary>
        private static string UserPath(string folder)
        {
            string username = ((App)System.Windows.Application.Current)?.ApplicationBase?.AppData.MyUsername ?? string.Empty;
            return Path.Combine(AppDataRoamingPath + username, folder);
        }
    }
}
