using System;

namespace XMPPMessenger.Tools
{
    /// <summary>
    /// Thrown by requests that need the chat connection while it is down.
    /// </summary>
    public class NotConnectedException : Exception
    {
        public NotConnectedException() : base("XMPP not connected")
        {
        }
    }
}
