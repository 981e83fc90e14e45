/*
 * Keeps a WCF duplex channel open between this messenger and a local XMPP service, and passes
 * messages both ways. Connect reads a port from the current user's registry and opens the channel
 * with this object as the callback target. It also starts a 15-second timer whose ReConnect
 * reopens the channel whenever it is neither Opened nor Opening. One static semaphore serialises
 * every use of the proxy: opening, reconnecting, disconnecting and all four send methods. Incoming
 * callbacks arrive in Message, are deserialised into JsonMessage subclasses and turned into
 * application events, analytics and UI actions, mostly on thread-pool tasks.
 */
using log4net;
using Microsoft.AppCenter.Analytics;
using Microsoft.Win32;
using NamedPipeServiceLibrary;
using Newtonsoft.Json;
using JsonIpc;
using JsonIpc.Callbacks;
using JsonIpc.PhoneMessages;
using System;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using TeamSIPHelper;
using TeamSIPUtilities;
using XMPPMessenger.Model;
using XMPPMessenger.Model.AppEvents;
using XMPPMessenger.Tools;

namespace XMPPMessenger.IPC
{
    /// <summary>
    /// Implements the callback contract, so calls that the service makes to Message land on this
    /// shared instance, which is handed to the duplex factory.
    /// </summary>
    public class XmppNamedPipeClient : INamedPipeBindingCallbackService
    {
        /// <summary>
        /// Used both as the first delay and as the period of the reconnect timer.
        /// </summary>
        private readonly int reconnectTime = 15 * 1000; //every 15 seconds
        /// <summary>
        /// int.MinValue means no port is known. OpenDuplexChannel then uses the configured endpoint
        /// for a fresh open, or refuses to reopen a stored address.
        /// </summary>
        private int port = int.MinValue;
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Rebuilt on every open, and cleared together with the proxy when the channel faults.
        /// </summary>
        private ChannelFactory<INamedPipeBindingService> namedPipeBindingFactory;
        /// <summary>
        /// While this is null or not Opened, the send methods return null and ReConnect takes it as
        /// the cue to reopen.
        /// </summary>
        private INamedPipeBindingService namedPipeProxy;
        /// <summary>
        /// The address used by the last open. ReConnect passes it back, so while it stays null each
        /// reopen again falls back to the port or the configured endpoint.
        /// </summary>
        private EndpointAddress address = null;
        private bool serviceDiscoveryTried = false;
        /// <summary>
        /// With capacity one this acts as a lock that is not reentrant: no method may wait on it
        /// while already holding it. Being static, it is shared across the type.
        /// </summary>
        private static readonly SemaphoreSlim namedPipeProxyMutex = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Created once by Connect and disposed by a successful DisConnect, which ends automatic
        /// reconnects.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Supplies the EVENTS hub that HandleMessage raises on; it stays null until Connect runs.
        /// </summary>
        private ApplicationBase applicationBase = null;

        /// <summary>
        /// Private, so the shared instance is obtained through Instance().
        /// </summary>
        private XmppNamedPipeClient()
        {
        }

        /// <summary>
        /// Must run before any callback reaches HandleMessage, because the handlers dereference
        /// applicationBase. Calling it again reopens the channel but keeps the existing timer.
        /// </summary>
        public void Connect(ApplicationBase applicationBase)
        {
            log.Debug("");
            this.applicationBase = applicationBase;

            // A missing registry value becomes boxed int.MinValue through ??, so Convert.ToInt32
            // returns the sentinel. A stored value of 8000 becomes port 8000.
            port = Convert.ToInt32(RegistryUtils.GetRegistryValue(Registry.CurrentUser, "Software\\Quarolin\\TeamSIP 2go\\", "XmppServicePort") ?? int.MinValue);

            // Passing null makes the first open build the address from the port, or use the
            // configured endpoint when no port was found.
            OpenDuplexChannel(null);

            if (timer == null)
            {
                // The first tick comes 15 seconds after Connect, and then one every 15 seconds.
                timer = new Timer(TimerTick, null, reconnectTime, reconnectTime);
            }

        }

