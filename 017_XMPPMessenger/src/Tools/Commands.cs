using System.Windows.Input;

namespace XMPPMessenger.Tools
{
    /// <summary>
    /// Routed commands of the timeline items; TimelineChat binds them to its handlers, the
    /// item templates send them with the message as parameter.
    /// </summary>
    public static class Commands
    {
        public static readonly RoutedUICommand FileMessageOpenFile = new RoutedUICommand("FileMessageOpenFile", "FileMessageOpenFile", typeof(Commands));
        public static readonly RoutedUICommand SubscriptionRequestAccept = new RoutedUICommand("SubscriptionRequestAccept", "SubscriptionRequestAccept", typeof(Commands));
        public static readonly RoutedUICommand SubscriptionRequestDecline = new RoutedUICommand("SubscriptionRequestDecline", "SubscriptionRequestDecline", typeof(Commands));
        public static readonly RoutedUICommand FileTransferRequestAccept = new RoutedUICommand("FileTransferRequestAccept", "FileTransferRequestAccept", typeof(Commands));
        public static readonly RoutedUICommand FileDownloadSibling = new RoutedUICommand("FileDownloadSibling", "FileDownloadSibling", typeof(Commands));
    }
}
