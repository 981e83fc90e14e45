using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Specialized;
using log4net;
using Microsoft.Exchange.WebServices.Data;
using System.Globalization;
using EWS = Microsoft.Exchange.WebServices.Data;

using NordaRel;

namespace EWSConnector
{
    using System.Globalization;
    using System.Reflection;
    using System.Threading;
    using Microsoft.Exchange.WebServices.Data;

    using NordaRel;

    /// <summary>
    /// Klasse zum Auslesen von Kontakten aus einem Exchange-Postfach
    /// </summary>
    public class Class : ITfDirectory
    {
        // Objekt für Logging
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Username für die Anmeldung am Server
        public static string username = string.Empty;

        // Password für den Benutzer auf dem Server
        public static string password = string.Empty;

        // url auf den Server
        public static string url = string.Empty;

        // ob mitgelieferte Windows Credentials verwendet werden sollen oder nicht
        public static bool useWindowsCredentials = false;

        // Liste der Ordner, aus denen Kontakte abgerufen werden sollen
        public static string folders = string.Empty;

        // die Email-Adresse des Benutzers des Kontakte ausgelesen werden soll
        public static string emailAddress = string.Empty;

        // Die maximal zulässige Anzahl der Datensätze, die jeweils an LocCon zurückgegeben werden
        private static readonly int MAX_CHUNK_SIZE = 200;
        /// <summary>
        /// Paging cursor for ReadEntries. Both indexes persist between calls on the same instance,
        /// so each call resumes where the previous chunk stopped instead of starting over.
        /// </summary>
        private int currentFolderIndex = 0;
        private int currentItemIndex = 0;
        
        /// <summary>
        /// Static, so every instance shares the language last chosen through SetLanguage.
        /// </summary>
        private static CultureInfo culture = null;

        /// <summary>
        /// Gets und Sets the culture
        /// </summary>
        public static CultureInfo Culture
        {
            get
            {
                return culture;
            }
            set
            {
                culture = value;
            }
        }

        /// <summary>
        /// Konstruktor für Klasse
        /// </summary>
        public Class()
        {
            log.Debug(string.Empty);

            // Hole die eingestellte Sprache
            var activeLang = TfUtils.GetSetting("language");

            // A missing or blank "language" setting falls back to German. SetLanguage also maps
            // unknown codes to German.
            if (!string.IsNullOrWhiteSpace(activeLang))
            {
                SetLanguage(string.Empty, activeLang);
            }
            else
            {
                SetLanguage(string.Empty, "deu"); // Sprache auf deutsch stellen.
            }
        }

        /// <summary>
        /// Create a directory entry.
        /// </summary>
        /// <param name="context">Current context under which the connector will operate.</param>
        /// <param name="item">Data of the new directory entry.</param>
        /// <param name="countrycode">Country code of TAPI line.</param>
        /// <param name="areacode">Area code of TAPI line.</param>
        public void CreateEntry(string context, ref OLEPhoneBookEntry item, string countrycode, string areacode)
        {
            log.Debug(string.Empty);
        }

        /// <summary>
        /// Check if the connector is present and will deliver proper directory entries.
        /// </summary>
        /// <param name="context">Current context under which the connector will operate.</param>
        /// <param name="isOk">Connector result. 0 - everything is fine 1 - connector has errors</param>
        /// <param name="errorMessage">Error message produced in case if (isOk != 0)</param>
        public void Check(string context, ref int isOk, ref string errorMessage)
        {
            log.Debug(string.Empty);
        }

        /// <summary>
        /// Delete a directory entry.
        /// </summary>
        /// <param name="context">Current context under which the connector will operate.</param>
        /// <param name="id">Identifier of the item to delete. It should be taken from the ID attribute of OLEPhoneBookEntry structure.</param>
        public void DeleteEntry(string context, int id)
        {
            log.Debug(string.Empty);
        }

        /// <summary>
        /// Get the connector capabilities (search, connector, etc)
        /// </summary>
        /// <param name="context">Current context under which the connector will operate.</param>
        /// <param name="caps">Connector capabilities.</param>
        public void GetConnectorCaps(string context, ref int caps)
        {
            log.Debug(string.Empty);
            caps = 11;
        }

