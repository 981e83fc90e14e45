// Stands in for Outlook and its interop assembly (Microsoft.Office.Interop.Outlook): Outlook is a
// host program that isn't here. Application is created by the caller's own "new" (the CoClass is a
// plain class); every Application of a process shares one session held in memory, filled from the
// file named by OUTLOOK_STANDIN_DATA (see README) or by code through Folders.Add and Items.Add.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    [ComImport, Guid("2DA28862-6028-43B5-B3AC-AC5E009D19CA"), CoClass(typeof(ApplicationClass))]
    public interface Application
    {
        NameSpace Session { get; }
        void Quit();
        Explorer ActiveExplorer();
        string Version { get; }
    }

    public delegate void ApplicationEvents_11_QuitEventHandler();

    public interface ApplicationEvents_11_Event
    {
        event ApplicationEvents_11_QuitEventHandler Quit;
    }

    public class ApplicationClass : Application, ApplicationEvents_11_Event
    {
        // Outlook runs once per user, so every Application sees the same session and window.
        private static NameSpace session;
        private static Explorer explorer;
        private ApplicationEvents_11_QuitEventHandler quit;

        /// <summary>
        /// The version Outlook reports, "16.0.0.0" unless the host sets another.
        /// </summary>
        public string Version { get; set; } = "16.0.0.0";

        public Explorer ActiveExplorer()
        {
            return explorer ?? (explorer = new Explorer(Session));
        }

        event ApplicationEvents_11_QuitEventHandler ApplicationEvents_11_Event.Quit
        {
            add { quit += value; }
            remove { quit -= value; }
        }

        public NameSpace Session
        {
            get { return session ?? (session = new NameSpace(Environment.GetEnvironmentVariable("OUTLOOK_STANDIN_DATA"))); }
        }

        /// <summary>
        /// Drops the session; the next Application starts again from the file.
        /// </summary>
        public void Quit()
        {
            quit?.Invoke();
            session = null;
            explorer = null;
        }
    }

    public enum OlDefaultFolders
    {
        olFolderInbox = 6,
        olFolderCalendar = 9,
        olFolderContacts = 10,
    }

    public enum OlItemType
    {
        olMailItem = 0,
        olAppointmentItem = 1,
        olContactItem = 2,
    }

    public class NameSpace
    {
        internal int folderCount;

        public Folders Folders { get; }

        /// <summary>
        /// One store "Outlook". The data file holds "folder Name" lines, each starting a contact
        /// folder of the store, and contact lines "LastName=Meier; CompanyName=Meier GmbH; ...".
        /// </summary>
        internal NameSpace(string dataFile)
        {
            Folders = new Folders(this, null);
            MAPIFolder store = Folders.Add("Outlook"), folder = null;
            if (string.IsNullOrEmpty(dataFile))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(dataFile))
            {
                if (line.StartsWith("folder "))
                {
                    folder = store.Folders.Add(line.Substring(7).Trim());
                }
                else if (line.Trim().Length > 0 && !line.StartsWith("#"))
                {
                    var contact = (ContactItem)folder.Items.Add(OlItemType.olContactItem);
                    foreach (string field in line.Split(';'))
                    {
                        string[] pair = field.Split(new[] { '=' }, 2);
                        typeof(ContactItem).GetProperty(pair[0].Trim()).SetValue(contact, pair[1].Trim());
                    }
                }
            }
        }

        /// <summary>
        /// The item type a folder added with Folders.Add(Name, FolderType) holds.
        /// </summary>
        internal static OlItemType ItemTypeOf(object FolderType)
        {
            switch (FolderType as OlDefaultFolders?)
            {
                case OlDefaultFolders.olFolderInbox: return OlItemType.olMailItem;
                case OlDefaultFolders.olFolderCalendar: return OlItemType.olAppointmentItem;
                default: return OlItemType.olContactItem;
            }
        }

        /// <summary>
        /// The first folder of the first store that holds the folder type's items.
        /// </summary>
        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            foreach (MAPIFolder folder in Folders[1].Folders)
            {
                if (folder.DefaultItemType == ItemTypeOf(FolderType))
                {
                    return folder;
                }
            }
            return null;
        }
    }
}
