/*
 * Tests the Outlook connector's Class against an Outlook Interop session that the constructor
 * builds with three contact folders. Only "Kunden" and "Lieferanten" are recorded for the context
 * "xunit", as a comma-joined list of EntryIDs under the registry value contactsfolder. The tests
 * read entries in chunks, search by field, reverse-search numbers and check the capability bits,
 * each time passing the context and a ref array that the connector fills. Dispose quits Outlook
 * and puts back the thread's culture and UI culture saved when the instance was created.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using CSOutlookConnector;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using NordaRel;
using Xunit;

namespace Tests
{
    public class CSOutlookConnectorTests : IDisposable
    {
        const string Context = "xunit";
        readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture, uiCulture = Thread.CurrentThread.CurrentUICulture;

        /// <summary>
        /// Arguments left out stay null, which gives contacts without a company or numbers.
        /// </summary>
        static void AddContact(MAPIFolder folder, string lastName, string company = null, string business = null, string mobile = null)
        {
            var contact = (ContactItem)folder.Items.Add(OlItemType.olContactItem);
            contact.LastName = lastName;
            contact.CompanyName = company;
            contact.BusinessTelephoneNumber = business;
            contact.MobileTelephoneNumber = mobile;
        }

        // Outlook with three contact folders: "Kontakte" (not chosen), "Kunden" with 200 contacts
        // and "Lieferanten" with 2, both chosen for the context.
        public CSOutlookConnectorTests()
        {
            new Application().Quit();
            MAPIFolder store = new Application().Session.Folders[1];
            AddContact(store.Folders.Add("Kontakte"), "Privat", null, "040 998877");
            MAPIFolder kunden = store.Folders.Add("Kunden"), lieferanten = store.Folders.Add("Lieferanten");
            AddContact(kunden, "Meier", "Meier GmbH", "030 1234567");
            AddContact(kunden, "Schulz", "Bauhaus AG", null, "+49 171 5550001");
            AddContact(kunden, "Ohne Nummer", "Meier GmbH");
            // 3 named contacts plus 197 generated ones make exactly 200 in Kunden, so the first
            // 200-entry chunk ends on Kunden's last item.
            for (int i = 0; i < 197; i++)
                AddContact(kunden, "Zett" + i);
            AddContact(lieferanten, "Lang");
            AddContact(lieferanten, "Kurz");
            // The key is per context; the connector is given "xunit" in every call.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Quarolin\OutlookConnector\" + Context))
                key.SetValue("contactsfolder", kunden.EntryID + "," + lieferanten.EntryID);
        }

        public void Dispose()
        {
            new Application().Quit();
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = uiCulture;
        }

        static OLEPhoneBookEntry[] Search(Class connector, TfDirectoryEntryField field, string value)
        {
            // The field travels as the int value of TfDirectoryEntryField.
            OLEPhoneBookSearchRequestEntry[] request = { new OLEPhoneBookSearchRequestEntry { field = (int)field, value = value } };
            OLEPhoneBookEntry[] result = null;
            connector.Search(Context, ref request, ref result);
            return result;
        }

        [Fact]
        public void ListsTheChosenFoldersInChunksWithoutRepeats()
        {
            var connector = new Class();
            OLEPhoneBookEntry[] chunk = null;
            connector.ReadEntries(Context, ref chunk);
            // The first chunk holds 200 entries, starting with Kunden's first contact.
            Assert.Equal(200, chunk.Length);
            Assert.Equal("Meier", chunk[0].lastname);
            // the first chunk filled on Kunden's last item; the next one starts with Lieferanten
            connector.ReadEntries(Context, ref chunk);
            Assert.Equal(new[] { "Lang", "Kurz" }, chunk.Select(e => e.lastname));
            connector.ReadEntries(Context, ref chunk);
            // After both folders are read, an empty chunk marks the end.
            Assert.Empty(chunk);
        }

        [Fact]
        public void SearchesByNameAndByCompany()
        {
            var connector = new Class();
            // "Sch" matches only Schulz's name, while the company search for "Meier" finds both
            // Meier GmbH contacts in the order they were added.
            Assert.Equal("Schulz", Search(connector, TfDirectoryEntryField.FULLNAME, "Sch").Single().lastname);
            OLEPhoneBookEntry[] meier = Search(connector, TfDirectoryEntryField.COMPANY, "Meier");
            Assert.Equal(new[] { "Meier", "Ohne Nummer" }, meier.Select(e => e.lastname));
            Assert.Equal(new[] { "030 1234567" }, meier[0].numbers.Select(n => n.number));
            // a contact with no number has an empty list of numbers
            Assert.Empty(meier[1].numbers);
            // "Privat" lives only in Kontakte, which is not chosen, so nothing is found.
            Assert.Empty(Search(connector, TfDirectoryEntryField.FULLNAME, "Privat"));
        }

        [Fact]
        public void ReverseSearchFindsNumbersWrittenWithAndWithoutCountryCode()
        {
            var connector = new Class();
            OLEPhoneBookEntry[] result = null;
            // The stored "030 1234567" is written without a country code, yet it is expected to
            // match the international "+49301234567".
            connector.ReverseSearch(Context, "+49301234567", ref result);
            Assert.Equal("Meier", result.Single().lastname);
            connector.ReverseSearch(Context, "+491715550001", ref result);
            Assert.Equal("Schulz", result.Single().lastname);
            connector.ReverseSearch(Context, "+49409988770", ref result);
            // This number matches no contact: "040 998877" would be "+4940998877", and it also
            // sits in the unchosen Kontakte folder.
            Assert.Empty(result);
            // Reverse search (4) is announced, writing entries (32) is not.
            int caps = 0;
            connector.GetConnectorCaps(Context, ref caps);
            // Masking with 4 | 32 checks both bits at once: 4 must be set and 32 clear.
            Assert.Equal(4, caps & (4 | 32));
        }
    }
}