        /// <summary>
        /// Get parameters of the connector.
        /// </summary>
        /// <param name="context">Current context under which the connector will operate.</param>
        /// <param name="info">Connector settings</param>
        public void GetInfo(string context, ref OLEConnectorInfo info)
        {
            log.Debug(string.Empty);
            info.author = "QuaroLin GmbH";
            info.connectorname = "EWS-DirectoryConnector";
            info.date = "08.05.2018";
            info.version = "1.0";
            info.description = "Telefonbuchkonnektor für direkten Zugriff auf Exchange-Postfach";

            // Takes the first FileAppender on the log4net root logger. Appenders attached only to
            // named loggers are not seen.
            var log4NetAppender = ((log4net.Repository.Hierarchy.Hierarchy)LogManager.GetRepository()).Root.Appenders.OfType<log4net.Appender.FileAppender>().FirstOrDefault();

            // With no file appender configured, the host receives an empty log file name rather
            // than null.
            info.logfileName = log4NetAppender != null ? log4NetAppender.File : string.Empty;
        }

        /// <summary>
        /// "Show" settings dialog for user input
        /// </summary>
        /// <param name="context">Current context under which the connector will operate.</param>
        public void OpenSettings(string context)
        {
            log.Debug(string.Empty);
            var dlg = new TfOptionsDlg(context);
            dlg.ShowDialog();
        }

        /// <summary>
        /// Make a limited search of the directory entries stored in the connector
        /// </summary>
        /// <param name="context">Current context under which the connector will operate.</param>
        /// <param name="maxCount">Number of entries to retreive.</param>
        /// <param name="moreAvailableCount">Return the maximum number of entries avalable in the connector's storage.</param>
        /// <param name="result">Array of OLEPhoneBookEntry structures</param>
        public void ReadEntriesLimited(string context, int maxCount, out int moreAvailableCount, ref OLEPhoneBookEntry[] result)
        {
            log.Debug(string.Empty);
            // Set before the try block because an out parameter must be assigned on every path,
            // including the early returns and the catch.
            moreAvailableCount = 0;

            try
            {
                StringCollection enabledFolders = new StringCollection();
                TfUtils.LoadValues(context, ref enabledFolders);

                EWSHandler handler = new EWSHandler();

                // On a failed connection, result keeps whatever array the caller passed in. Only a
                // null folder list or an exception clears it to null.
                if (!handler.Connected)
                {
                    log.Error("Not connected to EWS");
                    return;
                }

                var folders = EWSHandler.GetAllContactsFolders(handler.service);

                if (folders == null)
                {
                    result = null;
                    return;
                }

                var contacts = new List<EWS.Contact>();
                int cnt = 0;
                int totalCount = 0;

                for (var i = 0; i < folders.Count; i++)
                {
                    var folder = folders[i].Item2;

                    if (folder == null) continue;

                    // A folder is read only if its Id string is in the list saved for this
                    // context. An empty list therefore returns no contacts at all.
                    if (!enabledFolders.Contains(folder.Id.ToString())) continue;

                    var currentContacts = EWSHandler.GetAllContactsForFolder(folder);

                    if (currentContacts == null) continue;

                    // totalCount adds the full size of every enabled folder visited, including
                    // contacts that are not returned because maxCount was reached.
                    totalCount += currentContacts.Count;

                    for (var j = 0; j < currentContacts.Count; j++)
                    {
                        // The cap counts only non-null contacts that were added, so null entries
                        // do not use up maxCount.
                        if (cnt >= maxCount) break;

                        var curContact = currentContacts[j];

                        if (curContact == null) continue;

                        contacts.Add(curContact);

                        cnt++;
                    }

                    // Remaining count after this folder. For example, enabled folders of 30 and 10
                    // contacts with maxCount 100 give 40 read and 0 remaining.
                    moreAvailableCount = totalCount - cnt;
                }

                // With no matching contacts, result becomes an empty array, not null.
                FillContactListToResultArray(ref result, contacts);

                log.Debug("Returned contatcs count: " + result.Length);
            }
            catch (Exception e)
            {
                log.Debug(string.Empty, e);
                result = null;
            }
        }

