/*
 * Keeps the send direction and send time shared by chat messages and call logs, and raises
 * PropertyChanged so bound views refresh. Every notification also sets the dirty flag, which stays
 * set because nothing in this class clears it.
 */
using System;
using System.ComponentModel;
using TeamSIPHelper;

namespace XMPPMessenger.Model
{
    /// <summary>
    ///     Chat message or call log.
    /// </summary>
    /// <remarks>
    ///     This is the base class for a timeline item.
    ///     It contains a sent time property.
    /// </remarks>
    public class TimelineItem : INotifyPropertyChanged
    {
        public enum FilterType
        {
            All,
            AllCalls,
            MissedCalls,
            Chats,
        }

        protected bool dirty;

        private CommonDefines.Direction direction;

        private DateTime sentTime; // To reach something for both chats and calls

        public TimelineItem()
        {
        }

        /// <summary>
        /// Copies direction and send time straight into the fields, so no events fire and the copy
        /// starts with dirty false and no subscribers.
        /// </summary>
        public TimelineItem(TimelineItem timelineItem)
        {
            direction = timelineItem.direction;
            sentTime = timelineItem.sentTime;
        }

        public bool Dirty => dirty;

        public CommonDefines.Direction Direction
        {
            get => direction;
            set
            {
                direction = value;
                OnPropertyChanged("Direction");
            }
        }

        /// <summary>
        /// A default-constructed item keeps sentTime at DateTime.MinValue, so Sent stays false
        /// until another time is assigned.
        /// </summary>
        public bool Sent => sentTime != DateTime.MinValue;

        public DateTime SentTime
        {
            get => sentTime;
            // Also announces Sent, Error and SendState so bindings that depend on the send time
            // re-read them.
            set
            {
                sentTime = value;
                OnPropertyChanged("SentTime");
                OnPropertyChanged("Sent");
                OnPropertyChanged("Error");
                OnPropertyChanged("SendState");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            dirty = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
