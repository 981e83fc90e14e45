/*
 * Bundles what one popup notification needs: the other party, the message text, whether it comes
 * from a MUC, and the handler to run when it is clicked. All four values are set by the
 * constructor and stay changeable through the properties.
 */
using XMPPMessenger.View.Popup;

namespace XMPPMessenger.Model
{
    public class NotificationInfo
    {
        private bool isMUC;
        private string otherParty;
        private string message;
        private Notification.OnNotificationClickDelegate clickHandler;

        /// <summary>
        /// Parameter order differs from field order: the click handler comes first and the MUC flag
        /// last, so callers must follow this order.
        /// </summary>
        public NotificationInfo(Notification.OnNotificationClickDelegate clickHandler , string otherParty, string message, bool isMUC)
        {
            this.message = message;
            this.otherParty = otherParty;
            this.clickHandler = clickHandler;
            this.isMUC = isMUC;
        }

        public bool IsMUC { get => isMUC; set => isMUC = value; }
        public string OtherParty { get => otherParty; set => otherParty = value; }
        public string Message { get => message; set => message = value; }
        public Notification.OnNotificationClickDelegate ClickHandler { get => clickHandler; set => clickHandler = value; }
    }
}
