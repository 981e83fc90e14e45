/*
 * Provides the helpers TfAdapter uses: optional file logging, and the choice of which Outlook
 * calendar folders to watch. GetCalendars reads the selected entry IDs from the registry and falls
 * back to the default calendar when none are stored. Otherwise, for Outlook 12 and later, it walks
 * the calendar module's navigation groups and keeps the folders whose entry ID matches.
 * GetOlVersion maps Outlook's major version number to a release label that picks the scanning
 * path.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Exception = System.Exception;

namespace TeamSIPOutlookAdapter
{
    class TfUtil
    {
        /// <summary>
        /// Static switch set by the TfAdapter constructor; while false, Log does nothing.
        /// </summary>
        public static bool m_bEnableLog = false;
        /// <summary>
        /// Computed on the first enabled Log call and reused afterwards.
        /// </summary>
        private static string m_LogFilePath = "";

        /// <summary>
        /// Opens the file, writes one line and closes it on every call, so the file is never held
        /// open between calls.
        /// </summary>
        public static void Log(string strLogText)
        {
            if (m_bEnableLog)
            {
                StreamWriter log;

                if (m_LogFilePath == "")
                {
                    // Determine log path
                    string strLogDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    // An empty folder path leaves m_LogFilePath empty, so the next call tries to
                    // resolve it again.
                    if (strLogDir == "") return;
                    strLogDir += "\\QuaroLin\\TeamSIP 2go";
                    // The folder may not exist yet; without it the writer below throws.
                    Directory.CreateDirectory(strLogDir);
                    m_LogFilePath = strLogDir + "\\OutlookAdapter.log";
                }
                if (!File.Exists(m_LogFilePath))
                {
                    log = new StreamWriter(m_LogFilePath);
                }
                else
                {
                    log = File.AppendText(m_LogFilePath);
                }
                // Write to the file:
                string strLogLine = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.fff") + "\t" + strLogText;
                // Each line is the local time in month/day order with milliseconds, a tab, then
                // the text.
                log.WriteLine(strLogLine);
                log.Close();
            }

        }

        /// <summary>
        /// With bAll set, it returns every calendar in the navigation pane; otherwise only the
        /// registry-selected ones, or the default calendar when none are selected. Any exception is
        /// swallowed, and whatever was collected so far is returned, possibly nothing.
        /// </summary>
        public static Dictionary<MAPIFolder, TfCalendarInfo> GetCalendars(bool bAll)
        {
            Trace.WriteLine(MethodInfo.GetCurrentMethod().Name);

			Dictionary<MAPIFolder, TfCalendarInfo> calendarFolders = new Dictionary<MAPIFolder, TfCalendarInfo>();

            try
            {
                // Outlook's coclass (CLSID 0006F03A-0000-0000-C000-000000000046); creating it attaches
                // to the running Outlook instance, since Outlook runs only once.
                Application oApplication = new Application();

				//The application object is now able to interact with the Microsoft Outlook application.         

                RegistryKey oUserRegKey = Registry.CurrentUser.CreateSubKey(TfDefines.APP_REGISTRY_PATH);
                StringCollection calendars = new StringCollection();
                // An absent registry value leaves the collection empty.
                ReadActiveCalendarsFromRegistry(ref oUserRegKey, ref calendars);

                if (!bAll && calendars.Count == 0)
                {
                    // Nothing is selected, so the default calendar is the only entry, with empty
                    // labels.
                    MAPIFolder oCalendarFolder = oApplication.Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
                    calendarFolders.Add(oCalendarFolder, new TfCalendarInfo("","",""));
                }
                else if (GetOlVersion(oApplication) == "2007" || GetOlVersion(oApplication) == "2010" || GetOlVersion(oApplication) == "2013" || GetOlVersion(oApplication) == "2016")
                {
                    // Every major version from 12 up maps to one of the four labels tested above,
                    // so this branch covers them all. ActiveExplorer is null when Outlook has no
                    // open window, and then nothing is added.
                    Explorer oExplorer = oApplication.ActiveExplorer();
                    if (oExplorer != null)
                    {
                        //scan the groups
                        foreach (NavigationGroup group in ((CalendarModule)(oExplorer.NavigationPane.Modules.GetNavigationModule(OlNavigationModuleType.olModuleCalendar))).NavigationGroups)
                        {
                            if (group.NavigationFolders.Count > 0)
                            {
                                //scan the folders
                                NavigationFolders folders = group.NavigationFolders;
                                // Outlook collections are 1-based, so the loop runs from 1 to
                                // Count inclusive.
                                for (int i = 1; i <= folders.Count; i++)
                                {
                                    // A folder that fails to resolve is skipped without ending the
                                    // scan.
                                    try
                                    {                                    
                                        TfUtil.Log("Hole NavigationFolder bei Index: " + i.ToString());
                                        NavigationFolder folder = folders[i];
                                        TfUtil.Log("Hole Contactfolder von NavigationFolder: " + folder.DisplayName);
                                        MAPIFolder mapiCalendarFolder = folder.Folder;
                                        string path = "";
                                        // Keeps the first non-empty segment. For a folder path
                                        // like \\Store\Calendar, the split yields "", "", "Store"
                                        // and "Calendar", so path becomes "Store".
                                        foreach (var candidate in mapiCalendarFolder.FolderPath.Split('\\'))
                                        {
                                            path = candidate;
                                            if (path != string.Empty)
                                            {
                                                break;
                                            }
                                        }

                                        // A selected calendar is matched by its entry ID against
                                        // the registry list.
                                        if (bAll || calendars.Contains(mapiCalendarFolder.EntryID))
                                        {
                                            calendarFolders.Add(mapiCalendarFolder, new TfCalendarInfo(group.Name, folder.DisplayName, path));
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                // end scan the folders
                            }
                        }
                        // end scan the groups
                    }
                }

                else if (GetOlVersion(oApplication) == "2003")
                {
                }

                // Releases this method's Application reference only; the collected folder objects
                // are returned to the caller.
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(oApplication);
                oApplication = null;
            }
            catch (Exception)
            {
            }

            return calendarFolders;
        }

        /// <summary>
        /// Appends the IDs to the given collection. For example, "A,,B" adds "A" and "B".
        /// </summary>
        public static void ReadActiveCalendarsFromRegistry(ref RegistryKey registryKey, ref StringCollection calendars)
        {
			string valueRead = (string)registryKey.GetValue(TfDefines.REGISTRY_KEY_CALENDAR_FOLDERS);
            if (valueRead == null)
            {
                return;
            }

            // Empty IDs are skipped, so "" (no calendar checked) leaves the list empty.
            foreach (var entryId in valueRead.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                calendars.Add(entryId);
            }
		}

        /// <summary>
        /// Reads the number before the first dot, e.g. "14.0…" gives 14 and "2010". A non-numeric
        /// version makes Convert throw, and GetCalendars catches that.
        /// </summary>
        public static string GetOlVersion(Application app)
        {
            int major = Convert.ToInt32(app.Version.Split('.')[0]);

            if (major >= 16)
            {
                return "2016";
            }
            else if (major < 16 && major >= 15)
            {
                return "2013";
            }
            else if (major < 15 && major >= 14)
            {
                return "2010";
            }
            else if (major < 14 && major >= 12)
            {
                return "2007";
            }
            else if (major < 12)
            {
                return "2003";
            }
            return "";
        }
    }
}
