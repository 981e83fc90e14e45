/*
 * Keeps a WCF duplex channel to a local XMPP service open, sends it messages and forwards the JSON
 * callbacks it pushes back to a TfTeamSIP event sink. Connect reads the port from the registry and
 * opens the channel, then starts a timer whose ticks call ReConnect every 15 seconds. ReConnect
 * reopens the channel whenever it is not open or opening. A static semaphore serializes channel
 * creation, reconnect checks, disconnects and every send, including across awaits. Faults only
 * clear the proxy, so sends return null until the next timer tick rebuilds the channel.
 */
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json;
using NamedPipeServiceLibrary;
using System;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using TeamSIPUtilities;

namespace MessengerAdapter.IPC
{
    public class XmppNamedPipeClient : INamedPipeBindingCallbackService
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private ChannelFactory<INamedPipeBindingService> namedPipeBindingFactory;
        private INamedPipeBindingService namedPipeProxy;
        private EndpointAddress address;
        /// <summary>
        /// Used as both the first delay and the period of the reconnect timer.
        /// </summary>
        private readonly int reconnectTime = 15000;     // try reconnect each 15 seconds
        private Timer timer;
        private TfTeamSIP eventSink;
        /// <summary>
        /// Int32.MinValue is the sentinel for "no port configured" and picks the configuration-file
        /// endpoint in OpenDuplexChannel.
        /// </summary>
        private int port = Int32.MinValue;
        /// <summary>
        /// Static, so every instance shares one lock over namedPipeBindingFactory, namedPipeProxy
        /// and all send calls.
        /// </summary>
        private static readonly SemaphoreSlim namedPipeProxyMutex = new SemaphoreSlim(1, 1);

        private XmppNamedPipeClient()
        {
        }

        public void SetEventSink(TfTeamSIP eventSink)
        {
            this.eventSink = eventSink;
        }

        #region Connection
        public void Connect()
        {
            log.Debug("");
            // A missing registry value becomes Int32.MinValue through the null-coalescing
            // operator, leaving the port unset.
            port = Convert.ToInt32(RegistryUtils.GetRegistryValue(Registry.CurrentUser, "Software\\Quarolin\\TeamSIP 2go\\", "XmppServicePort") ?? Int32.MinValue);
            // Passing null makes OpenDuplexChannel build the address from the port, or use the
            // configured endpoint.
            OpenDuplexChannel(null);
            // The check keeps repeated Connect calls from stacking extra timers.
            if (timer == null)
            {
                timer = new Timer(TimerTick, null, reconnectTime, reconnectTime);  // check for reconnect in case of error
            }
        }

        private void OpenDuplexChannel(EndpointAddress address)
        {
            namedPipeProxyMutex.Wait();
            try
            {
                // Each open builds a new factory with this object as the callback instance, so
                // service callbacks arrive at Message.
                namedPipeBindingFactory = new DuplexChannelFactory<INamedPipeBindingService>(this, "NamedPipeBindingServiceEndpoint");
                if (address == null)
                {
                    if (port != Int32.MinValue)     // es wurde ein Port mitgegeben
                    {
                        address = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/XMPPService/NamedPipeBindingService", port));
                        namedPipeProxy = namedPipeBindingFactory.CreateChannel(address);
                    }
                    else
                    {
                        // Without a port the address comes from the named endpoint in the
                        // configuration file.
                        namedPipeProxy = namedPipeBindingFactory.CreateChannel();
                    }
                }
                else    // ein C# TeamSIP2Go erwartet diesen Adressaufbau
                {
                    if (port != Int32.MinValue)     // es wurde ein Port mitgegeben
                    {
                        string addr = address.ToString();
                        int dpos = addr.LastIndexOf(":");
                        if (dpos != -1)
                        {
                            int spos = addr.IndexOf("/", dpos);
                            if (spos != -1)
                            {
                                addr = addr.Replace(addr.Substring(dpos + 1, spos - dpos - 1), Convert.ToString(port));
                            }
                        }
                        namedPipeProxy = namedPipeBindingFactory.CreateChannel(address);
                    }
                    else
                    {
                        // This branch is reached only on a reconnect whose stored address is
                        // non-null while no port is known.
                        log.Fatal("Error connecting to XMPPService (missing port number)");
                        // The early return skips the release at the end of the method, so the
                        // semaphore must be freed here or every later caller would block.
                        namedPipeProxyMutex.Release();
                        return;
                    }
                }
                // Stored so ReConnect reopens with the same address; if the default endpoint was
                // used this stays null and the default path is taken again.
                this.address = address;

                ((IClientChannel)namedPipeProxy).Faulted += Client_Faulted;
                ((IClientChannel)namedPipeProxy).Opened += Client_Opened;
                ((IClientChannel)namedPipeProxy).Open();
            }
            catch (CommunicationException ce)
            {
                // Every failure is logged and swallowed; the timer retries later.
                log.Error("", ce);
            }
            catch (TimeoutException te)
            {
                log.Error("", te);
            }
            catch (Exception ex)
            {
                log.Error("", ex);
            }
            // Reached after success and after any caught exception.
            namedPipeProxyMutex.Release();
        }

