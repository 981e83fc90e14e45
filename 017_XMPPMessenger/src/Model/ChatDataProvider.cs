using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TeamSIPHelper;

namespace XMPPMessenger.Model
{
    /// <summary>
    /// Timeline of the chat page: the messages with the party, for the contact chosen in the
    /// contact list (AppData.aktuellerKontakt).
    /// </summary>
    public class ChatDataProvider : ITimelineDataProvider
    {
        public async Task<List<TimelineItem>> GetTimelineItemsAsync(Jid otherParty, bool reloadItems)
        {
            if (otherParty == null)
                return new List<TimelineItem>();
            var messages = await ((App)System.Windows.Application.Current).ApplicationBase.AppData.HistorieHandler.GetMessagesAsync(otherParty, reloadItems);
            return messages.Cast<TimelineItem>().ToList();
        }

        public Kontakt GetCurrentContact()
        {
            return ((App)System.Windows.Application.Current).ApplicationBase.AppData.aktuellerKontakt;
        }
    }
}
