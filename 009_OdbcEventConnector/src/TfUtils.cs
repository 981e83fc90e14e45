/*
 * Reads application settings from the current user's registry hive and logs failures instead of
 * throwing them. LoadValues copies a fixed set of named values from one subkey into static members
 * of Class. GetSetting returns a single named value from a separate hardcoded subkey.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Microsoft.Win32;
namespace OdbcEventConnector
{
	/// <summary>
	/// Utility functions
	/// </summary>
	public class TfUtils
	{
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Load values from registry
		/// </summary>
		public static void LoadValues()
		{
			try
			{
				// OpenSubKey opens the key read-only and returns null when the subkey is absent;
				// then nothing is assigned and Class keeps its earlier values.
				using (RegistryKey registryKeyAppRoot = Registry.CurrentUser.OpenSubKey(TfDefines.APP_REGISTRY_PATH))
				{
					if (registryKeyAppRoot != null)
					{
                        // A missing value comes back as null. A non-string value throws on the
                        // cast, and the catch then skips every later assignment.
                        Class._numberFormat = (string)registryKeyAppRoot.GetValue(TfDefines.REGISTRY_KEY_NUMBER_FORMAT);
                        Class.DataSource = (string)registryKeyAppRoot.GetValue(TfDefines.REGISTRY_KEY_DATA_SOURCE);
                        Class.IncomingCall = (string)registryKeyAppRoot.GetValue(TfDefines.REGISTRY_KEY_INCOMING_CALL);
                        Class.OutgoingCall = (string)registryKeyAppRoot.GetValue(TfDefines.REGISTRY_KEY_OUTGOING_CALL);
                        Class.EstablishedCall = (string)registryKeyAppRoot.GetValue(TfDefines.REGISTRY_KEY_ESTABLISHED_CALL);
                        Class.ClearedCall = (string)registryKeyAppRoot.GetValue(TfDefines.REGISTRY_KEY_CLEARED_CALL);
                        Class.CancelledRinging = (string)registryKeyAppRoot.GetValue(TfDefines.REGISTRY_KEY_CANCELLED_RINGING);
					}
				}
			}
			catch (Exception e)
			{
				log.Error("Error reading settings", e);
			}
		}

        public static string GetSetting(string key)
        {
            String registryPathAppRoot = "Software\\Quarolin\\TeamSIP 2go";
            string registryFilePathNumer="";
            try
            {
                using (RegistryKey registryKeyAppRoot = Registry.CurrentUser.OpenSubKey(registryPathAppRoot))
                {
                    // If the subkey is absent, the null key throws and the catch returns an empty
                    // string; an absent value instead returns null.
                    registryFilePathNumer = (string)(registryKeyAppRoot.GetValue(key));
                }
            }
            catch (Exception e)
            {
                log.Error("Unable to read registry value: " + registryPathAppRoot + "\\" + key, e);

                return string.Empty;
            }
            return registryFilePathNumer;     
        }


    }
}
