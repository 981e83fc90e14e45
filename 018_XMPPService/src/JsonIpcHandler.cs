/*
 * Connects the service's XMPP connection to its named-pipe clients. The singleton's constructor
 * subscribes to the XMPPInterface events, so events are relayed only once Instance() has been
 * called. HandleMessageAsync decodes one client request and dispatches it by message type to
 * XMPPInterface, MessageHandler, ApplicationData or the caches. It returns a serialized answer or
 * null, and logs failures, which also yield null. The event handlers update ApplicationData or the
 * presence cache, store data through MessageHandler where needed, and broadcast a callback message
 * to all clients.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using JsonIpc;
using JsonIpc.Callbacks;
using JsonIpc.PhoneMessages;
using Newtonsoft.Json;
using TeamSIPHelper;
using TeamSIPUtilities;

namespace XMPPService
{
    /// <summary>
    /// Answers the clients' JsonIpc requests through XMPPInterface, and hands XMPPInterface's
    /// events on to every client as callback messages.
    /// </summary>
    public class JsonIpcHandler
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The last presence notified per JID and the last phone state set per number.
        /// </summary>
        private readonly ConcurrentDictionary<string, JsonMessage_GetPresenceInfo_Result> presenceInfoCache = new ConcurrentDictionary<string, JsonMessage_GetPresenceInfo_Result>();
        /// <summary>
        /// Written only by SetPhoneState requests and never cleared in this class, so it holds the
        /// last state of every number ever set.
        /// </summary>
        private readonly ConcurrentDictionary<string, int> phoneStateInfoCache = new ConcurrentDictionary<string, int>();

        /// <summary>
        /// The constructor is private, so the single instance comes from Instance(); it also
        /// creates the ApplicationData instance on first use.
        /// </summary>
        private JsonIpcHandler()
        {
            XMPPInterface xmpp = ApplicationData.Instance().xmppInterface;
            xmpp.OnConnected += OnConnected;
            xmpp.OnDisconnected += OnDisconnected;
            xmpp.OnConnectionFailed += OnConnectionFailed;
            xmpp.OnTextMessage += OnTextMessage;
            xmpp.OnFileMessage += OnFileMessage;
            xmpp.OnPresenceNotification += OnPresenceNotification;
            xmpp.OnChatStateNotification += OnChatStateNotification;
            xmpp.OnSubscriptionRequest += OnSubscriptionRequest;
            xmpp.OnReadReceipt += OnReadReceipt;
            xmpp.OnDeliveryReceipt += OnDeliveryReceipt;
            xmpp.OnHealthStatus += OnHealthStatus;
            // Library log lines go only to the debug log, prefixed with their level.
            xmpp.OnLogging += (level, value) => log.Debug("XMPPLib (" + level + "): " + value);
        }

        public static JsonIpcHandler Instance()
        {
            return Singleton<JsonIpcHandler>.Instance;
        }

        /// <summary>
        /// Any exception from the event log write is swallowed, so the message then stays only in
        /// the log and the caller never fails.
        /// </summary>
        public void writeEventLog(string message)
        {
            log.Info(message);
            try
            {
                EventLog.WriteEntry("XMPPService", message, EventLogEntryType.Information);
            }
            catch (Exception)
            {
                // no event source registered for the service
            }
        }

        /// <summary>
        /// Blocks the calling thread until HandleMessageAsync finishes and returns its answer.
        /// </summary>
        public string HandleMessage(string sender, string json)
        {
            return HandleMessageAsync(sender, json).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The answer is the result message the client reads, a JSON string for roster, chats,
        /// devices and pending requests, or null where the client expects none.
        /// </summary>
        public async Task<string> HandleMessageAsync(string sender, string json)
        {
            XMPPInterface xmpp = ApplicationData.Instance().xmppInterface;
            // Deserialize runs outside the try, so an exception it throws reaches the caller
            // instead of the logging below.
            JsonMessage message = JsonMessage.Deserialize(json);
            try
            {
                // The case is chosen by the runtime type of the message. Cases that break end in
                // the final return null; the others return serialized JSON.
                switch (message)
                {
                    case JsonMessage_Connect m:
                        await xmpp.ConnectAsync(m.Server, m.Username, m.Password, m.Port, m.WorkingFolder);
                        break;
                    case JsonMessage_InitStore m:
                        await xmpp.InitStoreAsync(m.WorkingFolder);
                        break;
                    case JsonMessage_QueryMessages m:
                        // The integer from QueryMessagesAsync is wrapped in an integer message so
                        // the client deserializes it like the other answers.
                        return new JsonMessage_Integer { Value = await xmpp.QueryMessagesAsync(m.LastQueryTime) }.Serialize();
                    case JsonMessage_ReadOwnDeviceList m:
                        // Device lists, the roster, roster items and single chats already come
                        // from XMPPInterface as strings and are returned unchanged.
                        return await xmpp.ReadOwnDeviceListAsync();
                    case JsonMessage_ReadDeviceList m:
                        return await xmpp.ReadDeviceListAsync(m.User);
                    case JsonMessage_RemoveDevice m:
                        await xmpp.RemoveDeviceAsync(m.DeviceId);
                        break;
                    case JsonMessage_RescanAndRepairEncryption m:
                        await xmpp.RescanAndRepairEncryptionAsync();
                        break;
                    case JsonMessage_ReKeyDevice m:
                        await xmpp.ReKeyDeviceAsync(m.User, m.DeviceId);
                        break;
                    case JsonMessage_Exit m:
                        await xmpp.ExitAsync();
                        break;
                    case JsonMessage_Disconnect m:
                        await xmpp.DisconnectAsync();
                        break;
                    case JsonMessage_Reconnect m:
                        await xmpp.ReconnectAsync();
                        break;
                    case JsonMessage_SendTextMessage m:
                        // A null tuple counts as failure: RetVal false, no MessageId and the
                        // current local time as Senttime. Otherwise Item1 is the success flag,
                        // Item2 the message id and Item3 the sent time.
                        Tuple<bool, string, DateTime> sent = await xmpp.SendTextMessageAsync(m.Recipient, m.Text, m.Subject, m.Secure);
                        return new JsonMessage_SendTextMessage_Result { RetVal = sent != null && sent.Item1, MessageId = sent?.Item2, Senttime = sent?.Item3 ?? DateTime.Now }.Serialize();
                    case JsonMessage_SetPEPStatus m:
                        // OnPhone sets the phone status with expiry. Idle, Screenlock and Outlook
                        // set the automatic status with message and expiry. Any other source,
                        // including unknown values, sets the global status without expiry.
                        switch ((PresenceHelper.StateSource)m.Source)
                        {
                            case PresenceHelper.StateSource.OnPhone:
                                await xmpp.SetPhonePEPStatusAsync(m.State, m.ValidUntil);
                                break;
                            case PresenceHelper.StateSource.Idle:
                            case PresenceHelper.StateSource.Screenlock:
                            case PresenceHelper.StateSource.Outlook:
                                await xmpp.SetAutoPEPStatusAsync(m.State, m.Message, m.ValidUntil);
                                break;
                            default:
                                await xmpp.SetGlobalPEPStatusAsync(m.State, m.Message);
                                break;
                        }
                        break;
                    case JsonMessage_AcceptFileTransfer m:
                        // XMPPInterface has no file transfer
                        return new JsonMessage_AcceptFileTransfer_Result { Error = true }.Serialize();
                    // Sending a file is answered with an error at once, stamped with the current
                    // local time.
                    case JsonMessage_SendFileMessage m:
                        return new JsonMessage_SendFileMessage_Result { Error = true, Senttime = DateTime.Now }.Serialize();
                    case JsonMessage_GetRoster m:
                        return await xmpp.GetRosterAsync();
                    case JsonMessage_AckSubscriptionRequest m:
                        await xmpp.AckSubscriptionRequestAsync(m.Jid, m.Ack);
                        // Runs only if the acknowledgement succeeded; if
                        // AckSubscriptionRequestAsync throws, the request stays in
                        // MessageHandler's pending list.
                        MessageHandler.Instance().DeletePendingSubscriptionRequests(m.Jid);
                        break;
                    case JsonMessage_SubscribeToRoster m:
                        await xmpp.SubscribeToRosterAsync(m.Jid, m.Name);
                        break;
                    case JsonMessage_UnsubscribeFromRoster m:
                        await xmpp.UnsubscribeFromRosterAsync(m.Jid, m.Message);
                        break;
                    case JsonMessage_AddToRoster m:
                        await xmpp.AddToRosterAsync(m.Jid, m.Name);
                        break;
                    case JsonMessage_RemoveFromRoster m:
                        await xmpp.RemoveFromRosterAsync(m.Jid);
                        break;
                    case JsonMessage_CancelSubscription m:
                        await xmpp.CancelSubscriptionAsync(m.Jid, m.Message);
                        break;
                    case JsonMessage_GetRosterItem m:
                        return await xmpp.GetRosterItemAsync(m.Jid);
                    case JsonMessage_SendReadReceipt m:
                        await xmpp.SendReadReceiptAsync(m.Recipient, m.MessageId);
                        break;
                    case JsonMessage_SendDeliveryReceipt m:
                        await xmpp.SendDeliveryReceiptAsync(m.Recipient, m.MessageId);
                        break;
                    case JsonMessage_StoreChatSecure m:
                        await xmpp.StoreChatSecureAsync(m.Chat, m.OtherParty);
                        break;
                    case JsonMessage_StoreMessageSecure m:
                        await xmpp.StoreMessageSecureAsync(m.ChatName, m.Message, m.MessageId);
                        break;
                    case JsonMessage_DeleteMessage m:
                        await xmpp.DeleteMessageAsync(m.MessageId, m.OtherParty);
                        break;
                    case JsonMessage_LoadChatsSecure m:
                        // LoadChatsAsync returns an object, which is serialized here with
                        // Json.NET.
                        return JsonConvert.SerializeObject(await xmpp.LoadChatsAsync());
                    case JsonMessage_LoadChatSecure m:
                        return await xmpp.LoadChatAsync(m.OtherParty);
                    case JsonMessage_GetPendingSubscriptionRequests m:
                        // The pending requests are read from MessageHandler, not from the server,
                        // and serialized with Json.NET.
                        return JsonConvert.SerializeObject(MessageHandler.Instance().GetPendingSubscriptionRequests());
                    case JsonMessage_HasCryptoContext m:
                        return new JsonMessage_Bool { Value = await xmpp.HasCryptoContextAsync(m.Jid) }.Serialize();
                    case JsonMessage_RemoveCryptoContext m:
                        await xmpp.RemoveCryptoContextAsync();
                        break;
                    case JsonMessage_GetPresenceInfo m:
                        JsonMessage_GetPresenceInfo_Result presenceInfo;
                        // A presence already notified is served from the cache; those entries
                        // leave OnPhone at its default because OnPresenceNotification does not set
                        // it.
                        if (presenceInfoCache.TryGetValue(m.Jid, out presenceInfo))
                            return presenceInfo.Serialize();
                        // not notified yet: ask the server
                        var pep = await xmpp.GetPEPStatusAsync(m.Jid);
                        // The PEP tuple is read by position: Item2 is the state, Item3 the
                        // message, and OnPhone is true only when Item7 equals
                        // PEP_PHONE_STATE_CALL. This answer is not added to the cache.
                        return new JsonMessage_GetPresenceInfo_Result { Jid = m.Jid, State = pep.Item2, StateMessage = pep.Item3, OnPhone = pep.Item7 == PresenceDefines.PEP_PHONE_STATE_CALL }.Serialize();
                    case JsonMessage_GetPresenceInfoCache m:
                        // Returns a snapshot of all cached presences, in no defined order.
                        return new JsonMessage_GetPresenceInfoCache_Result { List = presenceInfoCache.Values.ToList() }.Serialize();
                    case JsonMessage_GetPhoneStateInfoCache m:
                        // Each cached number and state pair becomes one result entry.
                        return new JsonMessage_GetPhoneStateInfoCache_Result { List = phoneStateInfoCache.Select(p => new JsonMessage_GetPhoneStateInfo_Result { Number = p.Key, State = p.Value }).ToList() }.Serialize();
                    case JsonMessage_SetPhoneState m:
                        // The state is cached before the broadcast, so a client that asks for the
                        // cache after the notification sees the new state.
                        phoneStateInfoCache[m.Number] = m.State;
                        NamedPipeBindingService.SendMessageToAll(new JsonMessage_OnPhonestateNotification { Number = m.Number, State = m.State }.Serialize());
                        break;
                    case JsonMessage_Setting m:
                        // The value is stored before forwarding. A message sent by the client
                        // named "Phone" is not echoed back to it, and the raw JSON is forwarded
                        // unchanged.
                        ApplicationData.Instance().SetSetting(m.Key, m.Value);
                        // a setting changed in the messenger reaches the phone
                        if (sender != "Phone")
                            NamedPipeBindingService.SendMessage("Phone", json);
                        break;
                    case JsonMessage_Settings m:
                        // The Settings value is itself a JSON string holding a JSONSettings list.
                        // Each entry is stored, and, unlike a single Setting, nothing is
                        // forwarded.
                        foreach (JSONSetting setting in JsonConvert.DeserializeObject<JSONSettings>(m.Value).Settings)
                            ApplicationData.Instance().SetSetting(setting.Key, setting.Value);
                        break;
                    case JsonMessage_Ping m:
                        // A ping gets an empty string, distinct from the null that requests
                        // without an answer return.
                        return string.Empty;
                    default:
                        // An unknown message type is logged with the sender and raw JSON and
                        // answered with null.
                        log.Error("Unhandled IPC message from " + sender + ": " + json);
                        break;
                }
            }
            catch (NotConnectedException)
            {
                // A request made while disconnected is logged as a warning with its type only and
                // answered with null.
                log.Warn("Not connected: " + message.GetType().Name);
            }
            catch (Exception e)
            {
                // Any other failure is logged with its exception, and the caller also gets null.
                log.Error("Error handling " + message.GetType().Name, e);
            }
            return null;
        }

        #region XMPPInterface events
        /// <summary>
        /// Stores the own context and server from the JID and marks the connection as up, then
        /// sends the full JID to every client.
        /// </summary>
        private void OnConnected(string myJid)
        {
            Jid jid = new Jid(myJid);
            ApplicationData.Instance().MyContext = jid.Context;
            ApplicationData.Instance().MyServer = jid.Server;
            ApplicationData.Instance().XmppConnected = true;
            NamedPipeBindingService.SendMessageToAll(new JsonMessage_OnConnected { Jid = myJid }.Serialize());
        }

        /// <summary>
        /// Disconnect and connection failure both clear XmppConnected before notifying the clients,
        /// so a client reacting to the message sees the service as disconnected.
        /// </summary>
        private void OnDisconnected(string reason, int reasonCode)
        {
            ApplicationData.Instance().XmppConnected = false;
            NamedPipeBindingService.SendMessageToAll(new JsonMessage_OnDisconnected { Reason = reason, ReasonCode = reasonCode }.Serialize());
        }

        private void OnConnectionFailed(string reason)
        {
            ApplicationData.Instance().XmppConnected = false;
            NamedPipeBindingService.SendMessageToAll(new JsonMessage_OnConnectionFailed { Reason = reason }.Serialize());
        }

        /// <summary>
        /// A sibling is a message sent from another device of the own account, so it is stored as
        /// outgoing.
        /// </summary>
        private async void OnTextMessage(string messageId, string otherParty, string text, string subject, long senttime, bool sibling, bool secure, bool error)
        {
            // senttime is in Unix seconds UTC; it is converted to local time once, for both
            // storing and the broadcast.
            DateTime sent = Converter.UnixTimeSecondsUtcToLocalTime(senttime);
            try
            {
                // The message is stored first; if storing throws, the error is logged and the
                // clients are still notified.
                await MessageHandler.Instance().HandleTextMessageAsync(messageId, otherParty, text, subject, sent, sibling ? CommonDefines.Direction.Out : CommonDefines.Direction.In, secure, error);
            }
            catch (Exception e)
            {
                log.Error("Error storing text message", e);
            }
            NamedPipeBindingService.SendMessageToAll(new JsonMessage_OnTextMessage { MessageId = messageId, OtherParty = otherParty, Text = text, Subject = subject, Senttime = sent, Sibling = sibling, Secure = secure, Error = error }.Serialize());
        }

        /// <summary>
        /// File messages are only relayed, not stored; the sent time is converted like that of text
        /// messages.
        /// </summary>
        private void OnFileMessage(string messageId, string otherParty, string filepath, string filename, int filesize, long senttime, bool sibling, string attachmentDescriptor)
        {
            NamedPipeBindingService.SendMessageToAll(new JsonMessage_OnFileMessage { MessageId = messageId, OtherParty = otherParty, Filepath = filepath, Filename = filename, Filesize = filesize, Senttime = Converter.UnixTimeSecondsUtcToLocalTime(senttime), Sibling = sibling, AttachmentDescriptor = attachmentDescriptor }.Serialize());
        }

        /// <summary>
        /// Keeps only the latest presence per sender, replacing any earlier entry; GetPresenceInfo
        /// answers from this cache.
        /// </summary>
        private void OnPresenceNotification(string from, string message, int state)
        {
            presenceInfoCache[from] = new JsonMessage_GetPresenceInfo_Result { Jid = from, State = state, StateMessage = message };
            NamedPipeBindingService.SendMessageToAll(new JsonMessage_OnPresenceNotification { From = from, Message = message, State = state }.Serialize());
        }

        /// <summary>
        /// Chat states are relayed without being cached or stored.
        /// </summary>
        private void OnChatStateNotification(string from, int state)
        {
            NamedPipeBindingService.SendMessageToAll(new JsonMessage_OnChatStateNotification { From = from, State = state }.Serialize());
        }

        /// <summary>
        /// Only a request that is not accepted by the settings is put before the user.
        /// </summary>
        private async void OnSubscriptionRequest(string from, string message)
        {
            // A true result suppresses the broadcast; if the call throws, the error is logged and
            // no client is notified.
            try
            {
                if (!await MessageHandler.Instance().HandleSubscriptionRequestAsync(from, message))
                    NamedPipeBindingService.SendMessageToAll(new JsonMessage_OnSubscriptionRequest { From = from, Message = message }.Serialize());
            }
            catch (Exception e)
            {
                log.Error("Error handling subscription request", e);
            }
        }

        /// <summary>
        /// The receipt is recorded first, and the timestamp MessageHandler returns is broadcast
        /// with it.
        /// </summary>
        private async void OnReadReceipt(string chatName, string messageId)
        {
            DateTime timestamp = await MessageHandler.Instance().HandleReadReceiptAsync(chatName, messageId);
            NamedPipeBindingService.SendMessageToAll(new JsonMessage_OnReadReceipt { OtherParty = chatName, MessageId = messageId, Timestamp = timestamp }.Serialize());
        }

        /// <summary>
        /// Uses the same order as read receipts: record first, then broadcast with the returned
        /// timestamp.
        /// </summary>
        private async void OnDeliveryReceipt(string chatName, string messageId)
        {
            DateTime timestamp = await MessageHandler.Instance().HandleDeliveryReceiptAsync(chatName, messageId);
            NamedPipeBindingService.SendMessageToAll(new JsonMessage_OnDeliveryReceipt { OtherParty = chatName, MessageId = messageId, Timestamp = timestamp }.Serialize());
        }

        /// <summary>
        /// The health status is relayed to all clients unchanged.
        /// </summary>
        private void OnHealthStatus(string reason, string error, string type, int code)
        {
            NamedPipeBindingService.SendMessageToAll(new JsonMessage_OnHealthStatus { Reason = reason, Error = error, Type = type, Code = code }.Serialize());
        }
        #endregion
    }
}
