/*
 * Loads the connector's per-user settings from the HKCU registry into static fields on Class, and
 * reads single values from a fixed HKCU path on request. LoadValues fills those fields in one
 * pass, and GetSetting returns one string value per call; both log read errors instead of
 * throwing.
 */
using Microsoft.Win32;
using System;
using System.Windows.Forms;

namespace URLEventConnector
{
    public class TfUtils
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static void LoadValues()
        {
            // One try covers both subkeys, so the first failure skips every assignment after it
            // and leaves those fields at their earlier values.
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(TfDefines.APP_REGISTRY_PATH))
                {
                    if(key != null)
                    {
                        Class._numberFormat = (string)key.GetValue(TfDefines.REGISTRY_KEY_NUMBER_FORMAT);
                        Class._urlIncoming = (string)key.GetValue(TfDefines.REGISTRY_KEY_INCOMING);
                        Class._urlOutgoing = (string)key.GetValue(TfDefines.REGISTRY_KEY_OUTGOING);
                        Class._urlEstablished = (string)key.GetValue(TfDefines.REGISTRY_KEY_ESTABLISHED);
                        Class._urlCleared = (string)key.GetValue(TfDefines.REGISTRY_KEY_CLEARED);
                        Class._urlMissed = (string)key.GetValue(TfDefines.REGISTRY_KEY_MISSED);
                        Class._minimumDuration = (string)key.GetValue(TfDefines.REGISTRY_KEY_MINIMUM_DURATION);
                        // A flag is true only for the exact, case-sensitive string "true". A
                        // missing value is null and gives false, and "True" also gives false.
                        Class._onlyExternIncoming = Convert.ToInt32((string)key.GetValue(TfDefines.REGISTRY_KEY_ONLY_EXTERN_INCOMING) == "true") > 0;
                        Class._onlyExternOutgoing = Convert.ToInt32((string)key.GetValue(TfDefines.REGISTRY_KEY_ONLY_EXTERN_OUTGOING) == "true") > 0;
                        Class._onlyExternEstablished = Convert.ToInt32((string)key.GetValue(TfDefines.REGISTRY_KEY_ONLY_EXTERN_ESTABLISHED) == "true") > 0;
                        Class._onlyExternCleared = Convert.ToInt32((string)key.GetValue(TfDefines.REGISTRY_KEY_ONLY_EXTERN_CLEARED) == "true") > 0;
                        Class._onlyExternMissed = Convert.ToInt32((string)key.GetValue(TfDefines.REGISTRY_KEY_ONLY_EXTERN_MISSED) == "true") > 0;
                    }
                }
                // This subkey is opened even when the first one was absent. If it is missing, key
                // is null and the exception goes to the catch, leaving _maxInternLength unchanged.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(TfDefines.MAX_INTERN_LENGTH_REGISTRY_PATH))
                {
                    // Convert.ToInt32 turns a missing (null) value into 0, while a non-numeric
                    // string throws and is logged.
                    Class._maxInternLength = Convert.ToInt32((string)key.GetValue(TfDefines.REGISTRY_KEY_MAX_INTERN_LENGTH));
                }
            }
            catch (Exception ex)
            {
                log.Error("Error reading settings", ex);
            }
        }

        public static String GetSetting(String key)
        {
            String APP_REGISTRY_PATH = "Software\\Quarolin\\TeamSIP 2go";
            String value = String.Empty;
            try
            {
                using (RegistryKey rkParent = Registry.CurrentUser.OpenSubKey(APP_REGISTRY_PATH))
                {
                    // A missing subkey makes rkParent null and the catch returns empty, but a
                    // missing value returns null.
                    value = (string)rkParent.GetValue(key);
                }
            }
            catch (Exception ex)
            {
                log.Error("Unable to read registry value: " + APP_REGISTRY_PATH + "\\" + key, ex);
                return String.Empty;
            }
            return value;
        }
    }
}
