using System;
using TeamSIPHelper;

namespace XMPPMessenger.UserControls
{
    /// <summary>
    /// Carries the party whose chat the timeline has opened.
    /// </summary>
    public class ShowChatEventArgs : EventArgs
    {
        public ShowChatEventArgs(Jid jid)
        {
            Jid = jid;
        }

        public Jid Jid { get; set; }
    }
}
