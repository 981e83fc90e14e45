/*
 * Text message preset to the subscription-request message type; the second constructor also copies
 * the text from a stored message and clears the dirty flag.
 */
using System;
using log4net;

using TeamSIPHelper;
using XMPPMessenger.Model.DTO;


using XMPPMessenger.Tools;

namespace XMPPMessenger.Model
{
    public class SubscriptionRequestMessage : TextMessage
    {
        #region Instance Constructors
        public SubscriptionRequestMessage() : base()
        {
            Type = TeamSIPHelper.CommonDefines.MessageType.SubscriptionRequest;  
        }

        public SubscriptionRequestMessage(MessageStore message, Jid otherParty): base(message, otherParty)
        {
            Type = TeamSIPHelper.CommonDefines.MessageType.SubscriptionRequest;
            Text = message.Text;
            dirty = false;
        }

        #endregion
    }
}
