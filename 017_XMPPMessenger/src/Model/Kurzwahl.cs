using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Media;
using TeamSIPHelper;
using XMPPMessenger.Tools;

namespace XMPPMessenger.Model
{
    /// <summary>
    /// This class implementes an quickdialling entry for the DataGrid binding.
    /// All changes of the properties will be send over the <see cref="INotifyPropertyChanged.PropertyChanged"/> event
    /// </summary>
    public class Kurzwahl : INotifyPropertyChanged
    {
        /// <summary>
        /// the log4net hook
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Create and initialize an instance of the <see cref="Kurzwahl"/>
        /// </summary>
        public Kurzwahl()
        {
            // applicationBase is read once here. RegisterForPresenceAsync, UnregisterForPresence
            // and SaveAsync use it without a null check, so instances must be created while the
            // App is running.
            applicationBase = ((App)System.Windows.Application.Current)?.ApplicationBase;
            // Starts as a real entry. Only ClearAsync or a caller turns it into a placeholder.
            platzhalter = false;
        }

        /// <summary>
        /// This method will register the quickdially for registering at the presenceHandler. 
        /// Every jid which is set in <see cref="SetJidAsync(string)"/> will be registered.
        /// </summary>
        public async Task RegisterForPresenceAsync()
        {
            // The unregister call builds a new delegate. It matches this one because delegates on
            // the same method and instance compare equal.
            await applicationBase.PresenceHandler.RegisterForPresenceEventsAsync(new AppEvents.XmppPresenceNotificationEventHandler(OnPresenceNotification), null);
        }

        /// <summary>
        /// This methods will unregister the quickdalling from presencehandler
        /// </summary>
        public void UnregisterForPresence()
        {
            applicationBase.PresenceHandler.UnregisterForPresenceEvents(new AppEvents.XmppPresenceNotificationEventHandler(OnPresenceNotification));
        }

        /// <summary>
        /// This is an async void handler, so the event source cannot observe exceptions thrown
        /// here. A match on the plain user part, the username or the bare jid is enough.
        /// </summary>
        private async void OnPresenceNotification(object sender, AppEvents.XmppPresenceNotificationEventArgs e)
        {
            if (e.From.User == jid || e.From.Username == jid || e.From.Bare == JidJid?.Bare)
            {
                // Presence is fetched again from the presence handler rather than taken from the
                // event arguments.
                await UpdatePresenceInfoAsync(jid);
            }
        }

        #region "properties"

