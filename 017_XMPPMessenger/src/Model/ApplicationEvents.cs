/*
 * Each event is paired with a Raise method that invokes it with this instance as sender, so other
 * classes can fire events they do not declare. The null-conditional call makes raising with no
 * subscribers a no-op; otherwise handlers run synchronously on the raising thread in subscription
 * order, and an exception from one skips the rest and reaches the caller of Raise. Nothing here
 * switches to the UI thread, so subscribers that touch the UI must marshal the call themselves.
 */
using System;
using XMPPMessenger.Model.AppEvents;

namespace XMPPMessenger.Model
{
    /// <summary>
    /// The events of the app (ApplicationBase.EVENTS). The On* events carry the service's
    /// notifications as the IPC client receives them; the others are raised by the handlers that
    /// turn them into the app's model (ConnectionManager, ChatHandler, PresenceHandler) and by the
    /// views.
    /// </summary>
    public class ApplicationEvents
    {
        /// <summary>
        /// Plain EventArgs; ApplicationBase.WindowLoaded adds a handler here that removes itself on
        /// the first raise and then sets the start status.
        /// </summary>
        public event EventHandler XmppConnected;
        public void RaiseXmppConnected(EventArgs e) => XmppConnected?.Invoke(this, e);

        /// <summary>
        /// Raised with the model form of the arguments; OnLowLevelXmppDisconnected carries the same
        /// fields as received.
        /// </summary>
        public event XmppDisconnectedEventHandler XmppDisconnected;
        public void RaiseXmppDisconnected(XmppDisconnectedEventArgs e) => XmppDisconnected?.Invoke(this, e);

        public event XmppTextMessageEventHandler XmppTextMessage;
        public void RaiseXmppTextMessage(XmppTextMessageEventArgs e) => XmppTextMessage?.Invoke(this, e);

        public event XmppSubscriptionRequestEventHandler XmppSubscriptionRequest;
        public void RaiseXmppSubscriptionRequest(XmppSubscriptionRequestEventArgs e) => XmppSubscriptionRequest?.Invoke(this, e);

        public event XmppFileTransferRequestEventHandler XmppFileTransferRequest;
        public void RaiseXmppFileTransferRequest(XmppFileTransferRequestEventArgs e) => XmppFileTransferRequest?.Invoke(this, e);

        public event XmppFileTransferSiblingEventHandler XmppFileTransferSibling;
        public void RaiseXmppFileTransferSibling(XmppFileTransferSiblingEventArgs e) => XmppFileTransferSibling?.Invoke(this, e);

        /// <summary>
        /// Carries From as a Jid; OnPresenceNotification below carries the string form.
        /// </summary>
        public event XmppPresenceNotificationEventHandler XmppPresenceNotification;
        public void RaiseXmppPresenceNotification(XmppPresenceNotificationEventArgs e) => XmppPresenceNotification?.Invoke(this, e);

        /// <summary>
        /// Declared with EventHandler&lt;T&gt; instead of a custom delegate, but subscribers get
        /// the same (sender, e) signature.
        /// </summary>
        public event EventHandler<XmppChatStateNotificationEventArgs> XmppChatStateNotification;
        public void RaiseXmppChatStateNotification(XmppChatStateNotificationEventArgs e) => XmppChatStateNotification?.Invoke(this, e);

        /// <summary>
        /// The arguments are immutable, so each subscriber sees the same Number and State.
        /// </summary>
        public event PhoneStateNotificationEventHandler PhoneStateNotification;
        public void RaisePhoneStateNotification(PhoneStateNotificationEventArgs e) => PhoneStateNotification?.Invoke(this, e);

        public event EventHandler WebserviceConnected;
        public void RaiseWebserviceConnected(EventArgs e) => WebserviceConnected?.Invoke(this, e);

        public event EventHandler<LoginFailedEventArgs> LoginFailed;
        public void RaiseLoginFailed(LoginFailedEventArgs e) => LoginFailed?.Invoke(this, e);

        /// <summary>
        /// SettingsLoaded, CalllistUpdate, ContactRepositoryChanged and ForceRefreshBindings carry
        /// no data; subscribers must read the changed state from elsewhere.
        /// </summary>
        public event EventHandler SettingsLoaded;
        public void RaiseSettingsLoaded(EventArgs e) => SettingsLoaded?.Invoke(this, e);

        public event EventHandler CalllistUpdate;
        public void RaiseCalllistUpdate(EventArgs e) => CalllistUpdate?.Invoke(this, e);

        public event EventHandler ContactRepositoryChanged;
        public void RaiseContactRepositoryChanged(EventArgs e) => ContactRepositoryChanged?.Invoke(this, e);

