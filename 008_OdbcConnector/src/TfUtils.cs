/*
 * Keeps four data-source and query settings, held as static properties on Class, in the current
 * user's registry under a fixed application path, optionally below a context subkey. LoadValues
 * reads them through LoadValue, which accepts plain or multi-string values, and falls back to the
 * root path when a context subkey holds none. SaveValues writes them through SaveValue as
 * multi-string values split at line breaks, so saved text reads back unchanged. GetSetting reads
 * one string from a separate fixed key.
 */
using System;
using Microsoft.Win32;

namespace OdbcConnector
{
    public class TfUtils
    {
        
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        
        /// <summary>
        /// Returns false only when the subkey cannot be opened or created; missing values still
        /// give true.
        /// </summary>
        public static bool LoadValues(string context)
        {
            // A null or empty context selects the application root; otherwise the context becomes
            // a child subkey.
            string regKeyAppRootUser = string.IsNullOrEmpty(context) ? TfDefines.APP_REGISTRY_PATH : TfDefines.APP_REGISTRY_PATH + "\\" + context;
            RegistryKey regKeyAppRoot = null;
            try
            {
                // CreateSubKey opens an existing key or creates it, so a first run gets an empty
                // key rather than an error.
                regKeyAppRoot = Registry.CurrentUser.CreateSubKey(regKeyAppRootUser);
            }
            catch (Exception exp)
            {
                log.Error("Unable to open registry key: " + regKeyAppRootUser, exp);
                return false;
            }

            // Load our stuff
            Class.DataSource     = LoadValue(regKeyAppRoot, TfDefines.REGISTRY_KEY_DATA_SOURCE);
            Class.SelectSearch        = LoadValue(regKeyAppRoot, TfDefines.REGISTRY_KEY_SELECT_SEARCH);
            Class.SelectReversesearch = LoadValue(regKeyAppRoot, TfDefines.REGISTRY_KEY_SELECT_REVERSESEARCH);
            Class.SelectList          = LoadValue(regKeyAppRoot, TfDefines.REGISTRY_KEY_SELECT_LIST);

            // A context with no values at all reloads from the root; that call passes an empty
            // context, so it cannot recurse again.
            if (!string.IsNullOrEmpty(context) && 
                string.IsNullOrEmpty(Class.DataSource) &&
                string.IsNullOrEmpty(Class.SelectSearch) &&
                string.IsNullOrEmpty(Class.SelectReversesearch) && 
                string.IsNullOrEmpty(Class.SelectList))
            {
                return LoadValues("");
            }

            return true;
        }

        /// <summary>
        /// A missing value name gives null, since GetValue returns null and the cast keeps it, so
        /// the array branch is skipped.
        /// </summary>
        private static string LoadValue(RegistryKey regKeyAppRoot, string key)
        {
            string returnValue = string.Empty;
            bool getStringSucceeded = true;
            bool getArrayStringSucceeded = true;
            string getArrayStringExceptionMessage = string.Empty;
            try
            {
                // A multi-string value makes this cast throw, leaving returnValue empty so the
                // array read below runs.
                returnValue = (string)regKeyAppRoot.GetValue(key);
            }
            catch (Exception exp)
            {
                getStringSucceeded = false;
                getArrayStringExceptionMessage = exp.Message;
            }

            if (returnValue == string.Empty)
            {
                try
                {
                    // Example: entries {"a","b"} become "a" + NewLine + "b"; a single empty entry
                    // gives "".
                    foreach (string retVal in (string[])regKeyAppRoot.GetValue(key))
                    {
                        if (returnValue != string.Empty)
                            returnValue += Environment.NewLine;
                        returnValue += retVal;
                    }
                }
                catch (Exception exp)
                {
                    getArrayStringSucceeded = false;
                    getArrayStringExceptionMessage = exp.Message;
                }
            }

            // Only log an error if both getting a string and a string[] failed.
            if (!getStringSucceeded && !getArrayStringSucceeded)
            {
                // The message comes from the array attempt, which replaced the first one.
                log.Error("Error reading registry data (" + key + "): " + getArrayStringExceptionMessage);
            }

            return returnValue;
        }


        /// <summary>
        /// Unlike LoadValues, there is no fallback: empty values are written to the context subkey
        /// too.
        /// </summary>
        public static void SaveValues(string context)
        {
            string regKeyAppRootPath = string.IsNullOrEmpty(context) ? TfDefines.APP_REGISTRY_PATH : TfDefines.APP_REGISTRY_PATH + "\\" + context;
            RegistryKey regKeyAppRoot = null;
            try
            {
                regKeyAppRoot = Registry.CurrentUser.CreateSubKey(regKeyAppRootPath);
            }
            catch (Exception exp)
            {
                log.Error("Unable to open registry key: " + regKeyAppRootPath, exp);
                return;
            }

            SaveValue(regKeyAppRoot, TfDefines.REGISTRY_KEY_DATA_SOURCE,               Class.DataSource);
            SaveValue(regKeyAppRoot, TfDefines.REGISTRY_KEY_SELECT_SEARCH,             Class.SelectSearch);
            SaveValue(regKeyAppRoot, TfDefines.REGISTRY_KEY_SELECT_REVERSESEARCH,      Class.SelectReversesearch);
            SaveValue(regKeyAppRoot, TfDefines.REGISTRY_KEY_SELECT_LIST,               Class.SelectList);
        }

        private static void SaveValue(RegistryKey regKeyAppRoot, string key, string value)
        {
            string[] stringArray = null;
            if (!string.IsNullOrEmpty(value))
            {
                // StringSplitOptions.None keeps empty lines, so blank lines survive the round trip
                // through LoadValue.
                stringArray = value.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            }
            else
            {
                // An empty or null value is stored as a one-element array, which LoadValue reads
                // back as "".
                stringArray = new string[] { "" };
            }

            try
            {
                regKeyAppRoot.SetValue(key, stringArray);
            }
            catch (Exception exp)
            {
                log.Error("Error writing registry data (" + key + ")", exp);
            }
        }

        /// <summary>
        /// Returns the registry setting for a key.
        /// </summary>
        /// <param name="key">The key to look up in the registry.</param>
        public static string GetSetting(string key)
        {
            string registryKey = @"Software\Quarolin\TeamSIP 2go";
            string value = string.Empty;

            try
            {
                // If the key is absent, OpenSubKey returns null and GetValue throws, which the
                // catch turns into an empty result.
                using (RegistryKey setting = Registry.CurrentUser.OpenSubKey(registryKey))
                {
                    value = (string) setting.GetValue(key);
                }
            }
            catch (Exception exp)
            {
                log.Error("Unable to read registry value: " + registryKey + @"\" + key, exp);
                return string.Empty;
            }

            return value;
        }


    }
}
