namespace CSOutlookConnector
{
	using System.Windows.Forms;

	// Project-wide constants are put in here. Its advantage is type safety for all those strings.
	// Note: If you are going to use your constants in unsafe code (using pointers), you have to resort
	//       to replacing "public static readonly X" by "public const X"
	// http://blogs.msdn.com/CLRCodeGeneration/archive/2005/02/16/375177.aspx
	internal class TfDefines
	{
		// Registry paths for this application
		public static readonly string APP_REGISTRY_PATH = @"Software\Quarolin\OutlookConnector";

		// Registry keys for settings
		// // Telefonbuch
        public static readonly string REGISTRY_KEY_CONTACT_FOLDERS = "contactsfolder";
        /// <summary>
        /// Registry value names under APP_REGISTRY_PATH; the language name matches the "language"
        /// setting that the Class constructor reads.
        /// </summary>
        public static readonly string REGISTRY_KEY_IGNORE_EMAIL_FIELDS = "ignoreEmailFields";

        public const string REG_KEY_LANGUAGE = "language";
    }
}
