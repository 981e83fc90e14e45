/*
 * Tests the EWS connector against an in-memory ExchangeServer. FillMailbox empties the server,
 * builds two mailboxes with contacts and a sharing, and sets the connector's static Class fields
 * (user, password, url, comma-joined folder ids). It then saves them for the context through
 * TfUtils.SaveValues. Because those fields and the server are static, every test calls FillMailbox
 * first. The tests cover chunked and limited reading, a password that changes after binding, and
 * the options dialog's autodiscovery and stored password.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using EWSConnector;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Win32;
using NordaRel;
using Xunit;

namespace Tests
{
    public class EWSConnectorTests
    {
        const string Context = "ewstest";
        static readonly Uri Url = new Uri("https://mail.example.test/EWS/Exchange.asmx");

        // Anna's own "Kunden" (390 contacts) and Bob's contacts (10), shared to Anna through Common
        // Views, are chosen; her Contacts folder holds a notes folder beside them.
        static Mailbox FillMailbox()
        {
            // Mailboxes from an earlier test would otherwise remain, because the server's state is
            // static.
            ExchangeServer.Mailboxes.Clear();
            ExchangeServer.Url = Url;
            Mailbox anna = ExchangeServer.AddMailbox("anna@example.test", "anna", "geheim");
            Mailbox bob = ExchangeServer.AddMailbox("bob@example.test", "bob", "secret");
            MailboxFolder kunden = anna.Contacts.AddFolder("Kunden");
            // A folder of class "IPF.Note" inside Contacts; the dialog test expects it to be left
            // out of the folder list.
            anna.Contacts.AddFolder("Notizen", "IPF.Note");
            // This contact sits in Anna's Contacts folder itself, which is not among the chosen
            // folders.
            anna.Contacts.Items.Add(new Contact { Surname = "Nicht gewählt" });
            for (int i = 0; i < 390; i++)
                kunden.Items.Add(new Contact { Surname = "Kunde" + i });
            for (int i = 0; i < 10; i++)
                bob.Contacts.Items.Add(new Contact { Surname = "Bobs" + i });
            // The share makes Bob's contacts visible to Anna; the dialog lists that folder as
            // "Contacts [Bob Meier]".
            anna.Share("Bob Meier", bob.Address, "Shared Contacts");

            Class.username = "anna";
            Class.password = "geheim";
            Class.url = Url.ToString();
            // The chosen folders hold 390 + 10 = 400 contacts.
            Class.folders = kunden.UniqueId + "," + bob.Contacts.UniqueId;
            TfUtils.SaveValues(Context);
            return anna;
        }

        [Fact]
        public void ListReturnsTheChosenFoldersInChunksThenEmpty()
        {
            FillMailbox();
            ITfDirectory connector = new Class();
            var sizes = new int[3];
            for (int i = 0; i < 3; i++)
            {
                OLEPhoneBookEntry[] entries = null;
                connector.ReadEntries(Context, ref entries);
                sizes[i] = entries.Length;
            }
            // 400 entries in chunks of 200 give 200, 200 and then 0 for the end.
            Assert.Equal(new[] { 200, 200, 0 }, sizes);

            OLEPhoneBookEntry[] limited = null;
            int more;
            connector.ReadEntriesLimited(Context, 100, out more, ref limited);
            Assert.Equal(100, limited.Length);
            // 100 returned plus 300 left make up all 400 contacts, so the limited read counts from
            // the start and does not continue after the three chunks above.
            Assert.Equal(300, more);
            // Creating, updating and deleting are empty, so writing entries (32) is not announced.
            int caps = 0;
            connector.GetConnectorCaps(Context, ref caps);
            Assert.Equal(0, caps & 32);
        }

        [Fact]
        public void WrongPasswordGivesNoEntriesAndNoHang()
        {
            Mailbox anna = FillMailbox();
            var service = new ExchangeService(ExchangeVersion.Exchange2010) { Url = Url, Credentials = new WebCredentials("anna", "geheim") };
            Folder contacts = ContactsFolder.Bind(service, WellKnownFolderName.Contacts);
            // The folder was bound while the password was still right; changing it afterwards
            // makes later requests on that binding fail.
            anna.Password = "geändert";

            OLEPhoneBookEntry[] entries = null;
            new Class().ReadEntries(Context, ref entries);
            // A failed read may leave the array null or empty; both are accepted.
            Assert.True(entries == null || entries.Length == 0);
            System.Collections.Generic.List<Contact> read = null;
            // The read runs on a background thread joined with a 10-second limit, so a hang fails
            // the test instead of blocking it. IsBackground keeps a stuck thread from holding the
            // process open.
            var thread = new Thread(() => read = EWSHandler.GetAllContactsForFolder(contacts)) { IsBackground = true };
            thread.Start();
            Assert.True(thread.Join(10000));
            Assert.Empty(read);
        }

        [Fact]
        public void DialogAutodiscoversTheUrlAndStoresThePasswordEncrypted()
        {
            FillMailbox();
            Class.emailAddress = "anna@example.test";
            TfUtils.SaveValues(Context);
            // Without a stored url, the dialog has to find the address through autodiscovery from
            // the saved e-mail address.
            Registry.CurrentUser.CreateSubKey(@"Software\Quarolin\EWSConnector\" + Context).DeleteValue("url");
            new Class();
            var dlg = new TfOptionsDlg(Context);
            dlg.Show();
            Control Find(string name) => dlg.Controls.Find(name, true)[0];
            Find("textBoxPassword").Text = "geheim";

            // answers the e-mail address dialog that the autodiscover button opens
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // The forms are copied with ToList before any is accepted, because accepting
                // closes the form and changes OpenForms during the loop. The WinForms timer ticks
                // inside the message loop that the modal e-mail dialog runs.
                foreach (RequestEmailForm form in Application.OpenForms.OfType<RequestEmailForm>().ToList())
                {
                    timer.Stop();
                    form.AcceptButton.PerformClick();
                }
            };
            timer.Start();
            ((Button)Find("buttonAutoDiscover")).PerformClick();
            // Autodiscovery must fill in the server's Url.
            Assert.Equal(Url.ToString(), Find("textBoxAddress").Text);
            var list = (CheckedListBox)Find("contactFolderList");
            // The shared folder comes first, then Contacts and Kunden; the IPF.Note folder is
            // missing.
            Assert.Equal(new[] { "Contacts [Bob Meier]", "Contacts", "Kunden" }, list.Items.Cast<object>().Select(o => o.ToString()));
            ((Button)Find("buttonOk")).PerformClick();

            string stored = (string)Registry.CurrentUser.OpenSubKey(@"Software\Quarolin\EWSConnector\" + Context).GetValue("password");
            // The password is not stored as plain text.
            Assert.NotEqual("geheim", stored);
            Class.password = string.Empty;
            var folders = new System.Collections.Specialized.StringCollection();
            TfUtils.LoadValues(Context, ref folders);
            // Clearing the field and loading again brings back "geheim", so the stored form
            // converts back to the original password.
            Assert.Equal("geheim", Class.password);
            Assert.Equal(Url.ToString(), Class.url);
        }
    }
}
