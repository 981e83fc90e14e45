using System;
using System.ComponentModel;
using System.Windows.Media;
using TeamSIPHelper;
using XMPPMessenger.Tools;

namespace XMPPMessenger.Model
{
    /// <summary>
    /// Combobox data sat for column of online-state (the other data columns uses different types)
    /// </summary>
    public class Kontakt : INotifyPropertyChanged
    {
        /// <summary>
        /// typesafe description for the different states
        /// </summary>
        public enum StateType
        {
            Unknown,
            Active,
            Inactive,
            WaitingMessages,
            /// <summary>
            /// A presence notification with this state leaves an existing PresenceInfo untouched.
            /// </summary>
            NoJid,
            Offline,
            Telephone
        }

        /// <summary>
        /// default constructor. start with inactive state and no open chatwindow
        /// </summary>
        public Kontakt()
        {
            // The lambda is async void, so DoWork returns at its first await and the worker counts
            // as finished before PresenceInfo is assigned. The jid field is read when the work
            // runs, not when SetJid was called.
            presenceInfoBackgroundWorker.DoWork += new DoWorkEventHandler(async (o, e) =>
            {
                var pInfo = await ((App)System.Windows.Application.Current)?.ApplicationBase.PresenceHandler.GetPresenceInfoAsync(jid.Bare);
                PresenceInfo = pInfo;
            });
            // Local time of construction until a chat sets it.
            lastChatTime = System.DateTime.Now;
            state = StateType.Inactive;
            // The subscriptions below cast Application.Current without a null check, so a Kontakt
            // can only be built while the App is running.
            AlreadyOpened = false;

            ((App)System.Windows.Application.Current).ApplicationBase.EVENTS.XmppPresenceNotification += new AppEvents.XmppPresenceNotificationEventHandler(OnPresenceNotification);
            ((App)System.Windows.Application.Current).ApplicationBase.EVENTS.ContactRepositoryChanged += new EventHandler(OnContactRepositoryChanged);

        }

        #region "public members"


        /// <summary>
        /// Hilfsproperty für das prüfen, ob der Kontakt schon einmal angezeigt worden ist
        /// </summary>
        public bool AlreadyOpened { get; set; }

