using System;
using log4net;

using XMPPMessenger.Enums;
using TeamSIPHelper;
using XMPPMessenger.Model.DTO;


using TeamSIPHelper.JSON.BOSH.PEP;
using XMPPMessenger.Tools;
using static XMPPMessenger.Tools.XMPPJson;
using TeamSIPHelper.JSON.BOSH;

namespace XMPPMessenger.Model
{
    /// <summary>
    /// A text message typed as a subscription request.
    /// </summary>
    public class SubscriptionRequestMessage : TextMessage
    {
        #region Instance Constructors
        public SubscriptionRequestMessage() : base()
        {
            Type = TeamSIPHelper.CommonDefines.MessageType.SubscriptionRequest;  
        }

        /// <summary>
        /// dirty is cleared because the instance mirrors a stored message.
        /// </summary>
        public SubscriptionRequestMessage(MessageStore message, Jid otherParty): base(message, otherParty)
        {
            Type = TeamSIPHelper.CommonDefines.MessageType.SubscriptionRequest;
            Text = message.Text;
            dirty = false;
        }

        #endregion
    }
}
