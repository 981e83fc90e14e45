/*
 * Tests the Outlook add-in's ribbon, options dialog and config reader against an Outlook Interop
 * session. The constructor creates "Kontakte" and "Kunden", removes the chosen-folders registry
 * value and loads the add-in, keeping the TfRibbon that Load returns. DialMenu selects an item in
 * the active explorer and asks the ribbon for the dial menu, whose XML the tests search as text.
 * One test starts OutlookHost.exe under mono in a process of its own and checks a line of its
 * standard output.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FenviVex;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Xunit;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace Tests
{
    public class FenviVexTests : IDisposable
    {
        const string AddinKey = @"Software\Quarolin\Outlook-Addin";
        readonly Application outlook = new Application();
        readonly MAPIFolder kontakte, kunden;
        readonly TfRibbon ribbon;

        /// <summary>
        /// A bare IRibbonControl; the ribbon is given only an Id.
        /// </summary>
        class RibbonControl : Microsoft.Office.Core.IRibbonControl
        {
            public string Id { get; set; }
            public object Context { get; set; }
            public string Tag { get; set; }
        }

        /// <summary>
        /// Reads a private instance field by reflection; a misspelled name makes GetField return
        /// null, which then throws a NullReferenceException here.
        /// </summary>
        static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        static ContactItem AddContact(MAPIFolder folder, string first, string last, string email = null)
        {
            var contact = (ContactItem)folder.Items.Add(OlItemType.olContactItem);
            (contact.FirstName, contact.LastName, contact.Email1Address) = (first, last, email);
            return contact;
        }

        // Outlook 2016 with two contact folders, "Kontakte" (the default) and "Kunden", and the
        // add-in loaded with no folders chosen.
        public FenviVexTests()
        {
            outlook.Quit();
            MAPIFolder store = outlook.Session.Folders[1];
            kontakte = store.Folders.Add("Kontakte");
            kunden = store.Folders.Add("Kunden");
            // Passing false makes DeleteValue do nothing when the value is missing.
            Registry.CurrentUser.CreateSubKey(AddinKey).DeleteValue("contactFolders", false);
            ribbon = (TfRibbon)new TfAddIn().Load(outlook);
        }

        public void Dispose()
        {
            outlook.Quit();
        }

        string DialMenu(object selected)
        {
            outlook.ActiveExplorer().AddToSelection(selected);
            // The menu is requested for the control id "menuDial".
            return ribbon.GetDialMenuContent(new RibbonControl { Id = "menuDial" });
        }

        [Fact]
        public void ContactNumbersByType()
        {
            ContactItem anna = AddContact(kontakte, "Anna", "Meier");
            (anna.BusinessTelephoneNumber, anna.MobileTelephoneNumber, anna.HomeTelephoneNumber) = ("030 1234567", "0171 5550001", "");
            string menu = DialMenu(anna);
            // Each number gets a label of type and number, and a tag holding the number that
            // OnDialNumber receives.
            Assert.Contains("label=\"Geschäftlich: 030 1234567\" tag=\"030 1234567\" onAction=\"OnDialNumber\"", menu);
            Assert.Contains("label=\"Mobil: 0171 5550001\"", menu);
            // The home number is an empty string, and no "Privat" entry may appear for it.
            Assert.DoesNotContain("Privat", menu);
        }

        // Sender found by name (with one number in two fields), a recipient by address, the sender
        // again among the recipients; no folder checked in the options dialog ("") means the
        // default contacts folder.
        [Fact]
        public void MailSenderAndRecipientNumbers()
        {
            Registry.CurrentUser.CreateSubKey(AddinKey).SetValue("contactFolders", "");
            ContactItem anna = AddContact(kontakte, "Anna", "Meier", "anna@meier.de");
            (anna.BusinessTelephoneNumber, anna.PrimaryTelephoneNumber, anna.MobileTelephoneNumber) = ("030 1234567", "030 1234567", "0171 5550001");
            AddContact(kontakte, "Bernd", "Schulz", "bernd@bauhaus.de").MobileTelephoneNumber = "089 7654321";
            AddContact(kunden, "Carla", "Lang", "carla@lang.de").MobileTelephoneNumber = "040 111";
            var mail = new MailItem();
            (mail.SenderName, mail.SenderEmailAddress) = ("Anna Meier", "anna@meier.de");
            mail.Recipients.Add("bernd@bauhaus.de").Address = "bernd@bauhaus.de";
            mail.Recipients.Add("Anna Meier").Address = "anna@meier.de";
            mail.Recipients.Add("Carla Lang").Address = "carla@lang.de";

            string menu = DialMenu(mail);
            // Anna appears only once although she is both the sender and a recipient, and Bernd's
            // title is his address because that is the name his recipient was added under.
            Assert.Equal(new[] { "Anna Meier", "bernd@bauhaus.de", "Carla Lang" }, Regex.Matches(menu, "title=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.Single(Regex.Matches(menu, "tag=\"030 1234567\""));
            Assert.Contains("label=\"Mobil: 089 7654321\"", menu);
            // Carla's folder is not chosen.
            Assert.DoesNotContain("040 111", menu);
        }

        // An unsent mail has no sender yet: its recipients are listed all the same.
        [Fact]
        public void DraftMailListsItsRecipients()
        {
            AddContact(kontakte, "Bernd", "Schulz", "bernd@bauhaus.de").MobileTelephoneNumber = "089 7654321";
            var draft = new MailItem();
            draft.Recipients.Add("bernd@bauhaus.de").Address = "bernd@bauhaus.de";
            Assert.Contains("label=\"Mobil: 089 7654321\"", DialMenu(draft));
        }

        // The softphone's events reach the ribbon: OutlookHost registers a phone in the running
        // object table, in a process of its own (Mono aborts when an AppDomain that handed native
        // code a managed object is unloaded).
        [Fact]
        public void PhoneEventsReachTheRibbon()
        {
            // "options=close" is passed to the host, and HOME points at a new temporary directory,
            // so the host gets a registry of its own.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OutlookHost.exe") + "\" options=close")
                { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 };
            start.EnvironmentVariables["HOME"] = Path.Combine(Path.GetTempPath(), "ol-" + Guid.NewGuid().ToString("N"));
            // LANG and the UTF-8 output encoding keep the umlaut in "Nicht stören" intact on its
            // way to the assertion.
            start.EnvironmentVariables["LANG"] = "C.UTF-8";
            using (Process host = Process.Start(start))
            {
                // Reading all output before WaitForExit keeps the host from blocking on a full
                // output pipe.
                string output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                Assert.Contains("status: Bereit | caller: Anna Meier (030 1234567) | Leitung 1: Klingelt Anna Meier | Nicht stören pressed: True", output);
            }
        }

        [Fact]
        public void OptionsDialogSavesFoldersAndSpeedDialCount()
        {
            using (var dialog = new TfOptionsDlg())
            {
                dialog.Show();
                var folders = Field<CheckedListBox>(dialog, "contactFolderList");
                // Each folder is listed with a bracketed suffix, and index 1 is Kunden.
                Assert.Equal(new[] { "Kontakte [Outlook - Outlook]", "Kunden [Outlook - Outlook]" }, folders.Items.Cast<object>().Select(o => o.ToString()));
                folders.SetItemChecked(1, true);
                Field<ComboBox>(dialog, "cbSpeedDialCount").SelectedItem = "6";
                Field<Button>(dialog, "buttonOk").PerformClick();
            }
            // The choice "6" is picked as a string but stored as the integer 6.
            Assert.Equal(6, Registry.CurrentUser.OpenSubKey(AddinKey).GetValue("speeddialCount"));
            // Only the checked Kunden folder comes back as a key.
            Assert.Equal(new[] { kunden }, TfUtils.GetContactFolders(false).Keys);
        }

        [Fact]
        public void ConfigReadsTheFileBesideThePhone()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ts2g" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Worked example of what the reader is expected to do. The line starting with ";" is
            // skipped, and the first ProductName wins over the later one in [Other]. "Url=a=b"
            // yields "a". "Leer=" gives the same "_MissingValue_" as an absent key. Farbe is found
            // although it sits under [Other].
            File.WriteAllLines(Path.Combine(dir, "config.ini"), new[] { "[Branding]", ";ProductName=Alt", "ProductName=Demo Phone", "Url=a=b", "Leer=", "[Other]", "ProductName=Zweit", "Farbe=blau" });
            Registry.ClassesRoot.CreateSubKey(@"TeamSIP2go.Application\CLSID").SetValue("", "{6F1C9F40-6C1B-4E0E-9C49-2D3A7B1E5A10}");
            // The ProgID points to a CLSID whose LocalServer32 holds the quoted exe path plus
            // "/automation"; config.ini is written into that exe's directory.
            Registry.ClassesRoot.CreateSubKey(@"CLSID\{6F1C9F40-6C1B-4E0E-9C49-2D3A7B1E5A10}\LocalServer32").SetValue("", "\"" + Path.Combine(dir, "TeamSIP2go.exe") + "\" /automation");
            var config = new TfConfig();
            Assert.Equal(("Demo Phone", "a", "_MissingValue_", "_MissingValue_", "blau"), (config.GetValue("ProductName"), config.GetValue("Url"), config.GetValue("Leer"), config.GetValue("Fehlt"), config.GetValue("Farbe")));
        }
    }
}
