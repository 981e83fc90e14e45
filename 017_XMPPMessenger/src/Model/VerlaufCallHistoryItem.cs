/*
 * Copies a call history entry into a timeline item and derives its direction and action from the
 * numeric type.
 */
using System;

using TeamSIPHelper;

namespace XMPPMessenger.Model
{
    public class VerlaufCallHistoryItem : VerlaufItem
    {
        public VerlaufCallHistoryItem(CallHistoryItem callHistoryItem)
        {
            Type = callHistoryItem.Type;
            Dauer = callHistoryItem.Dauer;
            Id = callHistoryItem.Id;
            Nummer = callHistoryItem.Nummer;
            Name = callHistoryItem.Name;
            // A blank JabberID leaves Jid null instead of building an empty Jid.
            Jid = !String.IsNullOrWhiteSpace(callHistoryItem.JabberID) ? new Jid(callHistoryItem.JabberID) : null;
            JabberName = callHistoryItem.JabberName;
            Enumcall = callHistoryItem.Enumcall;
            Privatecall = callHistoryItem.Privatecall;
            Timestamp = callHistoryItem.SentTime;
            Read = callHistoryItem.Read;

            // Types 2 and 4 are outgoing and every other type counts as incoming.
            if (Type == 4 || Type == 2)
                Direction = TeamSIPHelper.CommonDefines.Direction.Out;
            else
                Direction = TeamSIPHelper.CommonDefines.Direction.In;

            // Type 2 maps to Voicemail, 4 to Call, and anything else, for example 1, to Chat.
            Action = Type == 2 ? ActionType.Voicemail : (Type == 4) ? ActionType.Call : ActionType.Chat;
        }
        
        public int Type { get; set; }

        public int Dauer { get; set; }

        public int Id { get; set; }

        public string Nummer { get; set; }
        
        public string JabberName { get; set; }

        public bool Enumcall { get; set; }

        public bool Privatecall { get; set; }

        public bool Read { get; set; }

    }
}
