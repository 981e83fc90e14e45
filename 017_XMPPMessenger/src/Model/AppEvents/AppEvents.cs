/*
 * Declares the argument types and delegates passed through ApplicationEvents; the classes hold
 * data and do no work. Several come in pairs: PresenceNotificationEventArgs carries From as a
 * string, and XmppPresenceNotificationEventArgs the same data with From as a Jid, and chat state
 * follows the same pattern. Types built by a constructor have read-only properties, so no
 * subscriber can change what later subscribers see; the others have public setters.
 */
using System;
using TeamSIPHelper;

namespace XMPPMessenger.Model.AppEvents
{
    // Events of the application (ApplicationBase.EVENTS). The "LowLevel" and plain notification
    // arguments carry what the service sends; the "Xmpp" ones carry the app's model objects.

    public delegate void XmppPresenceNotificationEventHandler(object sender, XmppPresenceNotificationEventArgs e);
    public delegate void XmppDisconnectedEventHandler(object sender, XmppDisconnectedEventArgs e);
    public delegate void XmppTextMessageEventHandler(object sender, XmppTextMessageEventArgs e);
    public delegate void XmppSubscriptionRequestEventHandler(object sender, XmppSubscriptionRequestEventArgs e);
    public delegate void XmppFileTransferRequestEventHandler(object sender, XmppFileTransferRequestEventArgs e);
    public delegate void XmppFileTransferSiblingEventHandler(object sender, XmppFileTransferSiblingEventArgs e);
    public delegate void PhoneStateNotificationEventHandler(object sender, PhoneStateNotificationEventArgs e);

    /// <summary>
    /// Model form of PresenceNotificationEventArgs: the same fields, with From as a Jid.
    /// </summary>
    public class XmppPresenceNotificationEventArgs : EventArgs
    {
        public Jid From { get; }
        public string Message { get; }
        /// <summary>
        /// State stays the raw integer; no mapping to an enum happens here.
        /// </summary>
        public int State { get; }
        public bool OnPhone { get; }

        public XmppPresenceNotificationEventArgs(Jid from, string message, int state, bool onPhone)
        {
            From = from;
            Message = message;
            State = state;
            OnPhone = onPhone;
        }
    }

    /// <summary>
    /// Same fields as LowLevelXmppDisconnectedEventArgs but a separate type, so the two events'
    /// handlers cannot be swapped.
    /// </summary>
    public class XmppDisconnectedEventArgs : EventArgs
    {
        public string Reason { get; set; }
        public int ReasonCode { get; set; }
    }

