using System;
using XMPPMessenger.Model.AppEvents;

namespace XMPPMessenger.Model
{
    public partial class ApplicationEvents
    {
        public event EventHandler<NotificationWindowClickEventArgs> NotificationWindowClick;
        public void RaiseNotificationWindowClick(NotificationWindowClickEventArgs e) => NotificationWindowClick?.Invoke(this, e);
    }
}
