/*
 * Contract for fetching timeline items for a Jid, optionally reloading them, and returning the
 * current contact.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TeamSIPHelper;

namespace XMPPMessenger.Model
{
    public interface ITimelineDataProvider
    {
        Task<List<TimelineItem>> GetTimelineItemsAsync(Jid otherParty, bool reloadItems);
        Kontakt GetCurrentContact();
    }
}
