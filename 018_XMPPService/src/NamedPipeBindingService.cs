/*
 * Hosts the duplex IPC endpoint that local client processes call, and keeps one static map from
 * each client's callback channel to the name it registered with. A client must call Connect before
 * anything else. Message and MessageAsync pass a request to JsonIpcHandler, tagged with the
 * caller's name, only when the calling channel is in that map, and return null otherwise.
 * MessageToSomeone relays between registered clients by name, while the static SendMessage and
 * SendMessageToAll push to clients from outside a call. Every callback send takes the shared
 * sendLock, and removing the last client shuts the application down.
 */
using log4net;
using NamedPipeServiceLibrary;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

using System.Windows.Forms;
using TeamSIPHelper;
using TeamSIPUtilities;

namespace XMPPService
{
    /// <summary>
    /// PerSession gives each connection its own instance, but the client map and lock are static,
    /// so all sessions share them. Multiple concurrency lets calls overlap, and turning off the
    /// synchronization context stops calls from being dispatched onto the Windows Forms thread.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]

    public class NamedPipeBindingService : INamedPipeBindingService
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Maps each connected client's callback channel to the name it gave in Connect. Names are
        /// kept unique by Connect; a concurrent dictionary, as calls run concurrently.
        /// </summary>
        static ConcurrentDictionary<INamedPipeBindingCallbackService, string> clientCallBackService = new ConcurrentDictionary<INamedPipeBindingCallbackService, string>(new CallbackSessionComparer());

        /// <summary>
        /// Callbacks are sent one at a time: Mono's net.tcp encoder is shared by all clients'
        /// connections, and two sends at once corrupt each other.
        /// </summary>
        static readonly object sendLock = new object();

        /// <summary>
        /// Overwritten by every Connect, so it holds whichever client's channel connected last;
        /// nothing here clears it on disconnect.
        /// </summary>
        public static INamedPipeBindingCallbackService Callback { get; set; }

        /// <summary>
        /// The caller is identified by its callback channel, not by any name in the message, so an
        /// unregistered caller or a call with no operation context gets null.
        /// </summary>
        public async System.Threading.Tasks.Task<string> MessageAsync(CommunicationUnit composite)
        {
            var callback = OperationContext.Current?.GetCallbackChannel<INamedPipeBindingCallbackService>();
            if (callback != null && clientCallBackService.ContainsKey(callback))
            {
                var sender = clientCallBackService[callback];
                return await JsonIpcHandler.Instance().HandleMessageAsync(sender, composite.Message);
            }
            return null;
        }

        /// <summary>
        /// Blocking twin of MessageAsync, with the same lookup and the same null result for
        /// unregistered callers.
        /// </summary>
        public string Message(CommunicationUnit composite)
        {
            var callback = OperationContext.Current?.GetCallbackChannel<INamedPipeBindingCallbackService>();
            if (callback != null && clientCallBackService.ContainsKey(callback))
            {
                    var sender = clientCallBackService[callback];
                    return JsonIpcHandler.Instance().HandleMessage(sender, composite.Message);
            }
            return null;
        }


        /// <summary>
        /// Returns string.Empty once the target's callback has been sent. It returns null if the
        /// target name or the caller is unregistered, or if anything in the try throws.
        /// composite.Message must not be null, because the debug log runs before the try.
        /// </summary>
        public string MessageToSomeone(CommunicationUnit composite, string someoneName)
        {
            // Logs at most 30 characters: a 50-character message logs its first 30, and a
            // 10-character message logs all 10.
            log.Debug("IPC relay message to: " + someoneName + ", message: " + composite.Message.Substring(0, Math.Min(30, composite.Message.Length)));
            try {
                if (clientCallBackService.Values.Contains(someoneName))
                {
                    var callback = OperationContext.Current?.GetCallbackChannel<INamedPipeBindingCallbackService>();
                    if (callback == null || !clientCallBackService.ContainsKey(callback))
                    {
                        log.Error("Receiver not found");
                        return null;
                    }
                    log.Debug("Found client " + someoneName);
                    var sender = clientCallBackService[callback];
                    // The target can disconnect between the name check above and this lookup;
                    // First then throws, the catch logs it, and null is returned.
                    var target = clientCallBackService.Where(p => p.Value == someoneName).First();
                    // Holding sendLock serializes this send with every other callback from any
                    // session.
                    lock (sendLock) target.Key.Message(composite);
                    // A 45-character message appears as its first 30 characters plus " ...", while
                    // a message of exactly 30 appears whole.
                    var msg = "Relayed message to " + someoneName + " (" + (composite.Message.Length > 30 ? composite.Message.Substring(0, 30) + " ..." : composite.Message) + ")";
                    log.Info(msg);
                    JsonIpcHandler.Instance().writeEventLog(msg);
                    return string.Empty;
                } else {
                    log.Debug("Unable to relay message. Target is not available: " + someoneName);
                }
            } catch (Exception e) {
                log.Error("Unable to relay message to " + someoneName, e);
            }
            return null;
        }

