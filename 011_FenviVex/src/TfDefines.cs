/*
 * Static string constants for registry paths and value names used by the add-in, plus a default
 * speed-dial count of nine.
 */
namespace FenviVex {
    class TfDefines
    {
        public static readonly string APP_REGISTRY_PATH = "Software\\Quarolin\\Outlook-Addin";
        public static readonly string REGISTRY_KEY_CONTACT_FOLDERS = "contactFolders";
        public static readonly string REGISTRY_KEY_SPEEDDIAL_COUNT = "speeddialCount";
        public static readonly string HIDDEN_ADMIN_REGISTRY_PATH = "Software\\Quarolin\\TeamSIP 2go\\Admin";
        public static readonly string HIDDEN_ADMIN_ENABLE_LOG = "enableOutlookAddinLog";
        public static readonly int DEFAULT_SPEEDDIAL_COUNT = 9;
    }
}
