/*
 * Backs a chat timeline view for one contact. Timeline items such as messages, call history and
 * voice messages are kept in a raw set and shown through a CollectionView that sorts them by
 * SentTime and filters them by the selected FilterType. ShowChatAsync loads a contact's items from
 * the ITimelineDataProvider. The 20 newest are shown at once, and the rest are queued for
 * LoadNextChunkOfMessages to add 20 at a time. Two static semaphores are shared by every instance:
 * one serializes chat switches, the other guards the raw set and view refreshes. Connection,
 * presence and contact events update the secure-communication flags, enabled state and derived
 * contact properties.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using TeamSIPHelper;
using XMPPMessenger.Model;
using XMPPMessenger.Model.AppEvents;
using XMPPMessenger.Tools;
using XMPPMessenger.UserControls;
using static TeamSIPHelper.CommonDefines;
using NotConnectedException = XMPPService.NotConnectedException;

#pragma warning disable CS4014

namespace XMPPMessenger.ViewModel
{
    public class TimelineChatViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Used to build formatted text for text messages, raise the show-chat event and scroll to
        /// the end.
        /// </summary>
        public TimelineChat userControl;
        /// <summary>
        /// Serializes ShowChatAsync so that clearing and refilling the timeline for one contact
        /// never interleaves with a switch to another. Because it is static, all instances share
        /// it.
        /// </summary>
        private static readonly SemaphoreSlim displayChatMutex = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Guards itemsRaw and items.Refresh across all instances. SemaphoreSlim is not reentrant,
        /// so no method may call AddTimelineItem or RefreshTimeline while already holding it.
        /// </summary>
        private static readonly SemaphoreSlim timelineItemCollectionMutex = new SemaphoreSlim(1, 1);
        private readonly ApplicationBase applicationBase;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A HashSet raises no change notifications, so this view reflects additions and removals
        /// only after RefreshTimeline.
        /// </summary>
        private CollectionView items;
        private ITimelineDataProvider timelineDataProvider;
        private TimelineItem.FilterType filter;
        private bool enabled = false;
        private bool canCompose = false;
        private bool isRecording;
        private TimeSpan recordTimer;
        public CollectionView Items => (CollectionView)items;

        public Skin Skin => applicationBase.SKIN;

        public ITimelineDataProvider TimelineDataProvider
        {
            get
            {
                return timelineDataProvider;
            }

            private set
            {
                timelineDataProvider = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Being a set, an item that is equal to one already present is silently dropped.
        /// </summary>
        private HashSet<TimelineItem> itemsRaw = new HashSet<TimelineItem>();
        /// <summary>
        /// Holds overflow items from DisplayChatMessagesAsync in newest-first order.
        /// LoadNextChunkOfMessages takes from the front.
        /// </summary>
        private readonly List<TimelineItem> delayLoadItems = new List<TimelineItem>();

        /// <summary>
        /// Setting the filter also stores it in AppData and refreshes the view, so TimelineFilter
        /// runs again for every item.
        /// </summary>
        public TimelineItem.FilterType Filter
        {
            get
            {
                return filter;
            }

            set
            {
                filter = value;
                applicationBase.AppData.aktuellerVerlaufFilter = filter;
                OnPropertyChanged();
                OnPropertyChanged(nameof(FilterText));
                RefreshTimeline();
            }
        }

        /// <summary>
        /// Any filter value without a case here yields an empty label.
        /// </summary>
        public string FilterText
        {
            get
            {
                switch (filter)
                {
                    case TimelineItem.FilterType.All:
                        return Language.GetString("Verlauf_Filter_All");

                    case TimelineItem.FilterType.AllCalls:
                        return Language.GetString("Verlauf_Filter_AllCalls");

                    case TimelineItem.FilterType.Chats:
                        return Language.GetString("Verlauf_Filter_Chats");

                    case TimelineItem.FilterType.MissedCalls:
                        return Language.GetString("Verlauf_Filter_MissedCalls");

                    default:
                        return string.Empty;
                }
            }
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }

            set
            {
                enabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// While XMPP is disconnected the setter stores false whatever value is assigned. For
        /// example, CanCompose = true before connecting leaves it false.
        /// </summary>
        public bool CanCompose
        {
            get
            {
                return canCompose;
            }

            set
            {
                if (!applicationBase.AppData.XmppConnected)
                {
                    canCompose = false;
                }
                else
                {
                    canCompose = value;
                }
                OnPropertyChanged();
            }
        }

        public bool IsRecording
        {
            get { return isRecording; }
            set
            {
                isRecording = value;
                OnPropertyChanged();
            }
        }

        public TimeSpan RecordTimer
        {
            get { return recordTimer; }
            set
            {
                recordTimer = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The view is created over itemsRaw once, so itemsRaw must stay the same set instance for
        /// the view to keep working.
        /// </summary>
        public TimelineChatViewModel(ApplicationBase applicationBase, TimelineChat userControl)
        {
            this.applicationBase = applicationBase;
            this.userControl = userControl;
            items = (CollectionView)CollectionViewSource.GetDefaultView(itemsRaw);
            items.Filter = TimelineFilter;
            SetMessagesViewSort();

            this.applicationBase.EVENTS.XmppDisconnected += OnXmppDisconnected;
            this.applicationBase.EVENTS.XmppConnected += OnXmppConnected;
            this.applicationBase.EVENTS.ContactRepositoryChanged += OnContactRepositoryChanged;
            this.applicationBase.EVENTS.XmppPresenceNotification += OnPresenceNotification;
        }

        /// <summary>
        /// Does nothing when no provider is set. With a provider but no current contact, the
        /// timeline is emptied instead of loaded.
        /// </summary>
        public async Task InitAsync()
        {
            if (TimelineDataProvider != null)
            {
                var c = TimelineDataProvider?.GetCurrentContact();
                if (c != null)
                {
                    await ShowChatAsync(c.Jid);
                }
                else
                {
                    log.Debug("Contact object == null. Clear timeline");
                    await timelineItemCollectionMutex.WaitAsync();
                    itemsRaw.Clear();
                    timelineItemCollectionMutex.Release();
                    RefreshTimeline();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// These properties are computed from the current contact, so a repository change only
        /// needs to re-raise their change notifications.
        /// </summary>
        private void OnContactRepositoryChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(AktuellerKontaktInfo));
            OnPropertyChanged(nameof(Contact));
        }

        /// <summary>
        /// Reacts only to presence from the current contact's bare JID. The async lambda becomes
        /// async void, so Dispatcher.Invoke returns once its first await yields rather than when
        /// the update finishes.
        /// </summary>
        private void OnPresenceNotification(object sender, XmppPresenceNotificationEventArgs e)
        {
            Kontakt kontakt = TimelineDataProvider?.GetCurrentContact();
            if (kontakt == null)
            {
                return;
            }
            if (e.From.Bare == kontakt.Jid?.Bare)
            {
                Application.Current?.Dispatcher.Invoke(new Action(async () =>
                {
                    await UpdateSecureCommunicationAsync(kontakt.Jid);
                }));
            }
        }

        private bool secureCommunication;
        public bool SecureCommunication
        {
            get
            {
                return secureCommunication;
            }

            set
            {
                secureCommunication = value;
                OnPropertyChanged();
            }
        }

        private bool canSecure = false;
        public bool CanSecure
        {
            get
            {
                return canSecure;
            }

            set
            {
                canSecure = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Uses the formatted first and last name when there is one and appends the additional info
        /// in parentheses. When the name is empty, only the additional info is returned. With no
        /// contact or contact info, the result is empty.
        /// </summary>
        public string AktuellerKontaktInfo
        {
            get
            {
                var v = string.Empty;

                var c = TimelineDataProvider?.GetCurrentContact();
                if (c != null && c.ContactInfo != null)
                {
                    var t = c.ContactInfo;
                    v = Formatter.FormatName(t?.Firstname, t?.Name);
                    if (string.IsNullOrEmpty(v))
                    {
                        v = t.AdditionalInfo;
                    }
                    else
                    {
                        v += " (" + t.AdditionalInfo + ")";
                    }
                }
                return v;
            }
        }

        public string PresenceText
        {
            get
            {
                Kontakt kontakt = TimelineDataProvider?.GetCurrentContact();
                if (kontakt != null)
                {
                    return kontakt.PresenceMessage;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Never returns null: an empty Kontakt stands in when no contact is current, so bindings
        /// always have an object.
        /// </summary>
        public Kontakt Contact
        {
            get
            {
                Kontakt kontakt = TimelineDataProvider?.GetCurrentContact();
                if (kontakt != null)
                {
                    return kontakt;
                }
                return new Kontakt();
            }
        }

        private bool isNotComposing;

        public bool IsNotComposing
        {
            get
            {
                return isNotComposing;
            }

            set
            {
                isNotComposing = value;
                OnPropertyChanged();
            }
        }
        private bool isComposing;

        public bool IsComposing
        {
            get
            {
                return isComposing;
            }

            set
            {
                isComposing = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Switching the provider does not reload items. It only refreshes the secure flags and
        /// re-raises the contact-derived properties, and only when the new provider has a current
        /// contact.
        /// </summary>
        public async Task SetTimeLineDataProviderAsync(ITimelineDataProvider timelineDataProvider)
        {
            TimelineDataProvider = timelineDataProvider;
            Kontakt kontakt = TimelineDataProvider?.GetCurrentContact();
            if (kontakt == null)
            {
                return;
            }
            await UpdateSecureCommunicationAsync(kontakt.Jid);
            OnPropertyChanged(nameof(AktuellerKontaktInfo));
            OnPropertyChanged(nameof(Contact));
            OnPropertyChanged(nameof(PresenceText));
        }

        /// <summary>
        /// Opens the chat of the first entry in the contact history whose state is Active. When
        /// none is active, the timeline is cleared.
        /// </summary>
        public async Task ShowChatForActiveContactAsync()
        {
            bool f = false;
            foreach (var kvp in applicationBase.AppData.KontaktVerlaufHandler.KontaktVerlauf)
            {
                var k = kvp.Value;
                if (k.State == Kontakt.StateType.Active)
                {
                    await ShowChatAsync(k.Jid);
                    f = true;
                    break;
                }
            }

            if (!f)
            {
                await timelineItemCollectionMutex.WaitAsync();
                itemsRaw.Clear();
                timelineItemCollectionMutex.Release();
                RefreshTimeline();
            }
        }

        /// <summary>
        /// Sorting is applied by the view, so items may be added in any order and still display
        /// oldest first.
        /// </summary>
        private void SetMessagesViewSort()
        {
            if (items != null)
            {
                items.SortDescriptions.Clear();
                items.SortDescriptions.Add(new SortDescription("SentTime", ListSortDirection.Ascending));
                RefreshTimeline();
            }
        }

        /// <summary>
        /// Clears both the shown and the queued items and marks the chat as displayed before
        /// loading. Any earlier chat's items therefore never mix with the new ones.
        /// </summary>
        private async Task DisplayChatMessagesAsync(Jid otherParty, bool reloadItems)
        {
            await timelineItemCollectionMutex.WaitAsync();
            itemsRaw.Clear();
            timelineItemCollectionMutex.Release();
            delayLoadItems.Clear();

            await applicationBase.AppData.HistorieHandler.SetChatDisplayedAsync(otherParty);
            if (TimelineDataProvider != null)
            {
                using (var _ = new WaitCursor())
                {
                    // With a provider present, its items are sorted newest first so that
                    // AddTimelineItem's 20-item threshold keeps the most recent ones visible. For
                    // example, 50 items give 20 shown and 30 queued, and the view then re-sorts
                    // the shown 20 ascending.
                    var timelineItems = await TimelineDataProvider.GetTimelineItemsAsync(otherParty, reloadItems);
                    timelineItems.Sort(
                        (x, y) => y.SentTime.CompareTo(x.SentTime));
                    foreach (var item in timelineItems)
                    {
                        if (item != null)
                        {
                            AddTimelineItem(item, true);
                        }
                    }
                }
            }

            // Pending file messages for the same bare JID are added without delay loading, so they
            // are always shown even past the 20-item threshold.
            foreach (var m in applicationBase.AppData.pendingFileMessages)
            {
                var fm = m.Value;
                if (fm.OtherParty.Bare == otherParty.Bare)
                {
                    AddTimelineItem(fm);
                }
            }
            RefreshTimeline();
        }

        /// <summary>
        /// Moves up to 20 queued items into the view, taking the newest of the remaining older
        /// items first. With 30 queued, a first call moves 20, a second moves 10, and a third finds
        /// nothing and skips the refresh.
        /// </summary>
        public void LoadNextChunkOfMessages()
        {
            int i = 0;
            foreach (var item in delayLoadItems)
            {
                timelineItemCollectionMutex.Wait();
                itemsRaw.Add(item);
                timelineItemCollectionMutex.Release();
                if (++i == 20)
                {
                    break;
                }
            }
            // Min guards against removing more than remain, because the loop may stop before 20.
            delayLoadItems.RemoveRange(0, Math.Min(delayLoadItems.Count, 20));

            if (i > 0)
            {
                // The refresh is marshalled to the UI thread, since the view belongs to it and
                // this method may be called from elsewhere.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    RefreshTimeline();
                }));
            }
        }

        /// <summary>
        /// Formatted text is built before the item becomes visible. With delayLoad set, the item is
        /// queued once 20 items are already shown, counting anything added earlier.
        /// </summary>
        private void AddTimelineItem(TimelineItem timelineItem, bool delayLoad = false)
        {
            timelineItemCollectionMutex.Wait();
            if (timelineItem is TextMessage textMessage)
            {
                userControl.BuildFormattedText(textMessage);
            }
            if (delayLoad && itemsRaw.Count >= 20)
            {
                delayLoadItems.Add(timelineItem);
            }
            else
            {
                itemsRaw.Add(timelineItem);
            }
            timelineItemCollectionMutex.Release();
        }

        /// <summary>
        /// Removal uses the set's equality, so the passed message must equal the stored instance.
        /// </summary>
        public void RemoveMessage(Message message)
        {
            timelineItemCollectionMutex.Wait();
            itemsRaw.Remove(message);
            timelineItemCollectionMutex.Release();
            RefreshTimeline();
        }

        /// <summary>
        /// A null JID is ignored. Items are loaded first, then the control is notified, the secure
        /// flags are updated and bindings refreshed, and finally input is enabled. CanCompose may
        /// still end up false while disconnected.
        /// </summary>
        public async Task ShowChatAsync(Jid jid, bool reloadItems = false)
        {
            if (jid == null)
            {
                return;
            }

            await displayChatMutex.WaitAsync();
            try
            {
                log.Debug("Show chat for contact: " + jid?.Bare);
                await DisplayChatMessagesAsync(jid, reloadItems);
                userControl.FireOnShowChat(jid);
                await UpdateSecureCommunicationAsync(jid);
                OnPropertyChanged(nameof(AktuellerKontaktInfo));
                OnPropertyChanged(nameof(Contact));
                OnPropertyChanged(nameof(PresenceText));
                Enabled = true;
                CanCompose = true;
                // xaml scrollviewer behaviour is buggy, so do it manually after new chat messages are displayed
                if (reloadItems)
                {
                    userControl.ScrollToEnd();
                }
            }
            finally
            {
                displayChatMutex.Release();
            }
        }

        /// <summary>
        /// Detaches only the connection handlers, so contact and presence events keep reaching this
        /// instance.
        /// </summary>
        public void Invalidate()
        {
            applicationBase.EVENTS.XmppDisconnected -= OnXmppDisconnected;
            applicationBase.EVENTS.XmppConnected -= OnXmppConnected;
        }

        /// <summary>
        /// Called when the connection drops. It disables input and empties the timeline but leaves
        /// the provider and queued items in place.
        /// </summary>
        public void InvalidateChat()
        {
            Enabled = false;
            CanCompose = false;
            timelineItemCollectionMutex.Wait();
            itemsRaw.Clear();
            timelineItemCollectionMutex.Release();
            RefreshTimeline();
            OnPropertyChanged(nameof(AktuellerKontaktInfo));
            OnPropertyChanged(nameof(Contact));
        }

        /// <summary>
        /// Being async void, its exceptions cannot be awaited by the caller. The history entry is
        /// deleted before the item leaves the view.
        /// </summary>
        public async void RemoveSubscriptionRequestMessageAsync(SubscriptionRequestMessage message)
        {
            await applicationBase.AppData.HistorieHandler.DeleteSubscriptionRequestAsync(message.OtherParty);
            await timelineItemCollectionMutex.WaitAsync();
            itemsRaw.Remove(message);
            timelineItemCollectionMutex.Release();
            RefreshTimeline();
        }

        /// <summary>
        /// An incoming message with no current contact opens that sender's chat, which loads the
        /// message from the provider. An incoming message for another contact is not added here.
        /// Outgoing messages are always added and scrolled into view.
        /// </summary>
        public async Task AddMessageAsync(Message message)
        {
            if (message.Direction == Direction.Incoming)
            {
                // incoming messages may be saved in db even if the associated chat was deleted
                var c = TimelineDataProvider?.GetCurrentContact();
                if (c == null)
                {
                    await ShowChatAsync(message.OtherParty);
                }
                else
                {
                    if (message.OtherParty.Bare == c.Jid?.Bare)
                    {
                        AddTimelineItem(message);
                        userControl.ScrollToEnd();
                        // if a message is received while current chat is displayed,
                        // then set flag of chat accordingly
                        await applicationBase.AppData.HistorieHandler.SetChatDisplayedAsync(message.OtherParty);
                    }
                }
            }
            else
            {
                AddTimelineItem(message);
                userControl.ScrollToEnd();
            }

            RefreshTimeline();
        }
        /// <summary>
        /// A disconnect with ReasonCode 1 leaves the chat untouched. Any other code clears it
        /// asynchronously on the UI thread through BeginInvoke.
        /// </summary>
        private void OnXmppDisconnected(object sender, XmppDisconnectedEventArgs e)
        {
            if (e.ReasonCode == 1)
            {
                return;
            }
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                InvalidateChat();
            }));
        }

        /// <summary>
        /// The current contact may be absent. UpdateSecureCommunicationAsync then returns at once
        /// for a null JID.
        /// </summary>
        private async void OnXmppConnected(object sender, EventArgs e)
        {
            await UpdateSecureCommunicationAsync(TimelineDataProvider?.GetCurrentContact()?.Jid);
        }

        /// <summary>
        /// Runs during every refresh for every item. Only items it accepts trigger the read-flag
        /// reset, so switching filters can mark newly visible items as read.
        /// </summary>
        private bool TimelineFilter(object item)
        {
            TimelineItem timelineItem = (TimelineItem)item;
            bool visible = false;
            switch (filter)
            {
                case TimelineItem.FilterType.All:
                    visible = true;
                    break;

                case TimelineItem.FilterType.AllCalls:
                    visible = item is XMPPMessenger.Model.CallHistoryItem || item is VoicemessageItem;
                    break;

                case TimelineItem.FilterType.MissedCalls:
                    visible = item is CallHistoryItem && ((CallHistoryItem)item).Status == CallHistoryItem.CallStatusType.Missed;
                    break;

                case TimelineItem.FilterType.Chats:
                    visible = item is Message;
                    break;
            }
            if (visible)
            {
                ResetReadFlagAsync(timelineItem);
            }
            return visible;
        }
        /// <summary>
        /// reset read flag asynchronously
        /// </summary>
        /// <param name="item"></param>
        private async void ResetReadFlagAsync(TimelineItem item)
        {
            // Runs on a thread-pool thread so that web service and XMPP calls never block the
            // filter pass. Voice message items are deliberately left unchanged here.
            await Task.Run(async () =>
            {
                if (item is CallHistoryItem callHistoryItem)
                {
                    // set flag in server db
                    var webservice = ((App)Application.Current)?.Container.GetInstance<IWebservice>();
                    await webservice.SetCallhistoryReadAsync(callHistoryItem.Id, false, true, applicationBase.ApplicationShutdowncancellationToken, false);
                } else if (item is XMPPMessenger.Model.VoicemessageItem)
                {
                }
                else
                if (item is Message message && message.Direction == Direction.Incoming && !message.Displayed)
                {
                    // Displayed is set only after the receipt is sent. If not connected, the
                    // exception is swallowed and the flag stays false, so a later refresh tries
                    // again.
                    try
                    {
                        await ((App)Application.Current)?.ApplicationBase.XMPP.SendReadReceiptAsync(message.OtherParty.Bare, message.MessageId);
                        message.Displayed = true;
                    }
                    catch (NotConnectedException)
                    {
                    }
                }
            });
        }
        /// <summary>
        /// Holds the collection semaphore while the view re-enumerates, sorts and filters itemsRaw,
        /// so no add or remove runs mid-enumeration.
        /// </summary>
        public void RefreshTimeline()
        {
            timelineItemCollectionMutex.Wait();
            items.Refresh();
            timelineItemCollectionMutex.Release();
        }
        /// <summary>
        /// CanSecure follows whether a crypto context exists. When one does, SecureCommunication
        /// takes the stored chat's setting, or true when no chat record exists; otherwise it is
        /// false.
        /// </summary>
        private async Task UpdateSecureCommunicationAsync(Jid user)
        {
            if (user == null)
            {
                return;
            }
            try
            {
                bool b = await applicationBase.XMPP.HasCryptoContextAsync(user);
                CanSecure = b;
                if (b)
                {
                    var chat = await applicationBase.AppData.HistorieHandler.GetChatAsync(user);
                    if (chat != null)
                    {
                        SecureCommunication = chat.Secure;
                    }
                    else
                    {
                        SecureCommunication = true;
                    }

                }
                else
                {
                    SecureCommunication = false;
                }
#pragma warning disable CS0168
            }
            catch (ArgumentNullException ex)
            {
                // An argument error is only logged, and the flags keep their previous values.
                log.Warn(ex.Message);
            }
            catch (NotConnectedException)
            {
                //not yet connected, ignore
            }
#pragma warning restore CS0168
        }
    }
}
