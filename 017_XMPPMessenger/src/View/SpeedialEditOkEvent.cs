/*
 * Delegate signature for handlers receiving a sender and SpeedialEditOkEventArgs.
 */
namespace XMPPMessenger.View
{
    public delegate void SpeedialEditOkEventHandler(object sender, SpeedialEditOkEventArgs e);
}