        /// <summary>
        /// Get all directory entries stored in the connector
        /// </summary>
        /// <param name="context">Current context under which the connector will operate.</param>
        /// <param name="result">Array of OLEPhoneBookEntry structures</param>
        public void ReadEntries(string context, ref OLEPhoneBookEntry[] result)
        {
            log.Debug(string.Empty);
            try
            {
                StringCollection enabledFolders = new StringCollection();
                TfUtils.LoadValues(context, ref enabledFolders);

                EWSHandler handler = new EWSHandler();

                if (!handler.Connected)
                {
                    log.Error("Not connected to EWS");
                    return;
                }

                var folders = EWSHandler.GetAllContactsFolders(handler.service);

                if (folders == null)
                {
                    result = null;
                    return;
                }

                var contacts = new List<EWS.Contact>();
                int cnt = 0;

                // Starts at the folder where the previous chunk stopped. The folder list is
                // fetched again on every call, so the cursor assumes the folders come back in the
                // same order.
                for (var i = currentFolderIndex; i < folders.Count; i++)
                {
                    var folderItem = folders[i];
                    // Recorded before the skip checks, so a stop inside this folder resumes in
                    // this same folder next time.
                    currentFolderIndex = i;

                    var folder = folderItem.Item2;

                    if (folder == null) continue;

                    if (!enabledFolders.Contains(folder.Id.ToString())) continue;

                    var currentFolderContacts = EWSHandler.GetAllContactsForFolder(folder);

                    if (currentFolderContacts == null) continue;

                    for (int j = currentItemIndex; j < currentFolderContacts.Count; j++)
                    {
                        // At most MAX_CHUNK_SIZE contacts per call. For example, 450 contacts in
                        // one enabled folder come back as 200, 200 and then 50 over three calls.
                        if (cnt >= MAX_CHUNK_SIZE) break;

                        var curContact = currentFolderContacts[j];

                        if (curContact == null) continue;

                        contacts.Add(curContact);

                        cnt++;

                        // Recorded after each added contact. When the chunk is full, this index
                        // points at the contact that was not yet added, and the next call starts
                        // with it.
                        currentItemIndex = j + 1;
                    }

                    // Leaving here skips the reset below, so currentItemIndex keeps the position
                    // inside the current folder for the next call.
                    if (cnt >= MAX_CHUNK_SIZE) break;

                    // Once the last item of the last folder has been passed, the folder index is
                    // moved past the end. Later calls then skip the loop and return an empty
                    // array, which tells the caller there is nothing more.
                    if (currentItemIndex == currentFolderContacts.Count && currentFolderIndex == (folders.Count - 1))
                    {
                        currentFolderIndex = folders.Count;
                    }

                    // Every folder after the one being resumed is read from its first contact.
                    currentItemIndex = 0;
                }

                FillContactListToResultArray(ref result, contacts);

                log.Debug("Returned contatcs count: " + result.Length);
            }
            catch (Exception e)
            {
                log.Debug(string.Empty, e);
                result = null;
            }
        }

        /// <summary>
        /// Search for the directory entries by phone number.
        /// </summary>
        /// <param name="context">Current context under which the connector will operate.</param>
        /// <param name="number">Phone number to search for.</param>
        /// <param name="result">Array of OLEPhoneBookEntry structures</param>
        public void ReverseSearch(string context, string number,  ref OLEPhoneBookEntry[] result)
        {
            log.Debug(string.Empty);
        }

        /// <summary>
        /// Search for the directory entries by its attributes (fields).
        /// </summary>
        /// <param name="context">Current context under which the connector will operate.</param>
        /// <param name="request">Array of OLEPhonebookSearchRequestEntry structures specifiing the search parameters</param>
        /// <param name="result">Array of OLEPhoneBookEntry structures</param>
        public void Search(string context, ref OLEPhoneBookSearchRequestEntry[] request, ref OLEPhoneBookEntry[] result)
        {
            log.Debug(string.Empty);
        }

