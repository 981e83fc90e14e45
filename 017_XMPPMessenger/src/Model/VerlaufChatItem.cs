/*
 * Timeline item for a chat message, with its action fixed to Chat when it is constructed.
 */
using System;

namespace XMPPMessenger.Model
{
    public class VerlaufChatItem : VerlaufItem
    {
        

        public VerlaufChatItem()
        {
            Action = ActionType.Chat;
        }
        
        public string Text { get; set; }

        public bool Displayed { get; set; }
    }
}
