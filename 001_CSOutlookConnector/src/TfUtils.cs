namespace CSOutlookConnector
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using LibPhonenumberAdapter;
    using Microsoft.Office.Interop.Outlook;
    using Microsoft.Win32;

    public class TfUtils
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Country of numbers written without a country code; LoadCountryCodes sets it from the
        /// softphone's settings.
        /// </summary>
        private static string countryRegion = "DE";

        /// <summary>
        /// Registry key of a context; an empty context uses the root key.
        /// </summary>
        public static string GetRegistryPath(string context)
        {
            return string.IsNullOrEmpty(context) ? TfDefines.APP_REGISTRY_PATH : TfDefines.APP_REGISTRY_PATH + "\\" + context;
        }

        /// <summary>
        /// Loads the context's settings: the EntryIDs of the chosen contact folders (stored
        /// comma-separated, e.g. "A,B") into folders, and ignoreEmailFields.
        /// </summary>
        public static bool LoadValues(string context, ref StringCollection folders)
        {
            folders.Clear();
            try
            {
                using (RegistryKey regKeyAppRoot = Registry.CurrentUser.CreateSubKey(GetRegistryPath(context)))
                {
                    Class.folders = (string)regKeyAppRoot.GetValue(TfDefines.REGISTRY_KEY_CONTACT_FOLDERS, string.Empty);
                    Class.ignoreEmailFields = Convert.ToInt32(regKeyAppRoot.GetValue(TfDefines.REGISTRY_KEY_IGNORE_EMAIL_FIELDS, 0)) != 0;
                }
            }
            catch (System.Exception exp)
            {
                log.Error("Unable to read registry key: " + GetRegistryPath(context), exp);
                return false;
            }

            foreach (string entryId in Class.folders.Split(','))
            {
                if (entryId != string.Empty)
                {
                    folders.Add(entryId);
                }
            }

            return true;
        }

        /// <summary>
        /// The contact folders of all Outlook stores (bAll), or those chosen for the context, or
        /// the default contacts folder when none is chosen. The keys compare by reference.
        /// </summary>
        public static Dictionary<MAPIFolder, TfContactFolderInfo> GetContactFolders(string context, bool bAll)
        {
            Dictionary<MAPIFolder, TfContactFolderInfo> contactFolders = new Dictionary<MAPIFolder, TfContactFolderInfo>();
            try
            {
                StringCollection chosen = new StringCollection();
                LoadValues(context, ref chosen);
                Application oApplication = new Application();
                if (!bAll && chosen.Count == 0)
                {
                    contactFolders.Add(oApplication.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts), new TfContactFolderInfo(string.Empty, string.Empty, string.Empty));
                }
                else
                {
                    foreach (MAPIFolder store in oApplication.Session.Folders)
                    {
                        AddContactFolders(store, store.Name, bAll, chosen, contactFolders);
                    }
                }
            }
            catch (System.Exception exp)
            {
                log.Error("Unable to read the contact folders", exp);
            }

            return contactFolders;
        }

        private static void AddContactFolders(MAPIFolder parent, string storeName, bool bAll, StringCollection chosen, Dictionary<MAPIFolder, TfContactFolderInfo> contactFolders)
        {
            foreach (MAPIFolder folder in parent.Folders)
            {
                if (folder.DefaultItemType == OlItemType.olContactItem && (bAll || chosen.Contains(folder.EntryID)))
                {
                    contactFolders.Add(folder, new TfContactFolderInfo(storeName, folder.Name, string.Empty));
                }

                AddContactFolders(folder, storeName, bAll, chosen, contactFolders);
            }
        }

        /// <summary>
        /// Takes the country of numbers written without a country code from the softphone's own
        /// country code (setting "countrycode", e.g. "49"); Germany when it is not set.
        /// </summary>
        public static void LoadCountryCodes()
        {
            int countryCode;
            string region = int.TryParse(GetSetting("countrycode"), out countryCode) ? new TfTeamSIP().GetRegionCode(countryCode) : string.Empty;
            countryRegion = region != string.Empty ? region : "DE";
        }

        /// <summary>
        /// A number in the softphone's form, e.g. "030 1234567" gives "+49301234567"; empty when
        /// it is no valid number.
        /// </summary>
        public static string FormatPhoneNumber(string number)
        {
            string laendercode, vorwahl, nummer;
            return new TfTeamSIP().FormatNumber(number, countryRegion, out laendercode, out vorwahl, out nummer);
        }

        /// <summary>
        /// Returns the softphone's registry setting for a key (002's reading of it).
        /// </summary>
        public static string GetSetting(string key)
        {
            return EWSConnector.TfUtils.GetSetting(key);
        }
    }
}
