using System;

namespace XMPPMessenger.Model.AppEvents
{
    public class NotificationWindowClickEventArgs : EventArgs
    {
        public NotificationInfo Info { get; }

        public NotificationWindowClickEventArgs(NotificationInfo info)
        {
            Info = info;
        }
    }
}