        private void TimerTick(object stateInfo)
        {
            ReConnect();
        }

        public void ReConnect()
        {
            // The state check runs under the lock, but the lock is released before
            // OpenDuplexChannel takes it again.
            namedPipeProxyMutex.Wait();
            try
            {
                if (namedPipeProxy != null)
                {
                    // Returns early when the channel is open or the factory is still opening; the
                    // finally block still releases the semaphore.
                    if (((IClientChannel)namedPipeProxy).State == CommunicationState.Opened || namedPipeBindingFactory.State == CommunicationState.Opening) return;
                }
            }
            catch
            {
                // do nothing
            }
            finally
            {
                // Runs for the early return too.
                namedPipeProxyMutex.Release();
            }

            log.Error("reconnecting IPC");
            // Reached when the proxy is null after a fault, or closed, or when the state check
            // threw.
            OpenDuplexChannel(address);
        }

        public void DisConnect()
        {
            namedPipeProxyMutex.Wait();
            log.Debug("");
            try
            {
                // Nothing is sent and the timer keeps running if the channel is not open.
                if (namedPipeProxy != null && ((IClientChannel)namedPipeProxy).State == CommunicationState.Opened)
                {
                    // The service is told the client's name before the channel closes.
                    namedPipeProxy.Disconnect("Phone");
                    ((IClientChannel)namedPipeProxy).Abort();   // Close() hangs under Mono
                    if (timer != null)
                    {
                        // Disposing the timer stops further ticks, so the client stays
                        // disconnected.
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
        /// Called through the Opened event; it does not wait on the semaphore, so it can run while
        /// OpenDuplexChannel holds it.
        /// </summary>
        private void Client_Opened(object sender, EventArgs e)
        {
            log.Debug("connected");
            if (namedPipeProxy != null)
            {
                try
                {
                    // Registers this client with the service under the name "Phone" once the
                    // channel is up.
                    namedPipeProxy.Connect("Phone");
                }
                catch (Exception ex)
                {
                    log.Error("", ex);
                }
            }
        }

        private void Client_Faulted(object sender, EventArgs e)
        {
            log.Debug("connect faulted");
            // Clearing both references makes the send methods return null and makes the next
            // ReConnect tick rebuild the channel.
            namedPipeBindingFactory = null;
            namedPipeProxy = null;
        }

        public async Task<string> SendMessageAsync(CommunicationUnit messageUnit)
        {
            // The semaphore is held across the awaited call, so only one send or connection change
            // is in progress at a time.
            await namedPipeProxyMutex.WaitAsync();
            try
            {
                if (namedPipeProxy != null && ((IClientChannel)namedPipeProxy).State == CommunicationState.Opened)
                {
                    // Messages starting with "Connect" log only those seven characters; others log
                    // up to 60, e.g. a 200-character message logs its first 60.
                    if (messageUnit.Message.Length >= 7 && messageUnit.Message.Substring(0, 7) == "Connect")
                    {
                        log.Debug("IPC message: " + messageUnit.Message.Substring(0, 7));
                    }
                    else
                    {
                        log.Debug("IPC message: " + messageUnit.Message.Substring(0, Math.Min(60, messageUnit.Message.Length)));
                    }
                    // The service reply is returned as is.
                    return await namedPipeProxy.MessageAsync(messageUnit);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a null Message, is logged and ends in a null result.
                log.Error("", ex);
            }
            finally
            {
                namedPipeProxyMutex.Release();
            }
            // Null means the channel was not open or the call failed.
            return null;
        }

        /// <summary>
        /// Blocking counterpart of SendMessageAsync with the same locking, logging and
        /// null-on-failure rules.
        /// </summary>
        public string SendMessage(CommunicationUnit messageUnit)
        {
            namedPipeProxyMutex.Wait();
            try
            {
                if (namedPipeProxy != null && ((IClientChannel)namedPipeProxy).State == CommunicationState.Opened)
                {
                    if (messageUnit.Message.Length >= 7 && messageUnit.Message.Substring(0, 7) == "Connect")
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

        /**
         * this sends a message to a client
         * it should be used instead of sendMessage by all clients registed as callackhandlers with the service
         */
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

        /**
         * this sends a message to a client
         * it should be used instead of sendMessage by all clients registed as callackhandlers with the service
         */
        public string SendMessageToClient(string destinator, CommunicationUnit messageUnit)
        {
            namedPipeProxyMutex.Wait();
            try
            {
                if (namedPipeProxy != null && ((IClientChannel)namedPipeProxy).State == CommunicationState.Opened)
                {
                    log.Debug("IPC call with target: " + destinator + ", message: " + messageUnit.Message.Substring(0, Math.Min(80, messageUnit.Message.Length)));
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

        #endregion

        /// <summary>
        /// The constructor is private, so callers obtain the shared instance here.
        /// </summary>
        public static XmppNamedPipeClient Instance()
        {
            return Singleton<XmppNamedPipeClient>.Instance;
        }

        #region callback from service

        /// <summary>
        /// Invoked by the service over the duplex channel.
        /// </summary>
        public void Message(CommunicationUnit composite)
        {
            HandleMessage(composite.Message);
        }

        #endregion
        private void HandleMessage(string message)
        {
            log.Debug(message);
            // Input that does not deserialize into a message returns here without raising
            // anything.
            var msg = JsonIpc.JsonMessage.Deserialize(message);
            if (msg == null)
                return;

            // Dispatching on the thread pool lets the service callback return without waiting for
            // the event sink; the task is not awaited.
            Task.Run(() => {
                // Each message type maps to one Raise method; types not listed are ignored, and
                // with no sink set every event is dropped.
                if (msg is JsonIpc.Callbacks.JsonMessage_OnConnected)
                {
                    log.Debug("OnConnected");
                    var m = (JsonIpc.Callbacks.JsonMessage_OnConnected)msg;
                    eventSink?.RaiseOnConnected(m.Jid);
                }
                else if (msg is JsonIpc.Callbacks.JsonMessage_OnDisconnected)
                {
                    var m = (JsonIpc.Callbacks.JsonMessage_OnDisconnected)msg;
                    eventSink?.RaiseOnDisconnected(m.Reason, m.ReasonCode);
                }
                else if (msg is JsonIpc.Callbacks.JsonMessage_OnConnectionFailed)
                {
                    var m = (JsonIpc.Callbacks.JsonMessage_OnConnectionFailed)msg;
                    eventSink?.RaiseOnConnectionFailed(m.Reason);
                }
                else if (msg is JsonIpc.Callbacks.JsonMessage_OnTextMessage)
                {
                    var m = (JsonIpc.Callbacks.JsonMessage_OnTextMessage)msg;
                    eventSink?.RaiseOnTextMessage(m.MessageId, m.OtherParty, m.Text, m.Subject, m.Senttime, m.Sibling);
                }
                else if (msg is JsonIpc.Callbacks.JsonMessage_OnFileMessage)
                {
                    var m = (JsonIpc.Callbacks.JsonMessage_OnFileMessage)msg;
                    eventSink?.RaiseOnFileMessage(m.MessageId, m.OtherParty, m.Filepath, m.Filename, m.Filesize, m.Senttime, m.Sibling);
                }
                else if (msg is JsonIpc.Callbacks.JsonMessage_OnPresenceNotification)
                {
                    var m = (JsonIpc.Callbacks.JsonMessage_OnPresenceNotification)msg;
                    eventSink?.RaiseOnPresenceNotification(m.From, m.Message, m.State, m.Source, m.OnPhone);
                }
                else if (msg is JsonIpc.Callbacks.JsonMessage_OnSubscriptionRequest)
                {
                    var m = (JsonIpc.Callbacks.JsonMessage_OnSubscriptionRequest)msg;
                    eventSink?.RaiseOnSubscriptionRequest(m.From, m.Message);
                }
                else if (msg is JsonIpc.Callbacks.JsonMessage_OnHealthStatus)
                {
                    var m = (JsonIpc.Callbacks.JsonMessage_OnHealthStatus)msg;
                    eventSink?.RaiseOnHealthStatus(m.Reason, m.Error, m.Type, m.Code);
                }
                else if (msg is JsonIpc.PhoneMessages.JsonMessage_Dial)
                {
                    var m = (JsonIpc.PhoneMessages.JsonMessage_Dial)msg;
                    eventSink?.RaiseOnDial(m.Number);
                }
                else if (msg is JsonIpc.JsonMessage_Setting)
                {
                    var m = (JsonIpc.JsonMessage_Setting)msg;
                    // Values of any type other than string, bool or int reach the sink as an empty
                    // string.
                    string value = string.Empty;
                    if (m.Value is string)
                    {
                        value = (string)m.Value;
                    }
                    else if (m.Value is bool)
                    {
                        bool b = (bool)m.Value;
                        // Booleans become lowercase text, e.g. true gives "true".
                        value = b ? "true" : "false";
                    }
                    else if (m.Value is int)
                    {
                        int i = (int)m.Value;
                        // Integers become decimal text, e.g. 42 gives "42".
                        value = Convert.ToString(i);
                    }
                    eventSink?.RaiseOnSetting(m.Key, value);
                }
            }).ConfigureAwait(false);
        }
    }
}
