/*
 * Wraps an XMPPLib instance behind async methods and C# events for the rest of the service. Each
 * operation moves the blocking xmppLib call onto the thread pool with Task.Run and
 * ConfigureAwait(false), so callers are not blocked and continuations do not return to their
 * context. Shared state lives in ApplicationData. XmppConnected gates most messaging, roster,
 * presence and crypto calls, and StoreInitialized keeps InitStoreAsync from repeating store setup
 * once it has succeeded. InitXMPPLib must be called before any other method, because every
 * operation dereferences xmppLib. Notifications go the other way through the public Raise methods,
 * which forward to whatever handlers are subscribed to the matching events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using TeamSIPHelper;
using TeamSIPUtilities;
using log4net;

namespace XMPPService
{
    /// <summary>
    /// This class reads XmppConnected but never writes it, so the flag must be kept current
    /// elsewhere for the gated methods to work; StoreInitialized is the only flag written here.
    /// </summary>
    public class XMPPInterface
    {
        /// <summary>
        /// Public and null until InitXMPPLib runs. Assigning it from outside changes which library
        /// object every method below talks to.
        /// </summary>
        public XMPPLib xmppLib;

        /// <summary>
        /// The reference is fixed at construction by readonly, but the flags inside the object can
        /// change between calls, so each method reads them fresh.
        /// </summary>
        readonly ApplicationData applicationData;

        /// <summary>
        /// One static logger for the whole class, named after the declaring type obtained through
        /// reflection.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Only stores the state object and does not create the library. A freshly constructed
        /// instance therefore cannot run any operation until InitXMPPLib has been called.
        /// </summary>
        public XMPPInterface(ApplicationData applicationData)
        {
            this.applicationData = applicationData;
        }

        public void InitXMPPLib()
        {
            log.Debug("");
            // Passes this instance to the XMPPLib constructor, which gives the library a reference
            // back to this interface and its public Raise methods. Calling InitXMPPLib again
            // replaces xmppLib with a new library object.
            xmppLib = new XMPPLib(this);
        }

        #region RaiseEvents
        /// <summary>
        /// Each event below has the same shape: a delegate type, the event, and a public Raise
        /// method that invokes it with the null-conditional operator, so raising with no
        /// subscribers does nothing. Handlers run synchronously on whatever thread calls Raise, and
        /// an exception thrown in a handler goes back to that caller.
        /// </summary>
        public delegate void OnConnectedEventHandler(string myJid);
        public event OnConnectedEventHandler OnConnected;
        public void RaiseOnConnected(string myJid)
        {
            OnConnected?.Invoke(myJid);
        }

        public delegate void OnDisconnectedEventHandler(string reason, int reasonCode);
        public event OnDisconnectedEventHandler OnDisconnected;
        public void RaiseOnDisconnected(string reason, int reasonCode)
        {
            OnDisconnected?.Invoke(reason, reasonCode);
        }

        public delegate void OnConnectionFailedEventHandler(string reason);
        public event OnConnectionFailedEventHandler OnConnectionFailed;
        public void RaiseOnConnectionFailed(string reason)
        {
            OnConnectionFailed?.Invoke(reason);
        }

        public delegate void OnTextMessageEventHandler(string messageId, string otherParty, string text, string subject, long senttime, bool sibling, bool secure, bool error);
        public event OnTextMessageEventHandler OnTextMessage;
        /// <summary>
        /// All fields pass straight through to subscribers. This class does not inspect, validate
        /// or convert any of them, including senttime.
        /// </summary>
        public void RaiseOnTextMessage(string messageId, string otherParty, string text, string subject, long senttime, bool sibling, bool secure, bool error)
        {
            OnTextMessage?.Invoke(messageId, otherParty, text, subject, senttime, sibling, secure, error);
        }

        public delegate void OnFileMessageEventHandler(string messageId, string otherParty, string filepath, string filename, int filesize, long senttime, bool sibling, string attachmentDescriptor);
        public event OnFileMessageEventHandler OnFileMessage;
        public void RaiseOnFileMessage(string messageId, string otherParty, string filepath, string filename, int filesize, long senttime, bool sibling, string attachmentDescriptor)
        {
            OnFileMessage?.Invoke(messageId, otherParty, filepath, filename, filesize, senttime, sibling, attachmentDescriptor);
        }

        public delegate void OnPresenceNotificationEventHandler(string from, string message, int state);
        public event OnPresenceNotificationEventHandler OnPresenceNotification;
        public void RaiseOnPresenceNotification(string from, string message, int state)
        {
            OnPresenceNotification?.Invoke(from, message, state);
        }

        public delegate void OnChatStateNotificationEventHandler(string from, int state);
        public event OnChatStateNotificationEventHandler OnChatStateNotification;
        public void RaiseOnChatStateNotification(string from, int state)
        {
            OnChatStateNotification?.Invoke(from, state);
        }

        public delegate void OnSubscriptionRequestEventHandler(string from, string message);
        public event OnSubscriptionRequestEventHandler OnSubscriptionRequest;
        public void RaiseOnSubscriptionRequest(string from, string message)
        {
            OnSubscriptionRequest?.Invoke(from, message);
        }

        public delegate void OnReadReceiptEventHandler(string chatName, string messageId);
        public event OnReadReceiptEventHandler OnReadReceipt;
        public void RaiseOnReadReceipt(string chatName, string messageId)
        {
            OnReadReceipt?.Invoke(chatName, messageId);
        }

        public delegate void OnDeliveryReceiptEventHandler(string chatName, string messageId);
        public event OnDeliveryReceiptEventHandler OnDeliveryReceipt;
        public void RaiseOnDeliveryReceipt(string chatName, string messageId)
        {
            OnDeliveryReceipt?.Invoke(chatName, messageId);
        }

        public delegate void OnHealthStatusEventHandler(string reason, string error, string type, int code);
        public event OnHealthStatusEventHandler OnHealthStatus;
        public void RaiseOnHealthStatus(string reason, string error, string type, int code)
        {
            OnHealthStatus?.Invoke(reason, error, type, code);
        }

        /// <summary>
        /// Forwards a numeric level and text to subscribers. The meaning of the level values is not
        /// defined in this class.
        /// </summary>
        public delegate void OnLoggingEventHandler(int level, string value);
        public event OnLoggingEventHandler OnLogging;
        public void RaiseOnLogging(int level, string value)
        {
            OnLogging?.Invoke(level, value);
        }
        #endregion

        /// <summary>
        /// Any exception from building the device name or from Init_ is logged and swallowed, so
        /// the returned task always completes normally. A failed connect is not reported through
        /// the task.
        /// </summary>
        public async Task ConnectAsync(string server, string username, string password, int port, string workingFolder)
        {
            log.Debug("--> Connect");
            await Task.Run(() =>
            {
                try
                {
                    // Assemble xmpp device name
                    string xmppdevicename = HashUtils.ComputeSha256Hash(Utils.GetMACAddress() + "-" + Utils.GetCPUId() + "-" + username);

                    // The device name is the SHA-256 hash of MAC address, CPU id and username
                    // joined by hyphens. The same user on the same machine therefore gets the same
                    // name on every run, and a different user or machine gets a different one. The
                    // resource text embeds the machine name; for example, machine PC1 gives
                    // "Windows (PC1)".
                    xmppLib.Init_(server, username, password, port, "Windows (" + Environment.MachineName + ")", xmppdevicename, workingFolder);
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
            }).ConfigureAwait(false);
            log.Debug("<-- Connect");
        }

        public async Task InitStoreAsync(string workingFolder)
        {
            log.Debug("--> InitStore");
            // The flag is set only after InitStore_ returns without throwing. A failed attempt
            // leaves it false, so the next call tries again. Once it is set, later calls skip the
            // library entirely and only log.
            if (!applicationData.StoreInitialized)
            {
                await Task.Run(() =>
                {
                    try
                    {
                        xmppLib.InitStore_(workingFolder);
                        applicationData.StoreInitialized = true;
                    }
                    catch (Exception e)
                    {
                        log.Error("", e);
                    }
                }).ConfigureAwait(false);
            }
            else
            {
                log.Debug("InitStore already done");
            }
            log.Debug("<-- InitStore");
        }

        /// <summary>
        /// Because the method is async, the NotConnectedException is placed in the returned task
        /// rather than thrown at the call site, and awaiting the task rethrows it. The same holds
        /// for every gated method below.
        /// </summary>
        public async Task<int> QueryMessagesAsync(int lastQueryTime)
        {
            log.Debug("--> QueryMessages");
            if (!applicationData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            int newQueryTime = 0;
            return await Task.Run(() =>
            {
                try
                {
                    // newQueryTime is declared outside the lambda and filled through the out
                    // parameter. On success that new value is returned.
                    xmppLib.QueryMessages_(lastQueryTime, out newQueryTime);
                    return newQueryTime;
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
                log.Debug("<-- QueryMessages");
                // On any exception the input is returned unchanged, so a caller that feeds the
                // result into its next call retries from the same point. Example: with
                // lastQueryTime 100, the result is 250 if the library reports 250, or 100 again if
                // the library throws.
                return lastQueryTime;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Not gated by XmppConnected. A failure is logged and produces null, so callers must treat
        /// null as a failed read.
        /// </summary>
        public async Task<string> ReadOwnDeviceListAsync()
        {
            log.Debug("--> ReadOwnDeviceList");
            return await Task.Run(() =>
            {
                try
                {
                    xmppLib.ReadOwnDeviceInfo_(out string deviceInfo);
                    log.Debug("<-- ReadOwnDeviceList");
                    return deviceInfo;
                }
                catch (Exception e)
                {
                    log.Error("Error reading device infos", e);
                }
                log.Debug("<-- ReadOwnDeviceList");
                return null;
            }).ConfigureAwait(false);
        }

        public async Task<string> ReadDeviceListAsync(string user)
        {
            log.Debug("--> ReadDeviceList");
            // A null user is rejected before any work is queued, and the exception lands in the
            // returned task. Other values, including empty strings, go to the library unchecked.
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            return await Task.Run(() =>
            {
                try
                {
                    xmppLib.ReadDeviceInfo_(user, out string deviceInfo);
                    log.Debug("<-- ReadDeviceList");
                    return deviceInfo;
                }
                catch (Exception e)
                {
                    log.Error("Error reading device infos", e);
                }
                log.Debug("<-- ReadDeviceList");
                return null;
            }).ConfigureAwait(false);
        }

        public async Task RemoveDeviceAsync(string deviceId)
        {
            log.Debug("--> RemoveDevice");
            if (!applicationData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            // This call has no try/catch, so an exception from RemoveDevice_ faults the returned
            // task and reaches the awaiting caller. Most methods in this class only log such
            // errors.
            await Task.Run(() =>
            {
                xmppLib.RemoveDevice_(deviceId);
            }).ConfigureAwait(false);
            log.Debug("<-- RemoveDevice");
        }

        public async Task RescanAndRepairEncryptionAsync()
        {
            log.Debug("--> RescanAndRepairEncryption");
            if (!applicationData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            // As in RemoveDeviceAsync, a library exception is not caught here and propagates to
            // whoever awaits the task.
            await Task.Run(() =>
            {
                xmppLib.RescanAndRepairEncryption_();
            }).ConfigureAwait(false);
            log.Debug("<-- RescanAndRepairEncryption");
        }

        public async Task ReKeyDeviceAsync(string user, string deviceId)
        {
            log.Debug("--> ReKeyDevice");
            if (!applicationData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            // The connection check runs first, so a null user while disconnected yields
            // NotConnectedException rather than ArgumentNullException. deviceId is not checked at
            // all.
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            await Task.Run(() =>
            {
                // No try/catch: a failure from ReKeyDevice_ faults the returned task.
                xmppLib.ReKeyDevice_(user, deviceId);
            }).ConfigureAwait(false);
            log.Debug("<-- ReKeyDevice");
        }

        /// <summary>
        /// Runs without checking connection state. Errors are only logged, so the task completes
        /// normally even if shutdown failed.
        /// </summary>
        public async Task ExitAsync()
        {
            log.Debug("");
            await Task.Run(() =>
            {
                try
                {
                    xmppLib.Exit_();
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Not gated by XmppConnected, so it can be called in any state. Failures are logged and
        /// the task still completes normally.
        /// </summary>
        public async Task DisconnectAsync()
        {
            log.Debug("--> Disconnect");
            await Task.Run(() =>
            {
                try
                {
                    xmppLib.Disconnect_();
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
            }).ConfigureAwait(false);
            log.Debug("<-- Disconnect");
        }

        /// <summary>
        /// Same pattern as DisconnectAsync: no connection check, and errors are logged rather than
        /// returned.
        /// </summary>
        public async Task ReconnectAsync()
        {
            log.Debug("--> Reconnect");
            await Task.Run(() =>
            {
                try
                {
                    xmppLib.Reconnect_();
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
            }).ConfigureAwait(false);
            log.Debug("<-- Reconnect");
        }

        /// <summary>
        /// The result takes one of three forms: null when SendTextMessage_ returns false, (true,
        /// id, timestamp) on success, and (false, id, timestamp) when an exception was caught.
        /// Callers must check for null before reading the tuple.
        /// </summary>
        public async Task<Tuple<bool, string, DateTime>> SendTextMessageAsync(string recipient, string text, string subject, bool secure)
        {
            log.Debug("--> SendTextMessage");
            if (!applicationData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            return await Task.Run(() =>
            {
                string messageId = string.Empty;
                // These values are returned if the call throws: an empty id and the local time
                // when the attempt started. Out arguments are written through references, so any
                // value the library assigned before throwing replaces these defaults.
                DateTime messageTimeStamp = DateTime.Now;
                bool ret = true;
                try
                {
                    // Only the bare form of the parsed Jid is sent, so any resource part in the
                    // recipient string is dropped. If CreateJid throws, the catch below turns the
                    // failure into a false result.
                    Jid recipient_jid = Utils.CreateJid(recipient);
                    bool forwardMessage = xmppLib.SendTextMessage_(recipient_jid.Bare, text, subject, secure, out messageId, out messageTimeStamp);
                    if (!forwardMessage)
                    {
                        return null;
                    }
                }
                catch (Exception e)
                {
                    log.Error("", e);
                    ret = false;
                }
                log.Debug("<-- SendTextMessage");
                return new Tuple<bool, string, DateTime>(ret, messageId, messageTimeStamp);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// The three PEP setters share one shape. Each is gated on the connection, and each logs
        /// and swallows errors, so the task completes even when publishing failed.
        /// </summary>
        public async Task SetGlobalPEPStatusAsync(int state, string message)
        {
            log.Debug("--> SetGlobalPEPStatus");
            if (!applicationData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    xmppLib.SetGlobalPEPStatus_(state, message);
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
            }).ConfigureAwait(false);
            log.Debug("<-- SetGlobalPEPStatus");
        }

        /// <summary>
        /// validUntil is passed through as given; this method neither checks its range nor converts
        /// it.
        /// </summary>
        public async Task SetAutoPEPStatusAsync(int state, string message, long validUntil)
        {
            log.Debug("--> SetAutoPEPStatus");
            if (!applicationData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    xmppLib.SetAutoPEPStatus_(state, message, validUntil);
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
            }).ConfigureAwait(false);
            log.Debug("<-- SetAutoPEPStatus");
        }

        /// <summary>
        /// Like SetAutoPEPStatusAsync, validUntil goes to the library unchecked. There is no
        /// message argument for this status.
        /// </summary>
        public async Task SetPhonePEPStatusAsync(int state, long validUntil)
        {
            log.Debug("--> SetPhonePEPStatus");
            if (!applicationData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    xmppLib.SetPhonePEPStatus_(state, validUntil);
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
            }).ConfigureAwait(false);
            log.Debug("<-- SetPhonePEPStatus");
        }

        /// <summary>
        /// The tuple holds eight values, but Tuple has only seven direct slots, so phoneUntil is
        /// carried in a nested Tuple&lt;long&gt; as the Rest item and is read as result.Rest.Item1.
        /// The order is ret, globalState, globalMessage, globalPriority, autoMessage, autoUntil,
        /// phonePriority, then phoneUntil, matching the order of the out arguments.
        /// </summary>
        public async Task<Tuple<bool, int, string, int, string, long, int, Tuple<long>>> GetPEPStatusAsync(string user)
        {
            log.Debug("--> GetPEPStatus " + user);
            if (!applicationData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            return await Task.Run(() =>
            {
                // These zero and empty defaults are what the tuple carries when the call throws,
                // with ret set to false, so a caller that sees false should ignore the remaining
                // items.
                int globalState = 0; int globalPriority = 0;
                int phonePriority = 0;  long phoneUntil = 0;  long autoUntil = 0;
                string globalMessage = string.Empty; string autoMessage = string.Empty;
                bool ret = true;
                try
                {
                    xmppLib.GetPEPStatus_(user, out globalState, out globalMessage, out globalPriority, out autoMessage, out autoUntil, out phonePriority, out phoneUntil);
                }
                catch (Exception e)
                {
                    log.Error("", e);
                    ret = false;
                }
                Tuple<bool, int, string, int, string, long, int, Tuple<long>> tempRet = new Tuple<bool, int, string, int, string, long, int, Tuple<long>>(ret, globalState, globalMessage, globalPriority, autoMessage, autoUntil, phonePriority, new Tuple<long>(phoneUntil));
                log.Debug("<-- GetPEPStatus");
                return tempRet;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Not gated by XmppConnected, so a roster read can be attempted while disconnected. Null
        /// means the read failed.
        /// </summary>
        public async Task<string> GetRosterAsync()
        {
            log.Debug("--> GetRosterAsync");
            return await Task.Run(() =>
            {
                try
                {
                    xmppLib.GetRosterList_(out string contactList);
                    log.Debug("<-- GetRosterAsync");
                    return contactList;
                }
                catch (Exception e)
                {
                    log.Error("Error reading device infos", e);
                }
                log.Debug("<-- GetRosterAsync");
                return null;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Synchronous counterpart of GetRosterAsync. It calls the library on the caller's thread
        /// and blocks that thread until the roster is returned. The same null-on-failure rule
        /// applies.
        /// </summary>
        public string GetRoster()
        {
            log.Debug("--> GetRoster");
            try
            {
                xmppLib.GetRosterList_(out string contactList);
                log.Debug("<-- GetRoster");
                return contactList;
            }
            catch (Exception e)
            {
                log.Error("Error reading device infos", e);
            }
            log.Debug("<-- GetRoster");
            return null;
        }

        /// <summary>
        /// The jid and ack arguments are forwarded as given. The void roster calls from here to
        /// CancelSubscriptionAsync all use the same gate-then-log pattern, and none of them reports
        /// a library failure to the caller.
        /// </summary>
        public async Task AckSubscriptionRequestAsync(string jid, bool ack)
        {
            log.Debug("--> AckSubscriptionRequest");
            if (!applicationData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    xmppLib.AckSubscriptionRequest_(jid, ack);
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
            }).ConfigureAwait(false);
            log.Debug("<-- AckSubscriptionRequest");
        }

        public async Task SubscribeToRosterAsync(string jid, string name)
        {
            log.Debug("--> SubscribeToRoster");
            if (!applicationData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    xmppLib.SubscribeToRoster_(jid, name);
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
            }).ConfigureAwait(false);
            log.Debug("<-- SubscribeToRoster");
        }

        public async Task UnsubscribeFromRosterAsync(string jid, string message)
        {
            log.Debug("--> UnsubscribeFromRoster");
            if (!applicationData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    xmppLib.UnsubscribeFromRoster_(jid, message);
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
            }).ConfigureAwait(false);
            log.Debug("<-- UnsubscribeFromRoster");
        }

        public async Task AddToRosterAsync(string jid, string name)
        {
            log.Debug("--> AddToRoster");
            if (!applicationData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    xmppLib.AddToRoster_(jid, name);
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
            }).ConfigureAwait(false);
            log.Debug("<-- AddToRoster");
        }

        /// <summary>
        /// Only the jid is passed; an unknown jid is not detected here, and any error from the
        /// library is logged.
        /// </summary>
        public async Task RemoveFromRosterAsync(string jid)
        {
            log.Debug("--> RemoveFromRoster");
            if (!applicationData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    xmppLib.RemoveFromRoster_(jid);
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
            }).ConfigureAwait(false);
            log.Debug("<-- RemoveFromRoster");
        }

        public async Task CancelSubscriptionAsync(string jid, string message)
        {
            log.Debug("--> CancelSubscription");
            if (!applicationData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    xmppLib.CancelSubscription_(jid, message);
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
            }).ConfigureAwait(false);
            log.Debug("<-- CancelSubscription");
        }

        /// <summary>
        /// Gated by the connection flag, unlike GetRosterAsync. A library failure yields null.
        /// </summary>
        public async Task<string> GetRosterItemAsync(string jid)
        {
            log.Debug("--> GetRosterItem");
            if (!applicationData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            return await Task.Run(() =>
            {
                try
                {
                    xmppLib.GetRosterItem_(jid, out string rosterItem);
                    log.Debug("<-- GetRosterItem");
                    return rosterItem;
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
                log.Debug("<-- GetRosterItem");
                return null;
            }).ConfigureAwait(false);
        }

        public async Task SendReadReceiptAsync(string recipient, string messageId)
        {
            log.Debug("--> SendReadReceipt");
            if (!applicationData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    // The library receives messageId first and recipient second, the reverse of
                    // this method's parameter order, so both must be kept in step if either
                    // signature changes.
                    xmppLib.SendReadReceipt_(messageId, recipient);
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
            }).ConfigureAwait(false);
            log.Debug("<-- SendReadReceipt");
        }

        public async Task SendDeliveryReceiptAsync(string recipient, string messageId)
        {
            log.Debug("--> SendDeliveryReceipt");
            if (!applicationData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    // The argument order is swapped in the same way as for the read receipt.
                    xmppLib.SendDeliveryReceipt_(messageId, recipient);
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
            }).ConfigureAwait(false);
            log.Debug("<-- SendDeliveryReceipt");
        }

        /// <summary>
        /// Not gated on connection, so chats can be stored while offline. Errors are only logged.
        /// </summary>
        public async Task StoreChatSecureAsync(string chat, string otherParty)
        {
            log.Debug("--> StoreChatSecure");
            await Task.Run(() =>
            {
                try
                {
                    // The parameters are reordered on the way down: otherParty goes first and chat
                    // second.
                    xmppLib.StoreChat_(otherParty, chat);
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
            }).ConfigureAwait(false);
            log.Debug("<-- StoreChatSecure");
        }

        public async Task StoreMessageSecureAsync(string chatName, string message, string messageId)
        {
            log.Debug("--> StoreMessageSecure");
            await Task.Run(() =>
            {
                try
                {
                    // StoreMessage_ receives chatName, messageId, message, which differs from this
                    // method's order of chatName, message, messageId.
                    xmppLib.StoreMessage_(chatName, messageId, message);
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
            }).ConfigureAwait(false);
            log.Debug("<-- StoreMessageSecure");
        }

        /// <summary>
        /// Not gated on connection. Null means the load failed.
        /// </summary>
        public async Task<string> LoadMessageAsync(string otherParty, string messageId)
        {
            log.Debug("--> LoadMessage");
            return await Task.Run(() =>
            {
                try
                {
                    xmppLib.LoadMessage_(otherParty, messageId, out string message);
                    log.Debug("<-- LoadMessage");
                    return message;
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
                log.Debug("<-- LoadMessage");
                return null;
            }).ConfigureAwait(false);
        }

        public async Task DeleteMessageAsync(string messageId, string otherParty)
        {
            log.Debug("--> DeleteMessage");
            await Task.Run(() =>
            {
                try
                {
                    // This method takes messageId first, but the library call takes otherParty
                    // first.
                    xmppLib.DeleteMessage_(otherParty, messageId);
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
            }).ConfigureAwait(false);
            log.Debug("<-- DeleteMessage");
        }

        public async Task<List<string>> LoadChatsAsync()
        {
            log.Debug("--> LoadChatsAsync");
            // chats starts as null and is assigned inside the lambda. If LoadChats_ throws, it
            // stays null, so null signals failure, while whatever list the library returns is
            // passed on unchanged.
            List<string> chats = null;
            return await Task.Run(() =>
            {
                try
                {
                    chats = xmppLib.LoadChats_();
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
                log.Debug("<-- LoadChatsAsync");
                return chats;
            }).ConfigureAwait(false);
        }

        public async Task<string> LoadChatAsync(string otherParty)
        {
            log.Debug("--> LoadChat");
            return await Task.Run(() =>
            {
                try
                {
                    // Returns the string that LoadChat_ writes for this party without parsing it,
                    // or null on failure.
                    xmppLib.LoadChat_(otherParty, out string messageIds);
                    log.Debug("<-- LoadChat");
                    return messageIds;
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
                log.Debug("<-- LoadChat");
                return null;
            }).ConfigureAwait(false);
        }

        public async Task<bool> HasCryptoContextAsync(string user)
        {
            log.Debug("--> HasCryptoContext");
            if (!applicationData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            return await Task.Run(() =>
            {
                try
                {
                    // A null user skips the library and returns false. That is the same value a
                    // logged failure or an absent context produces, so false alone cannot tell
                    // these cases apart. Unlike ReKeyDeviceAsync, a null user is not an error
                    // here.
                    if (user != null)
                    {
                        xmppLib.HasCryptoContext_(user, out bool retValue);
                        log.Debug("<-- HasCryptoContext");
                        return retValue;
                    }
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
                log.Debug("<-- HasCryptoContext");
                return false;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes no user argument, so it acts on whatever context the library holds. The call is
        /// gated on the connection, and errors are only logged.
        /// </summary>
        public async Task RemoveCryptoContextAsync()
        {
            log.Debug("--> RemoveCryptoContext");
            if (!applicationData.XmppConnected)
            {
                log.Warn("XMPP not connected");
                throw new NotConnectedException();
            }
            await Task.Run(() =>
            {
                try
                {
                    xmppLib.RemoveCryptoContext_();
                }
                catch (Exception e)
                {
                    log.Error("", e);
                }
            }).ConfigureAwait(false);
            log.Debug("<-- RemoveCryptoContext");
        }
    }
}