    public class XmppTextMessageEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the model TextMessage, where TextMessageEventArgs carries separate string
        /// fields.
        /// </summary>
        public TextMessage TextMessage { get; set; }
    }

    public class XmppSubscriptionRequestEventArgs : EventArgs
    {
        public SubscriptionRequestMessage SubscriptionRequestMessage { get; set; }
    }

    public class XmppFileTransferRequestEventArgs : EventArgs
    {
        public FileMessage FileMessage { get; set; }
    }

    /// <summary>
    /// Same payload as XmppFileTransferRequestEventArgs; its own type keeps its handlers bound to
    /// the XmppFileTransferSibling event.
    /// </summary>
    public class XmppFileTransferSiblingEventArgs : EventArgs
    {
        public FileMessage FileMessage { get; set; }
    }

    /// <summary>
    /// Chat state with the sender as a Jid; ChatStateNotificationEventArgs holds the same data with
    /// From as a string. No delegate type is declared for it, and its event uses
    /// EventHandler&lt;T&gt;.
    /// </summary>
    public class XmppChatStateNotificationEventArgs : EventArgs
    {
        public Jid From { get; set; }
        public int State { get; set; }
    }

    public class NotificationWindowClickEventArgs : EventArgs
    {
        public NotificationInfo Info { get; }

        public NotificationWindowClickEventArgs(NotificationInfo info)
        {
            Info = info;
        }
    }

    public class OpenChatEventArgs : EventArgs
    {
        public Jid OtherParty { get; }
        public string Message { get; }

        public OpenChatEventArgs(Jid otherParty, string message)
        {
            OtherParty = otherParty;
            Message = message;
        }
    }

    /// <summary>
    /// Jid here is a plain string, unlike OpenChatEventArgs.OtherParty.
    /// </summary>
    public class UpdateChatEventArgs : EventArgs
    {
        public string Jid { get; set; }
    }

    public class PhoneStateNotificationEventArgs : EventArgs
    {
        public string Number { get; }
        public int State { get; }

        public PhoneStateNotificationEventArgs(string number, int state)
        {
            Number = number;
            State = state;
        }
    }

    public class LoginFailedEventArgs : EventArgs
    {
        public string Message { get; }
        public int ErrorCode { get; }

        public LoginFailedEventArgs(string message, int errorCode)
        {
            Message = message;
            ErrorCode = errorCode;
        }
    }

    /// <summary>
    /// All six values are set once in the constructor and cannot be changed by subscribers.
    /// </summary>
    public class SpeeddialUpdateEventArgs : EventArgs
    {
        public int Id { get; }
        public string Number { get; }
        public string Label { get; }
        public string Jid { get; }
        public bool Intern { get; }
        public bool Dialnow { get; }

        public SpeeddialUpdateEventArgs(int id, string number, string label, string jid, bool intern, bool dialnow)
        {
            Id = id;
            Number = number;
            Label = label;
            Jid = jid;
            Intern = intern;
            Dialnow = dialnow;
        }
    }

    public class LowLevelXmppConnectedEventArgs : EventArgs
    {
        public string Jid { get; set; }
    }

    public class LowLevelXmppDisconnectedEventArgs : EventArgs
    {
        public string Reason { get; set; }
        public int ReasonCode { get; set; }
    }

    /// <summary>
    /// Holds only a reason text; unlike the disconnect arguments it has no numeric code.
    /// </summary>
    public class LowLevelXmppConnectionFailedEventArgs : EventArgs
    {
        public string Reason { get; set; }
    }

    /// <summary>
    /// Fields as received, before conversion to a model object; the bool flags stay false when not
    /// set.
    /// </summary>
    public class TextMessageEventArgs : EventArgs
    {
        public string MessageId { get; set; }
        public string Text { get; set; }
        public string OtherParty { get; set; }
        public string Subject { get; set; }
        public DateTime Senttime { get; set; }
        public bool Sibling { get; set; }
        public bool Secure { get; set; }
        public bool Error { get; set; }
    }

    /// <summary>
    /// FileSize is a long, so sizes above int's 2,147,483,647 bytes fit.
    /// </summary>
    public class FileMessageEventArgs : EventArgs
    {
        public string MessageId { get; set; }
        public string OtherParty { get; set; }
        public DateTime Senttime { get; set; }
        public string FileName { get; set; }
        public long FileSize { get; set; }
        public string FilePath { get; set; }
        public string AttachmentDescriptor { get; set; }
        public bool Sibling { get; set; }
    }

    /// <summary>
    /// ApplicationBase subscribes to this event and passes From through new Jid(...), together with
    /// the other three fields, to PresenceHandler.
    /// </summary>
    public class PresenceNotificationEventArgs : EventArgs
    {
        public string From { get; set; }
        public string Message { get; set; }
        public int State { get; set; }
        public bool OnPhone { get; set; }
    }

    public class ChatStateNotificationEventArgs : EventArgs
    {
        public string From { get; set; }
        public int State { get; set; }
    }

    public class SubscriptionRequestEventArgs : EventArgs
    {
        public string From { get; set; }
        public string Message { get; set; }
    }

    public class ReadReceiptEventArgs : EventArgs
    {
        public string OtherParty { get; set; }
        public string MessageId { get; set; }
        public DateTime Timestamp { get; set; }
    }

    /// <summary>
    /// Same fields as ReadReceiptEventArgs; the separate type ties it to OnDeliveryReceipt.
    /// </summary>
    public class DeliveryReceiptEventArgs : EventArgs
    {
        public string OtherParty { get; set; }
        public string MessageId { get; set; }
        public DateTime Timestamp { get; set; }
    }

    /// <summary>
    /// ApplicationBase's handler logs these as one warning: Type, Code, Reason, then Error.
    /// </summary>
    public class HealthStatusEventArgs : EventArgs
    {
        public int Code { get; set; }
        public string Error { get; set; }
        public string Reason { get; set; }
        public string Type { get; set; }
    }
}
