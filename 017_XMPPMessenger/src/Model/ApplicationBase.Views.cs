using XMPPMessenger.View;

namespace XMPPMessenger.Model
{
    public partial class ApplicationBase
    {
        /// <summary>
        /// The notification popup, created with the first notification (View.Popup.Notification).
        /// </summary>
        public NotifierWindow NOTIFIER { get; set; }
    }
}