        /// <summary>
        /// Same rules and results as MessageToSomeone, except that the send is awaited.
        /// </summary>
        public async System.Threading.Tasks.Task<string> MessageToSomeoneAsync(CommunicationUnit composite, string someoneName)
        {
            log.Debug("IPC relay message to: " + someoneName + ", message: " + composite.Message.Substring(0, Math.Min(30, composite.Message.Length)));
            try {
                if (clientCallBackService.Values.Contains(someoneName))
                {
                    var callback = OperationContext.Current?.GetCallbackChannel<INamedPipeBindingCallbackService>();
                    if (callback == null || !clientCallBackService.ContainsKey(callback))
                    {
                        log.Error("Receiver not found");
                        return null;
                    }
                    log.Debug("Found client " + someoneName);
                    var sender = clientCallBackService[callback];
                    var target = clientCallBackService.Where(p => p.Value == someoneName).First();

                    // The locked send runs on a pool thread, so this call awaits it instead of
                    // blocking while other sends hold the lock. Exceptions from the send come back
                    // through the await into the catch.
                    await System.Threading.Tasks.Task.Run(new Action(delegate
                    {
                        lock (sendLock) target.Key.Message(composite);
                    }));

                    var msg = "Relayed message to " + someoneName + " (" + (composite.Message.Length > 30 ? composite.Message.Substring(0, 30) + " ..." : composite.Message) + ")";
                    log.Info(msg);
                    JsonIpcHandler.Instance().writeEventLog(msg);
                    return string.Empty;
                } else {
                    log.Debug("Unable to relay message. Target is not available: " + someoneName);
                }
            } catch (Exception e) {
                log.Error("Unable to relay message to " + someoneName, e);
            }
            return null;
        }

        /// <summary>
        /// Sends to one client after the other and returns when all are sent. A client whose
        /// channel was aborted is unregistered, which may trigger the last-client shutdown.
        /// </summary>
        public static void SendMessageToAll(string message)
        {
            log.Debug("IPC callback to all: " + message.Substring(0, Math.Min(30, message.Length)));
            if (clientCallBackService.Count > 0)
            {
                // Iterates over a copy of the keys, because an aborted client is removed from the
                // map during the loop.
                clientCallBackService.Keys.ToList().ForEach(delegate (INamedPipeBindingCallbackService callback) {
                    try {
                        lock (sendLock) callback.Message(new CommunicationUnit { Message = message });
                    } catch (CommunicationObjectAbortedException e)
                    {
                        log.Error("SendMessageToAll failed. Communication aborted.", e);
                        if (clientCallBackService.ContainsKey(callback))
                        {
                            log.Error("Callback target was: " + clientCallBackService[callback]);
                            // Failures in removal, including the shutdown path, are swallowed so
                            // the remaining clients are still tried.
                            try {
                                enumRemoveCallback(callback);
                            } catch (Exception) {
                            }
                        }
                    } catch (Exception e) {
                        log.Error("SendMessageToAll failed", e);
                    }
                });
            }
        }

        /// <summary>
        /// An unknown receiver yields a default pair with a null Key, so nothing is sent and
        /// nothing is reported. Exceptions from the send itself reach the caller.
        /// </summary>
        public static void SendMessage(string receiver, string message)
        {
            log.Debug("IPC callback: " + message.Substring(0, Math.Min(30, message.Length)));
            var callback = clientCallBackService.FirstOrDefault(x => x.Value == receiver).Key;
            if (callback != null)
            {
                lock (sendLock) callback.Message(new CommunicationUnit { Message = message });
            }
        }


        /// <summary>
        /// Reusing a registered name drops the older channel's entry, so the newest connection gets
        /// that name's messages. Single depends on names staying unique. If this channel is already
        /// a key, TryAdd keeps its old name, and the false it returns goes unchecked.
        /// </summary>
        public void Connect(string name) {
            log.Info("Connect: " + name);
            Callback = OperationContext.Current.GetCallbackChannel<INamedPipeBindingCallbackService>();
            if (clientCallBackService.Values.Contains(name)) clientCallBackService.TryRemove(clientCallBackService.Where(p => p.Value == name).Single().Key, out _);
            clientCallBackService.TryAdd(OperationContext.Current.GetCallbackChannel<INamedPipeBindingCallbackService>(), name);
        }

        /// <summary>
        /// The name is only logged; removal goes by the calling channel. An unregistered caller
        /// makes InternalDisconnect throw out of this call.
        /// </summary>
        public void Disconnect(string name)
        {
            log.Info("Disconnect: " + name);
            JsonIpcHandler.Instance().writeEventLog("Disconnect: " + name);
            NamedPipeBindingService.InternalDisconnect();
        }

        private static void InternalDisconnect()
        {
            // OperationContext.Current is set only while a service call runs, so this works only
            // inside one.
            var callback = OperationContext.Current?.GetCallbackChannel<INamedPipeBindingCallbackService>();
            if (callback != null && clientCallBackService.ContainsKey(callback))
            {
                enumRemoveCallback(callback);
            } else {
                throw new InvalidOperationException("Cannot find callback");
            }
        }
        /// <summary>
        /// Whichever removal leaves the map empty runs the shutdown below, whether it comes from a
        /// disconnect or from a failed broadcast.
        /// </summary>
        private static void enumRemoveCallback(INamedPipeBindingCallbackService callback)
        {
            clientCallBackService.TryRemove(callback, out _);

            if (clientCallBackService.Count == 0)
            {
                log.Info("Last client disconnected; logout from server");
                JsonIpcHandler.Instance().writeEventLog("Last client disconnected; logout from server");
                RegistryUtils.SetRegistryValue("Software\\Quarolin\\TeamSIP 2go\\", "XmppServicePort", 0); // do not reconnect
                // The force flag is set before Application.Exit closes the Windows Forms message
                // loops, so it is already in place as they close.
                ApplicationData.Instance().ForceExitApp = true;
                Application.Exit();
            }
        }
    }
}
