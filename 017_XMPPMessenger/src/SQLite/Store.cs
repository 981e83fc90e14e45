/*
 * Stores chat contacts, message attachment records, user settings and global key/value pairs in a
 * local SQLite database through an Entity Framework context. Every method is static and opens its
 * own short-lived context. The writers look a row up by its key, then update it, add it or remove
 * it, and save and commit inside one transaction. On any exception they roll back and log instead
 * of rethrowing, so callers never see the failure. The readers copy rows into model objects or
 * plain values and log errors, returning whatever they have gathered, except GetGlobal, which
 * returns null when its query fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using TeamSIPHelper;
using XMPPMessenger.Model;

namespace XMPPMessenger.SQLite
{
    public class Store
    {
        /// <summary>
        /// The logger is named after the declaring type found by reflection, so log entries are
        /// tagged with Store.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Inserts or updates the contact row whose Jid column equals the contact's bare JID. A
        /// null contact or a null JID is ignored silently, and errors are logged with an empty
        /// message.
        /// </summary>
        public static void SaveContact(Kontakt kontakt)
        {
            if (kontakt == null || kontakt.Jid == null)
                return;

            using (var db = new SQLiteEntities())
            using (var transaction = db.Database.BeginTransaction())
            {
                try
                {
                    // Lookup and storage both use Jid.Bare, so JIDs that differ only in what Bare
                    // strips share one row.
                    var sqliteContact = db.Contacts.Where(s => s.Jid == kontakt.Jid.Bare).FirstOrDefault();
                    if (sqliteContact != null)
                    {
                        PopulateContact(sqliteContact, kontakt);
                        
                    }
                    else
                    {
                        sqliteContact = new Contact();
                        PopulateContact(sqliteContact, kontakt);
                        db.Contacts.Add(sqliteContact);
                    }

                    // SaveChanges writes the pending insert or update inside the open transaction,
                    // and Commit then makes it permanent.
                    db.SaveChanges();
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    log.Error("", ex);
                }
            }
        }

        /// <summary>
        /// Deletes the row matching the bare JID if there is one. When no row matches, SaveChanges
        /// has nothing to write and the commit does nothing.
        /// </summary>
        public static void RemoveContact(Kontakt kontakt)
        {
            if (kontakt == null || kontakt.Jid == null)
                return;

            using (var db = new SQLiteEntities())
            using (var transaction = db.Database.BeginTransaction())
            {
                try
                {
                    var sqliteContact = db.Contacts.Where(s => s.Jid == kontakt.Jid.Bare).FirstOrDefault();
                    if (sqliteContact != null)
                        db.Contacts.Remove(sqliteContact);
                    db.SaveChanges();
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    log.Error("", ex);
                }
            }
        }

        /// <summary>
        /// Builds a fresh Kontakt from each stored contact row. If reading fails partway, the
        /// contacts read so far are returned rather than null.
        /// </summary>
        public async static Task<List<Kontakt>> LoadContacts(string myJid)
        {
            var kontaktList = new List<Kontakt>();
            using (var db = new SQLiteEntities())
            {
                try
                {
                    var sqliteContacts = db.Contacts;
                    if (sqliteContacts == null)
                        return null;
                    foreach (var contact in sqliteContacts)
                    {
                        var kontakt = new Kontakt();
                        // A stored Telephone state is loaded as Offline, and any other stored
                        // integer is cast straight to StateType. For example, a row saved with
                        // Telephone comes back as Offline.
                        kontakt.State = contact.State != (int)Kontakt.StateType.Telephone? (Kontakt.StateType)contact.State : Kontakt.StateType.Offline ;
                        kontakt.Name = contact.Name;
                        // LastChatTime is stored as ticks, which PopulateContact writes from
                        // DateTime.Ticks. A null column becomes zero ticks, which is
                        // DateTime.MinValue.
                        kontakt.LastChatTime = new DateTime(contact.LastChatTime ?? 0);
                        kontakt.SetJid(new Jid(contact.Jid));
                        kontaktList.Add(kontakt);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("", ex);
                }
            }
            return kontaktList;
        }

        /// <summary>
        /// Inserts or updates the attachment row keyed by message id, overwriting its filename,
        /// file path and descriptor. The message id is written only when the row is new.
        /// </summary>
        public static void SaveAttachment(string messageId, string filename, string localFilePath, string attachmentDescriptor)
        {
            using (var db = new SQLiteEntities())
            using (var transaction = db.Database.BeginTransaction())
            {
                try
                {
                    var sqliteAttachment = db.Attachments.Where(s => s.MessageId == messageId).FirstOrDefault();
                    if (sqliteAttachment != null)
                    {
                        sqliteAttachment.Filename = filename;
                        sqliteAttachment.Filepath = localFilePath;
                        sqliteAttachment.AttachmentDescriptor = attachmentDescriptor;
                    }
                    else
                    {
                        sqliteAttachment = new Attachment();
                        sqliteAttachment.Filename = filename;
                        sqliteAttachment.Filepath = localFilePath;
                        sqliteAttachment.AttachmentDescriptor = attachmentDescriptor;
                        sqliteAttachment.MessageId = messageId;

                        db.Attachments.Add(sqliteAttachment);
                    }

                    db.SaveChanges();

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    log.Error("Unable saving attachment", ex);
                }
            }
        }

        /// <summary>
        /// Returns the descriptor stored for the message id. It returns an empty string both when
        /// no row exists and when the query throws.
        /// </summary>
        public static string GetAttachmentDescriptor(string messageId)
        {
            string attachmentDescriptor = "";
            using (var db = new SQLiteEntities())
            {
                try
                {
                    var sqliteAttachment = db.Attachments.Where(s => s.MessageId == messageId).FirstOrDefault();
                    if (sqliteAttachment != null)
                    {
                        attachmentDescriptor = sqliteAttachment.AttachmentDescriptor;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Unable read attachment info", ex);
                }
            }
            return attachmentDescriptor;
        }

        /// <summary>
        /// Copies a Kontakt onto a Contact row. PermanentMUC is always set to 0 and Type to 1,
        /// whatever the contact holds. The time is stored as ticks so that LoadContacts can rebuild
        /// it with new DateTime(ticks).
        /// </summary>
        private static void PopulateContact(Contact sqliteContact, Kontakt kontakt)
        {
            sqliteContact.LastChatTime = kontakt.LastChatTime.Ticks;
            sqliteContact.Name = kontakt.Name;
            sqliteContact.PermanentMUC = 0;
            sqliteContact.State = (int)kontakt.State;
            sqliteContact.Type = 1;
            sqliteContact.Jid = kontakt.Jid.Bare;
        }

        /// <summary>
        /// Turns each settings row into a Setting keyed by its Key column. If two rows share a key,
        /// Add throws, the catch logs it, and the dictionary built so far is returned.
        /// </summary>
        public static Dictionary<string, XMPPMessenger.Model.Setting> LoadSettings()
        {
            Dictionary<string, XMPPMessenger.Model.Setting> settings = new Dictionary<string, XMPPMessenger.Model.Setting>();
            using (var db = new SQLiteEntities())
            {
                try
                {
                    var sqliteSettings = db.Settings;
                    if (sqliteSettings == null)
                        return null;
                    foreach (var sqliteSetting in sqliteSettings)
                    {
                        var key = sqliteSetting.Key;
                        // A non-null IntValue wins and is boxed as an int. Otherwise StringValue
                        // is used, and it may itself be null, which gives a Setting with a null
                        // value.
                        var value = sqliteSetting.IntValue ?? (object)sqliteSetting.StringValue;
                        var setting = new XMPPMessenger.Model.Setting(key, value);
                        settings.Add(key, setting);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("", ex);
                }
            }
            return settings;
        }

        /// <summary>
        /// Inserts or updates a single setting by key. The column it fills depends on the runtime
        /// type of the value, as decided in PopulateSetting.
        /// </summary>
        public static void SaveSetting(string key, object value)
        {
            using (var db = new SQLiteEntities())
            using (var transaction = db.Database.BeginTransaction())
            {
                try
                {
                    var setting = db.Settings.Where(s => s.Key == key).FirstOrDefault();
                    if (setting != null)
                    {
                        PopulateSetting(ref setting, value);
                    }
                    else
                    {
                        setting = new Setting() { Key = key };
                        PopulateSetting(ref setting, value);
                        db.Settings.Add(setting);
                    }

                    db.SaveChanges();
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    log.Error("", ex);
                }
            }
        }

        /// <summary>
        /// Writes all entries in one transaction, so a failure on any key rolls back every change
        /// from this call. Each key is looked up with its own query, and a null dictionary throws
        /// inside the try, so it is only logged.
        /// </summary>
        public static void SaveSettings(Dictionary<string, object> settings)
        {
            using (var db = new SQLiteEntities())
            using (var transaction = db.Database.BeginTransaction())
            {
                try
                {

                    foreach (var settingKVP in settings)
                    {
                        var setting = db.Settings.Where(s => s.Key == settingKVP.Key).FirstOrDefault();
                        if (setting != null)
                        {
                            PopulateSetting(ref setting, settingKVP.Value);
                        }
                        else
                        {
                            setting = new Setting() { Key = settingKVP.Key };
                            PopulateSetting(ref setting, settingKVP.Value);
                            db.Settings.Add(setting);
                        }
                    }

                    db.SaveChanges();
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    log.Error("", ex);
                }
            }
        }

        /// <summary>
        /// Only string and int values are stored, and the other column is cleared so a row never
        /// holds both. Any other type, including null, long or bool, leaves both columns untouched.
        /// In that case a new row keeps both columns null, and an existing row keeps its old value.
        /// </summary>
        private static void PopulateSetting(ref Setting sqliteSetting, object value)
        {
            if(value is string)
            {
                sqliteSetting.StringValue = (string)value;
                sqliteSetting.IntValue = null;
            }
            else if(value is int)
            {
                sqliteSetting.StringValue = null;
                sqliteSetting.IntValue = (int)value;
            }
        }

        /// <summary>
        /// Inserts or updates the Globals row for the key, replacing its string value.
        /// </summary>
        public static void SetGlobal(string key, string value)
        {
            using(var db = new SQLiteEntities() )
            using (var transaction = db.Database.BeginTransaction())
            {
                try
                {
                    var global = db.Globals.Where(s => s.Key == key).FirstOrDefault();
                    if(global != null )
                    {
                        global.Value = value;
                    }
                    else
                    {
                        global = new Global();
                        global.Key = key;
                        global.Value = value;
                        db.Globals.Add(global);
                    }

                    db.SaveChanges();

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    log.Error("", ex);
                }

            }
        }

        /// <summary>
        /// Returns the stored value, or an empty string when the key is absent. It returns null
        /// only when the query throws, which lets callers tell a failed read from a missing key.
        /// </summary>
        public static string GetGlobal(string key)
        {
            string globalValue = "";
            using (var db = new SQLiteEntities())
            {
                try
                {
                    var global = db.Globals.Where(s => s.Key == key).FirstOrDefault();
                    if (global != null)
                    {
                        globalValue = global.Value;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("", ex);
                    return null;
                }
            }

            return globalValue;
        }
    }
}
