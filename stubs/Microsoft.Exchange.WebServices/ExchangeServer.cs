// Stands in for the Exchange server that the EWS managed API talks to: one server URL and its
// mailboxes (folders, contacts, the "Common Views" entries of shared folders), held in memory and
// filled by the caller's code (examples/SoftphoneHost, the tests).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Microsoft.Exchange.WebServices.Data
{
    public static class ExchangeServer
    {
        /// <summary>
        /// The EWS endpoint; a service whose Url differs reaches no server.
        /// </summary>
        public static Uri Url;

        public static readonly List<Mailbox> Mailboxes = new List<Mailbox>();

        public static Mailbox AddMailbox(string address, string user, string password)
        {
            Mailbox mailbox = new Mailbox(address, user, password);
            Mailboxes.Add(mailbox);
            return mailbox;
        }

        public static Mailbox Find(string address)
        {
            return Mailboxes.Find(m => string.Equals(m.Address, address, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class Mailbox
    {
        public readonly string Address, User;
        public string Password;
        public readonly MailboxFolder Root, Contacts, CommonViews;

        internal Mailbox(string address, string user, string password)
        {
            Address = address;
            User = user;
            Password = password;
            Root = new MailboxFolder(address, "Root", "IPF.Note");
            Contacts = Root.AddFolder("Contacts");
            CommonViews = Root.AddFolder("Common Views", "IPF.Note");
        }

        /// <summary>
        /// Adds the Common Views entry a mail client leaves when its user opens the contacts of
        /// another mailbox; subject "Name - Subfolder" names a subfolder of the owner's contacts.
        /// The entry id carries the owner's address between zero bytes behind a 60-byte header.
        /// </summary>
        public void Share(string subject, string ownerAddress, string folderType)
        {
            Item entry = new Item { Subject = subject };
            entry.ExtendedProperties[26705] = folderType;
            entry.ExtendedProperties[26702] = new byte[61].Concat(Encoding.ASCII.GetBytes(ownerAddress + "\0")).ToArray();
            CommonViews.AssociatedItems.Add(entry);
        }
    }

    /// <summary>
    /// A folder as the server holds it; Folder is the client's view of one.
    /// </summary>
    public class MailboxFolder
    {
        public readonly string UniqueId, DisplayName, FolderClass;
        public readonly List<MailboxFolder> Folders = new List<MailboxFolder>();
        public readonly List<Item> Items = new List<Item>();
        public readonly List<Item> AssociatedItems = new List<Item>();

        internal MailboxFolder(string uniqueId, string displayName, string folderClass)
        {
            UniqueId = uniqueId;
            DisplayName = displayName;
            FolderClass = folderClass;
        }

        public MailboxFolder AddFolder(string displayName, string folderClass = "IPF.Contact")
        {
            MailboxFolder folder = new MailboxFolder(UniqueId + "/" + displayName, displayName, folderClass);
            Folders.Add(folder);
            return folder;
        }

        internal IEnumerable<MailboxFolder> Descendants()
        {
            return Folders.SelectMany(f => new[] { f }.Concat(f.Descendants()));
        }
    }
}
