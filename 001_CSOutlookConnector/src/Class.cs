/*
 * Serves an Outlook contact store as a phone book directory. It reads contacts in bulk, searches
 * them by name, company or city, and finds the contact for a calling number. Every path gets the
 * selected folders from TfUtils.GetContactFolders(context, false), collects ContactItem objects by
 * index or through Items.Restrict filters, and turns each one into an OLEPhoneBookEntry with
 * Contact2OLEPhoneBookEntry. The public entry points delegate to private Internal* methods and
 * then force two garbage collection rounds. ReadEntries keeps a folder and item cursor in the
 * instance between calls, so successive calls continue where the last one stopped. The UI culture
 * is static and shared by all instances and by Language.GetString.
 */
namespace CSOutlookConnector
{
    using System;
    using System.Collections.Generic;
    using NordaRel;
    using log4net;
    using log4net.Repository.Hierarchy;
    using System.Collections.Specialized;
    using log4net.Appender;
    using System.Threading;
    using System.Globalization;
    using Microsoft.Office.Interop.Outlook;
    using System.Reflection;
    using Microsoft.Win32;
    using System.Linq;
    using System.Text;
    using CSOutlookConnector.Properties;
    using PhoneNumberType = EWSConnector.PhoneNumberType;

    public class Class : ITfDirectory
    {
        // Log4Net
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Upper bound on the contacts one ReadEntries call returns; larger stores need repeated
        /// calls that resume from the saved cursor.
        /// </summary>
        private static readonly int MAX_CHUNK_SIZE = 200;

        /// <summary>
        /// Static, so it applies to every instance. When true, Contact2OLEPhoneBookEntry returns
        /// empty IM and email fields instead of reading them from the contact.
        /// </summary>
        public static bool ignoreEmailFields = false;

        public static string folders = string.Empty;

        /// <summary>
        /// Static culture that SetLanguage sets and Language.GetString applies again to the calling
        /// thread before each resource lookup.
        /// </summary>
        private static CultureInfo culture = null;
        public static CultureInfo Culture
        {
            get { return Class.culture; }
            set { Class.culture = value; }
        }

        /// <summary>
        /// ReadEntries cursor: the position of the folder to continue in, within the list built
        /// from GetContactFolders. Within this class nothing resets it to the start.
        /// </summary>
        private int CurrentFolderIndex = 0;
        /// <summary>
        /// ReadEntries cursor: the 1-based Outlook item index to read next in the current folder.
        /// </summary>
        private int CurrentItemIndex = 1;

        /// <summary>
        /// Applies the stored "language" setting, falling back to German when it is blank. The
        /// thread cultures are therefore set as soon as an instance exists.
        /// </summary>
        public Class()
        {
            log.Debug(string.Empty);

            string language = TfUtils.GetSetting("language");
            log.Debug(language);
            if (!string.IsNullOrWhiteSpace(language))
            {
                this.SetLanguage(string.Empty, language);
            }
            else
            {
                this.SetLanguage(string.Empty, "deu");
            }
        }

        /// <summary>
        /// Leaves isOk and errorMessage exactly as the caller passed them.
        /// </summary>
        public void Check(string context, ref int isOk, ref string errorMessage)
        {
        }

        public void CreateEntry(string context, ref NordaRel.OLEPhoneBookEntry item, string countrycode, string areacode)
        {
        }

        public void DeleteEntry(string context, int id)
        {
        }

        // Basic Capabilities of Connector
        // int values or-ed 
        // #define CONN_CATEGORY_READ		1
        // #define CONN_CATEGORY_READLIMITED	2
        // #define CONN_SEARCH_BY_REVERSE	4
        // #define CONN_SEARCH_BY_CUSTOM_SEARCHDLG  8
        // #define CONN_SEARCH_BY_CUSTOM_QUERYFIELD 16
        // #define CONN_WRITE_ENTRY	32
        public void GetConnectorCaps(string context, ref int caps)
        {
            log.Debug(string.Empty);
            // 0x1F = 1 | 2 | 4 | 8 | 16: every capability listed above except CONN_WRITE_ENTRY (32),
            // as create, update and delete are left empty.
            caps = 0x1F;
        }

		//info zeigt Objekt im Ausklappmenue
		public void GetInfo(string context, ref NordaRel.OLEConnectorInfo info)
		{
            log.Debug(string.Empty);
            info.author = "QuaroLin GmbH";
            info.connectorname = "CS-DirectoryConnector";
            info.date = "27.03.2012";
            info.version = "1.0";
            info.description = "Telefonbuchkonnektor";
            // The log file shown is the one from the first FileAppender on the root logger;
            // without one, logfileName stays empty.
            FileAppender file = ((Hierarchy)log4net.LogManager.GetRepository()).Root.Appenders.OfType<FileAppender>().FirstOrDefault();
            info.logfileName = file != null ? file.File : string.Empty;
		}

