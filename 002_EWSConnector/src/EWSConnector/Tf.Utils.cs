/*
 * Reads and writes connection settings under the current user's registry hive. LoadValues opens
 * the application key, or a subkey for a context, and reads each value through LoadValue into the
 * static fields of Class. It also decrypts the stored password with AES and appends the
 * comma-separated contact folders to the caller's collection through
 * ReadActiveContactFoldersFromRegistry. SaveValues does the reverse through SaveValue, so both
 * sides must keep the same formats: "true" or "false" for the credential flag, and Base64 of the
 * encrypted bytes for the password. Apart from ReadActiveContactFoldersFromRegistry, the public
 * methods log errors instead of throwing.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Reflection;
using log4net;
using Microsoft.Win32;
using System.Collections.Specialized;
using TfJSONWebserviceClient;

namespace EWSConnector
{
    public class TfUtils
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Its ASCII bytes form the key for both AES.Encrypt and AES.Decrypt, so changing it means
        /// passwords saved earlier no longer decrypt to the same text.
        /// </summary>
        private static readonly String AES_KEY_BYTES = "AES_KEY_PLACEHLD";

        /// <summary>
        //  Gets the specified setting from teamsip registry.
        /// </summary>
        /// <returns></returns>
        public static string GetSetting(String key)
        {
            string REGISTRY_KEY = @"Software\Quarolin\TeamSIP 2go";
            string value = String.Empty;

            try
            {
                // OpenSubKey returns null when the key does not exist, and the
                // NullReferenceException from GetValue is caught below, giving an empty result.
                using (RegistryKey regKeyAppRoot = Registry.CurrentUser.OpenSubKey(REGISTRY_KEY))
                {
                    // A missing value makes GetValue return null, so the method returns null
                    // rather than String.Empty in that case; a non-string value fails the cast and
                    // is caught.
                    value = (string)regKeyAppRoot.GetValue(key);
                }
            }
            catch (Exception e)
            {
                log.Error("Unable to read registry value: " + REGISTRY_KEY + "\\" + key, e);
                return String.Empty;
            }

            return value;
        }

        public static bool ReadActiveContactFoldersFromRegistry(RegistryKey registryKey, ref StringCollection folders)
        {
            String folderString = (String)registryKey.GetValue(TfDefines.REGISTRY_KEY_CONTACT_FOLDERS);

            // Returns false without touching the collection when the value is absent.
            if(folderString == null)
            {
                return false;
            }

            // Entries are appended to whatever the collection already holds: for example,
            // "Contacts,Shared" adds two items, and an empty string adds one empty item.
            String[] folderArray = folderString.Split(',');

            foreach(String folder in folderArray)
            {
                folders.Add(folder);
            }

            return true;
        }

        /// <summary>
        /// Load the login data from the registry, overall data or the data to the specific context
        /// </summary>
        public static void LoadValues(string context, ref StringCollection folders)
        {
            // A null or empty context selects the application root key; otherwise context "A"
            // reads from the root path plus "\A".
            string REGISTRY_KEY = String.IsNullOrEmpty(context) ? TfDefines.APP_REGISTRY_PATH : TfDefines.APP_REGISTRY_PATH + @"\" + context;

            try
            {
                // CreateSubKey creates the key if it is missing, so a new context yields null
                // values rather than an exception.
                using (RegistryKey regKeyAppRoot = Registry.CurrentUser.CreateSubKey(REGISTRY_KEY))
                {
                    Class.username = LoadValue(regKeyAppRoot, TfDefines.REGISTRY_KEY_USERNAME);
                    String encpassword = LoadValue(regKeyAppRoot, TfDefines.REGISTRY_KEY_PASSWORD);
                    Class.url = LoadValue(regKeyAppRoot, TfDefines.REGISTRY_KEY_EWS_URL);
                    Class.emailAddress = LoadValue(regKeyAppRoot, TfDefines.REGISTRY_KEY_EMAIL_ADDRESS);
                    // Only the exact text "true", as written by SaveValues, sets the flag, and a
                    // missing value leaves it false.
                    Class.useWindowsCredentials = LoadValue(regKeyAppRoot, TfDefines.REGISTRY_KEY_USE_WINDOWS_CREDENTIALS) == "true";

                    ReadActiveContactFoldersFromRegistry(regKeyAppRoot, ref folders);

                    // The password is handled last, so if Base64 decoding or decryption throws,
                    // the other fields are already loaded and Class.password keeps its previous
                    // value.
                    if (!String.IsNullOrEmpty(encpassword))
                    {
                        Class.password = AES.Decrypt(ASCIIEncoding.ASCII.GetBytes(AES_KEY_BYTES), Convert.FromBase64String(encpassword));
                    }
                    else
                    {
                        Class.password = string.Empty;
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Unable to open registry key: " + REGISTRY_KEY, e);
            }
        }

        /// <summary>
        /// load single registry value
        /// </summary>
        private static String LoadValue(RegistryKey regKeyAppRoot, String key)
        {
            // GetValue returns null for an absent name, so callers can still receive null;
            // String.Empty remains only when the cast fails.
            String value = String.Empty;
            try
            {
                value = (String)regKeyAppRoot.GetValue(key);
            }
            catch (Exception e)
            {
                log.Debug("Error reading registry data (" + key + ")", e);
            }
            return value;
        }

        /// <summary>
        /// Store the login data in the registry, overall data or the data to the specific context
        /// </summary>
        public static void SaveValues(string context)
        {
            string REGISTRY_KEY = String.IsNullOrEmpty(context) ? TfDefines.APP_REGISTRY_PATH : TfDefines.APP_REGISTRY_PATH + @"\" + context;

            try
            {
                using (RegistryKey regKeyAppRoot = Registry.CurrentUser.CreateSubKey(REGISTRY_KEY))
                {
                    String encpassword = String.Empty;

                    // A null or empty password is stored as an empty string, which LoadValues maps
                    // back to string.Empty without decrypting.
                    if (!string.IsNullOrEmpty(Class.password))
                    {
                        encpassword = Convert.ToBase64String(AES.Encrypt(ASCIIEncoding.ASCII.GetBytes(AES_KEY_BYTES), Class.password));
                    }

                    SaveValue(regKeyAppRoot, TfDefines.REGISTRY_KEY_USERNAME, Class.username);
                    SaveValue(regKeyAppRoot, TfDefines.REGISTRY_KEY_PASSWORD, encpassword);
                    SaveValue(regKeyAppRoot, TfDefines.REGISTRY_KEY_EWS_URL, Class.url);
                    SaveValue(regKeyAppRoot, TfDefines.REGISTRY_KEY_EMAIL_ADDRESS, Class.emailAddress);
                    SaveValue(regKeyAppRoot, TfDefines.REGISTRY_KEY_USE_WINDOWS_CREDENTIALS, Class.useWindowsCredentials ? "true" : "false");
                    // Written as one string that LoadValues splits on commas, so a folder name
                    // containing a comma does not round-trip.
                    SaveValue(regKeyAppRoot, TfDefines.REGISTRY_KEY_CONTACT_FOLDERS, Class.folders);
                }
            }
            catch (Exception e)
            {
                log.Error("Unable to open registry key: " + REGISTRY_KEY, e);
            }
        }

        /// <summary>
        /// save a single value to the registry entry
        /// </summary>
        private static void SaveValue(RegistryKey regKeyAppRoot, String key, String value)
        {
            try
            {
                // SetValue throws ArgumentNullException for a null value, such as an unset
                // username; the catch logs it and the remaining values are still written.
                regKeyAppRoot.SetValue(key, value);
            }
            catch (Exception e)
            {
                log.Error("Error writing registry data (" + key + ")", e);
            }
        }
     }
}