        /// <summary>
        /// the unique-id of  the Quikdialling
        /// </summary>
        public int Id
        {
            get { return id; }
            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// the Callnumber
        /// </summary>
        public string Nummer
        {
            get { return nummer; }
            set
            {
                nummer = value;
                OnPropertyChanged("Nummer");
            }
        }

        /// <summary>
        /// the Email formatted from the jid
        /// </summary>
        public string EstimatedEmail
        {
            get { return estimatedEmail; }
            set
            {
                estimatedEmail = value;
                OnPropertyChanged("EstimatedEmail");
            }
        }

        /// <summary>
        /// the complete number
        /// </summary>
        public string EstimatedFullNumber
        {
            get { return estimatedFullNumber; }
            set
            {
                estimatedFullNumber = value;
                OnPropertyChanged("EstimatedFullNumber");
            }
        }

        /// <summary>
        /// the jid as <see cref="TeamSIPHelper.Jid"/>
        /// </summary>
        public Jid JidJid
        {
            get
            {
                // A new Jid is built on every read and may be null, as UpdatePresenceInfoAsync
                // checks.
                return Utils.CreateJid(jid);
            }
        }

        /// <summary>
        /// the jid
        /// </summary>
        public string Jid
        {
            get { return jid; }
        }

        /// <summary>
        /// sets the jid
        /// </summary>
        /// <param name="jid">the jid as string</param>
        public async Task SetJidAsync(string jid)
        {
            // Jid has no setter, so this is the only way to change it. JidJid derives from it, so
            // both are announced before presence is fetched.
            this.jid = jid;
            OnPropertyChanged("Jid");
            OnPropertyChanged("JidJid");
            await UpdatePresenceInfoAsync(jid);
        }

        private async Task UpdatePresenceInfoAsync(string jid)
        {
            var jidJid = Utils.CreateJid(jid);
            // A jid that cannot be parsed clears PresenceInfo. PresenceMessage then reads as an
            // empty string.
            PresenceInfo = jidJid == null ? null : await ((App)System.Windows.Application.Current)?.ApplicationBase?.PresenceHandler.GetPresenceInfoAsync(jidJid.Bare);
        }

        /// <summary>
        /// informations about the estimated state, e.g present, busy, ...
        /// </summary>
        public PresenceInfo PresenceInfo
        {
            get { return presenceInfo; }
            set
            {
                presenceInfo = value;
                OnPropertyChanged("PresenceInfo");
                // PresenceMessage is computed from presenceInfo, so it has to be announced with
                // it.
                OnPropertyChanged("PresenceMessage");
            }
        }

        /// <summary>
        /// message of the estimated state
        /// </summary>
        public string PresenceMessage
        {
            get { return presenceInfo?.Statemessage ?? string.Empty; }
        }

        /// <summary>
        /// internal or external call
        /// </summary>
        public bool Intern
        {
            get { return intern; }
            set
            {
                intern = value;
                OnPropertyChanged("Intern");
            }
        }

        /// <summary>
        /// Dial canidate immediately or not
        /// </summary>
        public bool Dialnow
        {
            get { return dialnow; }
            set
            {
                dialnow = value;
                OnPropertyChanged("Dialnow");
            }
        }

        /// <summary>
        /// the indentification label
        /// </summary>
        public string Bezeichnung
        {
            get { return bezeichnung; }
            set
            {
                bezeichnung = value;
                OnPropertyChanged("Bezeichnung");
            }
        }

        /// <summary>
        /// The avatar of the contact
        /// </summary>
        public ImageSource AvatarImage
        {
            get { return avatarImage; }
            set
            {
                avatarImage = value;
                OnPropertyChanged("AvatarImage");
            }
        }

        /// <summary>
        /// returns the platzholder state
        /// </summary>
        public bool Platzhalter
        {
            get { return platzhalter; }
            set
            {
                platzhalter = value;
                OnPropertyChanged("Platzhalter");
            }
        }

        #endregion "properties"


        /// <summary>
        /// check this object to be empty (no data)
        /// </summary>
        /// <returns>true when object is empty</returns>
        public bool IsEmpty()
        {
            // Only number, jid and label count. Estimated fields, avatar and flags are ignored,
            // and SaveAsync drops entries that are empty by this test.
            return (String.IsNullOrWhiteSpace(nummer)
                    && String.IsNullOrWhiteSpace(jid)
                    && String.IsNullOrWhiteSpace(bezeichnung));
        }

        /// <summary>
        /// Clear all properties of this object
        /// </summary>
        /// <returns>-</returns>
        public async Task ClearAsync()
        {
            // After these steps IsEmpty is true, so a following SaveAsync removes this id from the
            // provisioned list.
            Platzhalter = true;
            AvatarImage = null;
            Bezeichnung = string.Empty;
            // Goes through SetJidAsync so the Jid and JidJid notifications fire and presence is
            // looked up again.
            await SetJidAsync(string.Empty);
            EstimatedEmail = String.Empty;
            EstimatedFullNumber = String.Empty;
            Nummer = String.Empty;
            Intern = false;
            Dialnow = false;
        }

        /// <summary>
        /// Save the object to the provisioning database and to all connected clients
        /// </summary>
        /// <returns></returns>
        public async Task SaveAsync()
        {
            // get all
            List<Kurzwahl> liste = await this.applicationBase.SpeeddialHandler.GetSpeeddialsAsync(false);
            // When the handler returns null, neither the provisioning service nor the phone is
            // updated.
            if (liste != null)
            {
                // modify
                ICollection<Kurzwahl> provisioningListe = new List<Kurzwahl>();
                // found is only set when this entry is non-empty, so an empty entry is never
                // appended below.
                bool found = false;
                foreach (Kurzwahl kurzwahl in liste)
                {
                    // modify
                    if (kurzwahl.Id == this.id)
                    {
                        // An existing id is replaced by this instance, or dropped when this is
                        // empty. Example: ids 1,2,3 with this id 2 empty gives 1,3.
                        if (!this.IsEmpty())
                        {
                            provisioningListe.Add(this);
                            found = true;
                        }
                    }
                    else
                    {
                        // If the list holds this id more than once, every match is handled the
                        // same way, so this instance can be added several times.
                        provisioningListe.Add(kurzwahl);
                    }
                }

                // new one
                if (!found && !this.IsEmpty())
                {
                    // An unknown id is appended at the end. Example: ids 1,3 with this id 5 gives
                    // 1,3,5.
                    provisioningListe.Add(this);
                }
                // store and sync with local files
                await ((App)System.Windows.Application.Current)?.Container.GetInstance<IWebservice>().SetProvisionedQuickdiallingsAsync(provisioningListe, this.applicationBase.ApplicationShutdowncancellationToken, false);

                // publish to phone
                string message = new JsonIpc.PhoneMessages.JsonMessage_UpdateSpeeddial
                {
                    Id = this.id,
                    Label = this.bezeichnung,
                    Jid = this.jid,
                    Number = this.Nummer,
                    Intern = this.intern,
                    Dialnow = this.dialnow
                }.Serialize();
                // The phone is told only after the provisioning call completes. It is also told
                // when the entry was dropped as empty, and then the message carries the blank
                // fields.
                await IPC.XmppNamedPipeClient.Instance().SendMessageToClientAsync("Phone", new NamedPipeServiceLibrary.CommunicationUnit() { Message = message });
            }

        }


        #region INotifyPropertyChanged Members

        /// <summary>
        /// the event for binding
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// the firing method
        /// </summary>
        /// <param name="propertyName"></param>
        public void OnPropertyChanged(string propertyName)
        {
            // With no subscribers nothing is raised.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged Members

        #region "private member"

        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        private ApplicationBase applicationBase;

        private int id;
        private string nummer;
        private string estimatedEmail;
        private string estimatedFullNumber;
        private string jid;
        private PresenceInfo presenceInfo;
        private bool intern;
        private bool dialnow;
        private string bezeichnung;
        private ImageSource avatarImage;
        private bool platzhalter;

        #endregion "private member"

    }
}
