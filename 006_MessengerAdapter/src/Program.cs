/*
 * Exposes a COM-visible object that lets a COM host drive a separate XMPPService process over a
 * named pipe and receive that side's notifications as COM events. Start must run first. It
 * registers the object as the pipe client's event sink, backs up the service log, launches the
 * service unless the current user already runs one, waits on a named event for readiness, and only
 * then connects the pipe client. The other public methods each serialize one JSON message type and
 * pass it to the shared XmppNamedPipeClient instance. The Raise methods fire the matching events
 * and log COM failures raised by subscribers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using JsonIpc;
using JsonIpc.PhoneMessages;
using log4net;
using MessengerAdapter.IPC;
using Newtonsoft.Json;
using NamedPipeServiceLibrary;
using TeamSIPUtilities;


namespace MessengerAdapter {
    /// <summary>
    /// ClassInterfaceType.None means COM clients reach the object only through ITfTeamSIP, and
    /// ComSourceInterfaces publishes the events below through ITfTeamSIPEvents. COM interop pairs
    /// each event with a member of that interface by name, so renaming an event or changing a
    /// delegate signature breaks the COM subscribers.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), ComVisible(true), ComSourceInterfaces(typeof(ITfTeamSIPEvents)), Guid("2C99B6AA-C8A1-4EE8-9657-7F178CA5B3D8")]
    public class TfTeamSIP : ITfTeamSIP {
        //Class variables.
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Holds only a process that this instance launched itself. It stays null when an
        /// XMPPService of the current user was already running, and StopXmppService clears it
        /// again, so it never kills someone else's process.
        /// </summary>
        private Process process;

        public TfTeamSIP() { }

        /// <summary>
        /// The delegate signatures define the parameter lists that COM subscribers receive. They
        /// must stay in step with the matching members of ITfTeamSIPEvents.
        /// </summary>
        public delegate void OnConnectedEventHandler(string jid);

        public delegate void OnConnectionFailedEventHandler(string reason);

        public delegate void OnDialEventHandler(string number);

        public delegate void OnDisconnectedEventHandler(string reason, int reasonCode);

        public delegate void OnFileMessageEventHandler(string messageId, string otherParty, string filepath, string filename, int filesize, DateTime senttime, bool sibling);

        public delegate void OnHealthStatusEventHandler(string reason, string error, string type, int code);

        public delegate void OnPresenceNotificationEventHandler(string from, string message, int state, int source, bool onPhone);

        public delegate void OnSettingEventHandler(string key, string value);

        public delegate void OnSubscriptionRequestEventHandler(string otherParty, string message);

        public delegate void OnTextMessageEventHandler(string messageId, string otherParty, string text, string subject, DateTime senttime, bool sibling);

        /// <summary>
        /// Decides whether a new XMPPService must be launched by looking for a running process
        /// owned by the current Windows user. A launched process is stored in the process field,
        /// which Start then checks.
        /// </summary>
        private void StartXmppService()
        {
            // Starts as true, so a new service is launched when no XMPPService process exists or
            // when none of them can be matched to the current user.
            bool startedByOtherUser = true;
            // check if the current user or another user is running the XMPPService
            Process[] processes = Process.GetProcessesByName("XMPPService");
            log.Debug("Process count: " + Convert.ToString(processes.Length));
            foreach (Process p in processes)
            {
                string startUserName = string.Empty;
                // If the owner of a process cannot be read, the process is skipped and cannot
                // count as the current user's instance.
                try
                {
                    startUserName = p.WindowsIdentity().Name;
                }
                catch (Exception)
                {
                    // when the error code is 5 ==> not enough rights to get the user who started the process
                    continue;
                }
                string currentUserName = WindowsIdentity.GetCurrent().Name;
                log.Debug("Current user: " + currentUserName);
                if (startUserName.Contains(Environment.UserName))
                {
                    startedByOtherUser = false;
                    break;
                }
            }

            if (startedByOtherUser)
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                // Uses the fixed build-output path only if a file exists there. Otherwise the bare
                // executable name is passed to Process.Start.
                if (File.Exists("C:\\Quarolin\\TeamSIP2goNET_3.9\\XMPPService\\bin\\x86\\Debug\\XMPPService.exe"))
                {
                    startInfo.FileName = "C:\\Quarolin\\TeamSIP2goNET_3.9\\XMPPService\\bin\\x86\\Debug\\XMPPService.exe";
                }
                else
                {
                    startInfo.FileName = "XMPPService.exe";
                }
                // RedirectStandardOutput requires UseShellExecute to be false. Process.Start
                // throws otherwise.
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = true;

                process = Process.Start(startInfo);
            }
        }

        /// <summary>
        /// Kills the launched service, if any. Start calls it when the service does not signal
        /// readiness or an exception occurs.
        /// </summary>
        private void StopXmppService() {
            if (process != null) {
                try {
                    process.Kill();
                }
                catch (Exception) {
                    // It may occur that the process is already terminating when we try to call Kill()
                    // Ignore exception in such cases.
                }
                // Cleared even when Kill failed, so a later call does nothing.
                process = null;
            }
        }

        /// <summary>
        /// Every Raise method follows the same pattern. With no subscribers, the null-conditional
        /// call does nothing. Only COMException from a subscriber is caught and logged at debug
        /// level; any other exception thrown by a handler reaches the caller.
        /// </summary>
        public void RaiseOnDial(string number) {
            try {
                OnDial?.Invoke(number);
            }
            catch (COMException e) {
                log.Debug("", e);
            }
        }

        public void RaiseOnSetting(string key, string value) {
            try {
                OnSetting?.Invoke(key, value);
            }
            catch (COMException e) {
                log.Debug("", e);
            }
        }

        public void RaiseOnPresenceNotification(string from, string message, int state, int source, bool onPhone) {
            try {
                OnPresenceNotification?.Invoke(from, message, state, source, onPhone);
            }
            catch (COMException e) {
                log.Debug("", e);
            }
        }

        public void RaiseOnTextMessage(string messageId, string otherParty, string text, string subject, DateTime senttime, bool sibling) {
            try {
                OnTextMessage?.Invoke(messageId, otherParty, text, subject, senttime, sibling);
            }
            catch (COMException e) {
                log.Debug("", e);
            }
        }

        public void RaiseOnSubscriptionRequest(string otherParty, string message) {
            try {
                OnSubscriptionRequest?.Invoke(otherParty, message);
            }
            catch (COMException e) {
                log.Debug("", e);
            }
        }

        public void RaiseOnFileMessage(string messageId, string otherParty, string filepath, string filename, int filesize, DateTime senttime, bool sibling) {
            try {
                OnFileMessage?.Invoke(messageId, otherParty, filepath, filename, filesize, senttime, sibling);
            }
            catch (COMException e) {
                log.Debug("", e);
            }
        }


        /// <summary>
        /// Passes the jid through unchanged to subscribers of OnConnected.
        /// </summary>
        public void RaiseOnConnected(string jid) {
            try {
                OnConnected?.Invoke(jid);
            }
            catch (COMException e) {
                log.Debug("", e);
            }
        }

        /// <summary>
        /// Both the reason text and the numeric reason code are forwarded exactly as received.
        /// </summary>
        public void RaiseOnDisconnected(string reason, int reasonCode) {
            try {
                OnDisconnected?.Invoke(reason, reasonCode);
            }
            catch (COMException e) {
                log.Debug("", e);
            }
        }

        public void RaiseOnConnectionFailed(string reason) {
            try {
                OnConnectionFailed?.Invoke(reason);
            }
            catch (COMException e) {
                log.Debug("", e);
            }
        }

        public void RaiseOnHealthStatus(string reason, string error, string type, int code) {
            try {
                OnHealthStatus?.Invoke(reason, error, type, code);
            }
            catch (COMException e) {
                log.Debug("", e);
            }
        }

        /// <summary>
        /// Fields behind these events are what the Raise methods invoke. COM clients attach through
        /// the connection point, and managed callers through +=.
        /// </summary>
        public event OnConnectedEventHandler OnConnected;

        public event OnConnectionFailedEventHandler OnConnectionFailed;

        public event OnDialEventHandler OnDial;

        public event OnDisconnectedEventHandler OnDisconnected;

        public event OnFileMessageEventHandler OnFileMessage;

        public event OnHealthStatusEventHandler OnHealthStatus;

        public event OnPresenceNotificationEventHandler OnPresenceNotification;

        public event OnSettingEventHandler OnSetting;

        public event OnSubscriptionRequestEventHandler OnSubscriptionRequest;

        public event OnTextMessageEventHandler OnTextMessage;

        /// <summary>
        /// Returns true only after the service has signalled readiness (or was already running) and
        /// the pipe client has been told to connect. Every failure path returns false after
        /// stopping any process launched here.
        /// </summary>
        public bool Start() {
            log.Debug("");
            // The sink is set before the service starts and before Connect, so it is already in
            // place when the connection comes up.
            XmppNamedPipeClient.Instance().SetEventSink(this);

            // Save the log file from XMPPService, ready for next run.
            try {
                // The log folder lives under the user's local application data.
                string logFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\QuaroLin\\TeamSIP 2go\\";
                // Copies the previous XMPPService.log to the backup name, overwriting an older
                // backup, before a new service run can write to the log. A missing log or locked
                // file is only logged and does not stop Start.
                File.Copy(logFolder + "XMPPService.log", logFolder + "XMPPService.bak.log", true);
            }
            catch (Exception e) {
                log.Error("", e);
            }

            try //to wait for a named event
            {
                // Grants the built-in Users group Synchronize and Modify on the event, so a
                // process of that group can wait on it and set it.
                System.Security.AccessControl.EventWaitHandleAccessRule ewhRule = new EventWaitHandleAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                                                                              EventWaitHandleRights.Synchronize | EventWaitHandleRights.Modify,
                                                                              System.Security.AccessControl.AccessControlType.Allow);
                EventWaitHandleSecurity ewh_security = new EventWaitHandleSecurity();
                ewh_security.AddAccessRule(ewhRule);
                bool handleCreated;
                // Auto-reset and initially unsignalled. A single Set releases exactly one WaitOne
                // and the event then resets itself. The name places it in the session-local
                // namespace, where the service must set the same name to report readiness.
                EventWaitHandle serviceStarted = new EventWaitHandle(false, EventResetMode.AutoReset, "Local\\TfIpcNotificationPhone", out handleCreated, ewh_security);

                StartXmppService();

                // StartXmppService leaves process null when it found the current user's service
                // already running.
                if (process == null) {
                    // No new process was started, because one was already open. So we do not wait for that process to start up.
                    log.Debug("XMPPService is already running");
                    // Signals the event here so the following WaitOne returns at once instead of
                    // waiting out the timeout for a service that will not signal again.
                    serviceStarted.Set();
                }

                // WaitOne blocks the calling thread for up to 15000 ms. A false result means no
                // signal arrived in that time.
                if (!serviceStarted.WaitOne(15000)) // Halt Teamsip load for max 15 seconds waiting for it to load. 
                {
                    log.Error("Timeout while waiting for XMPPService running");
                    StopXmppService();
                    return false;
                }
            }
            catch (Exception e) {
                log.Error("Error starting XMPPService", e);
                StopXmppService();
                return false;
            }

            // Connect is reached only after readiness, so the pipe server side is expected to
            // exist by then.
            XmppNamedPipeClient.Instance().Connect();

            return true;
        }

        /// <summary>
        /// Closes only the pipe client connection. A process launched by Start keeps running.
        /// </summary>
        public void Disconnect()
        {
            log.Debug("");
            XmppNamedPipeClient.Instance().DisConnect();
        }

        /// <summary>
        /// Sent to the pipe client named "Messenger" rather than through SendMessageAsync. The
        /// return value of SendMessageToClient is not used, and failures are only logged.
        /// </summary>
        public void Chat(string otherParty, string displayName, string messageText)
        {
            log.Debug("");
            try
            {
                var msg = new JsonMessage_Chat
                { OtherParty = otherParty, DisplayName = displayName, Message = messageText };
                var jsonstr = msg.Serialize();
                XmppNamedPipeClient.Instance().SendMessageToClient("Messenger", new CommunicationUnit
                { Message = jsonstr });
            }
            catch (Exception e)
            {
                log.Error("", e);
            }
        }
        

        /// <summary>
        /// Sends the shutdown message to the "Messenger" client and ignores any reply. Compare
        /// Exit, which sends its message through SendMessageAsync.
        /// </summary>
        public void Shutdown() {
            log.Debug("");
            try {
                var msg = new JsonMessage_Shutdown();
                var jsonstr = msg.Serialize();
                XmppNamedPipeClient.Instance().SendMessageToClient("Messenger", new CommunicationUnit {
                    Message = jsonstr
                });
            }
            catch (Exception e) {
                log.Error("", e);
            }
        }

        /// <summary>
        /// Because the method is async void, the COM caller gets control back at the first await
        /// and cannot observe completion. Exceptions after that point are still caught by the
        /// surrounding try and logged.
        /// </summary>
        public async void Login(string server, string username, string password, int port, string workingFolder)
        {
            log.Debug("Login");
            try
            {
                // The connection data, including the password, goes into the JSON message as
                // given.
                var msg = new JsonMessage_Connect
                {Server = server, Username = username, Password = password, Port = port, WorkingFolder = workingFolder};
                var jsonstr = msg.Serialize();
                await XmppNamedPipeClient.Instance().SendMessageAsync(new NamedPipeServiceLibrary.CommunicationUnit
                {Message = jsonstr});
            }
            catch (Exception e)
            {
                log.Error("", e);
            }
        }

        public async void Logout() {
            log.Debug("Logout");
            try {
                var msg = new JsonMessage_Disconnect();
                var jsonstr = msg.Serialize();
                await XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit
                {
                   Message = jsonstr 
                });
            }
            catch (Exception e) {
                log.Error("", e);
            }
        }

        /// <summary>
        /// Sends state, text, source and validUntil unchanged in a SetPEPStatus message.
        /// </summary>
        public async void SetPresence(string jid, int state, string messageText, int source, long validUntil) {
            log.Debug("SetPresence");
            try {
                var msg = new JsonMessage_SetPEPStatus { State = state, Message = messageText, Source = source, ValidUntil = validUntil};
                var jsonstr = msg.Serialize();
                await XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit
                {Message = jsonstr });
            }
            catch (Exception e) {
                log.Error("", e);
            }
        }

        /// <summary>
        /// Requests presence for one jid and reports the answer asynchronously through
        /// OnPresenceNotification rather than as a return value.
        /// </summary>
        public async void GetPresence(string jid)
        {
            log.Debug("GetPresence");
            try
            {
                var msg = new JsonMessage_GetPresenceInfo {Jid = jid};
                var jsonstr = msg.Serialize();
                var result = await XmppNamedPipeClient.Instance()
                               .SendMessageAsync(new CommunicationUnit
                               {Message = jsonstr});
                // An empty or whitespace reply raises no event.
                if (!string.IsNullOrWhiteSpace(result))
                {
                    // The reply is deserialized by JsonMessage.Deserialize and cast to the result
                    // type. Any other message type throws an InvalidCastException, which the catch
                    // below logs.
                    var resultMessage =
                        (JsonMessage_GetPresenceInfo_Result)JsonMessage.Deserialize(result);
                    // The event carries the jid that was asked for, together with state, text,
                    // source and phone flag from the reply.
                    RaiseOnPresenceNotification(jid, resultMessage.StateMessage, resultMessage.State,
                                                resultMessage.Source, resultMessage.OnPhone);
                }
            }
            catch (Exception e) {
                log.Error("", e);
            }
        }

        /// <summary>
        /// Synchronous, unlike most senders here: it waits for the reply and returns it as one
        /// comma-separated string. On any failure the string built so far is returned, which is
        /// empty in every case handled below.
        /// </summary>
        public string GetRoster() {
            log.Debug("");
            string roster = string.Empty;
            try {
                var msg = new JsonMessage_GetRoster();
                var jsonMsg = msg.Serialize();
                string jsonResult = string.Empty;
                jsonResult = XmppNamedPipeClient.Instance().SendMessage(new CommunicationUnit
                {Message = jsonMsg});
                if (!string.IsNullOrWhiteSpace(jsonResult)) {
                    // Expects a JSON array of strings. For ["101","102"] the loop yields
                    // "101,102". A reply of "null" makes phoneNumbers null, so the foreach throws,
                    // the catch logs it and an empty string is returned.
                    var phoneNumbers = JsonConvert.DeserializeObject<List<string>>(jsonResult);
                    foreach (var number in phoneNumbers) {
                        // A comma is added only once roster holds non-whitespace text, so blank
                        // leading entries add no separator.
                        if (!string.IsNullOrWhiteSpace(roster))
                            roster += ",";
                        roster += number;
                    }
                }
                else {
                    log.Error("Result of JsonMessage_GetRoster is null");
                }

            }
            catch (Exception e) {
                log.Error("", e);
            }
            return roster;
        }

        /// <summary>
        /// SubscribeToRoster and AddToRoster build the same two fields and differ only in the
        /// message type they send.
        /// </summary>
        public async void SubscribeToRoster(string jid, string name) {
            log.Debug("SubscribeToRoster");
            try {
                var msg = new JsonMessage_SubscribeToRoster {Jid = jid, Name = name};
                var jsonstr = msg.Serialize();
                await XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit
                { Message = jsonstr });
            }
            catch (Exception e) {
                log.Error("", e);
            }
        }

        public async void AddToRoster(string jid, string name) {
            log.Debug("AddToRoster");
            try {
                var msg = new JsonMessage_AddToRoster {Jid = jid, Name = name};
                var jsonstr = msg.Serialize();
                await XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit
                { Message = jsonstr });
            }
            catch (Exception e) {
                log.Error("", e);
            }
        }

        /// <summary>
        /// Only the jid is needed to remove a contact.
        /// </summary>
        public async void RemoveFromRoster(string jid) {
            log.Debug("RemoveFromRoster");
            try {
                var msg = new JsonMessage_RemoveFromRoster {Jid = jid };
                var jsonstr = msg.Serialize();
                await XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit
                { Message = jsonstr });
            }
            catch (Exception e) {
                log.Error("", e);
            }
        }

        /// <summary>
        /// Forwards a number with an integer state code, sent without waiting for any result.
        /// </summary>
        public async void SetPhoneState(string number, int state)
        {
            log.Debug("SetPhoneState");
            try
            {
                var msg = new JsonMessage_SetPhoneState{Number = number, State = state};
                var jsonstr = msg.Serialize();
                await XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit
                { Message = jsonstr });
            }
            catch (Exception e)
            {
                log.Error("", e);
            }
        }

        /// <summary>
        /// All speed-dial fields are copied into the message and sent to the "Messenger" client.
        /// </summary>
        public void UpdateSpeeddial(int id, string number, string label, string jid, bool intern, bool dialnow)
        {
            log.Debug("");
            try
            {
                var msg = new JsonMessage_UpdateSpeeddial { Id = id, Label = label, Jid = jid, Number = number, Intern = intern, Dialnow = dialnow };         
                var jsonstr = msg.Serialize();
                XmppNamedPipeClient.Instance().SendMessageToClient("Messenger", new CommunicationUnit { Message = jsonstr });
            }
            catch (Exception e)
            {
                log.Error("", e);
            }
        }

        /// <summary>
        /// The message has no fields; its type alone carries the request.
        /// </summary>
        public void UpdateCalllists()
        {
            log.Debug("");
            try
            {
                var msg = new JsonMessage_UpdateCalllists();              
                var jsonstr = msg.Serialize();
                XmppNamedPipeClient.Instance().SendMessageToClient("Messenger", new CommunicationUnit { Message = jsonstr });
            }
            catch (Exception e)
            {
                log.Error("", e);
            }
        }

        /// <summary>
        /// Also field-free, and sent to the "Messenger" client like the other UI requests.
        /// </summary>
        public void Foreground()
        {
            log.Debug("");
            try
            {
                var msg = new JsonMessage_Foreground();
                var jsonstr = msg.Serialize();
                XmppNamedPipeClient.Instance().SendMessageToClient("Messenger", new CommunicationUnit { Message = jsonstr });
            }
            catch (Exception e)
            {
                log.Error("", e);
            }
        }

        /// <summary>
        /// The skin name is passed through unchanged.
        /// </summary>
        public void ChangeSkin(string name)
        {
            log.Debug("");
            try
            {
                var msg = new JsonMessage_ChangeSkin { Name = name };
                var jsonstr = msg.Serialize();
                XmppNamedPipeClient.Instance().SendMessageToClient("Messenger", new CommunicationUnit { Message = jsonstr });
            }
            catch (Exception e)
            {
                log.Error("", e);
            }
        }

        /// <summary>
        /// Sends a single key/value pair. SetSettings below sends a whole settings payload in one
        /// string instead.
        /// </summary>
        public async void SetSetting(string key, string value) {
            log.Debug("SetSetting");
            try {
                var msg = new JsonMessage_Setting { Key = key, Value = value };
                var jsonstr = msg.Serialize();
                await XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit
                { Message = jsonstr });
            }
            catch (Exception e) {
                log.Error("", e);
            }
        }

        public async void SetSettings(string jsonValue) {
            log.Debug("SetSettings");
            try {
                var msg = new JsonMessage_Settings { Value = jsonValue };
                var jsonstr = msg.Serialize();
                await XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit
                { Message = jsonstr });
            }
            catch (Exception e) {
                log.Error("", e);
            }
        }

        /// <summary>
        /// Unlike the other senders, the recipient pipe client is chosen by the caller.
        /// </summary>
        public bool Ping(string receiver, string sender) {
            log.Debug("");
            try
            {
                var message = new JsonMessage_Ping {Sender = sender};
                var jsonstr = message.Serialize();
                var result = XmppNamedPipeClient.Instance().SendMessageToClient(receiver, new CommunicationUnit
                { Message = jsonstr });
                // Success means only that SendMessageToClient returned a non-null reply; its
                // content is not inspected. Any exception yields false.
                return result != null;
            }
            catch (Exception e) {
                log.Error("", e);
            }
            return false;
        }

        /// <summary>
        /// Sent to the "Messenger" client with no payload fields.
        /// </summary>
        public void OpenSettings() {
            log.Debug("");
            try {
                var msg = new JsonMessage_OpenSettings();
                var jsonstr = msg.Serialize();
                XmppNamedPipeClient.Instance().SendMessageToClient("Messenger", new CommunicationUnit
                { Message = jsonstr });
            }
            catch (Exception e) {
                log.Error("", e);
            }
        }

        /// <summary>
        /// The working folder is logged and passed on unchanged.
        /// </summary>
        public async void InitStore(string workingFolder)
        {
            log.Debug("InitStore: " + workingFolder);
            try
            {
                var message = new JsonMessage_InitStore { WorkingFolder = workingFolder };
                var jsonstr = message.Serialize();
                await XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit
                { Message = jsonstr });
            }
            catch (Exception e)
            {
                log.Error("", e);
            }
        }

        /// <summary>
        /// Fire-and-forget like the other async void senders: Exit returns before the message is
        /// known to be sent.
        /// </summary>
        public async void Exit() {
            log.Debug("");
            try {
                var message = new JsonMessage_Exit();
                var jsonstr = message.Serialize();
                await XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit
                { Message = jsonstr });
            }
            catch (Exception e) {
                log.Error("", e);
            }
        }

        /// <summary>
        /// The jid is what gets logged, not the acknowledgement value.
        /// </summary>
        public async void AckSubscriptionRequest(string jid, bool ack) {
            log.Debug(jid);
            try {
                var msg = new JsonMessage_AckSubscriptionRequest { Jid = jid, Ack = ack };
                var jsonstr = msg.Serialize();
                await XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit
                { Message = jsonstr });
            }
            catch (Exception e) {
                log.Error("", e);
            }
        }

        public async void SendTextMessage(string recipient, string text, string subject) {
            log.Debug(recipient);
            try {
                // Secure is always set to true; callers cannot send a message with it off.
                var msg = new JsonMessage_SendTextMessage { Recipient = recipient, Text = text, Subject = subject, Secure = true };
                var jsonstr = msg.Serialize();
                await XmppNamedPipeClient.Instance().SendMessageAsync(new CommunicationUnit
                { Message = jsonstr });
            }
            catch (Exception e) {
                log.Error("", e);
            }
        }
    }
}
