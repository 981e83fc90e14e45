/*
 * Keeps the chat page's contact list in step with the contact history held by the application.
 * Contacts are copied from that history into a plain list, which is shown through a WPF collection
 * view sorted by last chat time; because the plain list raises no change events, each change is
 * followed by a view refresh. XMPP events drive the list: a disconnect empties it on the UI
 * thread, and the first connect seeds the history from speed dials. Activating a contact marks it
 * as the one current chat, scrolls the page when needed, clears its unread count and saves the
 * history.
 */
using AppEvents = XMPPMessenger.Model.AppEvents;

namespace XMPPMessenger.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Data;

    using XMPPMessenger.Model;
    using XMPPMessenger.SQLite;
    using XMPPMessenger.Tools;
    using XMPPMessenger.View;

    public class ChatViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Page that owns this view model; ActivateKontaktAsync calls its ScrollToEnd.
        /// </summary>
        public ChatPage page;
        /// <summary>
        /// Backing list for the Kontakte view; after every change here RefreshKontakteView must
        /// run, or the view goes on showing stale entries.
        /// </summary>
        private List<Kontakt> kontakteRaw = new List<Kontakt>();
        private ApplicationBase applicationBase;
        private CollectionView kontakte;
        public CollectionView Kontakte
        {
            get
            {
                return this.kontakte;
            }
        }

        public Skin Skin
        {
            get
            {
                return this.applicationBase.SKIN;
            }
        }

        /// <summary>
        /// Instances are built only through this factory, so the fields are set and the event
        /// handlers attached before the caller gets the object back.
        /// </summary>
        public static System.Threading.Tasks.Task<ChatViewModel> CreateAsync(ApplicationBase applicationBase, ChatPage page)
        {
            var ret = new ChatViewModel();
            return ret.InitializeAsync(applicationBase, page);
        }

        private async System.Threading.Tasks.Task<ChatViewModel> InitializeAsync(ApplicationBase applicationBase, ChatPage page)
        {
            this.applicationBase = applicationBase;
            this.page = page;
            // The default view wraps the same list instance, so later Clear and Add calls on
            // kontakteRaw show up on the next refresh.
            this.kontakte = (CollectionView)CollectionViewSource.GetDefaultView(this.kontakteRaw);
            this.FillContacts();
            // The handlers stay attached to the shared event source for as long as that source
            // lives.
            this.applicationBase.EVENTS.XmppDisconnected += this.OnDisconnected;
            this.applicationBase.EVENTS.XmppConnected += this.OnConnected;
            return this;
        }

        public void ClearContacts()
        {
            this.kontakteRaw.Clear();
            this.RefreshKontakteView();
        }

        /// <summary>
        /// Rebuilds the list from the contact history and returns how many contacts were taken. If
        /// the history is null, the current list is left as it is and 0 is returned. Entries with a
        /// missing or invalid JID are skipped, so with 5 entries of which one has a null JID the
        /// result is 4.
        /// </summary>
        public int FillContacts()
        {
            if(this.applicationBase.AppData.KontaktVerlaufHandler.KontaktVerlauf == null)
            {
                log.Warn("KontaktVerlauf == null");
                return 0;
            }

            this.kontakteRaw.Clear();
            foreach(var kv in this.applicationBase.AppData.KontaktVerlaufHandler.KontaktVerlauf)
            {
                if(kv.Value.Jid != null && kv.Value.Jid.IsValid())
                {
                    this.kontakteRaw.Add(kv.Value);
                }
            }
            // Resetting the sort also refreshes the view and raises the change notice for
            // Kontakte.
            this.SetKontakteViewSort();
            return this.kontakteRaw.Count;
        }

        /// <summary>
        /// Empties the shown list and adds every speed dial that has a JID to the contact history
        /// as an inactive contact named after its label. The new contacts reach the shown list only
        /// through a later FillContacts call.
        /// </summary>
        private async System.Threading.Tasks.Task AddSpeeddialsToContactsAsync()
        {
            log.Debug("");

            this.kontakteRaw.Clear();

            var speeddials = await this.applicationBase.SpeeddialHandler.GetSpeeddialsAsync(false);
            // With no speed dial list, the shown list stays empty.
            if(speeddials == null)
            {
                return;
            }
            foreach(var speeddial in speeddials)
            {
                if(!string.IsNullOrWhiteSpace(speeddial.Jid))
                {
                    var kontakt = new Kontakt
                    {
                        Name = speeddial.Bezeichnung,
                        State = Kontakt.StateType.Inactive
                    };
                    kontakt.SetJid(Utils.CreateJid(speeddial.Jid));
                    await this.applicationBase.AppData.KontaktVerlaufHandler.AddKontaktAsync(kontakt);
                }
            }
        }

        public void RefreshKontakteView()
        {
            this.kontakte.Refresh();
            this.OnPropertyChanged("Kontakte");
        }

        private void SetKontakteViewSort()
        {
            if(this.kontakte != null)
            {
                this.kontakte.SortDescriptions.Clear();
                this.kontakte.SortDescriptions.Add(new SortDescription("LastChatTime", ListSortDirection.Descending));
                this.RefreshKontakteView();
            }
        }

        /// <summary>
        /// Compares bare JIDs, so two JIDs that differ only in the resource part find the same
        /// contact. A null JID gives null.
        /// </summary>
        private Kontakt FindKontaktInList(TeamSIPHelper.Jid jid)
        {
            if(jid != null)
            {
                foreach(var k in this.kontakteRaw)
                {
                    if(k.Jid != null && k.Jid.Bare == jid.Bare)
                    {
                        return k;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches a room name against the username part of each contact's JID and returns the
        /// first hit, or null for a null or empty name.
        /// </summary>
        private Kontakt FindKontaktInList(string room)
        {
            if(!string.IsNullOrEmpty(room))
            {
                foreach(var k in this.kontakteRaw)
                {
                    if(k.Jid.Username != null && k.Jid.Username == room)
                    {
                        return k;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Adds the contact to the history and then rebuilds the whole list from it, so the new
        /// contact shows up sorted with the others.
        /// </summary>
        private async System.Threading.Tasks.Task<Kontakt> AddNewKontaktToKontaktVerlaufAsync(TeamSIPHelper.Jid jid, string name, Kontakt.StateType state)
        {
            this.DeactivateKontakteInList();
            var kontakt = new Kontakt { Name = name, State = state };
            kontakt.SetJid(jid);
            await this.applicationBase.AppData.KontaktVerlaufHandler.AddKontaktAsync(kontakt);
            this.FillContacts();
            return kontakt;
        }

        public async System.Threading.Tasks.Task RemoveKontaktFromListAsync(Kontakt kontakt)
        {
            await this.applicationBase.AppData.KontaktVerlaufHandler.RemoveKontaktAsync(kontakt);
            this.FillContacts();
        }

        /// <summary>
        /// Keeps at most one contact active: every active contact is set back to inactive before
        /// another one is activated.
        /// </summary>
        public void DeactivateKontakteInList()
        {
            foreach(var k in this.kontakteRaw)
            {
                if(k.State == Kontakt.StateType.Active)
                {
                    k.State = Kontakt.StateType.Inactive;
                }
            }
        }

        /// <summary>
        /// Makes the given party the current chat and returns its contact, or null for a null JID.
        /// Scrolling: a new contact always scrolls; a contact not opened before scrolls; an opened
        /// contact scrolls only if it has unread messages (3 unread scrolls, 0 does not). The
        /// unread count is reset only after that test, and the history is saved at the end.
        /// </summary>
        public async System.Threading.Tasks.Task<Kontakt> ActivateKontaktAsync(TeamSIPHelper.Jid otherParty, string name = "")
        {
            if(otherParty == null)
            {
                return null;
            }

            this.DeactivateKontakteInList();

            var kontakt = this.FindKontaktInList(otherParty);

            bool needScroll = false;
            if(kontakt == null)
            {
                // The new contact is created in the Active state and found again through the
                // rebuilt list.
                kontakt = await this.AddNewKontaktToKontaktVerlaufAsync(otherParty, name, Kontakt.StateType.Active);
                needScroll = true;
            }
            else
            {
                if(kontakt.AlreadyOpened)
                {
                    needScroll = kontakt.UnreadMessageCount > 0;
                }
                else
                {
                    needScroll = true;
                }
                kontakt.State = Kontakt.StateType.Active;
                kontakt.AlreadyOpened = true;
                this.RefreshKontakteView();
            }
            this.applicationBase.AppData.aktuellerKontakt = kontakt;
            
            if(needScroll)
            {
                this.page.ScrollToEnd();
            }

            if(kontakt != null)
            {
                kontakt.UnreadMessageCount = 0;
            }

            await this.applicationBase.AppData.KontaktVerlaufHandler.SaveKontaktVerlaufAsync();
            return kontakt;
        }

        /// <summary>
        /// The view sorts by LastChatTime descending, so stamping the current time moves this
        /// contact to the top on the refresh that follows.
        /// </summary>
        public void MoveContactToTop(Kontakt otherParty)
        {
            if(otherParty != null)
            {
                otherParty.LastChatTime = DateTime.Now;
                this.RefreshKontakteView();
            }
        }

        public void SetChatState(TeamSIPHelper.Jid jid, int state)
        {
            var c = this.FindKontaktInList(jid);
            if(c != null)
            {
                if(PresenceHandler.TranslateChatState2LocalPresence(state) == (int)PresenceHandler.PresenceReasonCode.Composing)
                {
                    var txt = Language.GetString("PresenceComposing") + " ...";
                }
                else
                {
                    var txt = string.Empty;
                }
            }
        }

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// An Xa disconnect keeps the list. Any other reason clears it on the UI thread, since the
        /// handler may be called from another thread; without a current WPF application nothing is
        /// done.
        /// </summary>
        private void OnDisconnected(object sender, AppEvents.XmppDisconnectedEventArgs e)
        {
            if(e.ReasonCode == (int)XMPP.DisconnectReasonCode.Xa)
            {
                return;
            }

            System.Windows.Application.Current?.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    this.ClearContacts();
                }));
        }

        private async void OnConnected(object sender, EventArgs e)
        {
            await this.InitiallyFillContactsAsync();
        }

        /// <summary>
        /// Runs only while the global flag compares equal to an empty string; once the speed dials
        /// have been added the flag is set to "true", so later connects skip this. FillContacts is
        /// sent to the UI thread because the handler may run on another thread.
        /// </summary>
        private async System.Threading.Tasks.Task InitiallyFillContactsAsync()
        {
            if(Store.GetGlobal("InitiallyFilledContactsFromSpeeddials") == string.Empty) //soll beim 1. Connect einmal mit Kurzwahlen gefüllt werden
            {
                await this.AddSpeeddialsToContactsAsync();
                Store.SetGlobal("InitiallyFilledContactsFromSpeeddials", "true");

                System.Windows.Application.Current.Dispatcher.Invoke(
                new Action(() =>
                {
                    this.FillContacts();
                })
                );
            }
        }
    }
}
