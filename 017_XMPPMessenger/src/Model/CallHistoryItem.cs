using System;

namespace XMPPMessenger.Model {

    public class CallHistoryItem : TimelineItem {
        public enum CallStatusType {
            Outgoing = 0,
            Missed = 1,
            Incoming = 2,
            OutgoingForbidden = 3,
            Unknown = 4
        }

        #region Properties
        public int Type { get; set; }

        public int Dauer { get; set; }

        public int Id { get; set; }
        
        public CallStatusType Status { get; set; }

        public string Nummer { get; set; }

        public string Name { get; set; }

        public string JabberID { get; set; }

        public string JabberName { get; set; }

        public bool Enumcall { get; set; }

        public bool Privatecall { get; set; }

        public bool Read { get; set; }
        #endregion

        /// <summary>
        /// Konstruktor
        /// </summary>
        public CallHistoryItem() {
            Status = CallStatusType.Unknown;
        }
    }
}
