using System;
using XMPPMessenger.Model;

namespace XMPPMessenger.UserControls
{
    /// <summary>
    /// Carries the contact a message was just sent to.
    /// </summary>
    public class ChatMessageEventArgs : EventArgs
    {
        public ChatMessageEventArgs(Kontakt otherParty)
        {
            OtherParty = otherParty;
        }

        public Kontakt OtherParty { get; set; }
    }
}