        /// <summary>
        /// holds state presence of contact
        /// </summary>
        public ContactInfo ContactInfo
        {
            get
            {
                return contactInfo;
            }
            set
            {
                contactInfo = value;
                OnPropertyChanged("ContactInfo");
                // DisplayName is computed from contactInfo, so it has to be announced with it.
                OnPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// holds contact jid
        /// </summary>
        public Jid Jid
        {
            get
            {
                return jid;
            }

        }

        /// <summary>
        /// A null jid clears the field and raises the notification but fetches nothing, so the
        /// previous PresenceInfo stays.
        /// </summary>
        public void SetJid(Jid jid)
        {
            this.jid = jid;
            OnPropertyChanged("Jid");

            if (jid != null)
            {
                // BackgroundWorker.RunWorkerAsync throws InvalidOperationException while the
                // worker is still busy.
                presenceInfoBackgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// holds presence presence of contact
        /// </summary>
        public PresenceInfo PresenceInfo
        {
            get
            {
                return presenceInfo;
            }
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
        /// holds presence message of contact
        /// </summary>
        public string PresenceMessage
        {
            get { return presenceInfo?.Statemessage ?? string.Empty; }
        }

        /// <summary>
        /// holds timestamp for last chat
        /// </summary>
        public DateTime LastChatTime
        {
            get { return lastChatTime; }
            set
            {
                lastChatTime = value;
                OnPropertyChanged("LastChatTime");
            }
        }

        /// <summary>
        /// hold the ordinal of the contactlist for sorting the datagrid in a1/a2.. e/g/..z/1/2/
        /// </summary>
        public int Ordinal
        {
            get
            {
                return ordinal;
            }
            set
            {
                ordinal = value;
                OnPropertyChanged("Ordinal");
            }
        }

        /// <summary>
        /// holds the count of unread messages for the contact
        /// </summary>
        public int UnreadMessageCount
        {
            get { return unreadMessageCount; }
            set
            {
                unreadMessageCount = value;
                OnPropertyChanged("UnreadMessageCount");
            }
        }

        /// <summary>
        /// holds friendly name of conatct
        /// </summary>
        public string DisplayName
        {
            get
            {
                string friendlyname = string.Empty;

                // Fallback order: formatted first and last name if either is non-blank, then the
                // contact's bare jid, then this jid's bare form, then an empty string.
                if (contactInfo != null)
                {
                    if (!string.IsNullOrWhiteSpace(contactInfo.Firstname) || !string.IsNullOrWhiteSpace(contactInfo.Name))
                    {
                        friendlyname = Formatter.FormatName(contactInfo.Firstname, contactInfo.Name);
                    }
                    else
                    {
                        friendlyname = contactInfo.Jid?.Bare ?? string.Empty;
                    }
                }

                // Also catches a formatted name that comes back blank.
                if (string.IsNullOrWhiteSpace(friendlyname))
                {
                    friendlyname = jid?.Bare ?? string.Empty;
                }

                return friendlyname;
            }
        }

        /// <summary>
        /// holds generic name of conatct e.g. from muc
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// holds state dynamic and presence dynamic states
        /// </summary>
        public StateType State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
                OnPropertyChanged("State");
            }
        }

        /// <summary>
        /// holds formatted telephone number of contact
        /// </summary>
        public string Telefonnummer
        {
            get
            {
                if (jid == null)
                {
                    return string.Empty;
                }

                // Only jids on the own XMPP server with usernames longer than five characters
                // yield a number, and the first five characters are dropped. Example: "abcde0815"
                // gives "0815", while a username of exactly five characters gives an empty string.
                if (jid.Server == ((App)System.Windows.Application.Current)?.ApplicationBase.AppData.MyXmppServer && jid.Username.Length > 5)
                {
                    return jid.Username.Substring(5, jid.Username.Length - 5);
                }

                return string.Empty;
            }
        }

        public ImageSource AvatarImage
        {
            get { return avatarImage; }
            set
            {
                avatarImage = value;
                OnPropertyChanged("AvatarImage");
            }
        }
        #endregion "public members"

        #region event Handlers

        /// <summary>
        /// Fired when contactrepository contains changes like OpenChats will be yet added to tooltip
        /// </summary>
        private async void OnContactRepositoryChanged(object sender, EventArgs e)
        {
            // This is an async void handler. ContactInfo is replaced even when the lookup returns
            // null, and DisplayName then falls back to the bare jid.
            var updatedContactInfo = await ((App)System.Windows.Application.Current)?.Container?.GetInstance<IContactManager>().FindContactAsync(string.Empty, this.Telefonnummer, Jid);
            this.ContactInfo = updatedContactInfo;
        }

        /// <summary>
        /// Fired when presence will changed. Change state dynamically
        /// </summary>
        private void OnPresenceNotification(object sender, AppEvents.XmppPresenceNotificationEventArgs e)
        {
            if (e.From.Bare == jid?.Bare)
            {
                // The first notification is taken as is, including a NoJid state and a blank
                // message without the default text.
                if (PresenceInfo == null)
                {
                    PresenceInfo = new PresenceInfo
                    {
                        State = e.State,
                        Statemessage = e.Message,
                        Jid = e.From.Bare,
                        ValidUntil = 0
                    };
                }
                // ignore completly. No state, no statemessage
                else if (e.State != (int)StateType.NoJid)
                {
                    // The existing object is changed in place, so the PresenceInfo setter does not
                    // run. That is why both notifications are raised by hand below.
                    presenceInfo.State = e.State;
                    // A blank message is replaced by the default text for the new state.
                    presenceInfo.Statemessage = String.IsNullOrWhiteSpace(e.Message) ? PresenceHandler.GetStateMessageDefault(e.State) : e.Message;
                    presenceInfo.Jid = e.From.Bare;
                    presenceInfo.ValidUntil = 0;
                    OnPropertyChanged("PresenceInfo");
                    OnPropertyChanged("PresenceMessage");
                }
            }
        }

        #endregion event Handlers

        #region INotifyPropertyChanged interface

        /// <summary>
        /// notify change to binded DataGrid
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged interface

        #region "private members"

        /// <summary>
        /// the log4net hook
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private ContactInfo contactInfo;
        private BackgroundWorker presenceInfoBackgroundWorker = new BackgroundWorker();
        private Jid jid;
        private PresenceInfo presenceInfo;
        private DateTime lastChatTime;
        private int ordinal;
        private int unreadMessageCount;
        private string name;
        /// <summary>
        /// Writing this field directly skips the State notification. Only the State property raises
        /// it.
        /// </summary>
        public StateType state;
        private ImageSource avatarImage;

        #endregion "private members"

    }
}
