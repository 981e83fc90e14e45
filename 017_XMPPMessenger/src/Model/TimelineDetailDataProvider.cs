/*
 * Builds the timeline for one contact by gathering call history and voicemails from the web
 * service, keeping only entries the contact manager matches to the contact, and then adding the
 * chat history for the given JID. Items come back grouped as calls, then voicemails, then chat
 * messages, with no sorting.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TeamSIPHelper;
using XMPPMessenger.Tools;

namespace XMPPMessenger.Model
{
    public class TimelineDetailDataProvider : ITimelineDataProvider
    {
        private Kontakt kontakt;

        public TimelineDetailDataProvider()
        {
        }

        public TimelineDetailDataProvider(Kontakt kontakt)
        {
            this.kontakt = kontakt;
        }

        public async Task<List<TimelineItem>> GetTimelineItemsAsync(Jid otherParty, bool reloadItems)
        {
            IContactManager contactManager = ((App)System.Windows.Application.Current).Container.GetInstance<IContactManager>();

            List<TimelineItem> timelineItems = new List<TimelineItem>();

            ICollection<CallHistoryItem> callHistory = null;
            await Task.Run(async () =>
            {
                // ORs six flag bits into one value, 63, so a single request fetches all of those
                // entry kinds.
                int type = 1 | 2 | 4 | 8 | 16 | 32;
                var logs = await ((App)System.Windows.Application.Current)?.Container.GetInstance<IWebservice>().GetCallHistoryAsync(type, -1, -1, ((App)System.Windows.Application.Current).ApplicationBase.ApplicationShutdowncancellationToken);
                callHistory = logs;
            });

            // A null result from the service is skipped and leaves no call entries; the same holds
            // for voicemails below.
            if (callHistory != null)
                foreach (var ch in callHistory)
                    if (contactManager.Matches(ch, kontakt))
                        timelineItems.Add(ch);

            ICollection<VoicemessageItem> voicemessages = null;
            await Task.Run(async () =>
            {
                var voicemailMessages = await ((App)System.Windows.Application.Current)?.Container.GetInstance<IWebservice>().GetVoicemessagesAsync(0, -1, ((App)System.Windows.Application.Current).ApplicationBase.ApplicationShutdowncancellationToken);
                voicemessages = voicemailMessages;
            });

            if (voicemessages != null)
                foreach (var voicemessage in voicemessages)
                    if (contactManager.Matches(voicemessage, kontakt))
                    {
                        // Each matched voicemail gets a local path built from its id, for example
                        // id 17 becomes "17.wav" under VoicemessagesPath; this only sets the path
                        // and does not download anything.
                        voicemessage.Filepath = Constants.VoicemessagesPath + @"\" + voicemessage.Id + ".wav";
                        timelineItems.Add(voicemessage);
                    }

            // Chat messages are added only when a JID is given, so a contact with no JID gets only
            // calls and voicemails.
            if (otherParty != null)
            {
                var messages = await ((App)System.Windows.Application.Current)?.ApplicationBase.AppData.HistorieHandler.GetMessagesAsync(otherParty, false, 0);
                if (messages != null)
                    foreach (var message in messages)
                        timelineItems.Add(message);
            }

            return timelineItems;
        }

        public Kontakt GetCurrentContact()
        {
            return kontakt;
        }
    }
}
