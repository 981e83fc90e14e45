/*
 * Turns the service's notifications into the app's message objects and keeps the history in step
 * with what is sent and received. The constructor subscribes every handler to
 * applicationBase.EVENTS. Incoming text, file and subscription notifications each build a message,
 * add it through HistorieHandler.AddMessageAsync and then raise the matching Xmpp* event. Delivery
 * and read receipts find the stored message by id and bare jid and stamp it. An outgoing file
 * waits in AppData.pendingFileMessages under a temporary id.
 * HandleOutgoingFileTransferFinishedAsync then moves it into the history under the service's id,
 * and HandleFileTransferError looks in that pending map before the history.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using log4net;
using TeamSIPHelper;
using XMPPMessenger.Model.AppEvents;
using XMPPMessenger.Tools;
using NotConnectedException = XMPPService.NotConnectedException;

namespace XMPPMessenger.Model
{
    /// <summary>
    /// Turns the service's message notifications into the app's messages: stores them in the
    /// history and raises the Xmpp* events; sends text and files and follows their transfer.
    /// </summary>
    public class ChatHandler
    {
        /// <summary>
        /// One logger for the class, named after the declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ApplicationBase applicationBase;

        /// <summary>
        /// Each instance adds its own handlers, so a second instance on the same ApplicationBase
        /// would handle every notification twice.
        /// </summary>
        public ChatHandler(ApplicationBase applicationBase)
        {
            this.applicationBase = applicationBase;
            applicationBase.EVENTS.OnTextMessage += OnTextMessage;
            applicationBase.EVENTS.OnFileMessage += OnFileMessage;
            applicationBase.EVENTS.OnSubscriptionRequest += OnSubscriptionRequest;
            applicationBase.EVENTS.OnChatStateNotification += OnChatStateNotification;
            // The two receipt lambdas differ only in the read flag: true for a read receipt, false
            // for a delivery receipt.
            applicationBase.EVENTS.OnReadReceipt += (s, e) => SetReceiptAsync(e.MessageId, e.OtherParty, true, e.Timestamp);
            applicationBase.EVENTS.OnDeliveryReceipt += (s, e) => SetReceiptAsync(e.MessageId, e.OtherParty, false, e.Timestamp);
        }

        /// <summary>
        /// Event handlers return void, so this is async void and nothing awaits it.
        /// </summary>
        private async void OnTextMessage(object sender, TextMessageEventArgs e)
        {
            var message = new TextMessage
            {
                MessageId = e.MessageId,
                OtherParty = new Jid(e.OtherParty),
                Text = e.Text,
                Subject = e.Subject,
                SentTime = e.Senttime,
                Secure = e.Secure,
                Sibling = e.Sibling,
                Error = e.Error,
                // A sibling message was sent by the user from another device.
                Direction = e.Sibling ? CommonDefines.Direction.Outgoing : CommonDefines.Direction.Incoming,
                Displayed = e.Sibling
            };
            // The message goes into the history before the event is raised, so listeners that
            // query the history already find it.
            await applicationBase.AppData.HistorieHandler.AddMessageAsync(message);
            applicationBase.EVENTS.RaiseXmppTextMessage(new XmppTextMessageEventArgs { TextMessage = message });
        }

        private async void OnFileMessage(object sender, FileMessageEventArgs e)
        {
            var message = new FileMessage
            {
                MessageId = e.MessageId,
                OtherParty = new Jid(e.OtherParty),
                SentTime = e.Senttime,
                Filename = e.FileName,
                Filesize = e.FileSize,
                Sibling = e.Sibling,
                Type = e.Sibling ? CommonDefines.MessageType.FileTransferSibling : CommonDefines.MessageType.FileTransferRequest,
                Direction = e.Sibling ? CommonDefines.Direction.Outgoing : CommonDefines.Direction.Incoming,
                Displayed = e.Sibling
            };
            // The descriptor is needed later to accept the transfer (AttachmentHandler).
            AttachmentHandler.SaveAttachment(e.MessageId, e.FileName, e.FilePath, e.AttachmentDescriptor);
            await applicationBase.AppData.HistorieHandler.AddMessageAsync(message);

            // A sibling file is one the user sent from another device, so it raises its own event
            // instead of a transfer request.
            if (e.Sibling)
                applicationBase.EVENTS.RaiseXmppFileTransferSibling(new XmppFileTransferSiblingEventArgs { FileMessage = message });
            else
                applicationBase.EVENTS.RaiseXmppFileTransferRequest(new XmppFileTransferRequestEventArgs { FileMessage = message });
        }

        /// <summary>
        /// The check uses the bare jid, so a second request from the same party under another
        /// resource is dropped too.
        /// </summary>
        private async void OnSubscriptionRequest(object sender, SubscriptionRequestEventArgs e)
        {
            var from = new Jid(e.From);
            // One request per party is kept.
            if (await applicationBase.AppData.HistorieHandler.HasSubscriptionRequestAsync(from.Bare))
                return;

            // Only From and Message are taken from the notification, so the id is a fresh Guid and
            // the time is the local time of arrival.
            var message = new SubscriptionRequestMessage
            {
                MessageId = Guid.NewGuid().ToString(),
                OtherParty = from,
                Text = e.Message,
                SentTime = DateTime.Now,
                Direction = CommonDefines.Direction.Incoming
            };
            await applicationBase.AppData.HistorieHandler.AddMessageAsync(message);
            applicationBase.EVENTS.RaiseXmppSubscriptionRequest(new XmppSubscriptionRequestEventArgs { SubscriptionRequestMessage = message });
        }

        private void OnChatStateNotification(object sender, ChatStateNotificationEventArgs e)
        {
            applicationBase.EVENTS.RaiseXmppChatStateNotification(new XmppChatStateNotificationEventArgs { From = new Jid(e.From), State = e.State });
        }

        /// <summary>
        /// Looks the message up by id and bare jid; an unknown id leaves nothing to stamp, and the
        /// call returns quietly.
        /// </summary>
        private async void SetReceiptAsync(string messageId, string otherParty, bool read, DateTime timestamp)
        {
            var message = await applicationBase.AppData.HistorieHandler.GetMessageAsync(messageId, new Jid(otherParty).Bare);
            message?.SetReceipt(read, timestamp);
        }

        /// <summary>
        /// Sends the text and keeps it in the history; null when not connected or not sent.
        /// </summary>
        public async Task<TextMessage> SendMessageAsync(Jid recipient, string text, string subject, bool secure)
        {
            // A null recipient returns null without calling the service.
            if (recipient == null)
                return null;
            try
            {
                // Item1 is the success flag, Item2 the message id and Item3 the sent time; a
                // failed send is still stored, with Error set.
                var result = await applicationBase.XMPP.SendTextMessageAsync(recipient.Bare, text, subject, secure);
                var message = new TextMessage
                {
                    MessageId = result.Item2,
                    OtherParty = recipient,
                    Text = text,
                    Subject = subject,
                    SentTime = result.Item3,
                    Secure = secure,
                    Error = !result.Item1,
                    Direction = CommonDefines.Direction.Outgoing,
                    Displayed = true
                };
                await applicationBase.AppData.HistorieHandler.AddMessageAsync(message);
                return message;
            }
            catch (NotConnectedException)
            {
                log.Warn("Not connected, message not sent");
                // Only a NotConnectedException yields null; other exceptions pass to the caller.
                return null;
            }
        }

        /// <summary>
        /// The outgoing file, shown while it is sent; kept under its temporary id until the
        /// service gives it a message id.
        /// </summary>
        public Task<FileMessage> HandleFileTransferAsync(Jid recipient, string filename, string path, long filesize, string temporaryId, DateTime senttime)
        {
            // FilenameOnDisk keeps only the name part of the path, so "C:\tmp\a.png" gives
            // "a.png".
            var message = new FileMessage
            {
                MessageId = temporaryId,
                OtherParty = recipient,
                Filename = filename,
                FilenameOnDisk = Path.GetFileName(path),
                Filesize = filesize,
                SentTime = senttime,
                Type = CommonDefines.MessageType.FileTransfer,
                Direction = CommonDefines.Direction.Outgoing,
                Displayed = true
            };
            // The indexer replaces any earlier entry under the same temporary id.
            applicationBase.AppData.pendingFileMessages[temporaryId] = message;
            return Task.FromResult(message);
        }

        public async Task HandleOutgoingFileTransferFinishedAsync(string messageId, string temporaryId)
        {
            // An unknown temporary id does nothing, so a second finish call for the same transfer
            // is ignored.
            if (!applicationBase.AppData.pendingFileMessages.TryGetValue(temporaryId, out FileMessage message))
                return;
            applicationBase.AppData.pendingFileMessages.Remove(temporaryId);
            // The real id is set before the history add, so later lookups by the service's id find
            // the message.
            message.MessageId = messageId;
            message.Type = CommonDefines.MessageType.File;
            await applicationBase.AppData.HistorieHandler.AddMessageAsync(message);
            await applicationBase.XMPP.StoreMessageSecureAsync(message.OtherParty.Bare, message);
        }

        /// <summary>
        /// The id is a message id (incoming) or a temporary id (outgoing).
        /// </summary>
        public async void HandleFileTransferError(string id)
        {
            FileMessage message;
            // An outgoing transfer is still pending under its temporary id; otherwise the id is
            // looked up in the history.
            if (!applicationBase.AppData.pendingFileMessages.TryGetValue(id, out message))
                message = await applicationBase.AppData.HistorieHandler.GetMessageAsync(id) as FileMessage;
            if (message == null)
                return;
            message.Type = CommonDefines.MessageType.FileTransferError;
            message.Error = true;
        }

        public async Task HandleIncomingFileTransferFinishedAsync(string messageId, string temporaryFilePath, string originalFileName, bool sibling)
        {
            // A missing or non-file message returns before the temporary file is moved.
            var message = await applicationBase.AppData.HistorieHandler.GetMessageAsync(messageId) as FileMessage;
            if (message == null)
                return;

            // The file is moved from the temporary folder into the attachments folder.
            string folder = sibling ? Constants.SentAttachmentsPath : Constants.AttachmentsPath;
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(folder);
            string filenameOnDisk = Utils.SanitiseFileName(originalFileName);
            // On a name clash a 32-digit hex Guid and an underscore are prefixed, so "report.pdf"
            // becomes "<guid>_report.pdf".
            if (File.Exists(Path.Combine(folder, filenameOnDisk)))
                filenameOnDisk = Guid.NewGuid().ToString("N") + "_" + filenameOnDisk;
            File.Move(temporaryFilePath, Path.Combine(folder, filenameOnDisk));

            message.Filename = originalFileName;
            message.FilenameOnDisk = filenameOnDisk;
            message.Type = CommonDefines.MessageType.File;
            // Filename, FilenameOnDisk and Type are set first so the stored copy carries them.
            await applicationBase.XMPP.StoreMessageSecureAsync(message.OtherParty.Bare, message);
        }

        public async void UpdateFileTransferMessageState(string messageId, CommonDefines.MessageType type)
        {
            var message = await applicationBase.AppData.HistorieHandler.GetMessageAsync(messageId);
            // An unknown message id is ignored.
            if (message != null)
                message.Type = type;
        }
    }
}