        /// <summary>
        /// Creates a new duplex factory and proxy, wires the state events and opens the channel,
        /// all while holding the semaphore. Failures are logged rather than thrown, and the proxy
        /// is left for ReConnect to retry.
        /// </summary>
        private void OpenDuplexChannel(EndpointAddress address)
        {
            namedPipeProxyMutex.Wait();

            try
            {
                // The callback target is this object, and the binding comes from the endpoint
                // configuration with this name.
                namedPipeBindingFactory = new DuplexChannelFactory<INamedPipeBindingService>(this, "NamedPipeBindingServiceEndpoint");

                if (address == null)
                {
                    if (port != int.MinValue)
                    {
                        address = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/XMPPService/NamedPipeBindingService", port));
                        namedPipeProxy = namedPipeBindingFactory.CreateChannel(address);
                    }
                    else
                    {
                        // Without a port, the address configured for the endpoint is used
                        // unchanged.
                        namedPipeProxy = namedPipeBindingFactory.CreateChannel();
                    }
                }
                else
                {
                    if (port != int.MinValue)
                    {
                        string uri = address.ToString();
                        int portPos = uri.LastIndexOf(":");
                        if (portPos != -1)
                        {
                            int slashPos = uri.IndexOf("/", portPos);
                            if (slashPos != -1)
                            {
                                uri = uri.Replace(uri.Substring(portPos + 1, slashPos - portPos - 1), Convert.ToString(port));
                            }
                        }

                        namedPipeProxy = namedPipeBindingFactory.CreateChannel(address);
                    }
                    else
                    {
                        // This return skips the Release at the end of the method, so release here.
                        log.Fatal("Error connecting to XMPPService (missing port number)");
                        namedPipeProxyMutex.Release();
                        return;
                    }
                }

                // Stored before the open, so a failed open is retried at the same address; it
                // stays null when the configured endpoint was used. The Faulted and Opened
                // handlers are attached before Open, so Opened fires for this very open.
                this.address = address;

                ((IClientChannel)namedPipeProxy).Faulted += Client_Faulted;
                ((IClientChannel)namedPipeProxy).Opened += Client_Opened;

                ((IClientChannel)namedPipeProxy).Open();
            }
            catch (CommunicationException ex)
            {
                // Open failures, such as an unreachable service, end up here. The proxy keeps
                // whatever state it reached, and ReConnect reopens it unless it is Opened or
                // Opening.
                log.Error("", ex);
            }
            catch (TimeoutException ex)
            {
                log.Error("", ex);
            }
            catch (Exception ex)
            {
                // Any other failure, including a configuration error from the factory, is also
                // only logged.
                log.Error("", ex);
            }

            // Every catch falls through to this point, so the semaphore is released after success
            // and after a caught failure alike.
            namedPipeProxyMutex.Release();
        }

        /// <summary>
        /// Runs on a thread-pool timer thread every reconnectTime milliseconds.
        /// </summary>
        private void TimerTick(Object stateInfo)
        {
            ReConnect();
        }

