/*
 * Delegate signature for handlers receiving a sender and AllInOneMediaPlayerEventArgs.
 */
namespace XMPPMessenger.UserControls
{
    public delegate void AllInOneMediaPlayerEventHandler(object sender, AllInOneMediaPlayerEventArgs e);
}
