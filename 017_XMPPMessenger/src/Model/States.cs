namespace XMPPMessenger
{
    /// <summary>
    /// Phone line states as the phone reports them (PresenceDefines.PHONE_STATE_*).
    /// </summary>
    public enum PhoneStates
    {
        PS_NONE = TeamSIPHelper.PresenceDefines.PHONE_STATE_UNKNOWN,
        PS_IDLE = TeamSIPHelper.PresenceDefines.PHONE_STATE_IDLE,
        PS_RINGING = TeamSIPHelper.PresenceDefines.PHONE_STATE_RINGING,
        PS_TALKING = TeamSIPHelper.PresenceDefines.PHONE_STATE_BUSY
    }

    public static class Presence
    {
        /// <summary>
        /// A contact's presence as the PEP states number it (PresenceDefines.PEP_STATE_*).
        /// </summary>
        public enum StateType
        {
            Unknown = TeamSIPHelper.PresenceDefines.PEP_STATE_UNKNOWN,
            Available = TeamSIPHelper.PresenceDefines.PEP_STATE_AVAILABLE,
            Away = TeamSIPHelper.PresenceDefines.PEP_STATE_AWAY,
            DoNotDisturb = TeamSIPHelper.PresenceDefines.PEP_STATE_DND,
            OnThePhone = TeamSIPHelper.PresenceDefines.PEP_STATE_ONPHONE
        }
    }

    public static class RosterStates
    {
        /// <summary>
        /// Subscription of a roster entry: None/To/From/Both, with Out for a request sent and In
        /// for a request received.
        /// </summary>
        public enum SubscriptionType
        {
            None,
            NoneOut,
            NoneIn,
            NoneOutIn,
            To,
            ToIn,
            From,
            FromOut,
            Both
        }
    }

    public static class XMPP
    {
        /// <summary>
        /// Why the chat connection ended (XmppDisconnectedEventArgs.ReasonCode).
        /// </summary>
        public enum DisconnectReasonCode
        {
            Disconnected = TeamSIPHelper.CommonDefines.DISCONNECTED,
            Unexpected = TeamSIPHelper.CommonDefines.DISCONNECTED_UNEXPECTED,
            Xa
        }
    }
}
