using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Exception = System.Exception;

namespace FenviVex
{
    public class TfUtils
    {
        public static bool m_bEnableLog = false;
        private static string m_LogFilePath = "";

        /// <summary>
        /// Appends a line to OutlookAddin.log in the user's local application data when the admin
        /// switch turned logging on.
        /// </summary>
        public static void Log(string strLogText)
        {
            if (m_bEnableLog)
            {
                if (m_LogFilePath == "")
                {
                    string strLogDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    if (strLogDir == "") return;
                    strLogDir += "\\QuaroLin\\TeamSIP 2go";
                    Directory.CreateDirectory(strLogDir);
                    m_LogFilePath = strLogDir + "\\OutlookAddin.log";
                }
                File.AppendAllText(m_LogFilePath, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.fff") + "\t" + strLogText + Environment.NewLine);
            }
        }

        /// <summary>
        /// Swallows every exception from the release, null and non-COM objects included.
        /// </summary>
        public static void SafeReleaseComObject(object o)
        {
            try
            {
                Marshal.ReleaseComObject(o);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The folder of the program registered as local server for the ProgID; throws when the
        /// ProgID is not registered.
        /// </summary>
        public static string GetDirectoryFromProgID(string progID)
        {
            string clsid = (string)Registry.ClassesRoot.OpenSubKey(progID + "\\CLSID").GetValue("");
            string server = (string)Registry.ClassesRoot.OpenSubKey("CLSID\\" + clsid + "\\LocalServer32").GetValue("");
            // The path may be quoted and followed by arguments: "C:\...\TeamSIP2go.exe" /automation
            return Path.GetDirectoryName(server.StartsWith("\"") ? server.Split('"')[1] : server);
        }

        /// <summary>
        /// The contact folders of Outlook's navigation pane, all of them or the chosen ones; when
        /// none is chosen and bAll is false, the default contact folder alone.
        /// </summary>
        public static Dictionary<MAPIFolder, TfContactFolderInfo> GetContactFolders(bool bAll)
        {
            Dictionary<MAPIFolder, TfContactFolderInfo> contactFolders = new Dictionary<MAPIFolder, TfContactFolderInfo>();
            try
            {
                Application oApplication = Globals.TfAddIn.Application;
                RegistryKey oUserRegKey = Registry.CurrentUser.CreateSubKey(TfDefines.APP_REGISTRY_PATH);
                StringCollection folders = new StringCollection();
                ReadActiveContactFoldersFromRegistry(ref oUserRegKey, ref folders);

                if (!bAll && folders.Count == 0)
                {
                    contactFolders.Add(oApplication.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts), new TfContactFolderInfo("", "", ""));
                    return contactFolders;
                }
                Explorer oExplorer = oApplication.ActiveExplorer();
                if (oExplorer == null)
                {
                    return contactFolders;
                }
                foreach (NavigationGroup group in ((ContactsModule)oExplorer.NavigationPane.Modules.GetNavigationModule(OlNavigationModuleType.olModuleContacts)).NavigationGroups)
                {
                    // Outlook collections start at index 1.
                    for (int i = 1; i <= group.NavigationFolders.Count; i++)
                    {
                        NavigationFolder folder = group.NavigationFolders[i];
                        MAPIFolder mapiFolder = folder.Folder;
                        if (bAll || folders.Contains(mapiFolder.EntryID))
                        {
                            // The first part of the path that is not empty names the store.
                            string path = Array.Find(mapiFolder.FolderPath.Split('\\'), part => part != string.Empty) ?? "";
                            contactFolders.Add(mapiFolder, new TfContactFolderInfo(group.Name, folder.DisplayName, path));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log("Exception in GetContactFolders: " + ex.Message);
            }
            return contactFolders;
        }

        /// <summary>
        /// The contact's numbers that are set, keyed by the name of their type ("Mobil").
        /// </summary>
        public static Dictionary<string, string> GetContactTelephoneNumbers(ContactItem contact)
        {
            TfCommon common = new TfCommon();
            List<string> types = new List<string>();
            Dictionary<string, string> numbers = new Dictionary<string, string>();
            common.FillContactNumbersForContact(contact, ref types, ref numbers);

            Dictionary<string, string> telephoneNumbers = new Dictionary<string, string>();
            foreach (string type in types)
            {
                if (numbers[type] != string.Empty)
                {
                    telephoneNumbers.Add(common.GetStringForNumberType(type), numbers[type]);
                }
            }
            return telephoneNumbers;
        }

        /// <summary>
        /// Adds the EntryIDs of the chosen contact folders, stored comma-separated by the options
        /// dialog; nothing when none is stored.
        /// </summary>
        public static void ReadActiveContactFoldersFromRegistry(ref RegistryKey registryKey, ref StringCollection folders)
        {
            string valueRead = (string)registryKey.GetValue(TfDefines.REGISTRY_KEY_CONTACT_FOLDERS);
            if (valueRead == null)
            {
                return;
            }
            foreach (string entryId in valueRead.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                folders.Add(entryId);
            }
        }
    }
}
