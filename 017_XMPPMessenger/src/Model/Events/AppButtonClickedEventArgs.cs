/*
 * Delegate signature for handlers receiving a sender and AppButtonClickedEventArgs.
 */
namespace XMPPMessenger.Model.Events
{
    public delegate void AppButtonClickedEventHandler(object sender, AppButtonClickedEventArgs e);
}