        /// <summary>
        /// Set language ID in the connector.
        /// </summary>
        /// <param name="context">Current context under which the connector will operate.</param>
        /// <param name="languagecode">ISO 639-2 language code (deu/enu/fra).</param>
        public void SetLanguage(string context, string languagecode)
        {
            log.Debug(string.Empty);

            // Unknown or null codes fall through to German. CultureInfo receives neutral culture
            // names here, not region-specific ones.
            switch (languagecode)
            {
                case "deu":
                    Culture = new CultureInfo("de");
                    break;
                case "enu":
                    Culture = new CultureInfo("en");
                    break;
                case "fra":
                    Culture = new CultureInfo("fr");
                    break;
                default:
                    Culture = new CultureInfo("de");
                    break;
            }

            // Sets both the UI culture and the formatting culture, and only on the calling thread.
            // Other threads keep their own cultures.
            Thread.CurrentThread.CurrentUICulture = Culture;
            Thread.CurrentThread.CurrentCulture = Culture;
        }

        /// <summary>
        /// Update a directory entry.
        /// </summary>
        /// <param name="context">Current context under which the connector will operate.</param>
        /// <param name="item">Data of the modified directory entry. One must use its ID attribute to update the correct item. </param>
        /// <param name="countrycode">Country code of TAPI line.</param>
        /// <param name="areacode">Area code of TAPI line.</param>
        public void UpdateEntry(string context, ref OLEPhoneBookEntry item, string countrycode, string areacode)
        {
            log.Debug(string.Empty);
        }

        /// <summary>
        /// Converts EWS contacts into host entries in the same order as the list. The array is
        /// always reallocated to exactly the list's size.
        /// </summary>
        private void FillContactListToResultArray(ref OLEPhoneBookEntry[] result, List<EWS.Contact> contacts)
        {
            result = new OLEPhoneBookEntry[contacts.Count];
            int index = 0;

            foreach (var contact in contacts)
            {
                OLEPhoneBookEntry item = new OLEPhoneBookEntry();

                item.source = 0x8;
                item.firstname = contact.GivenName;
                item.lastname = contact.Surname;
                item.company = contact.CompanyName;

                // The first non-blank IM address in key order 1, 2, 3 wins. If none is set, the
                // field is an empty string rather than null.
                if (contact.ImAddresses.Contains(ImAddressKey.ImAddress1) &&
                    !string.IsNullOrWhiteSpace(contact.ImAddresses[ImAddressKey.ImAddress1]))
                {
                    item.imAddress = contact.ImAddresses[ImAddressKey.ImAddress1];
                }
                else if (contact.ImAddresses.Contains(ImAddressKey.ImAddress2) &&
                         !string.IsNullOrWhiteSpace(contact.ImAddresses[ImAddressKey.ImAddress2]))
                {
                    item.imAddress = contact.ImAddresses[ImAddressKey.ImAddress2];
                }
                else if (contact.ImAddresses.Contains(ImAddressKey.ImAddress3) &&
                         !string.IsNullOrWhiteSpace(contact.ImAddresses[ImAddressKey.ImAddress3]))
                {
                    item.imAddress = contact.ImAddresses[ImAddressKey.ImAddress3];
                }
                else
                {
                    item.imAddress = string.Empty;
                }

                // FileAs is used only when both name parts are null or empty, so the entry still
                // has a display name.
                if (string.IsNullOrEmpty(item.firstname) && string.IsNullOrEmpty(item.lastname))
                {
                    item.lastname = contact.FileAs;
                }

                // Same 1, 2, 3 precedence as the IM address. Each value is compared through its
                // ToString() form.
                if (contact.EmailAddresses.Contains(EmailAddressKey.EmailAddress1) &&
                    !string.IsNullOrWhiteSpace(contact.EmailAddresses[EmailAddressKey.EmailAddress1].ToString()))
                {
                    item.email = contact.EmailAddresses[EmailAddressKey.EmailAddress1].ToString();
                }
                else if (contact.EmailAddresses.Contains(EmailAddressKey.EmailAddress2) &&
                    !string.IsNullOrWhiteSpace(contact.EmailAddresses[EmailAddressKey.EmailAddress2].ToString()))
                {
                    item.email = contact.EmailAddresses[EmailAddressKey.EmailAddress2].ToString();
                }
                else if (contact.EmailAddresses.Contains(EmailAddressKey.EmailAddress3) &&
                    !string.IsNullOrWhiteSpace(contact.EmailAddresses[EmailAddressKey.EmailAddress3].ToString()))
                {
                    item.email = contact.EmailAddresses[EmailAddressKey.EmailAddress3].ToString();
                }
                else
                {
                    item.email = string.Empty;
                }

                // The city comes from the business address, then home, then other. The first
                // address whose City is non-empty is used.
                var city = contact.PhysicalAddresses.Contains(PhysicalAddressKey.Business) ? contact.PhysicalAddresses[PhysicalAddressKey.Business].City : string.Empty;

                if (string.IsNullOrEmpty(city))
                {
                    city = contact.PhysicalAddresses.Contains(PhysicalAddressKey.Home) ? contact.PhysicalAddresses[PhysicalAddressKey.Home].City : string.Empty;
                    
                    if (string.IsNullOrEmpty(city))
                    {
                        city = contact.PhysicalAddresses.Contains(PhysicalAddressKey.Other) ? contact.PhysicalAddresses[PhysicalAddressKey.Other].City : string.Empty;
                    }
                }

                item.city = city;

                FillContactNumbersForContact(ref item.numbers, contact);

                result[index++] = item;
            }
        }

