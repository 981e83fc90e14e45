/*
 * Builds the history list. CreateAsync awaits InitializeAsync, which restores the saved filter,
 * wraps the raw list in a filtered, sorted CollectionView and awaits the first fill.
 * FillVerlaufAsync collects calls and voice messages from the web service and the last message of
 * each local chat. It resolves each entry to a contact, then swaps the raw list's contents and
 * refreshes the view. The Filter setter stores the choice and re-applies VerlaufFilter through the
 * refresh.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using TeamSIPHelper;
using XMPPMessenger.Model;

namespace XMPPMessenger.ViewModel
{
    /// <summary>
    /// The history page: one entry per call, voice message and chat, newest first. A click on
    /// an entry opens the timeline of its contact.
    /// </summary>
    public class VerlaufViewModel : INotifyPropertyChanged
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private ApplicationBase applicationBase;
        /// <summary>
        /// The view wraps this exact list object, so a refill clears and repopulates it instead of
        /// assigning a new list, which would leave the view on the old one.
        /// </summary>
        private List<VerlaufKontaktItem> verlaufRaw = new List<VerlaufKontaktItem>();
        private CollectionView verlauf;
        private TimelineItem.FilterType filter;

        public CollectionView Verlauf => verlauf;

        /// <summary>
        /// Like the timeline's filter, the choice is kept in AppData and the list refiltered at
        /// once.
        /// </summary>
        public TimelineItem.FilterType Filter
        {
            get { return filter; }
            set
            {
                // The field is set before the refresh because VerlaufFilter reads this field, not
                // AppData, when the view refreshes.
                filter = value;
                applicationBase.AppData.aktuellerVerlaufFilter = filter;
                OnPropertyChanged("Filter");
                RefreshVerlaufView();
            }
        }

        /// <summary>
        /// The returned task completes only after the first fill, so callers receive a populated
        /// model.
        /// </summary>
        public static Task<VerlaufViewModel> CreateAsync(ApplicationBase applicationBase)
        {
            var ret = new VerlaufViewModel();
            return ret.InitializeAsync(applicationBase);
        }

        private async Task<VerlaufViewModel> InitializeAsync(ApplicationBase applicationBase)
        {
            this.applicationBase = applicationBase;
            filter = applicationBase.AppData.aktuellerVerlaufFilter;
            // GetDefaultView returns the shared default view of this list, so the filter and sort
            // set here apply wherever the same list is bound.
            verlauf = (CollectionView)CollectionViewSource.GetDefaultView(verlaufRaw);
            verlauf.Filter = VerlaufFilter;
            // Sorting goes by the items' Timestamp property, newest first; the string must match
            // that property's name.
            verlauf.SortDescriptions.Add(new SortDescription("Timestamp", ListSortDirection.Descending));
            await FillVerlaufAsync();
            return this;
        }

        /// <summary>
        /// Reads the call list and voice messages from the web service and the chats from the
        /// local history, and finds the contact of each entry.
        /// </summary>
        public async Task FillVerlaufAsync()
        {
            var webservice = ((App)Application.Current).Container.GetInstance<IWebservice>();
            var contactManager = ((App)Application.Current).Container.GetInstance<IContactManager>();
            var items = new List<VerlaufKontaktItem>();

            // All call types, as TimelineDetailDataProvider asks for them.
            var calls = await webservice.GetCallHistoryAsync(1 | 2 | 4 | 8 | 16 | 32, -1, -1, applicationBase.ApplicationShutdowncancellationToken);
            if (calls != null)
                foreach (var call in calls)
                {
                    // A blank JabberID gives a null Jid, and CreateItemAsync then uses the Jid of
                    // the contact it finds, if any.
                    Jid jid = !string.IsNullOrWhiteSpace(call.JabberID) ? new Jid(call.JabberID) : null;
                    // Only Missed and Incoming are mapped explicitly; every other status is shown
                    // as an outgoing call.
                    var action = call.Status == CallHistoryItem.CallStatusType.Missed ? VerlaufItem.ActionType.MissedCall
                        : call.Status == CallHistoryItem.CallStatusType.Incoming ? VerlaufItem.ActionType.IncomingCall
                        : VerlaufItem.ActionType.OutgoingCall;
                    items.Add(await CreateItemAsync(contactManager, call.Name, call.Nummer, jid, call.SentTime, call.Direction, action));
                }

            var voicemessages = await webservice.GetVoicemessagesAsync(0, -1, applicationBase.ApplicationShutdowncancellationToken);
            if (voicemessages != null)
                foreach (var vm in voicemessages)
                {
                    // The parsed caller id supplies the name (Item1) and the number (Item2). Voice
                    // messages have no Jid here and are always listed as incoming.
                    var caller = Tools.Utils.ParseVoicemailCallerId(vm.CallerID);
                    items.Add(await CreateItemAsync(contactManager, caller.Item1, caller.Item2, null, vm.SentTime, CommonDefines.Direction.Incoming, VerlaufItem.ActionType.Voicemail));
                }

            // A null history skips chats. The values are copied with ToList before the loop, so
            // the awaits inside the loop do not enumerate the live dictionary.
            var chats = applicationBase.AppData.HistorieHandler.Historie?.Chats;
            if (chats != null)
                foreach (var chat in chats.Values.ToList())
                {
                    // Each chat gives one entry, dated and directed by its latest message; a chat
                    // without messages is left out.
                    var last = chat.messages.OrderBy(m => m.SentTime).LastOrDefault();
                    if (last != null)
                        items.Add(await CreateItemAsync(contactManager, chat.otherParty.User, null, chat.otherParty, last.SentTime, last.Direction, VerlaufItem.ActionType.Chat));
                }

            // The list is replaced only after all awaits, so the view never shows a half-built
            // list.
            verlaufRaw.Clear();
            verlaufRaw.AddRange(items);
            RefreshVerlaufView();
        }

        private static async Task<VerlaufKontaktItem> CreateItemAsync(IContactManager contactManager, string name, string number, Jid jid, System.DateTime timestamp, CommonDefines.Direction direction, VerlaufItem.ActionType action)
        {
            // The given jid wins over the contact's. Name falls back from the contact's name to
            // the given name, then to the number: with no contact, a blank name and number "123",
            // Name is "123".
            ContactInfo contactInfo = contactManager != null ? await contactManager.FindContactAsync(name, number, jid) : null;
            return new VerlaufKontaktItem
            {
                Jid = jid ?? contactInfo?.Jid,
                Name = contactInfo?.Name ?? (string.IsNullOrWhiteSpace(name) ? number : name),
                Timestamp = timestamp,
                Direction = direction,
                Action = action,
                ContactInfo = contactInfo,
            };
        }

        private bool VerlaufFilter(object item)
        {
            var action = ((VerlaufItem)item).Action;
            // Any filter value not listed shows every entry.
            switch (filter)
            {
                case TimelineItem.FilterType.AllCalls:
                    return action == VerlaufItem.ActionType.IncomingCall || action == VerlaufItem.ActionType.OutgoingCall || action == VerlaufItem.ActionType.MissedCall;
                case TimelineItem.FilterType.MissedCalls:
                    return action == VerlaufItem.ActionType.MissedCall;
                case TimelineItem.FilterType.Chats:
                    return action == VerlaufItem.ActionType.Chat || action == VerlaufItem.ActionType.UnreadChat;
                default:
                    return true;
            }
        }

        public void RefreshVerlaufView()
        {
            // The view is null until InitializeAsync has run; the Verlauf change notification
            // makes bindings re-read the view.
            verlauf?.Refresh();
            OnPropertyChanged("Verlauf");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