        public event EventHandler ForceRefreshBindings;
        public void RaiseForceRefreshBindings(EventArgs e) => ForceRefreshBindings?.Invoke(this, e);

        /// <summary>
        /// Passes the popup's NotificationInfo to subscribers.
        /// </summary>
        public event EventHandler<NotificationWindowClickEventArgs> NotificationWindowClick;
        public void RaiseNotificationWindowClick(NotificationWindowClickEventArgs e) => NotificationWindowClick?.Invoke(this, e);

        /// <summary>
        /// The arguments are read-only, with the other party as a Jid.
        /// </summary>
        public event EventHandler<OpenChatEventArgs> OpenChat;
        public void RaiseOpenChat(OpenChatEventArgs e) => OpenChat?.Invoke(this, e);

        public event EventHandler OpenSettings;
        public void RaiseOpenSettings(EventArgs e) => OpenSettings?.Invoke(this, e);

        public event EventHandler<SpeeddialUpdateEventArgs> SpeeddialUpdate;
        public void RaiseSpeeddialUpdate(SpeeddialUpdateEventArgs e) => SpeeddialUpdate?.Invoke(this, e);

        /// <summary>
        /// Identifies the chat only by a string Jid.
        /// </summary>
        public event EventHandler<UpdateChatEventArgs> UpdateChat;
        public void RaiseUpdateChat(UpdateChatEventArgs e) => UpdateChat?.Invoke(this, e);

        /// <summary>
        /// Carries the Jid as a string, while the model-level XmppConnected carries no data.
        /// </summary>
        public event EventHandler<LowLevelXmppConnectedEventArgs> OnLowLevelXmppConnected;
        public void RaiseOnLowLevelXmppConnected(LowLevelXmppConnectedEventArgs e) => OnLowLevelXmppConnected?.Invoke(this, e);

        public event EventHandler<LowLevelXmppDisconnectedEventArgs> OnLowLevelXmppDisconnected;
        public void RaiseOnLowLevelXmppDisconnected(LowLevelXmppDisconnectedEventArgs e) => OnLowLevelXmppDisconnected?.Invoke(this, e);

        public event EventHandler<LowLevelXmppConnectionFailedEventArgs> OnLowLevelXmppConnectionFailed;
        public void RaiseOnLowLevelXmppConnectionFailed(LowLevelXmppConnectionFailedEventArgs e) => OnLowLevelXmppConnectionFailed?.Invoke(this, e);

        public event EventHandler<TextMessageEventArgs> OnTextMessage;
        public void RaiseOnTextMessage(TextMessageEventArgs e) => OnTextMessage?.Invoke(this, e);

        /// <summary>
        /// The string-based file notification; the Xmpp file events carry a FileMessage model
        /// instead.
        /// </summary>
        public event EventHandler<FileMessageEventArgs> OnFileMessage;
        public void RaiseOnFileMessage(FileMessageEventArgs e) => OnFileMessage?.Invoke(this, e);

        /// <summary>
        /// ApplicationBase subscribes in its constructor and forwards each notification to
        /// PresenceHandler, with From turned into a Jid.
        /// </summary>
        public event EventHandler<PresenceNotificationEventArgs> OnPresenceNotification;
        public void RaiseOnPresenceNotification(PresenceNotificationEventArgs e) => OnPresenceNotification?.Invoke(this, e);

        public event EventHandler<ChatStateNotificationEventArgs> OnChatStateNotification;
        public void RaiseOnChatStateNotification(ChatStateNotificationEventArgs e) => OnChatStateNotification?.Invoke(this, e);

        public event EventHandler<SubscriptionRequestEventArgs> OnSubscriptionRequest;
        public void RaiseOnSubscriptionRequest(SubscriptionRequestEventArgs e) => OnSubscriptionRequest?.Invoke(this, e);

        /// <summary>
        /// Read and delivery receipts have identical fields but separate events, so a subscriber to
        /// one never receives the other.
        /// </summary>
        public event EventHandler<ReadReceiptEventArgs> OnReadReceipt;
        public void RaiseOnReadReceipt(ReadReceiptEventArgs e) => OnReadReceipt?.Invoke(this, e);

        public event EventHandler<DeliveryReceiptEventArgs> OnDeliveryReceipt;
        public void RaiseOnDeliveryReceipt(DeliveryReceiptEventArgs e) => OnDeliveryReceipt?.Invoke(this, e);

        /// <summary>
        /// ApplicationBase subscribes and logs each report as a warning.
        /// </summary>
        public event EventHandler<HealthStatusEventArgs> OnHealthStatus;
        public void RaiseOnHealthStatus(HealthStatusEventArgs e) => OnHealthStatus?.Invoke(this, e);

    }
}
