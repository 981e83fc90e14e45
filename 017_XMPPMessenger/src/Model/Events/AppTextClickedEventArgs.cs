/*
 * Delegate signature for handlers receiving a sender and AppTextClickedEventArgs.
 */
namespace XMPPMessenger.Model.Events
{
    public delegate void AppTextClickedEventHandler(object sender, AppTextClickedEventArgs e);
}