        /// <summary>
        /// Public, so callers can force a check. It reopens only when the proxy is null or in a
        /// state other than Opened or Opening, such as Faulted, Closed or Created.
        /// </summary>
        public void ReConnect()
        {
            namedPipeProxyMutex.Wait();

            try
            {
                if (namedPipeProxy != null)
                {
                    // Opening also counts as healthy, so a tick that arrives during a slow open
                    // does not start a second one.
                    if (((IClientChannel)namedPipeProxy).State == CommunicationState.Opened || ((IClientChannel)namedPipeProxy).State == CommunicationState.Opening)
                    {
                        // The finally block still releases the semaphore on this early return.
                        return;
                    }
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                // Released before OpenDuplexChannel is called, because that method waits on the
                // same non-reentrant semaphore and would otherwise block forever.
                namedPipeProxyMutex.Release();
            }

            // Logged at Error level, so every reopen attempt shows in the log, including each
            // failing 15-second retry.
            log.Error("reconnecting IPC");

            OpenDuplexChannel(address);

        }

        /// <summary>
        /// Acts only on an Opened channel. In any other state nothing happens, and the timer keeps
        /// reconnecting.
        /// </summary>
        public void DisConnect()
        {
            namedPipeProxyMutex.Wait();

            log.Debug("");

            try
            {
                if (namedPipeProxy != null && ((IClientChannel)namedPipeProxy).State == CommunicationState.Opened)
                {
                    // Sends the service the same "Messenger" name that Client_Opened passes to
                    // Connect.
                    namedPipeProxy.Disconnect("Messenger");
                    ((IClientChannel)namedPipeProxy).Close(new TimeSpan(0, 0, 5));
                    // The timer is stopped only after a successful close. Setting it to null lets
                    // a later Connect start a fresh one.
                    if (timer != null)
                    {
                        timer.Dispose();
                        timer = null;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("", ex);
            }
            finally
            {
                namedPipeProxyMutex.Release();
            }
        }

        /// <summary>
        /// Raised by the channel once Open succeeds. It does not take the semaphore, so it can run
        /// while OpenDuplexChannel still holds it.
        /// </summary>
        private void Client_Opened(object sender, EventArgs e)
        {
            log.Debug("connected");
            if (namedPipeProxy != null)
            {
                try
                {
                    // Announces this client to the service under the name "Messenger". A failure
                    // is only logged, and the channel stays open.
                    namedPipeProxy.Connect("Messenger");
                }
                catch (Exception ex)
                {
                    log.Error("", ex);
                }
            }
        }

        /// <summary>
        /// Drops both references without closing them and without the semaphore. The next ReConnect
        /// tick then sees a null proxy and opens a new channel at the stored address.
        /// </summary>
        private void Client_Faulted(object sender, EventArgs e)
        {
            log.Debug("connect faulted");
            namedPipeBindingFactory = null;
            namedPipeProxy = null;
        }

        /// <summary>
        /// Returns the service's reply, or null when the channel is not open or the call throws.
        /// The semaphore is held across the awaited remote call, so sends and reconnects run one at
        /// a time.
        /// </summary>
        public async Task<string> SendMessageAsync(CommunicationUnit messageUnit)
        {
            await namedPipeProxyMutex.WaitAsync();

            try
            {
                if (namedPipeProxy != null && ((IClientChannel)namedPipeProxy).State == CommunicationState.Opened)
                {
                    // The message must have at least 7 characters: shorter text makes Substring
                    // throw, and the catch turns that into a null result. Messages that start with
                    // Connect are logged only as that word.
                    if (messageUnit.Message.Substring(0, 7) == "Connect")
                    {
                        log.Debug("IPC message: " + messageUnit.Message.Substring(0, 7));
                    }
                    else
                    {
                        // Other messages are logged truncated: a 100-character message shows its
                        // first 60 characters, while a 20-character one shows all 20.
                        log.Debug("IPC message: " + messageUnit.Message.Substring(0, Math.Min(60, messageUnit.Message.Length)));
                    }

                    return await namedPipeProxy.MessageAsync(messageUnit);
                }
            }
            catch (Exception ex)
            {
                // Errors from the remote call are logged, not rethrown. If the channel faulted,
                // Client_Faulted clears the proxy.
                log.Error("", ex);
            }
            finally
            {
                namedPipeProxyMutex.Release();
            }

            // Reached when the proxy is null or not Opened, or after a caught exception.
            return null;
        }

        /// <summary>
        /// Blocking counterpart of SendMessageAsync, with the same logging, the same 7-character
        /// rule and the same null results.
        /// </summary>
        public string SendMessage(CommunicationUnit messageUnit)
        {
            namedPipeProxyMutex.Wait();

            try
            {
                if (namedPipeProxy != null && ((IClientChannel)namedPipeProxy).State == CommunicationState.Opened)
                {
                    if (messageUnit.Message.Substring(0, 7) == "Connect")
                    {
                        log.Debug("IPC message: " + messageUnit.Message.Substring(0, 7));
                    }
                    else
                    {
                        log.Debug("IPC message: " + messageUnit.Message.Substring(0, Math.Min(60, messageUnit.Message.Length)));
                    }

                    return namedPipeProxy.Message(messageUnit);
                }
            }
            catch (Exception ex)
            {
                log.Error("", ex);
            }
            finally
            {
                namedPipeProxyMutex.Release();
            }

            return null;
        }

        /// <summary>
        /// Sends to a named destination through MessageToSomeone. It logs every message truncated
        /// to 60 characters with no Connect special case, so short messages need no minimum length
        /// here.
        /// </summary>
        public async Task<string> SendMessageToClientAsync(string destinator, CommunicationUnit messageUnit)
        {
            await namedPipeProxyMutex.WaitAsync();

            try
            {
                if (namedPipeProxy != null && ((IClientChannel)namedPipeProxy).State == CommunicationState.Opened)
                {
                    log.Debug("IPC call with target: " + destinator + ", message: " + messageUnit.Message.Substring(0, Math.Min(60, messageUnit.Message.Length)));

                    return await namedPipeProxy.MessageToSomeoneAsync(messageUnit, destinator);
                }
            }
            catch (Exception ex)
            {
                log.Error("", ex);
            }
            finally
            {
                namedPipeProxyMutex.Release();
            }

            return null;
        }

        /// <summary>
        /// Blocking counterpart of SendMessageToClientAsync, returning null in the same cases: a
        /// channel that is not open, or a caught error.
        /// </summary>
        public string SendMessageToClient(string destinator, CommunicationUnit messageUnit)
        {
            namedPipeProxyMutex.Wait();

            try
            {
                if (namedPipeProxy != null && ((IClientChannel)namedPipeProxy).State == CommunicationState.Opened)
                {
                    log.Debug("IPC call with target: " + destinator + ", message: " + messageUnit.Message.Substring(0, Math.Min(60, messageUnit.Message.Length)));

                    return namedPipeProxy.MessageToSomeone(messageUnit, destinator);
                }
            }
            catch (Exception ex)
            {
                log.Error("", ex);
            }
            finally
            {
                namedPipeProxyMutex.Release();
            }

            return null;
        }

        /// <summary>
        /// Returns the instance held by Singleton; the private constructor keeps outside code from
        /// creating another with new.
        /// </summary>
        public static XmppNamedPipeClient Instance()
        {
            return Singleton<XmppNamedPipeClient>.Instance;
        }

        /// <summary>
        /// Entry point for calls that the service makes over the duplex channel. It does not take
        /// the semaphore, so it can run while a send is in progress.
        /// </summary>
        public void Message(CommunicationUnit composite)
        {
            HandleMessage(composite.Message);
        }

        /// <summary>
        /// Deserialises the JSON payload and acts on the first type in the chain below that
        /// matches. A type with no branch is ignored without any logging.
        /// </summary>
        private void HandleMessage(string message)
        {
            JsonMessage msg = JsonMessage.Deserialize(message);
            // Input that cannot be parsed is logged in full and dropped.
            if (msg == null)
            {
                log.Error("Unable deserializing JSON message: " + message);
                return;
            }
            if (msg is JsonMessage_OnConnected)
            {
                // Tracked on the callback thread, before the event task starts.
                Analytics.TrackEvent("XMPPConnected");
                // Events are raised on a thread-pool task that is not awaited, so this callback
                // returns before subscribers finish. Events from separate callbacks may therefore
                // reach subscribers in a different order than they arrived.
                Task.Run(() =>
                {
                    log.Info("OnConnected");
                    JsonMessage_OnConnected help = (JsonMessage_OnConnected)msg;
                    applicationBase.EVENTS.RaiseOnLowLevelXmppConnected(new LowLevelXmppConnectedEventArgs()
                    {
                        Jid = help.Jid
                    });
                }).ConfigureAwait(false);
            }
            else if (msg is JsonMessage_OnDisconnected)
            {
                Analytics.TrackEvent("XMPPDisconnected");
                Task.Run(() =>
                {
                    log.Info("OnDisconnected");
                    JsonMessage_OnDisconnected help = (JsonMessage_OnDisconnected)msg;
                    applicationBase.EVENTS.RaiseOnLowLevelXmppDisconnected(new LowLevelXmppDisconnectedEventArgs()
                    {
                        Reason = help.Reason,
                        ReasonCode = help.ReasonCode
                    });
                }).ConfigureAwait(false);
            }
            else if (msg is JsonMessage_OnConnectionFailed)
            {
                Task.Run(() =>
                {
                    log.Info("OnConnectionFailed");
                    JsonMessage_OnConnectionFailed help = (JsonMessage_OnConnectionFailed)msg;
                    applicationBase.EVENTS.RaiseOnLowLevelXmppConnectionFailed(new LowLevelXmppConnectionFailedEventArgs()
                    {
                        Reason = help.Reason
                    });
                }).ConfigureAwait(false);
            }
            else if (msg is JsonMessage_OnTextMessage)
            {
                Task.Run(() =>
                {
                    log.Info("OnTextMessage");

                    JsonMessage_OnTextMessage help = (JsonMessage_OnTextMessage)msg;

                    // Sibling messages skip the analytics count but are still raised as events.
                    if (!help.Sibling)
                    {
                        Analytics.TrackEvent("ReceivedTextmessage");
                    }

                    applicationBase.EVENTS.RaiseOnTextMessage(new TextMessageEventArgs()
                    {
                        MessageId = help.MessageId,
                        Text = help.Text,
                        OtherParty = help.OtherParty,
                        Subject = help.Subject,
                        Senttime = help.Senttime,
                        Sibling = help.Sibling,
                        Secure = help.Secure,
                        Error = help.Error
                    });
                }).ConfigureAwait(false);
            }
            else if (msg is JsonMessage_OnFileMessage)
            {
                Task.Run(() =>
                {
                    log.Info("OnFileMessage");

                    JsonMessage_OnFileMessage help = (JsonMessage_OnFileMessage)msg;

                    // As with text messages, only non-sibling file messages are counted.
                    if (!help.Sibling)
                    {
                        Analytics.TrackEvent("ReceivedFilemessage");
                    }

                    applicationBase.EVENTS.RaiseOnFileMessage(new FileMessageEventArgs()
                    {
                        MessageId = help.MessageId,
                        OtherParty = help.OtherParty,
                        Senttime = help.Senttime,
                        FileName = help.Filename,
                        FileSize = help.Filesize,
                        FilePath = help.Filepath,
                        AttachmentDescriptor = help.AttachmentDescriptor,
                        Sibling = help.Sibling
                    });
                }).ConfigureAwait(false);
            }
            else if (msg is JsonMessage_OnPresenceNotification)
            {
                Task.Run(() =>
                {
                    log.Info("OnPresenceNotification");

                    JsonMessage_OnPresenceNotification help = (JsonMessage_OnPresenceNotification)msg;
                    applicationBase.EVENTS.RaiseOnPresenceNotification(new PresenceNotificationEventArgs()
                    {
                        From = help.From,
                        Message = help.Message,
                        State = help.State,
                        OnPhone = help.OnPhone,
                    });
                }).ConfigureAwait(false);
            }
            else if (msg is JsonMessage_OnPhonestateNotification)
            {
                Task.Run(() =>
                {
                    log.Info("OnPhonestateNotification");
                    JsonMessage_OnPhonestateNotification help = (JsonMessage_OnPhonestateNotification)msg;
                    applicationBase.EVENTS.RaisePhoneStateNotification(new PhoneStateNotificationEventArgs(help.Number, help.State));
                }).ConfigureAwait(false);
            }
            else if (msg is JsonMessage_OnChatStateNotification)
            {
                Task.Run(() =>
                {
                    log.Info("OnChatStateNotification");

                    JsonMessage_OnChatStateNotification help = (JsonMessage_OnChatStateNotification)msg;
                    applicationBase.EVENTS.RaiseOnChatStateNotification(new ChatStateNotificationEventArgs()
                    {
                        From = help.From,
                        State = help.State,
                    });
                }).ConfigureAwait(false);
            }
            else if (msg is JsonMessage_OnSubscriptionRequest)
            {
                Task.Run(() =>
                {
                    log.Info("OnSubscriptionRequest");

                    JsonMessage_OnSubscriptionRequest help = (JsonMessage_OnSubscriptionRequest)msg;
                    applicationBase.EVENTS.RaiseOnSubscriptionRequest(new SubscriptionRequestEventArgs()
                    {
                        From = help.From,
                        Message = help.Message
                    });
                }).ConfigureAwait(false);
            }
            else if (msg is JsonMessage_OnReadReceipt)
            {
                Task.Run(() =>
                {
                    log.Info("OnReadReceipt");

                    JsonMessage_OnReadReceipt help = (JsonMessage_OnReadReceipt)msg;
                    applicationBase.EVENTS.RaiseOnReadReceipt(new ReadReceiptEventArgs()
                    {
                        OtherParty = help.OtherParty,
                        MessageId = help.MessageId,
                        Timestamp = help.Timestamp
                    });
                }).ConfigureAwait(false);
            }

            else if (msg is JsonMessage_OnDeliveryReceipt)
            {
                Task.Run(() =>
                {
                    log.Info("OnDeliveryReceipt");

                    JsonMessage_OnDeliveryReceipt help = (JsonMessage_OnDeliveryReceipt)msg;
                    applicationBase.EVENTS.RaiseOnDeliveryReceipt(new DeliveryReceiptEventArgs()
                    {
                        OtherParty = help.OtherParty,
                        MessageId = help.MessageId,
                        Timestamp = help.Timestamp
                    });
                }).ConfigureAwait(false);
            }
            else if (msg is JsonMessage_OnHealthStatus)
            {
                Task.Run(() =>
                {
                    log.Info("OnHealthStatus");

                    JsonMessage_OnHealthStatus help = (JsonMessage_OnHealthStatus)msg;
                    applicationBase.EVENTS.RaiseOnHealthStatus(new HealthStatusEventArgs()
                    {
                        Code = help.Code,
                        Error = help.Error,
                        Reason = help.Reason,
                        Type = help.Type
                    });
                }).ConfigureAwait(false);
            }

            else if (msg is JsonMessage_UpdateChat)
            {
                Task.Run(() =>
                {
                    JsonMessage_UpdateChat help = (JsonMessage_UpdateChat)msg;
                    log.Info("UpdateChat " + help.Jid);
                    applicationBase.EVENTS.RaiseUpdateChat(new UpdateChatEventArgs()
                    {
                        Jid = help.Jid
                    });
                }).ConfigureAwait(false);
            }

            else if (msg is JsonMessage_UpdateSpeeddial)
            {

                // Unlike the task-based branches above, this runs on the callback thread, so the
                // callback waits for the subscribers.
                log.Info("UpdateSpeeddial");

                JsonMessage_UpdateSpeeddial help = (JsonMessage_UpdateSpeeddial)msg;
                applicationBase.EVENTS.RaiseSpeeddialUpdate(new SpeeddialUpdateEventArgs(help.Id, help.Number, help.Label, help.Jid, help.Intern, help.Dialnow));
            }

            else if (msg is JsonMessage_UpdateCalllists)
            {
                log.Info("UpdateCalllists");
                // Carries no data; subscribers receive an empty EventArgs.
                applicationBase.EVENTS.RaiseCalllistUpdate(new EventArgs());
            }

            else if (msg is JsonMessage_Foreground)
            {
                log.Info("Foreground");
                // Called directly on the callback thread, not through the dispatcher.
                Utils.BringToFront(Switcher.mainWindow);
            }

            else if (msg is JsonMessage_ChangeSkin)
            {
                JsonMessage_ChangeSkin help = (JsonMessage_ChangeSkin)msg;
                log.Info("Change skin (name: " + Convert.ToString(help.Name));
                // An empty name skips the reload. Any other name is applied on the UI thread, and
                // Invoke blocks this callback until the skin is loaded and the bindings are
                // refreshed.
                if (help.Name != string.Empty)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        SkinManager.LoadSkin(help.Name, applicationBase);
                        // Raised after LoadSkin, so the refreshed bindings see the newly loaded
                        // skin.
                        applicationBase.EVENTS.RaiseForceRefreshBindings(new EventArgs());
                    }));
                }
            }

            else if (msg is JsonMessage_Chat)
            {
                log.Info("Chat");

                JsonMessage_Chat help = (JsonMessage_Chat)msg;
                Task.Run(() =>
                {
                    // An empty OtherParty raises OpenChat with null instead of a specific contact.
                    if (help.OtherParty != string.Empty)
                    {
                        applicationBase.EVENTS.RaiseOpenChat(new OpenChatEventArgs(new Jid(help.OtherParty), help.Message));
                    }
                    else
                    {
                        applicationBase.EVENTS.RaiseOpenChat(null);
                    }

                }).ConfigureAwait(false);
            }

            else if (msg is JsonMessage_Shutdown)
            {
                log.Info("Shutdown");
                // Closing is marshalled to the UI thread, and Invoke blocks this callback until
                // CloseApp returns.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Switcher.mainWindow.CloseApp();

                }));
            }

            else if (msg is JsonMessage_Ping)
            {
                // Only logged; no event is raised.
                log.Info("Ping");
            }

            else if (msg is JsonMessage_OpenSettings)
            {
                log.Info("OpenSettings");
                // Raised directly on the callback thread, without a task.
                applicationBase.EVENTS.RaiseOpenSettings(new EventArgs());
            }

        }

    }
}