		//Aufruf ÖffentlichkeitsEigenschaftenDlg z.B. für ListOptions	
		public void OpenSettings(string context)
		{
            log.Debug(string.Empty);
            // The dialog is modal, so this call returns only after the user closes it.
            TfOptionsDlg dlgOptions = new TfOptionsDlg(context);
            dlgOptions.ShowDialog();
		}
		
        /// <summary>
        /// Delegates the work, then runs two collect-and-wait rounds. Finalizers of Outlook COM
        /// wrappers left unreachable by the read run before the host regains control. The second
        /// round reclaims objects that only became collectable after the first round's finalizers
        /// ran.
        /// </summary>
        public void ReadEntriesLimited(string context, int maxCount, out int moreAvailableCount, ref NordaRel.OLEPhoneBookEntry[] result)
        {
            this.InternalReadEntriesLimited(context, maxCount, out moreAvailableCount, out result);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Reads folders in order and items in index order until maxCount contacts are collected.
        /// moreAvailableCount is the total item count of the folders visited, minus non-contact
        /// items seen, minus the contacts returned. Example: maxCount 50, one folder of 12 items of
        /// which 2 are not contacts gives availableCount 10, count 10, moreAvailableCount 0. Any
        /// exception is logged and yields a null result with moreAvailableCount 0.
        /// </summary>
        private void InternalReadEntriesLimited(string context, int maxCount, out int moreAvailableCount, out NordaRel.OLEPhoneBookEntry[] result)
        {
            log.Debug(string.Empty);
            moreAvailableCount = 0;
            try
            {
                StringCollection folderCollection = new StringCollection();
                TfUtils.LoadValues(context, ref folderCollection);
                List<OLEPhoneBookEntry> entries = new List<OLEPhoneBookEntry>();
                // A null dictionary skips reading entirely: the result is an empty array and
                // moreAvailableCount stays 0.
                Dictionary<MAPIFolder, TfContactFolderInfo> folders = TfUtils.GetContactFolders(context, false);
                if (folders != null)
                {
                    // Copies the dictionary keys into a list so folders can be walked by position.
                    List<MAPIFolder> folderList = new List<MAPIFolder>();
                    foreach (KeyValuePair<MAPIFolder, TfContactFolderInfo> item in folders)
                    {
                        folderList.Add(item.Key);
                    }

                    int count = 0;
                    int availableCount = 0;

                    for (int iFolder = 0; iFolder < folderList.Count; iFolder++)
                    {
                        MAPIFolder actualFolder = folderList[iFolder];
                        if (actualFolder != null)
                        {
                            availableCount += actualFolder.Items.Count;
                            // Outlook Items collections are 1-based, hence the loop from 1 to
                            // Count inclusive.
                            for (int iItem = 1; iItem <= actualFolder.Items.Count; iItem++)
                            {
                                // Stops reading the folder once the limit is reached; the outer
                                // check below then ends the folder loop too.
                                if (count >= maxCount)
                                {
                                    break;
                                }
                                else
                                {
                                    // Items that are not ContactItem are skipped and taken off
                                    // availableCount, so they never count as more available.
                                    var item = actualFolder.Items[iItem] as ContactItem;
                                    if (item != null)
                                    {
                                        entries.Add(this.Contact2OLEPhoneBookEntry(item));
                                        // Dropping the reference and collecting after each contact
                                        // releases the COM wrapper for that item before the next
                                        // one is fetched.
                                        item = null;
                                        GC.Collect();
                                        GC.WaitForPendingFinalizers();
                                        count++;
                                    }
                                    else
                                    {
                                        availableCount -= 1;
                                    }
                                }
                            }
                        }

                        if (count >= maxCount)
                        {
                            break;
                        }

                        actualFolder = null;
                    }

                    // Computed only when the folder dictionary was obtained; with none it keeps
                    // the 0 set on entry.
                    moreAvailableCount = availableCount - count;
                }

                result = entries.ToArray();
            }
            catch (System.Exception ex)
            {
                // Errors are swallowed here: the caller gets a null array rather than an
                // exception.
                log.Debug(string.Empty, ex);
                result = null;
            }
        }

        /// <summary>
        /// Returns the next chunk of at most MAX_CHUNK_SIZE contacts, continuing from the instance
        /// cursor. Callers get all contacts by calling until an empty array comes back. The double
        /// garbage collection after the read matches ReadEntriesLimited.
        /// </summary>
        public void ReadEntries(string context, ref NordaRel.OLEPhoneBookEntry[] result)
        {
            this.InternalReadEntries(context, out result);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Example with MAX_CHUNK_SIZE 200, folder A of 250 contacts and B of 100. Call one returns
        /// A 1..200 and leaves the cursor at folder 0, item 201. Call two returns A 201..250 plus B
        /// 1..100, a total of 150, and moves the folder index past the end. Call three returns an
        /// empty array. Failures, including a null folder dictionary, are logged and rethrown as
        /// ApplicationException with an empty message.
        /// </summary>
        private void InternalReadEntries(string context, out NordaRel.OLEPhoneBookEntry[] result)
        {
            log.Debug(string.Empty);
            try
            {
                StringCollection folderCollection = new StringCollection();
                TfUtils.LoadValues(context, ref folderCollection);
                List<OLEPhoneBookEntry> entries = new List<OLEPhoneBookEntry>();
                Dictionary<MAPIFolder, TfContactFolderInfo> folders = TfUtils.GetContactFolders(context, false);
                if (folders == null)
                {
                    // The out parameter must be assigned before throwing; the catch below assigns
                    // it again and rethrows.
                    result = null;
                    throw new ApplicationException(string.Empty);
                }

                List<MAPIFolder> folderList = new List<MAPIFolder>();
                foreach (KeyValuePair<MAPIFolder, TfContactFolderInfo> item in folders)
                {
                    folderList.Add(item.Key);
                }

                int count = 0;

                // Starts at the saved folder, and the inner loop starts at the saved item, rather
                // than at the beginning.
                for (int iFolder = this.CurrentFolderIndex; iFolder < folderList.Count; iFolder++)
                {
                    // Saved before reading so that a chunk filling up inside this folder resumes
                    // in the same folder.
                    this.CurrentFolderIndex = iFolder;
                    MAPIFolder actualFolder = folderList[iFolder];
                    if (actualFolder != null)
                    {
                        // The saved item index is the next item to read, so a chunk that fills
                        // on a folder's last item resumes after it: nothing is skipped and
                        // nothing is repeated.
                        for (int iItem = this.CurrentItemIndex; iItem <= actualFolder.Items.Count; iItem++)
                        {
                            // MAX_CHUNK_SIZE counts contacts only; non-contact items advance the
                            // cursor without using up the chunk.
                            if (count >= MAX_CHUNK_SIZE)
                            {
                                break;
                            }
                            else
                            {
                                // Advanced before the item is read, so the cursor already points
                                // past the item whatever happens while it is converted.
                                this.CurrentItemIndex = iItem + 1;
                                var item = actualFolder.Items[iItem] as ContactItem;
                                if (item != null)
                                {
                                    entries.Add(this.Contact2OLEPhoneBookEntry(item));
                                    item = null;
                                    GC.Collect();
                                    GC.WaitForPendingFinalizers();
                                    count++;
                                }
                            }
                        }
                    }

                    if (count >= MAX_CHUNK_SIZE)
                    {
                        // Leaves the loop before CurrentItemIndex is reset below, so the next call
                        // continues inside this folder.
                        break;
                    }
                    else
                    {
                        // After the last folder is read to its end, the folder index is pushed to
                        // folderList.Count. Later calls then skip the loop and return empty
                        // arrays.
                        if (this.CurrentItemIndex > actualFolder.Items.Count && this.CurrentFolderIndex == folderList.Count - 1)
                        {
                            this.CurrentFolderIndex = folderList.Count;
                        }
                    }

                    actualFolder = null;
                    // The next folder is read from its first item.
                    this.CurrentItemIndex = 1;
                }

                result = entries.ToArray();
            }
            catch (System.Exception ex)
            {
                log.Debug(string.Empty, ex);
                result = null;
                throw new ApplicationException(string.Empty);
            }
        }

        public void ReverseSearch(string context, string number, ref NordaRel.OLEPhoneBookEntry[] result)
        {
            // Finds contacts with a phone field whose formatted value equals the given number.
            // Matches are returned as phone book entries, followed by the same double collection
            // as the read methods.
            log.Debug(string.Empty);
            // Country codes are loaded before InternalReverseSearch runs and compares numbers
            // through TfUtils.FormatPhoneNumber.
            TfUtils.LoadCountryCodes();
            List<ContactItem> coll;
            this.InternalReverseSearch(context, number, out coll);
            List<OLEPhoneBookEntry> entries = new List<OLEPhoneBookEntry>();
            foreach (ContactItem item in coll)
            {
                entries.Add(this.Contact2OLEPhoneBookEntry(item));
            }

            result = entries.ToArray();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// The filter runs on a shortened tail of the number, but ReverseSearchOutlook still
        /// requires an exact match with the full number. A leading "00" number of 11 or more
        /// characters drops 8: "0049301234567" becomes "34567". A leading "0" number of 8 or more
        /// drops 5: "030123456" becomes "23456". A leading "+" number of 10 or more drops 7:
        /// "+49301234567" becomes "34567". Shorter "+" numbers of at least three characters keep
        /// their last three; other numbers are used as given.
        /// </summary>
        private void InternalReverseSearch(string context, string nummer, out List<ContactItem> result)
        {
            log.Debug(string.Empty);
            result = new List<ContactItem>();
            string trimmedNummer = nummer;
            // An empty number returns the empty list without querying Outlook.
            if (trimmedNummer == string.Empty)
            {
                return;
            }

            if (trimmedNummer.Length >= 2)
            {
                if (trimmedNummer.Substring(0, 2) == "00")
                {
                    if (trimmedNummer.Length >= 11)
                    {
                        trimmedNummer = trimmedNummer.Substring(8);
                    }
                }
                else if (trimmedNummer.Substring(0, 1) == "0")
                {
                    if (trimmedNummer.Length >= 8)
                    {
                        trimmedNummer = trimmedNummer.Substring(5);
                    }
                }
                else if (trimmedNummer.Substring(0, 1) == "+")
                {
                    if (trimmedNummer.Length >= 10)
                    {
                        trimmedNummer = trimmedNummer.Substring(7);
                    }
                    else
                    {
                        trimmedNummer = trimmedNummer.Substring(trimmedNummer.Length - 3);
                    }
                }
            }

            this.ReverseSearchOutlook(context, nummer, trimmedNummer, ref result);
            // Stops after the first search when it found something or the tail is under two
            // characters. Otherwise up to three more searches follow, each on a shorter tail.
            if (result.Count > 0 || trimmedNummer.Length < 2)
            {
                return;
            }

            // The fallbacks cut 2, 3 and then 4 trailing characters when the tail is at least 5, 6
            // or 7 long. Example "34567": "345", then "34567" unchanged twice, because 5 is below
            // 6 and 7. The first fallback that finds a contact ends the method.
            string tempNummer = trimmedNummer;
            if (tempNummer.Length >= 5)
            {
                tempNummer = tempNummer.Substring(0, tempNummer.Length - 2);
            }

            this.ReverseSearchOutlook(context, nummer, tempNummer, ref result);
            if (result.Count > 0)
            {
                return;
            }

            tempNummer = trimmedNummer;
            if (tempNummer.Length >= 6)
            {
                tempNummer = tempNummer.Substring(0, tempNummer.Length - 3);
            }

            this.ReverseSearchOutlook(context, nummer, tempNummer, ref result);
            if (result.Count > 0)
            {
                return;
            }

            tempNummer = trimmedNummer;
            if (tempNummer.Length >= 7)
            {
                tempNummer = tempNummer.Substring(0, tempNummer.Length - 4);
            }

            this.ReverseSearchOutlook(context, nummer, tempNummer, ref result);
        }

        /// <summary>
        /// Appends to result, so a caller sees matches from this call added to whatever the list
        /// already held.
        /// </summary>
        private void ReverseSearchOutlook(string context, string fullNumber, string trimmedNummer, ref List<ContactItem> result)
        {
            log.Debug(string.Empty);
            // Single quotes are doubled so the value cannot end the quoted LIKE literals built
            // below.
            trimmedNummer = EscapeFilterValue(trimmedNummer);
            List<ContactItem> collOne = new List<ContactItem>();
            Dictionary<MAPIFolder, TfContactFolderInfo> folders = TfUtils.GetContactFolders(context, false);
            if (folders != null)
            {
                foreach (KeyValuePair<MAPIFolder, TfContactFolderInfo> item in folders)
                {
                    // DASL filter: a contact passes when any of sixteen schema properties contains
                    // the tail anywhere, through LIKE '%tail%'. This only preselects; exact
                    // matching happens below.
                    StringBuilder queryString = new StringBuilder();
                    queryString.Append("@SQL=");
                    queryString.Append("\"http://schemas.microsoft.com/mapi/proptag/0x3a1a001f\" LIKE '%");
                    queryString.Append(trimmedNummer);
                    queryString.Append("%' OR \"http://schemas.microsoft.com/mapi/proptag/0x3a08001f\" LIKE '%");
                    queryString.Append(trimmedNummer);
                    queryString.Append("%' OR \"http://schemas.microsoft.com/mapi/proptag/0x3a1b001f\" LIKE '%");
                    queryString.Append(trimmedNummer);
                    queryString.Append("%' OR \"http://schemas.microsoft.com/mapi/proptag/0x3a09001f\" LIKE '%");
                    queryString.Append(trimmedNummer);
                    queryString.Append("%' OR \"http://schemas.microsoft.com/mapi/proptag/0x3a2f001f\" LIKE '%");
                    queryString.Append(trimmedNummer);
                    queryString.Append("%' OR \"http://schemas.microsoft.com/mapi/proptag/0x3a1c001f\" LIKE '%");
                    queryString.Append(trimmedNummer);
                    queryString.Append("%' OR \"http://schemas.microsoft.com/mapi/proptag/0x3a1e001f\" LIKE '%");
                    queryString.Append(trimmedNummer);
                    queryString.Append("%' OR \"http://schemas.microsoft.com/mapi/proptag/0x3a02001f\" LIKE '%");
                    queryString.Append(trimmedNummer);
                    queryString.Append("%' OR \"http://schemas.microsoft.com/mapi/proptag/0x3a21001f\" LIKE '%");
                    queryString.Append(trimmedNummer);
                    queryString.Append("%' OR \"http://schemas.microsoft.com/mapi/proptag/0x3a1d001f\" LIKE '%");
                    queryString.Append(trimmedNummer);
                    queryString.Append("%' OR \"http://schemas.microsoft.com/mapi/proptag/0x3a2e001f\" LIKE '%");
                    queryString.Append(trimmedNummer);
                    queryString.Append("%' OR \"http://schemas.microsoft.com/mapi/proptag/0x3a1f001f\" LIKE '%");
                    queryString.Append(trimmedNummer);
                    queryString.Append("%' OR \"http://schemas.microsoft.com/mapi/proptag/0x3a57001f\" LIKE '%");
                    queryString.Append(trimmedNummer);
                    queryString.Append("%' OR \"http://schemas.microsoft.com/mapi/proptag/0x3a2c001f\" LIKE '%");
                    queryString.Append(trimmedNummer);
                    queryString.Append("%' OR \"http://schemas.microsoft.com/mapi/proptag/0x3a2d001f\" LIKE '%");
                    queryString.Append(trimmedNummer);
                    queryString.Append("%' OR \"http://schemas.microsoft.com/mapi/proptag/0x3a4b001f\" LIKE '%");
                    queryString.Append(trimmedNummer);
                    queryString.Append("%'");

                    // Restrict is applied separately to each selected folder's items, and only
                    // ContactItem results are kept.
                    Items collRestricted = item.Key.Items.Restrict(queryString.ToString());

                    for (int i = 1; i <= collRestricted.Count; i++)
                    {
                        var entry = collRestricted[i] as ContactItem;
                        if (entry != null)
                        {
                            collOne.Add(entry);
                        }
                    }
                }
            }

            // A candidate is kept only when one of its phone fields, passed through
            // TfUtils.FormatPhoneNumber, equals the untrimmed number. Fields are tested in the
            // order below and the first equal one wins; realNummer records it, but only found
            // decides inclusion.
            foreach (ContactItem item in collOne)
            {
                bool found = false;
                string realNummer = string.Empty;
                if (TfUtils.FormatPhoneNumber(item.BusinessTelephoneNumber) == fullNumber)
                {
                    found = true; 
                    realNummer = item.BusinessTelephoneNumber;
                }
                else if (TfUtils.FormatPhoneNumber(item.Business2TelephoneNumber) == fullNumber)
                {
                    found = true;
                    realNummer = item.Business2TelephoneNumber;
                }
                else if (TfUtils.FormatPhoneNumber(item.PrimaryTelephoneNumber) == fullNumber)
                {
                    found = true;
                    realNummer = item.PrimaryTelephoneNumber;
                }
                else if (TfUtils.FormatPhoneNumber(item.AssistantTelephoneNumber) == fullNumber)
                {
                    found = true;
                    realNummer = item.AssistantTelephoneNumber;
                }
                else if (TfUtils.FormatPhoneNumber(item.CallbackTelephoneNumber) == fullNumber)
                {
                    found = true;
                    realNummer = item.CallbackTelephoneNumber;
                }
                else if (TfUtils.FormatPhoneNumber(item.CarTelephoneNumber) == fullNumber)
                {
                    found = true;
                    realNummer = item.CarTelephoneNumber;
                }
                else if (TfUtils.FormatPhoneNumber(item.CompanyMainTelephoneNumber) == fullNumber)
                {
                    found = true;
                    realNummer = item.CompanyMainTelephoneNumber;
                }
                else if (TfUtils.FormatPhoneNumber(item.Home2TelephoneNumber) == fullNumber)
                {
                    found = true;
                    realNummer = item.Home2TelephoneNumber;
                }
                else if (TfUtils.FormatPhoneNumber(item.HomeTelephoneNumber) == fullNumber)
                {
                    found = true;
                    realNummer = item.HomeTelephoneNumber;
                }
                else if (TfUtils.FormatPhoneNumber(item.ISDNNumber) == fullNumber)
                {
                    found = true;
                    realNummer = item.ISDNNumber;
                }
                else if (TfUtils.FormatPhoneNumber(item.MobileTelephoneNumber) == fullNumber)
                {
                    found = true;
                    realNummer = item.MobileTelephoneNumber;
                }
                else if (TfUtils.FormatPhoneNumber(item.OtherTelephoneNumber) == fullNumber)
                {
                    found = true;
                    realNummer = item.OtherTelephoneNumber;
                }
                else if (TfUtils.FormatPhoneNumber(item.PagerNumber) == fullNumber)
                {
                    found = true;
                    realNummer = item.PagerNumber;
                }
                else if (TfUtils.FormatPhoneNumber(item.RadioTelephoneNumber) == fullNumber)
                {
                    found = true;
                    realNummer = item.RadioTelephoneNumber;
                }
                else if (TfUtils.FormatPhoneNumber(item.TelexNumber) == fullNumber)
                {
                    found = true;
                    realNummer = item.TelexNumber;
                }
                else if (TfUtils.FormatPhoneNumber(item.TTYTDDTelephoneNumber) == fullNumber)
                {
                    found = true;
                    realNummer = item.TTYTDDTelephoneNumber;
                }

                if (found)
                {
                    result.Add(item);
                }
            }
        }

        public void Search(string context, ref NordaRel.OLEPhoneBookSearchRequestEntry[] request, ref NordaRel.OLEPhoneBookEntry[] result)
        {
            // Delegates the search, then runs the same double collection as the other entry
            // points.
            this.InternalSearch(context, ref request, out result);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Builds one Outlook Restrict filter from the request and applies it to every selected
        /// folder. Field matching uses ranges, [Field]&gt;='v' AND [Field]&lt;='vzzz', which act as
        /// a prefix test: "Mei" matches "Meier" because it sorts between "Mei" and "Meizzz". When
        /// no filter text results, no folder is queried and an empty array is returned.
        /// </summary>
        private void InternalSearch(string context, ref NordaRel.OLEPhoneBookSearchRequestEntry[] request, out NordaRel.OLEPhoneBookEntry[] result)
        {
            log.Debug(string.Empty);
            List<ContactItem> coll = new List<ContactItem>();
            string queryAll = string.Empty;

            // prefer keyword search over specific field search
            if (request.Length == 1 && request[0].field == (int)TfDirectoryEntryField.DEF)
            {
                // split keywoard search
                string[] values = request[0].value.Split(' ');
                // Words from splitting on spaces are combined with AND. Within a word, last name,
                // first name, company or business city may match. "Mei Berlin" therefore needs
                // both a field starting with "Mei" and a field starting with "Berlin". Empty
                // pieces from repeated spaces are skipped.
                foreach (string item in values)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        string escapedItem = EscapeFilterValue(item);
                        if (queryAll != string.Empty)
                        {
                            queryAll = queryAll + " AND ";
                        }

                        // Each word is escaped before being embedded, so a quote in it is doubled
                        // inside the literal.
                        queryAll = queryAll + "(([LastName]>='" + escapedItem + "' AND [LastName]<='" + escapedItem + "zzz')";
                        queryAll = queryAll + " OR ([FirstName]>='" + escapedItem + "' AND [FirstName]<='" + escapedItem + "zzz')";
                        queryAll = queryAll + " OR ([CompanyName]>='" + escapedItem + "' AND [CompanyName]<='" + escapedItem + "zzz')";
                        queryAll = queryAll + " OR ([BusinessAddressCity]>='" + escapedItem + "' AND [BusinessAddressCity]<='" + escapedItem + "zzz'))";
                    }
                }
            }
            else
            {
                // Field mode. When the same field appears more than once in the request, the last
                // value wins; other field codes are ignored.
                string fullname = string.Empty;
                string company = string.Empty;
                string province = string.Empty;

                for (int iField = 0; iField < request.Length; iField++)
                {
                    if (request[iField].field == (int)TfDirectoryEntryField.FULLNAME)
                    {
                        fullname = request[iField].value;
                    }
                    else if (request[iField].field == (int)TfDirectoryEntryField.COMPANY)
                    {
                        company = request[iField].value;
                    }
                    else if (request[iField].field == (int)TfDirectoryEntryField.PROVINCE)
                    {
                        province = request[iField].value;
                    }
                }

                // Wildcard stars are removed because the range comparison already gives prefix
                // matching. Trimming and escaping follow, so the empty check below sees the
                // cleaned value.
                fullname = fullname.Replace("*", string.Empty);
                fullname = fullname.Trim();
                fullname = EscapeFilterValue(fullname);

                company = company.Replace("*", string.Empty);
                company = company.Trim();
                company = EscapeFilterValue(company);

                province = province.Replace("*", string.Empty);
                province = province.Trim();
                province = EscapeFilterValue(province);

                if (!string.IsNullOrEmpty(company))
                {
                    // Company, name and city conditions are joined with AND, so each given field
                    // must match.
                    queryAll = "[CompanyName]>='" + company + "' AND [CompanyName]<= '" + company + "zzz'";
                }

                if (!string.IsNullOrEmpty(fullname))
                {
                    if (queryAll != string.Empty)
                    {
                        queryAll = queryAll + " AND ";
                    }

                    // A full name matches when either the last name or the first name starts with
                    // it; the value is not split into parts.
                    queryAll = queryAll + "(([LastName]>='" + fullname + "' AND [LastName]<='" + fullname + "zzz') OR ([FirstName]>='" + fullname + "' AND [FirstName]<='" + fullname + "zzz'))";
                }

                // The province value is compared against the business address city.
                if (!string.IsNullOrEmpty(province))
                {
                    if (queryAll != string.Empty)
                    {
                        queryAll = queryAll + " AND ";
                    }

                    queryAll = queryAll + "[BusinessAddressCity]>='" + province + "' AND [BusinessAddressCity]<='" + province + "zzz'";
                }
            }

            // fill coll
            if (queryAll != string.Empty)
            {
                // Folders are read only when a filter exists, and a null dictionary leaves the
                // collection empty.
                Dictionary<MAPIFolder, TfContactFolderInfo> folders = TfUtils.GetContactFolders(context, false);

                if (folders != null)
                {
                    foreach (KeyValuePair<MAPIFolder, TfContactFolderInfo> item in folders)
                    {
                        Items collRestricted = item.Key.Items.Restrict(queryAll);

                        for (int i = 1; i <= collRestricted.Count; i++)
                        {
                            var entry = collRestricted[i] as ContactItem;
                            if (entry != null)
                            {
                                coll.Add(entry);
                            }
                        }
                    }
                }
            }

            // Contacts are converted in folder order, then Restrict result order.
            List<OLEPhoneBookEntry> entries = new List<OLEPhoneBookEntry>();
            foreach (ContactItem item in coll)
            {
                entries.Add(this.Contact2OLEPhoneBookEntry(item));
            }

            result = entries.ToArray();
        }

        /// <summary>
        /// Doubles every single quote, for example O'Brien becomes O''Brien, so it fits in a quoted
        /// filter literal; null is returned as null.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value != null ? value.Replace("'", "''") : value;
        }

        /// <summary>
        /// Sets the GUI language for the Adapter
        /// </summary>
        /// <param name="context">Context ("ProdName\subkey")</param>
        /// <param name="languagecode">The language code</param>
        public void SetLanguage(string context, string languagecode)
        {
            log.Debug(string.Empty);
            // The context argument is not used. Only "deu", "enu" and "fra" are mapped; any other
            // code, including an empty one, selects German.
            switch (languagecode)
            {
                case "deu":
                    Class.Culture = new CultureInfo("de");
                    break;
                case "enu":
                    Class.Culture = new CultureInfo("en");
                    break;
                case "fra":
                    Class.Culture = new CultureInfo("fr");
                    break;
                default:
                    Class.Culture = new CultureInfo("de");
                    break;
            }

            // Both the UI culture used for resource lookups and the formatting culture are set, on
            // the calling thread only. Language.GetString applies them again for other threads.
            Thread.CurrentThread.CurrentUICulture = Class.Culture;
            Thread.CurrentThread.CurrentCulture = Class.Culture;
        }

        /// <summary>
        /// Leaves the entry and the Outlook contact unchanged.
        /// </summary>
        public void UpdateEntry(string context, ref NordaRel.OLEPhoneBookEntry item, string countrycode, string areacode)
        {
        }

        /// <summary>
        /// Converts contact item into quarolin phonebook entry structure and returns this one
        /// </summary>
        /// <param name="contact">Contact Item</param>
        /// <returns>OLEPhoneBookEntry</returns>
        private OLEPhoneBookEntry Contact2OLEPhoneBookEntry(ContactItem contact)
        {
            OLEPhoneBookEntry result = new OLEPhoneBookEntry();
            // Every entry is tagged as coming from the Outlook store, whichever method produced
            // it.
            result.source = (int)TfDirectoryEntryType.OUTLOOK_PIM;

            // Firstname
            result.firstname = contact.FirstName;

            // Lastname
            result.lastname = contact.LastName;

            // Company
            result.company = contact.CompanyName;

            // Im Address
            if (!ignoreEmailFields)
            {
                result.imAddress = contact.IMAddress;
            }
            else
            {
                result.imAddress = string.Empty;
            }

            // When both names are empty, the FileAs value is used as the last name so the entry
            // still has a display name.
            if (string.IsNullOrEmpty(result.firstname) && string.IsNullOrEmpty(result.lastname))
            {
                result.lastname = contact.FileAs;
            }

            // E mail
            if (!ignoreEmailFields)
            {
                // Takes the first non-empty of the three email addresses, in order.
                result.email = contact.Email1Address;
                if (string.IsNullOrEmpty(result.email))
                {
                     result.email = contact.Email2Address;
                }

                if (string.IsNullOrEmpty(result.email))
                {
                     result.email = contact.Email3Address;
                }
            }
            else
            {
                result.email = string.Empty;
            }

            // Uses the first non-empty city of the business, home and other addresses.
            string ortString = contact.BusinessAddressCity;

            if (string.IsNullOrEmpty(ortString))
            {
                ortString = contact.HomeAddressCity;
                if (string.IsNullOrEmpty(ortString))
                {
                     ortString = contact.OtherAddressCity;
                }
            }

            result.city = ortString;

            // fill all numbers of this contact
            this.FillContactNumbersForContact(ref result.numbers, contact);
            return result;
        }

        /// <summary>
        /// Appends one number with its type code. isDefault is stored as 1 or 0, and no free-text
        /// type is set.
        /// </summary>
        private void AddNumberToList(ref List<OLEPhoneNumber> list, string number, PhoneNumberType type, bool isDefault)
        {
            OLEPhoneNumber entry = new OLEPhoneNumber();
            entry.number = number;
            entry.type = (int)type;
            entry.unknownTypeString = string.Empty;
            entry.isDefault = isDefault ? 1 : 0;
            list.Add(entry);
        }

        /// <summary>
        /// Lists every phone field that is not null, in the fixed order below. Only the first one
        /// added is marked default. Example: a contact with just mobile and home numbers yields
        /// Mobile as default and Private as non-default. An empty but non-null string still counts.
        /// A null contact yields an empty array.
        /// </summary>
        private void FillContactNumbersForContact(ref OLEPhoneNumber[] numbers, ContactItem contact)
        {
            List<OLEPhoneNumber> phoneNumbers = new List<OLEPhoneNumber>();
            if (contact != null)
            {
                string myString = string.Empty;
                bool haveFirst = false;
                // The first field present gets isDefault true; haveFirst then stays true for the
                // rest.
                if ((myString = contact.BusinessTelephoneNumber) != null)
                {
                    this.AddNumberToList(ref phoneNumbers, myString, PhoneNumberType.PNT_Business, !haveFirst); haveFirst = true;
                }

                if ((myString = contact.Business2TelephoneNumber) != null)
                {
                    this.AddNumberToList(ref phoneNumbers, myString, PhoneNumberType.PNT_Business2, !haveFirst); haveFirst = true;
                }

                if ((myString = contact.CompanyMainTelephoneNumber) != null)
                {
                    this.AddNumberToList(ref phoneNumbers, myString, PhoneNumberType.PNT_Company, !haveFirst); haveFirst = true;
                }

                if ((myString = contact.MobileTelephoneNumber) != null)
                {
                    this.AddNumberToList(ref phoneNumbers, myString, PhoneNumberType.PNT_Mobile, !haveFirst); haveFirst = true;
                }

                if ((myString = contact.AssistantTelephoneNumber) != null)
                {
                    this.AddNumberToList(ref phoneNumbers, myString, PhoneNumberType.PNT_Assistant, !haveFirst); haveFirst = true;
                }

                if ((myString = contact.CarTelephoneNumber) != null)
                {
                    this.AddNumberToList(ref phoneNumbers, myString, PhoneNumberType.PNT_Car, !haveFirst); haveFirst = true;
                }

                if ((myString = contact.HomeTelephoneNumber) != null)
                {
                    this.AddNumberToList(ref phoneNumbers, myString, PhoneNumberType.PNT_Private, !haveFirst); haveFirst = true;
                }

                if ((myString = contact.Home2TelephoneNumber) != null)
                {
                    this.AddNumberToList(ref phoneNumbers, myString, PhoneNumberType.PNT_Private2, !haveFirst); haveFirst = true;
                }

                if ((myString = contact.ISDNNumber) != null)
                {
                    this.AddNumberToList(ref phoneNumbers, myString, PhoneNumberType.PNT_Isdn, !haveFirst); haveFirst = true;
                }

                if ((myString = contact.OtherTelephoneNumber) != null)
                {
                    this.AddNumberToList(ref phoneNumbers, myString, PhoneNumberType.PNT_Other, !haveFirst); haveFirst = true;
                }

                if ((myString = contact.CallbackTelephoneNumber) != null)
                {
                    this.AddNumberToList(ref phoneNumbers, myString, PhoneNumberType.PNT_Callback, !haveFirst); haveFirst = true;
                }

                // Primär
                if ((myString = contact.PrimaryTelephoneNumber) != null)
                {
                    this.AddNumberToList(ref phoneNumbers, myString, PhoneNumberType.PNT_Main, !haveFirst); haveFirst = true;
                }

                if ((myString = contact.RadioTelephoneNumber) != null)
                {
                    this.AddNumberToList(ref phoneNumbers, myString, PhoneNumberType.PNT_Radio, !haveFirst); haveFirst = true;
                }
            }

            // The list is copied into a new array of exactly its length, which replaces the
            // caller's array through the ref parameter.
            numbers = new OLEPhoneNumber[phoneNumbers.Count];
            int count = 0; 
            foreach (OLEPhoneNumber ole in phoneNumbers)
            {
                numbers[count++] = ole;
            }
        }
    }
}
