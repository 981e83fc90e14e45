/*
 * Keeps the contacts the user chatted with in a dictionary keyed by bare jid and mirrors every
 * change into SQLite.Store. Load, add, remove and save all run under one static semaphore, so the
 * dictionary and the database are changed one caller at a time.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TeamSIPHelper;

namespace XMPPMessenger.Model
{
    /// <summary>
    /// The contacts the user chatted with, by bare jid, kept in the local database.
    /// </summary>
    public class KontaktVerlaufHandler
    {
        /// <summary>
        /// The semaphore is static, so all instances share it; a count of 1 lets one holder in at a
        /// time.
        /// </summary>
        private static readonly SemaphoreSlim mutex = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Null until loaded.
        /// </summary>
        public Dictionary<string, Kontakt> KontaktVerlauf { get; private set; }

        public async Task LoadKontaktVerlaufAsync(Jid myJid)
        {
            // The database read runs before the lock is taken; the dictionary is then replaced as
            // a whole.
            var kontakte = await SQLite.Store.LoadContacts(myJid?.Bare);
            await mutex.WaitAsync();
            try
            {
                KontaktVerlauf = new Dictionary<string, Kontakt>();
                // A null result gives an empty dictionary; contacts without a jid are skipped, and
                // a later contact with the same bare jid replaces an earlier one.
                foreach (var kontakt in kontakte ?? new List<Kontakt>())
                {
                    if (kontakt.Jid != null)
                        KontaktVerlauf[kontakt.Jid.Bare] = kontakt;
                }
            }
            finally
            {
                mutex.Release();
            }
        }

        /// <summary>
        /// Adds or replaces the contact under its jid and stores it; a contact without a jid is
        /// not kept.
        /// </summary>
        public async Task AddKontaktAsync(Kontakt kontakt)
        {
            if (kontakt?.Jid == null)
                return;
            await mutex.WaitAsync();
            try
            {
                // Adding before the load creates the dictionary, so KontaktVerlauf is then no
                // longer null.
                if (KontaktVerlauf == null)
                    KontaktVerlauf = new Dictionary<string, Kontakt>();
                KontaktVerlauf[kontakt.Jid.Bare] = kontakt;
                SQLite.Store.SaveContact(kontakt);
            }
            finally
            {
                mutex.Release();
            }
        }

        public async Task RemoveKontaktAsync(Kontakt kontakt)
        {
            if (kontakt?.Jid == null)
                return;
            await mutex.WaitAsync();
            try
            {
                // Before the load there is no dictionary, and only the database entry is removed.
                KontaktVerlauf?.Remove(kontakt.Jid.Bare);
                SQLite.Store.RemoveContact(kontakt);
            }
            finally
            {
                mutex.Release();
            }
        }

        public async Task SaveKontaktVerlaufAsync()
        {
            await mutex.WaitAsync();
            try
            {
                // Returning inside try still releases the semaphore through finally.
                if (KontaktVerlauf == null)
                    return;
                foreach (var kontakt in KontaktVerlauf.Values)
                    SQLite.Store.SaveContact(kontakt);
            }
            finally
            {
                mutex.Release();
            }
        }
    }
}
