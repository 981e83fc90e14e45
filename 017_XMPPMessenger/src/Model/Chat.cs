using System.Collections.Generic;
using TeamSIPHelper;
using XMPPMessenger.Model.DTO;

namespace XMPPMessenger.Model
{
    /// <summary>
    /// The messages exchanged with one party.
    /// </summary>
    public class Chat
    {
        public Jid otherParty;
        public List<Message> messages = new List<Message>();
        public bool Secure { get; set; }

        private bool displayed = true;
        public bool Displayed => displayed;

        public Chat()
        {
        }

        /// <summary>
        /// Builds the chat and its messages from the store, the message class chosen by type.
        /// </summary>
        public Chat(ChatStore chatStore)
        {
            otherParty = new Jid(chatStore.OtherParty);
            Secure = chatStore.Secure;
            displayed = chatStore.Displayed;
            foreach (var messageStore in chatStore.Messages)
            {
                switch ((CommonDefines.MessageType)messageStore.Type)
                {
                    case CommonDefines.MessageType.Text:
                        messages.Add(new TextMessage(messageStore, otherParty));
                        break;
                    case CommonDefines.MessageType.SubscriptionRequest:
                        messages.Add(new SubscriptionRequestMessage(messageStore, otherParty));
                        break;
                    default:
                        messages.Add(new FileMessage(messageStore, otherParty));
                        break;
                }
            }
        }

        /// <summary>
        /// Marks the chat read or unread; reading also marks every message displayed. Returns
        /// whether anything changed.
        /// </summary>
        public bool SetDisplayed(bool displayed)
        {
            bool changed = this.displayed != displayed;
            this.displayed = displayed;
            if (displayed)
            {
                foreach (var message in messages)
                {
                    if (!message.Displayed)
                    {
                        message.Displayed = true;
                        changed = true;
                    }
                }
            }
            return changed;
        }
    }
}
