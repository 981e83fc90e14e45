/*
 * Declares the registry subkey path and the value names for the connector's settings: contact
 * folders, username, password, EWS URL, the Windows-credentials flag, email address and language.
 * All are read-only strings, and the language name is a compile-time constant.
 */
namespace EWSConnector
{
    class TfDefines
    {
        //registry keynames and cached data
        public static readonly string APP_REGISTRY_PATH = @"Software\Quarolin\EWSConnector";
        public static readonly string REGISTRY_KEY_CONTACT_FOLDERS = "contactsfolder";
        public static readonly string REGISTRY_KEY_USERNAME = "username";
        public static readonly string REGISTRY_KEY_PASSWORD = "password";
        public static readonly string REGISTRY_KEY_EWS_URL = @"url";
        public static readonly string REGISTRY_KEY_USE_WINDOWS_CREDENTIALS = "useWindowsCredentials";
        public static readonly string REGISTRY_KEY_EMAIL_ADDRESS = "emailAddress";
        public const string REG_KEY_LANGUAGE = "language";

    }
}
