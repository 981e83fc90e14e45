/*
 * Models one timeline message: its identity, other party, type, flags and how far delivery got,
 * and for text messages the content. SendState has no stored value; it is worked out on each read
 * from Error, ReadTime and DeliveryTime, so every code path that changes one of these raises a
 * SendState notification as well. The MessageStore constructors copy a stored row into the object,
 * and TextMessage adds text, subject and its formatted view on top.
 */
using System;
using TeamSIPHelper;
using XMPPMessenger.Model.DTO;

namespace XMPPMessenger.Model
{
    /// <summary>
    /// A chat message of any kind (text, file, subscription request) in the timeline.
    /// </summary>
    public class Message : TimelineItem
    {
        /// <summary>
        /// How far an outgoing message got; receipts move it from Sent to Delivered and Read.
        /// </summary>
        public enum SentStateType
        {
            /// <summary>
            /// Sent is the fallback: no error and neither receipt time set.
            /// </summary>
            Sent,
            Delivered,
            Read,
            Error
        }

        public string MessageId { get; set; }
        public Jid OtherParty { get; set; }

        private CommonDefines.MessageType type;
        public CommonDefines.MessageType Type
        {
            get => type;
            set
            {
                type = value;
                OnPropertyChanged(nameof(Type));
            }
        }
        public bool Secure { get; set; }
        public bool Sibling { get; set; }
        public DateTime ReadTime { get; set; }
        public DateTime DeliveryTime { get; set; }

        private bool displayed;
        public bool Displayed
        {
            get => displayed;
            set
            {
                displayed = value;
                OnPropertyChanged(nameof(Displayed));
            }
        }

        private bool error;
        public bool Error
        {
            get => error;
            set
            {
                error = value;
                OnPropertyChanged(nameof(Error));
                // SendState has no setter and is derived partly from this flag, so bindings only
                // see the new state through this second notification.
                OnPropertyChanged(nameof(SendState));
            }
        }

        /// <summary>
        /// Checked in priority order: Error, then Read, then Delivered. DateTime.MinValue means no
        /// receipt yet. For example, ReadTime set with DeliveryTime still MinValue gives Read.
        /// </summary>
        public SentStateType SendState
        {
            get
            {
                if (error)
                    return SentStateType.Error;
                if (ReadTime != DateTime.MinValue)
                    return SentStateType.Read;
                if (DeliveryTime != DateTime.MinValue)
                    return SentStateType.Delivered;
                return SentStateType.Sent;
            }
        }

        public Message()
        {
        }

        public Message(MessageStore message)
        {
            MessageId = message.MessageId;
            Direction = (CommonDefines.Direction)message.Direction;
            SentTime = message.SentTime;
            // Written to the backing field, so no PropertyChanged is raised while loading.
            displayed = message.Displayed;
            Secure = message.Secure;
            error = message.Error;
            ReadTime = message.ReadTime;
            DeliveryTime = message.DeliveryTime;
            // Numeric store value cast to the enum; a number with no matching member is kept as
            // is. Goes through the setter, so it does notify.
            Type = (CommonDefines.MessageType)message.Type;
        }

        /// <summary>
        /// Sets the receipt time and tells the bindings.
        /// </summary>
        public void SetReceipt(bool read, DateTime timestamp)
        {
            // A read receipt sets only ReadTime, yet SendState still reports Read, because Read is
            // checked first.
            if (read)
                ReadTime = timestamp;
            else
                DeliveryTime = timestamp;
            // ReadTime and DeliveryTime are plain properties that raise nothing themselves, so
            // SendState is announced here.
            OnPropertyChanged(nameof(SendState));
        }
    }

    public class TextMessage : Message
    {
        private string text;
        public string Text
        {
            get => text;
            set
            {
                text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public string Subject { get; set; }

        private object formattedTextControl;
        /// <summary>
        /// The text as the chat view formats it (links, numbers), shown by the timeline template.
        /// </summary>
        public object FormattedTextControl
        {
            get => formattedTextControl;
            set
            {
                formattedTextControl = value;
                OnPropertyChanged(nameof(FormattedTextControl));
            }
        }

        public TextMessage() : base()
        {
            Type = CommonDefines.MessageType.Text;
        }

        public TextMessage(MessageStore message, Jid otherParty) : base(message)
        {
            text = message.Text;
            Subject = message.Subject;
            OtherParty = otherParty;
            // Set last, after every copied field, including the Type assignment that runs through
            // a notifying setter.
            dirty = false;
        }
    }
}
