/*
 * Describes one history entry, a chat or a call, for a contact, with display data, time,
 * direction, action kind and a counter. Only the contact Jid, the name and the avatar raise
 * PropertyChanged when they are set.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using TeamSIPHelper;

namespace XMPPMessenger.Model
{
    /// <summary>
    ///     A history item that can either be a chat message or a call log.
    /// </summary>
    public class VerlaufItem : INotifyPropertyChanged
    {
        public enum ActionType
        {
            Chat,
            UnreadChat,
            IncomingCall,
            OutgoingCall,
            MissedCall,
            Voicemail,
            Contact,
            Unknown,
            Call
        }

        private Jid jid;
        private string name;
        private ImageSource avatarImage;
        /// <summary>
        /// Timestamp, Direction, Action and Counter are plain auto-properties, so a bound view sees
        /// later changes only if the caller raises OnPropertyChanged itself.
        /// </summary>
        public DateTime Timestamp { get; set; }
        public CommonDefines.Direction Direction { get; set; }
        public ActionType Action { get; set; }
        public int Counter { get; set; }

        public Jid Jid
        {
            get => jid;
            set
            {
                jid = value;
                OnPropertyChanged("Jid");
            }
        }

        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public ImageSource AvatarImage
        {
            get => avatarImage;
            set
            {
                avatarImage = value;
                OnPropertyChanged("AvatarImage");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, unlike TimelineItem's, so outside code can notify for the silent
        /// auto-properties; no dirty flag is kept here.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
