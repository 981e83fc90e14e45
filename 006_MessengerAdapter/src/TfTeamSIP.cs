/*
 * Declares the COM interfaces of the adapter: ITfTeamSIP for commands a COM client issues and
 * ITfTeamSIPEvents for notifications sent back. Each event's parameters match the arguments
 * XmppNamedPipeClient passes to the corresponding Raise method on TfTeamSIP.
 */
using System;
using System.Runtime.InteropServices;
using log4net;
using TeamSIPUtilities;
using Microsoft.Win32;
using JsonIpc;
using System.IO.Pipes;
using MessengerAdapter.IPC;

namespace MessengerAdapter
{
    /// <summary>
    /// IUnknown-only interfaces bind through the vtable, so method order defines the slots and
    /// reordering or inserting members breaks compiled COM clients; the fixed GUID identifies the
    /// interface to them.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("951A2F12-6FA7-412D-A5C8-FBEA715042FA")]
    public interface ITfTeamSIP
    {
        bool Start();
        void Disconnect();
        void Chat(string otherParty, string displayName, string message);
        void Shutdown();
        void Login(string server, string username, string password, int port, string workingFolder);
        void Logout();
        void SetPresence(string jid, int state, string messageText, int source, long validUntil);
        void GetPresence(string jid);
        string GetRoster();
        void SubscribeToRoster(string jid, string name);
        void AddToRoster(string jid, string name);
        void RemoveFromRoster(string jid);
        void SetPhoneState(String number, int state);
        void UpdateSpeeddial(int id, String number, String label, String jid, bool intern, bool dialnow);
        void UpdateCalllists();
        void Foreground();
        void ChangeSkin(String name);
        void SetSetting(string key, string value);
        void SetSettings(string jsonValue);
        /// <summary>
        /// Returns a bool to the COM caller.
        /// </summary>
        bool Ping(string receiver, string sender);
        void OpenSettings();
        void InitStore(string workingFolder);
        void Exit();

        void AckSubscriptionRequest(string jid, bool ack);
        void SendTextMessage(string recipient, string text, string subject);
    }

    /// <summary>
    /// Same vtable rules apply; the receiving client implements these methods in this order.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("92413EE2-A073-4016-AB01-BE48556D2671")]
    public interface ITfTeamSIPEvents
    {
        void OnDial(string number);
        void OnSetting(string key, string value);
        void OnPresenceNotification(string from, string message, int state, int source, bool onPhone);
        /// <summary>
        /// DateTime parameters marshal as OLE DATE values to COM clients.
        /// </summary>
        void OnTextMessage(string messageId, string otherParty, string text, string subject, DateTime senttime, bool sibling);
        void OnFileMessage(string messageId, string otherParty, string filepath, string filename, int filesize, DateTime senttime, bool sibling);
        void OnSubscriptionRequest(string otherParty, string message);
        void OnConnected(string jid);
        void OnDisconnected(string reason, int reasonCode);
        void OnConnectionFailed(string reason);
        void OnHealthStatus(string reason, string error, string type, int code);
    }
}
