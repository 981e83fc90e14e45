/*
 * Forwards messenger operations to a separate XMPP process as JSON messages over a named pipe.
 * Most public methods build one JsonMessage subtype, serialize it and send it through
 * IPC.XmppNamedPipeClient.Instance(). Query methods then turn the string reply into model objects,
 * either with JsonConvert directly or through JsonMessage.Deserialize and a cast to the expected
 * result type. Many methods first read applicationBase.AppData.XmppConnected and throw
 * NotConnectedException before anything is sent, while errors inside the send blocks are logged
 * and become null, false or empty results. Read receipts refused while disconnected are queued and
 * sent when the XmppConnected event fires, and file transfer outcomes go to ChatHandler instead of
 * being returned.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JsonIpc;
using JsonIpc.PhoneMessages;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NamedPipeServiceLibrary;
using TeamSIPHelper;
using XMPPMessenger.Model;
using XMPPMessenger.Model.DTO;
using XMPPMessenger.Tools;
using Constants = XMPPMessenger.Tools.Constants;
using NotConnectedException = XMPPService.NotConnectedException;

namespace XMPPMessenger {
	/// <summary>
	/// Keeps no connection state of its own: every guarded call reads
	/// applicationBase.AppData.XmppConnected at the moment it runs. The only mutable field is the
	/// queue of read receipts waiting for a connection.
	/// </summary>
	public class JsonIpcInterface {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Supplies the connection flag and the XmppConnected event, plus the collaborators this
        /// class hands work to: ChatHandler for file transfer outcomes, RosterManager after
        /// accepting a subscription, and ConnectionManager for the attachment server.
        /// </summary>
        private readonly ApplicationBase applicationBase;
        /// <summary>
        /// Item1 is the recipient and Item2 the message id. Entries are added only by
        /// SendReadReceiptAsync while disconnected and removed only by OnXmppConnected. The same
        /// pair can be queued twice and is then sent twice.
        /// </summary>
        private List<Tuple<string, string>> pendingReadReceipts = new List<Tuple<string, string>>();



        /// <summary>
        /// The handler is attached before the pipe client connects, so a connection event raised
        /// from then on triggers the receipt flush. Instance() is also the client that every method
        /// below sends through.
        /// </summary>
        public JsonIpcInterface(ApplicationBase applicationBase) {
            this.applicationBase = applicationBase;
            this.applicationBase.EVENTS.XmppConnected += OnXmppConnected;
            JsonIpcInterface.log.Debug("IPC-Connect XMPPSecureLib");
            IPC.XmppNamedPipeClient.Instance().Connect(applicationBase);
        }

        /// <summary>
        /// Flushes receipts queued while disconnected, one at a time and in the order queued. The
        /// list is copied and cleared before the loop, and InternalSendReadReceiptAsync swallows its own
        /// errors, so a receipt whose send fails is logged and dropped, not queued again.
        /// </summary>
        private async void OnXmppConnected(object sender, EventArgs e) {
            List<Tuple<string, string>> pending = new List<Tuple<string, string>>(this.pendingReadReceipts);
            this.pendingReadReceipts.Clear();
            foreach (Tuple<string, string> t in pending) {
                await this.InternalSendReadReceiptAsync(t.Item1, t.Item2);
            }
        }

        #region JsonIpc

        /// <summary>
        /// No XmppConnected check, so this is sent even while the flag is false. The reply is
        /// discarded and errors are only logged, so a completed task says nothing about whether the
        /// connect request succeeded.
        /// </summary>
        public async Task ConnectAsync(string server, string username, string password, int port, string workingFolder) {
            JsonIpcInterface.log.Debug("ConnectAsync");
            try {
                JsonMessage jsonMessage = new JsonMessage_Connect {
                    Server = server,
                    Username = username,
                    Password = password,
                    Port = port,
                    WorkingFolder = workingFolder
                };
                var message = jsonMessage.Serialize();
                await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
            } catch (Exception ex) {
                // Pipe and serialization failures are logged with an empty message text and
                // swallowed, so the returned task completes normally. The same catch-and-log
                // pattern follows each send in this class.
                JsonIpcInterface.log.Error("", ex);
            }
        }

        /// <summary>
        /// Like ConnectAsync, this is sent without a connection check and its reply is ignored;
        /// only the working folder travels with the request.
        /// </summary>
        public async Task InitStoreAsync(string workingFolder) {
            JsonIpcInterface.log.Debug("InitStoreAsync");
            try {
                JsonMessage jsonMessage = new JsonMessage_InitStore {
                    WorkingFolder = workingFolder,
                };
                var message = jsonMessage.Serialize();
                await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }
        }

        /// <summary>
        /// The four window geometry keys are dropped before any logging or sending. The comparison
        /// is exact and case-sensitive, so "windowWidth" is skipped but "WindowWidth" would still
        /// be sent.
        /// </summary>
        public async Task SetSettingAsync(string key, object value) {
            //filter out values which will not be set from the main process but locally
            if (key == "windowWidth" || key == "windowHeight" || key == "windowLeft" || key == "windowTop") {
                return;
            }

            // Convert.ToString renders a null value as an empty string, so a null setting is
            // logged as "key = ".
            JsonIpcInterface.log.Debug("SetSetting: " + key + " = " + Convert.ToString(value));
            try {
                // Unlike SetSettingsAsync, the value goes into the message as an object and is
                // left to JsonMessage serialization instead of being turned into a string here.
                JsonMessage jsonMessage = new JsonMessage_Setting {
                    Key = key,
                    Value = value
                };
                var message = jsonMessage.Serialize();
                await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }
        }

        /// <summary>
        /// Packs all pairs into one request. The settings JSON is built before the try block, so a
        /// null list throws straight to the caller. The window-key filter of SetSettingAsync is not
        /// applied here.
        /// </summary>
        public async Task SetSettingsAsync(List<Tuple<string, object>> settings) {
            JsonIpcInterface.log.Debug("SetSettingsAsync");

            //{
            //    "Settings": [
            //        { "Key": "", "Value": "" },
            //        { "Key": "", "Value": "" }
            //    ]
            //}
            JObject ob = new JObject();
            // Each tuple becomes an object with Key and Value, and the value is stringified first.
            // A pair ("fontSize", 12) is sent as {"Key":"fontSize","Value":"12"}, and a null value
            // becomes an empty string.
            var array = new JArray();
            foreach (var s in settings) {
                JObject set2 = new JObject();
                set2["Key"] = s.Item1;
                set2["Value"] = Convert.ToString(s.Item2);
                array.Add(set2);
            }

            // Formatting.None makes the inner document compact, e.g.
            // {"Settings":[{"Key":"a","Value":"1"}]}. This whole string becomes the Value of the
            // outer message, so the payload is JSON text nested inside JSON.
            ob["Settings"] = array;
            try {
                JsonMessage jsonMessage = new JsonMessage_Settings {
                    Value = ob.ToString(Formatting.None)
                };
                var message = jsonMessage.Serialize();
                await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }
        }

        /// <summary>
        /// The reply is bare DeviceInfos JSON read with JsonConvert, not a JsonMessage envelope.
        /// Null is returned for a blank reply, for a reply of JSON null, or after any failure. No
        /// connection check is made.
        /// </summary>
        public async Task<DeviceInfos> ReadOwnDeviceListAsync() {
            JsonIpcInterface.log.Debug("ReadOwnDeviceListAsync");
            try {
                JsonMessage jsonMessage = new JsonMessage_ReadOwnDeviceList();
                var message = jsonMessage.Serialize();
                var result = await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                if (!string.IsNullOrWhiteSpace(result)) {
                    return JsonConvert.DeserializeObject<DeviceInfos>(result);
                } else {
                    JsonIpcInterface.log.Error("Result of JsonMessage_ReadOwnDeviceList is null");
                }
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }

            return null;
        }

        /// <summary>
        /// The null check sits outside the try block, so ArgumentNullException reaches the caller,
        /// while pipe and parse errors do not. Only user.Bare is sent, and the reply is handled as
        /// in ReadOwnDeviceListAsync.
        /// </summary>
        public async Task<DeviceInfos> ReadDeviceListAsync(Jid user) {
            JsonIpcInterface.log.Debug("ReadDeviceListAsync");
            if (user == null) {
                throw new ArgumentNullException(nameof(user));
            }

            try {
                JsonMessage jsonMessage = new JsonMessage_ReadDeviceList {
                    User = user.Bare
                };
                var message = jsonMessage.Serialize();
                var result = await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                if (!string.IsNullOrWhiteSpace(result)) {
                    return JsonConvert.DeserializeObject<DeviceInfos>(result);
                } else {
                    JsonIpcInterface.log.Error("Result of JsonMessage_ReadDeviceList is null");
                }
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }

            return null;
        }

        /// <summary>
        /// The connection check throws before the try block, so NotConnectedException propagates.
        /// Once sending starts, failures are only logged and the reply is ignored.
        /// </summary>
        public async Task RemoveDeviceAsync(string deviceId) {
            JsonIpcInterface.log.Debug("RemoveDeviceAsync");
            if (applicationBase.AppData.XmppConnected == false) {
                JsonIpcInterface.log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }

            try {
                JsonMessage jsonMessage = new JsonMessage_RemoveDevice {
                    DeviceId = deviceId
                };
                var message = jsonMessage.Serialize();
                await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }
        }

        /// <summary>
        /// Guarded the same way as RemoveDeviceAsync. The request carries no parameters, and its
        /// reply is ignored.
        /// </summary>
        public async Task RescanAndRepairEncryptionAsync() {
            JsonIpcInterface.log.Debug("RescanAndRepairEncryptionAsync");
            if (applicationBase.AppData.XmppConnected == false) {
                JsonIpcInterface.log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }

            try {
                JsonMessage jsonMessage = new JsonMessage_RescanAndRepairEncryption();
                var message = jsonMessage.Serialize();
                await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }
        }

        /// <summary>
        /// The connection check runs before the null check. With XMPP down, a null user therefore
        /// raises NotConnectedException, not ArgumentNullException.
        /// </summary>
        public async Task ReKeyDeviceAsync(Jid user, string deviceId) {
            JsonIpcInterface.log.Debug("ReKeyDeviceAsync");
            if (applicationBase.AppData.XmppConnected == false) {
                JsonIpcInterface.log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            if (user == null) {
                throw new ArgumentNullException(nameof(user));
            }

            try {
                JsonMessage jsonMessage = new JsonMessage_ReKeyDevice {
                    User = user.Bare,
                    DeviceId = deviceId
                };
                var message = jsonMessage.Serialize();
                await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }
        }

        /// <summary>
        /// Exit, Disconnect and Reconnect carry no fields, skip the connection check and ignore the
        /// reply. A failed send leaves the caller with a normally completed task.
        /// </summary>
        public async Task ExitAsync() {
            JsonIpcInterface.log.Debug("ExitAsync");
            try {
                JsonMessage jsonMessage = new JsonMessage_Exit();
                var message = jsonMessage.Serialize();
                await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }
        }

        public async Task DisconnectAsync() {
            JsonIpcInterface.log.Debug("DisconnectAsync");
            try {
                JsonMessage jsonMessage = new JsonMessage_Disconnect();
                var message = jsonMessage.Serialize();
                await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }
        }

        /// <summary>
        /// Sent whatever XmppConnected currently says, since no flag is read here.
        /// </summary>
        public async Task ReconnectAsync() {
            JsonIpcInterface.log.Debug("ReconnectAsync");
            try {
                JsonMessage jsonMessage = new JsonMessage_Reconnect();
                var message = jsonMessage.Serialize();
                await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }
        }

        /// <summary>
        /// Returns (success, messageId, sent time). The analytics event is recorded before sending,
        /// so it counts attempts, including ones that later fail.
        /// </summary>
        public async Task<Tuple<bool, string, DateTime>> SendTextMessageAsync(string recipient, string text, string subject, bool secure) {
            JsonIpcInterface.log.Debug("SendTextMessageAsync");
            if (applicationBase.AppData.XmppConnected == false) {
                JsonIpcInterface.log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }

            Analytics.TrackEvent("SentTextmessage");
            string messageId = string.Empty;
            DateTime senttime = DateTime.Now;
            // These defaults decide what a caller sees when nothing useful comes back. A blank
            // reply leaves (true, "", local time of the call), while an exception in the send
            // yields false with the empty id and that same time.
            bool retVal = true;

            try {
                JsonMessage jsonMessage = new JsonMessage_SendTextMessage {
                    Recipient = recipient,
                    Text = text,
                    Subject = subject,
                    Secure = secure
                };
                var message = jsonMessage.Serialize();
                var result = await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                if (!string.IsNullOrWhiteSpace(result)) {
                    // A reply of another message type makes the cast throw InvalidCastException,
                    // which the catch turns into failure. A null from Deserialize keeps the
                    // defaults.
                    JsonMessage_SendTextMessage_Result sendTextmessageResult = (JsonMessage_SendTextMessage_Result)JsonMessage.Deserialize(result);
                    if (sendTextmessageResult != null) {
                        retVal = sendTextmessageResult.RetVal;
                        senttime = sendTextmessageResult.Senttime;
                        messageId = sendTextmessageResult.MessageId;
                    }
                } else {
                    JsonIpcInterface.log.Error("Result of JsonMessage_SendTextMessage is null");
                }
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
                retVal = false;
            }

            return new Tuple<bool, string, DateTime>(retVal, messageId, senttime);
        }

        /// <summary>
        /// State, message text, source and validUntil are forwarded unchanged, without range
        /// checks, and the reply is ignored.
        /// </summary>
        public async Task SetPEPStatusAsync(int state, string messageText, int source, long validUntil) {
            JsonIpcInterface.log.Debug("SetPEPStatusAsync");
            if (applicationBase.AppData.XmppConnected == false) {
                JsonIpcInterface.log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }

            try {
                JsonMessage jsonMessage = new JsonMessage_SetPEPStatus {
                    State = state,
                    Message = messageText,
                    Source = source,
                    ValidUntil = validUntil
                };
                var message = jsonMessage.Serialize();
                await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }
        }

        public async Task SetChatStateAsync(int state) {
            JsonIpcInterface.log.Debug("SetChatStateAsync");
            if (applicationBase.AppData.XmppConnected == false) {
                JsonIpcInterface.log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
        }

        /// <summary>
        /// No connection check here. The outcome is not returned but reported to ChatHandler, keyed
        /// by messageId in both the error and the success case.
        /// </summary>
        public async Task AcceptFileTransferAsync(string messageId, string attachmentDescriptor, bool sibling) {
            JsonIpcInterface.log.Debug("AcceptFileTransferAsync");

            string temporaryFilePath = string.Empty;
            string originalFileName = string.Empty;
            // Failure is the default, so a blank reply or a null result counts as an error. This
            // is the reverse of SendTextMessageAsync, where a blank reply counts as success.
            bool error = true;
            try {
                // Besides the message id, attachment descriptor and sibling flag, the request
                // carries the product name and the local roaming and temporary paths with every
                // call.
                JsonMessage jsonMessage = new JsonMessage_AcceptFileTransfer {
                    MessageId = messageId,
                    AttachmentDescriptor = attachmentDescriptor,
                    Sibling = sibling,
                    Productname = Utils.WhitelabelProductname,
                    RoamingPath = Constants.AppDataRoamingPath,
                    TemporaryPath = Constants.TemporaryPath
                };
                var message = jsonMessage.Serialize();
                var result = await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                if (!string.IsNullOrWhiteSpace(result)) {
                    JsonMessage_AcceptFileTransfer_Result acceptFileTransferResult = (JsonMessage_AcceptFileTransfer_Result)JsonMessage.Deserialize(result);
                    if (acceptFileTransferResult != null) {
                        error = acceptFileTransferResult.Error;
                        temporaryFilePath = acceptFileTransferResult.TemporaryFilePath;
                        originalFileName = acceptFileTransferResult.OriginalFileName;
                    }
                } else {
                    JsonIpcInterface.log.Error("Result of JsonMessage_AcceptFileTransfer is null");
                }
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
                error = true;
            }

            // The ChatHandler calls sit outside the try block, so exceptions they raise propagate
            // to the caller. For example, Error false with a TemporaryFilePath set leads to
            // HandleIncomingFileTransferFinishedAsync with that path, the original name and the
            // sibling flag.
            if (error) {
                applicationBase.ChatHandler.HandleFileTransferError(messageId);
            } else {
                await applicationBase.ChatHandler.HandleIncomingFileTransferFinishedAsync(messageId, temporaryFilePath, originalFileName, sibling);
            }
        }

        /// <summary>
        /// Guarded by the connection check. fileInfo is first touched inside the try block, so a
        /// null fileInfo is logged and reported through HandleFileTransferError instead of being
        /// thrown.
        /// </summary>
        public async Task SendFileMessageAsync(string recipient, System.IO.FileInfo fileInfo, string temporaryId) {
            JsonIpcInterface.log.Debug("SendFileMessageAsync");
            if (applicationBase.AppData.XmppConnected == false) {
                JsonIpcInterface.log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }

            Analytics.TrackEvent("SentFilemessage");
            string messageId = string.Empty;
            DateTime senttime = DateTime.Now;
            // As in AcceptFileTransferAsync, error starts true, so a blank reply is handled as a
            // failed transfer.
            bool error = true;

            try {
                // The attachment server is read from ConnectionManager each time a file is sent.
                // It goes along with the file name, full path and the same product name and paths
                // as in AcceptFileTransferAsync.
                JsonMessage jsonMessage = new JsonMessage_SendFileMessage {
                    Recipient = recipient,
                    Name = fileInfo.Name,
                    Fullname = fileInfo.FullName,
                    Productname = Utils.WhitelabelProductname,
                    RoamingPath = Constants.AppDataRoamingPath,
                    TemporaryPath = Constants.TemporaryPath,
                    AttachmentServer = this.applicationBase.ConnectionManager.AttachmentServer
                };
                var message = jsonMessage.Serialize();
                var result = await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                if (!string.IsNullOrWhiteSpace(result)) {
                    JsonMessage_SendFileMessage_Result sendFileMessageResult = (JsonMessage_SendFileMessage_Result)JsonMessage.Deserialize(result);
                    if (sendFileMessageResult != null) {
                        error = sendFileMessageResult.Error;
                        messageId = sendFileMessageResult.MessageId;
                        senttime = sendFileMessageResult.Senttime;
                    }
                } else {
                    JsonIpcInterface.log.Error("Result of JsonMessage_SendFileMessage is null");
                }
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
                error = true;
            }

            // Errors are reported under temporaryId because messageId is only filled from a
            // successful reply. The success path passes both ids to
            // HandleOutgoingFileTransferFinishedAsync.
            if (error) {
                applicationBase.ChatHandler.HandleFileTransferError(temporaryId);
            } else {
                await applicationBase.ChatHandler.HandleOutgoingFileTransferFinishedAsync(messageId, temporaryId);
            }
        }

        /// <summary>
        /// Returns null, not an empty list, on a blank reply or failure. A reply of [] yields an
        /// empty list, so callers can tell an empty roster from a failed call.
        /// </summary>
        public async Task<List<string>> GetRosterAsync() {
            JsonIpcInterface.log.Debug("GetRosterAsync");
            try {
                JsonMessage jsonMessage = new JsonMessage_GetRoster();
                var message = jsonMessage.Serialize();
                var result = await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                if (!string.IsNullOrWhiteSpace(result)) {
                    return JsonConvert.DeserializeObject<List<string>>(result);
                } else {
                    JsonIpcInterface.log.Error("Result of JsonMessage_GetRoster is null");
                }
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }

            return null;
        }

        /// <summary>
        /// A null jid returns quietly with only a warning, whereas a missing connection throws. The
        /// null check comes first, so null wins when both apply.
        /// </summary>
        public async Task AckSubscriptionRequestAsync(Jid jid, bool ack) {
            JsonIpcInterface.log.Debug("AckSubscriptionRequestAsync: " + jid?.Bare);
            if (jid == null) {
                JsonIpcInterface.log.Warn("Jid == null");
                return;
            }

            if (true == this.applicationBase.AppData.XmppConnected) {
                try {
                    JsonMessage jsonMessage = new JsonMessage_AckSubscriptionRequest {
                        Jid = jid.Bare,
                        Ack = ack
                    };
                    var message = jsonMessage.Serialize();
                    await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                } catch (Exception ex) {
                    JsonIpcInterface.log.Error("", ex);
                }
                // This runs after the try/catch, so a send that failed and was only logged still
                // leads to SubscribeAsync. Exceptions from SubscribeAsync reach the caller.
                if (ack == true) {
                    // try to automatically set subscribe-state to 'both'
                    await applicationBase.RosterManager.SubscribeAsync(jid, string.Empty);
                }
            } else {
                JsonIpcInterface.log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
        }

        /// <summary>
        /// Same shape as the other roster methods: a null jid returns, a missing connection throws,
        /// send errors are logged and the reply is ignored. Only jid.Bare and the name are sent.
        /// </summary>
        public async Task SubscribeToRosterAsync(Jid jid, string name) {
            JsonIpcInterface.log.Debug("SubscribeToRosterAsync: " + jid?.Bare);
            if (jid == null) {
                JsonIpcInterface.log.Warn("Jid == null");
                return;
            }

            if (true == applicationBase.AppData.XmppConnected) {
                try {
                    JsonIpcInterface.log.Debug("Subscribe: " + jid.Bare);
                    JsonMessage jsonMessage = new JsonMessage_SubscribeToRoster {
                        Jid = jid.Bare,
                        Name = name
                    };
                    var message = jsonMessage.Serialize();
                    await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                } catch (Exception ex) {
                    JsonIpcInterface.log.Error("", ex);
                }
            } else {
                JsonIpcInterface.log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
        }

        /// <summary>
        /// messageText travels with the unsubscribe request and is passed through unchecked.
        /// </summary>
        public async Task UnsubscribeFromRosterAsync(Jid jid, string messageText) {
            JsonIpcInterface.log.Debug("UnsubscribeFromRosterAsync: " + jid?.Bare);
            if (jid == null) {
                JsonIpcInterface.log.Warn("Jid == null");
                return;
            }

            if (true == applicationBase.AppData.XmppConnected) {
                try {
                    JsonMessage jsonMessage = new JsonMessage_UnsubscribeFromRoster {
                        Jid = jid.Bare,
                        Message = messageText
                    };
                    var message = jsonMessage.Serialize();
                    await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                } catch (Exception ex) {
                    JsonIpcInterface.log.Error("", ex);
                }
            } else {
                JsonIpcInterface.log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
        }

        /// <summary>
        /// This method does not check whether the jid is already in the roster; it just sends
        /// jid.Bare and the name.
        /// </summary>
        public async Task AddToRosterAsync(Jid jid, string name) {
            JsonIpcInterface.log.Debug("AddToRosterAsync: " + jid?.Bare);
            if (jid == null) {
                JsonIpcInterface.log.Warn("Jid == null");
                return;
            }

            if (true == applicationBase.AppData.XmppConnected) {
                try {
                    JsonMessage jsonMessage = new JsonMessage_AddToRoster {
                        Jid = jid.Bare,
                        Name = name
                    };
                    var message = jsonMessage.Serialize();
                    await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                } catch (Exception ex) {
                    JsonIpcInterface.log.Error("", ex);
                }
            } else {
                JsonIpcInterface.log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
        }

        /// <summary>
        /// Only jid.Bare identifies the entry to remove. The checks are the same as in the other
        /// roster methods.
        /// </summary>
        public async Task RemoveFromRosterAsync(Jid jid) {
            JsonIpcInterface.log.Debug("RemoveFromRosterAsync: " + jid?.Bare);
            if (jid == null) {
                JsonIpcInterface.log.Warn("Jid == null");
                return;
            }

            if (true == applicationBase.AppData.XmppConnected) {
                try {
                    JsonMessage jsonMessage = new JsonMessage_RemoveFromRoster {
                        Jid = jid.Bare
                    };
                    var message = jsonMessage.Serialize();
                    await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                } catch (Exception ex) {
                    JsonIpcInterface.log.Error("", ex);
                }
            } else {
                JsonIpcInterface.log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
        }

        /// <summary>
        /// Same checks and error handling as UnsubscribeFromRosterAsync; the two differ only in the
        /// message type sent.
        /// </summary>
        public async Task CancelSubscriptionAsync(Jid jid, string messageText) {
            JsonIpcInterface.log.Debug("CancelSubscriptionAsync: " + jid?.Bare);

            if (jid == null) {
                JsonIpcInterface.log.Warn("Jid == null");
                return;
            }

            if (true == applicationBase.AppData.XmppConnected) {
                try {
                    JsonMessage jsonMessage = new JsonMessage_CancelSubscription {
                        Jid = jid.Bare,
                        Message = messageText
                    };
                    var message = jsonMessage.Serialize();
                    await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                } catch (Exception ex) {
                    JsonIpcInterface.log.Error("", ex);
                }
            } else {
                JsonIpcInterface.log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
        }

        /// <summary>
        /// Four outcomes: a null jid returns null, a missing connection throws, a blank reply
        /// returns a placeholder item for jid.Bare, and any exception returns null. A null result
        /// therefore means bad input or failure, never a blank reply.
        /// </summary>
        public async Task<RosterItem> GetRosterItemAsync(Jid jid) {
            JsonIpcInterface.log.Debug("GetRosterItemAsync: " + jid?.Bare);

            if (jid == null) {
                JsonIpcInterface.log.Warn("Jid == null");
                return null;
            }

            if (true == applicationBase.AppData.XmppConnected) {
                try {
                    JsonMessage jsonMessage = new JsonMessage_GetRosterItem {
                        Jid = jid.Bare
                    };
                    var message = jsonMessage.Serialize();
                    var result = await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                    if (!string.IsNullOrWhiteSpace(result)) {
                        RosterItemJSON rosterItemJson = JsonConvert.DeserializeObject<RosterItemJSON>(result);
                        return new RosterItem(rosterItemJson);
                    } else {
                        JsonIpcInterface.log.Error("Result of JsonMessage_GetRosterItem is null");
                        return new RosterItem(jid.Bare, string.Empty, 0, false);
                    }
                } catch (Exception ex) {
                    JsonIpcInterface.log.Error("", ex);
                    return null;
                }
            } else {
                JsonIpcInterface.log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
        }

        /// <summary>
        /// A receipt refused for lack of connection is queued before the exception is thrown. The
        /// caller sees NotConnectedException, yet the receipt still goes out later. Example: two
        /// calls while offline queue (a, m1) and (b, m2), and on XmppConnected they are sent in
        /// that order.
        /// </summary>
        public async Task SendReadReceiptAsync(string recipient, string messageId) {
            JsonIpcInterface.log.Debug("SendReadReceiptAsync");
            if (applicationBase.AppData.XmppConnected == false) {
                this.pendingReadReceipts.Add(new Tuple<string, string>(recipient, messageId));
                JsonIpcInterface.log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }

            await this.InternalSendReadReceiptAsync(recipient, messageId);
        }

        /// <summary>
        /// Used both for immediate sends and for the flush in OnXmppConnected. It does not read
        /// XmppConnected itself.
        /// </summary>
        private async Task InternalSendReadReceiptAsync(string recipient, string messageId) {
            try {
                JsonMessage jsonMessage = new JsonMessage_SendReadReceipt {
                    Recipient = recipient,
                    MessageId = messageId
                };
                var message = jsonMessage.Serialize();
                await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }
        }

        /// <summary>
        /// Unlike read receipts, a delivery receipt refused while disconnected is not queued; it is
        /// lost once the exception is thrown.
        /// </summary>
        public async Task SendDeliveryReceiptAsync(string recipient, string messageId) {
            JsonIpcInterface.log.Debug("SendDeliveryReceiptAsync");
            if (applicationBase.AppData.XmppConnected == false) {
                JsonIpcInterface.log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }

            try {
                JsonMessage jsonMessage = new JsonMessage_SendDeliveryReceipt {
                    Recipient = recipient,
                    MessageId = messageId
                };
                var message = jsonMessage.Serialize();
                await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }
        }

        /// <summary>
        /// ChatStore is built and serialized before the try block, so serialization errors reach
        /// the caller. withoutMessages is handed to ChatStore, and OtherParty is sent next to the
        /// serialized chat. No connection check is made.
        /// </summary>
        public async Task StoreChatSecureAsync(Chat chat, bool withoutMessages) {
            JsonIpcInterface.log.Debug("StoreChatSecureAsync");
            ChatStore chatStore = new ChatStore(chat, withoutMessages);
            string serializedChat = JsonConvert.SerializeObject(chatStore);

            try {
                JsonMessage jsonMessage = new JsonMessage_StoreChatSecure {
                    Chat = serializedChat,
                    OtherParty = chatStore.OtherParty
                };
                var message = jsonMessage.Serialize();
                await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }
        }

        /// <summary>
        /// A message without an id is skipped silently and nothing is stored. A null msg throws
        /// NullReferenceException to the caller, because it is dereferenced before the try block.
        /// </summary>
        public async Task StoreMessageSecureAsync(string chatName, Message msg) {
            JsonIpcInterface.log.Debug("StoreMessageSecureAsync");
            if (msg.MessageId == null) {
                return;
            }

            string messageStore = JsonConvert.SerializeObject(new MessageStore(msg));

            try {
                JsonMessage jsonMessage = new JsonMessage_StoreMessageSecure {
                    ChatName = chatName,
                    Message = messageStore,
                    MessageId = msg.MessageId
                };
                var message = jsonMessage.Serialize();
                await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }
        }

        /// <summary>
        /// The entry is addressed by OtherParty.Bare plus MessageId. A null OtherParty fails inside
        /// the try block and is only logged.
        /// </summary>
        public async Task DeleteMessageAsync(Message msg) {
            JsonIpcInterface.log.Debug("DeleteMessageAsync");
            if (msg.MessageId == null) {
                return;
            }

            try {
                JsonMessage jsonMessage = new JsonMessage_DeleteMessage {
                    OtherParty = msg.OtherParty.Bare,
                    MessageId = msg.MessageId
                };
                var message = jsonMessage.Serialize();
                await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }
        }

        /// <summary>
        /// The reply is a JSON array of strings, each of which is itself a serialized ChatStore, so
        /// every chat is parsed twice. The resulting chats are keyed by OtherParty.
        /// </summary>
        public async Task<Dictionary<string, Chat>> LoadChatsSecureAsync() {
            JsonIpcInterface.log.Debug("--> LoadChatsSecureAsync");
            Dictionary<string, Chat> chats = new Dictionary<string, Chat>();
            try {
                JsonMessage jsonMessage = new JsonMessage_LoadChatsSecure();
                var message = jsonMessage.Serialize();
                var result = await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                if (!string.IsNullOrWhiteSpace(result)) {
                    List<string> chatList = JsonConvert.DeserializeObject<List<string>>(result);
                    if (chatList != null) {
                        foreach (string jsonChat in chatList) {
                            ChatStore chatStore = JsonConvert.DeserializeObject<ChatStore>(jsonChat);
                            // Dictionary.Add throws on a repeated OtherParty, and the catch ends
                            // the loop, so only the chats read before that point are returned. For
                            // example, entries for a, b, a give a dictionary with a and b, and any
                            // entries after the repeat are dropped too.
                            chats.Add(chatStore.OtherParty, new Chat(chatStore));
                        }
                    }
                } else {
                    JsonIpcInterface.log.Error("Result of JsonMessage_LoadChatsSecure is null");
                }
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }

            JsonIpcInterface.log.Debug("<-- LoadChatsSecureAsync");
            return chats;
        }

        /// <summary>
        /// The reply is one serialized ChatStore, not a list. Null comes back for a blank reply or
        /// any failure. The closing debug line is logged only on those paths, because success
        /// returns from inside the try block.
        /// </summary>
        public async Task<Chat> LoadChatSecureAsync(string otherParty) {
            JsonIpcInterface.log.Debug("--> LoadChatSecureAsync");
            try {
                JsonMessage jsonMessage = new JsonMessage_LoadChatSecure() {
                    OtherParty = otherParty
                };
                var message = jsonMessage.Serialize();
                var result = await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                if (!string.IsNullOrWhiteSpace(result)) {
                    return new Chat(JsonConvert.DeserializeObject<ChatStore>(result));
                } else {
                    JsonIpcInterface.log.Error("Result of JsonMessage_LoadChatSecure is null");
                }
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }


            JsonIpcInterface.log.Debug("<-- LoadChatSecureAsync");
            return null;
        }

        /// <summary>
        /// Starts from an empty list, so a blank reply or a failure gives an empty list. A reply of
        /// JSON null replaces it, though, and that null is returned after being logged.
        /// </summary>
        public async Task<List<string>> GetPendingSubscriptionRequestsAsync() {
            JsonIpcInterface.log.Debug("GetPendingSubscriptionRequestsAsync");
            List<string> subscriptionRequestList = new List<string>();
            try {
                JsonMessage jsonMessage = new JsonMessage_GetPendingSubscriptionRequests();
                var message = jsonMessage.Serialize();
                var result = await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                if (!string.IsNullOrWhiteSpace(result)) {
                    subscriptionRequestList = JsonConvert.DeserializeObject<List<string>>(result);
                    if (subscriptionRequestList == null) {
                        log.Error("subscriptionRequestList is null");
                    }
                } else {
                    log.Error("Result of JsonMessage_GetPendingSubscriptionRequests is null");
                }
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }

            return subscriptionRequestList;
        }

        /// <summary>
        /// Checks run in order: connection first, then a null user, and both throw to the caller.
        /// After that, false covers no context, a blank reply, a reply of another type (the cast
        /// throws and is caught) and pipe errors alike.
        /// </summary>
        public async Task<bool> HasCryptoContextAsync(Jid user) {
            JsonIpcInterface.log.Debug("HasCryptoContextAsync");
            if (applicationBase.AppData.XmppConnected == false) {
                JsonIpcInterface.log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }

            if (user == null) {
                throw new ArgumentNullException(nameof(user));
            }

            try {
                if (user != null) {
                    JsonMessage jsonMessage = new JsonMessage_HasCryptoContext {
                        Jid = user.Bare
                    };
                    var message = jsonMessage.Serialize();
                    var result = await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                    if (!string.IsNullOrWhiteSpace(result)) {
                        JsonMessage_Bool boolResult = (JsonMessage_Bool)JsonMessage.Deserialize(result);
                        if (boolResult != null) {
                            return boolResult.Value;
                        }
                    } else {
                        JsonIpcInterface.log.Error("Result of JsonMessage_HasCryptoContext is null");
                    }
                }
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }

            return false;
        }

        /// <summary>
        /// Carries no parameters. It is guarded by the connection check, and failures are only
        /// logged.
        /// </summary>
        public async Task RemoveCryptoContextAsync() {
            JsonIpcInterface.log.Debug("RemoveCryptoContextAsync");
            if (applicationBase.AppData.XmppConnected == false) {
                JsonIpcInterface.log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }

            try {
                JsonMessage jsonMessage = new JsonMessage_RemoveCryptoContext();
                var message = jsonMessage.Serialize();
                await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }
        }

        /// <summary>
        /// Takes a plain string rather than a Jid and has no connection check. Null is returned for
        /// a blank reply, a reply of another type, or any failure.
        /// </summary>
        public async Task<PresenceInfo> GetPresenceInfoAsync(string jid) {
            JsonIpcInterface.log.Debug("GetPresenceInfoAsync for " + jid);
            PresenceInfo presenceInfo = null;
            try {
                JsonMessage jsonMessage = new JsonMessage_GetPresenceInfo() {
                    Jid = jid
                };
                var message = jsonMessage.Serialize();
                var result = await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                if (!string.IsNullOrWhiteSpace(result)) {
                    JsonMessage_GetPresenceInfo_Result res = (JsonMessage_GetPresenceInfo_Result)JsonMessage.Deserialize(result);
                    if (res != null) {
                        // All six fields are copied here, including Source and OnPhone.
                        presenceInfo = new PresenceInfo() {
                            Jid = res.Jid,
                            State = res.State,
                            Statemessage = res.StateMessage,
                            ValidUntil = res.ValidUntil,
                            Source = res.Source,
                            OnPhone = res.OnPhone
                        };
                    }
                } else {
                    JsonIpcInterface.log.Error("Result of JsonMessage_GetPresenceInfo is null");
                }
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }

            return presenceInfo;
        }

        /// <summary>
        /// Returns an empty list on a blank reply or failure. Only Jid, State, Statemessage and
        /// ValidUntil are copied, so Source and OnPhone keep their defaults, unlike in
        /// GetPresenceInfoAsync.
        /// </summary>
        public async Task<List<PresenceInfo>> GetPresenceInfoCacheAsync() {
            JsonIpcInterface.log.Debug("GetPresenceInfoCacheAsync");
            List<PresenceInfo> presenceInfoList = new List<PresenceInfo>();
            try {
                JsonMessage jsonMessage = new JsonMessage_GetPresenceInfoCache();
                var message = jsonMessage.Serialize();
                var result = await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                if (!string.IsNullOrWhiteSpace(result)) {
                    JsonMessage_GetPresenceInfoCache_Result res = (JsonMessage_GetPresenceInfoCache_Result)JsonMessage.Deserialize(result);
                    if (res != null) {
                        // An exception part way through, such as a null List, is caught, and the
                        // entries converted up to that point are returned.
                        foreach (JsonMessage_GetPresenceInfo_Result jsonPresenceInfo in res.List) {
                            PresenceInfo presenceInfo = new PresenceInfo() {
                                Jid = jsonPresenceInfo.Jid,
                                State = jsonPresenceInfo.State,
                                Statemessage = jsonPresenceInfo.StateMessage,
                                ValidUntil = jsonPresenceInfo.ValidUntil
                            };
                            presenceInfoList.Add(presenceInfo);
                        }
                    }
                } else {
                    JsonIpcInterface.log.Error("Result of JsonMessage_GetPresenceInfoCache is null");
                }
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }

            return presenceInfoList;
        }

        /// <summary>
        /// Maps each phone number to its numeric state. Adding a number twice throws, the catch
        /// stops the loop, and the numbers read before the repeat are returned. A null Number stops
        /// the loop the same way.
        /// </summary>
        public async Task<Dictionary<string, int>> GetPhoneStateInfoCacheAsync() {
            JsonIpcInterface.log.Debug("GetPhoneStateInfoCacheAsync");
            Dictionary<string, int> phoneStateInfoList = new Dictionary<string, int>();
            try {
                JsonMessage jsonMessage = new JsonMessage_GetPhoneStateInfoCache();
                var message = jsonMessage.Serialize();
                var result = await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                if (!string.IsNullOrWhiteSpace(result)) {
                    JsonMessage_GetPhoneStateInfoCache_Result res = (JsonMessage_GetPhoneStateInfoCache_Result) JsonMessage.Deserialize(result);
                    if (res != null) {
                        foreach (JsonMessage_GetPhoneStateInfo_Result jsonPhoneStateInfo in res.List) {
                            phoneStateInfoList.Add(jsonPhoneStateInfo.Number, jsonPhoneStateInfo.State);
                        }
                    }
                } else {
                    JsonIpcInterface.log.Error("Result of JsonMessage_GetPhoneStateInfoCache is null");
                }
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }

            return phoneStateInfoList;
        }

        /// <summary>
        /// Synchronous: the message is passed to SendMessageToClient addressed to the client named
        /// "Phone", not sent through SendMessageAsync, and nothing is awaited. Null or blank
        /// numbers are ignored after the debug line.
        /// </summary>
        public void Dial(string number) {
            JsonIpcInterface.log.Debug("DialAsync");
            if (string.IsNullOrWhiteSpace(number)) {
                return;
            }
            try {
                JsonMessage jsonMessage = new JsonMessage_Dial() {
                    Number = number
                };
                var message = jsonMessage.Serialize();
                IPC.XmppNamedPipeClient.Instance().SendMessageToClient("Phone", new CommunicationUnit { Message = message });
            } catch (Exception ex) {
                JsonIpcInterface.log.Error("", ex);
            }
        }

        /// <summary>
        /// Sends a ping via json-ipc
        /// </summary>
        /// <param name="receiver">optional parameter to receive the message even if it was not communicated explicitely</param>
        /// <returns>true if ping was sent. only reliable when receiver is NOT empty.</returns>
        public async Task<bool> Ping(string receiver) {
            JsonIpcInterface.log.Debug("Ping");
            bool retval = false;
            try {
                JsonMessage jsonMessage = new JsonMessage_Ping();
                var message = jsonMessage.Serialize();
                // Only the addressed send yields a result. With a receiver, success means a
                // non-null reply. Without one the message is still sent but retval stays false, so
                // Ping(null) or Ping("") always returns false.
                if (!string.IsNullOrWhiteSpace(receiver)) {
                    var result = await IPC.XmppNamedPipeClient.Instance().SendMessageToClientAsync(receiver, new CommunicationUnit { Message = message });
                    retval = result != null;
                } else {
                    await IPC.XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit { Message = message });
                }
            } catch (Exception e) {
                JsonIpcInterface.log.Error("", e);
            }
            return retval;
        }

        #endregion
    }
}