        /// <summary>
        /// Stores the host type as the integer value of PhoneNumberType, with no free-text type
        /// label.
        /// </summary>
        private void AddNumberToList(ref List<OLEPhoneNumber> list, string number, PhoneNumberType type, bool isDefault)
        {
            OLEPhoneNumber phoneNumber = new OLEPhoneNumber();

            phoneNumber.number = number;
            phoneNumber.type = (int)type;
            phoneNumber.unknownTypeString = string.Empty;
            phoneNumber.isDefault = isDefault ? 1 : 0;

            list.Add(phoneNumber);
        }

        /// <summary>
        /// Produces one entry for each phone key that holds a non-null value. An empty string still
        /// counts as present and is added.
        /// </summary>
        private void FillContactNumbersForContact(ref OLEPhoneNumber[] numbers, EWS.Contact contact)
        {
            var list = new List<OLEPhoneNumber>();

            if (contact != null)
            {
                string str = string.Empty;
                // Only the first number added is marked as default. The order of the checks below
                // therefore decides precedence. For example, a contact with only mobile and home
                // numbers gets the mobile number as default.
                Boolean isDefaultSet = false;

                if (contact.PhoneNumbers.Contains(PhoneNumberKey.BusinessPhone))
                {
                    str = contact.PhoneNumbers[PhoneNumberKey.BusinessPhone];

                    if (str != null)
                    {
                        AddNumberToList(ref list, str, PhoneNumberType.PNT_Business, !isDefaultSet);

                        isDefaultSet = true;
                    }
                }

                if (contact.PhoneNumbers.Contains(PhoneNumberKey.BusinessPhone2))
                {
                    str = contact.PhoneNumbers[PhoneNumberKey.BusinessPhone2];

                    if (str != null)
                    {
                        AddNumberToList(ref list, str, PhoneNumberType.PNT_Business2, !isDefaultSet);

                        isDefaultSet = true;
                    }
                }

                if (contact.PhoneNumbers.Contains(PhoneNumberKey.CompanyMainPhone))
                {
                    str = contact.PhoneNumbers[PhoneNumberKey.CompanyMainPhone];

                    if (str != null)
                    {
                        AddNumberToList(ref list, str, PhoneNumberType.PNT_Company, !isDefaultSet);

                        isDefaultSet = true;
                    }
                }

                if (contact.PhoneNumbers.Contains(PhoneNumberKey.MobilePhone))
                {
                    str = contact.PhoneNumbers[PhoneNumberKey.MobilePhone];

                    if (str != null)
                    {
                        AddNumberToList(ref list, str, PhoneNumberType.PNT_Mobile, !isDefaultSet);

                        isDefaultSet = true;
                    }
                }

                if (contact.PhoneNumbers.Contains(PhoneNumberKey.AssistantPhone))
                {
                    str = contact.PhoneNumbers[PhoneNumberKey.AssistantPhone];

                    if (str != null)
                    {
                        AddNumberToList(ref list, str, PhoneNumberType.PNT_Assistant, !isDefaultSet);

                        isDefaultSet = true;
                    }
                }
                
                if (contact.PhoneNumbers.Contains(PhoneNumberKey.CarPhone))
                {
                    str = contact.PhoneNumbers[PhoneNumberKey.CarPhone];

                    if (str != null)
                    {
                        AddNumberToList(ref list, str, PhoneNumberType.PNT_Car, !isDefaultSet);

                        isDefaultSet = true;
                    }
                }

                if (contact.PhoneNumbers.Contains(PhoneNumberKey.HomePhone))
                {
                    str = contact.PhoneNumbers[PhoneNumberKey.HomePhone];

                    if (str != null)
                    {
                        AddNumberToList(ref list, str, PhoneNumberType.PNT_Private, !isDefaultSet);

                        isDefaultSet = true;
                    }
                }

                if (contact.PhoneNumbers.Contains(PhoneNumberKey.HomePhone2))
                {
                    str = contact.PhoneNumbers[PhoneNumberKey.HomePhone2];

                    if (str != null)
                    {
                        AddNumberToList(ref list, str, PhoneNumberType.PNT_Private2, !isDefaultSet);

                        isDefaultSet = true;
                    }
                }

                if (contact.PhoneNumbers.Contains(PhoneNumberKey.Isdn))
                {
                    str = contact.PhoneNumbers[PhoneNumberKey.Isdn];

                    if (str != null)
                    {
                        AddNumberToList(ref list, str, PhoneNumberType.PNT_Isdn, !isDefaultSet);

                        isDefaultSet = true;
                    }
                }
                
                if (contact.PhoneNumbers.Contains(PhoneNumberKey.OtherTelephone))
                {
                    str = contact.PhoneNumbers[PhoneNumberKey.OtherTelephone];

                    if (str != null)
                    {
                        AddNumberToList(ref list, str, PhoneNumberType.PNT_Other, !isDefaultSet);

                        isDefaultSet = true;
                    }
                }
               
                if (contact.PhoneNumbers.Contains(PhoneNumberKey.Callback))
                {
                    str = contact.PhoneNumbers[PhoneNumberKey.Callback];

                    if (str != null)
                    {
                        AddNumberToList(ref list, str, PhoneNumberType.PNT_Callback, !isDefaultSet);

                        isDefaultSet = true;
                    }
                }

                if (contact.PhoneNumbers.Contains(PhoneNumberKey.PrimaryPhone))
                {
                    str = contact.PhoneNumbers[PhoneNumberKey.PrimaryPhone];

                    if (str != null)
                    {
                        AddNumberToList(ref list, str, PhoneNumberType.PNT_Main, !isDefaultSet);

                        isDefaultSet = true;
                    }
                }

                if (contact.PhoneNumbers.Contains(PhoneNumberKey.RadioPhone))
                {
                    str = contact.PhoneNumbers[PhoneNumberKey.RadioPhone];

                    if (str != null)
                    {
                        AddNumberToList(ref list, str, PhoneNumberType.PNT_Radio, !isDefaultSet);

                        isDefaultSet = true;
                    }
                }
            }

            // A null contact or one with no phone numbers yields an empty array, not null.
            numbers = new OLEPhoneNumber[list.Count];

            var index = 0;

            foreach (var number in list)
            {
                numbers[index++] = number;
            }
        }
    }
}
