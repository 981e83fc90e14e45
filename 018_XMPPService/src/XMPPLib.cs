/*
 * Gives managed code access to a native XMPP client library. The private extern declarations bind
 * to exports of XMPPLib.dll, and the public methods ending in an underscore forward to them,
 * turning native buffers into strings and a native send time into a DateTime. Methods that read
 * text of unknown length allocate a StringBuilder and pass its capacity by reference. They retry
 * with whatever capacity the native call writes back until it returns true. Notifications flow the
 * other way: the constructor creates one delegate per callback, keeps each in a readonly field and
 * registers it with the library. Each handler then decodes its pointer arguments into strings and
 * forwards them to the XMPPInterface given at construction.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

using TeamSIPUtilities;

namespace XMPPService
{
    public class XMPPLib
    {
        // ********* init/exit *********

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void Init([MarshalAs(UnmanagedType.LPWStr)]string server, [MarshalAs(UnmanagedType.LPWStr)]string username, [MarshalAs(UnmanagedType.LPWStr)]string password, int port, [MarshalAs(UnmanagedType.LPWStr)]string deviceName, [MarshalAs(UnmanagedType.LPWStr)]string hardwareIdentifier, [MarshalAs(UnmanagedType.LPWStr)]string workingFolder);

        /// <summary>
        /// Exit and the other parameterless imports take and return nothing, so their wrappers are
        /// pure pass-throughs with no marshaling work and no result for the caller to check.
        /// </summary>
        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void Exit();

        // ********* administration *********

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void Reconnect();

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void Disconnect();

        /// <summary>
        /// InitStore takes a username separately from Init. The wrappers record neither call, so
        /// any ordering between them is left to the caller and the native library.
        /// </summary>
        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void InitStore([MarshalAs(UnmanagedType.LPWStr)]string username);

        // ********* messaging *********

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool SendTextMessage([MarshalAs(UnmanagedType.LPWStr)]string recipient, [MarshalAs(UnmanagedType.LPWStr)]string text, [MarshalAs(UnmanagedType.LPWStr)]string subject, [MarshalAs(UnmanagedType.I1)]bool secure, [MarshalAs(UnmanagedType.LPWStr)]ref StringBuilder messageId, int messageIdCapacity, out long senttime);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetGlobalPEPStatus(int state, [MarshalAs(UnmanagedType.LPWStr)]string message);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetAutoPEPStatus(int state, [MarshalAs(UnmanagedType.LPWStr)]string message, long validUntil);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetPhonePEPStatus(int state, long validUntil);

        /// <summary>
        /// Both text capacities are passed by reference so the native side can write a size back.
        /// The one-byte boolean result tells GetPEPStatus_ whether to resize both buffers and call
        /// again.
        /// </summary>
        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool GetPEPStatus([MarshalAs(UnmanagedType.LPWStr)]string user, out int state, [MarshalAs(UnmanagedType.LPWStr)]ref StringBuilder message, ref int messageCapacity, out int autoState, [MarshalAs(UnmanagedType.LPWStr)]ref StringBuilder autoMessage, ref int autoMessageCapacity, out long autoStateValidUntil, out int phoneState, out long phoneStateValidUntil);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetChatState(int state);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void AckSubscriptionRequest([MarshalAs(UnmanagedType.LPWStr)]string user, [MarshalAs(UnmanagedType.I1)]bool ack);

        /// <summary>
        /// This import and the others with a ref StringBuilder and a ref int capacity are all used
        /// the same way by their wrappers: false is treated as a request to retry with the capacity
        /// written back into the int.
        /// </summary>
        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ReadOwnDeviceInfo([MarshalAs(UnmanagedType.LPWStr)]ref StringBuilder info, ref int infoCapacity);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ReadDeviceInfo([MarshalAs(UnmanagedType.LPWStr)]string user, [MarshalAs(UnmanagedType.LPWStr)]ref StringBuilder info, ref int infoCapacity);

        /// <summary>
        /// The parameter is a 64-bit long, but QueryMessages_ passes an int, which widens
        /// implicitly. The result is a plain int.
        /// </summary>
        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int QueryMessages(long lastQueryTime);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SendReadReceipt([MarshalAs(UnmanagedType.LPWStr)]string messageId, [MarshalAs(UnmanagedType.LPWStr)]string recipient);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SendDeliveryReceipt([MarshalAs(UnmanagedType.LPWStr)]string messageId, [MarshalAs(UnmanagedType.LPWStr)]string recipient);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void RemoveDevice([MarshalAs(UnmanagedType.LPWStr)] string deviceId);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void ReKeyDevice([MarshalAs(UnmanagedType.LPWStr)] string user, [MarshalAs(UnmanagedType.LPWStr)] string deviceId);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void RescanAndRepairEncryption();

        // ********* contact history *********

        [DllImport("XMPPLib.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LoadChats([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = System.Runtime.InteropServices.VarEnum.VT_BSTR)] out string[] dataArray);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool LoadChat([MarshalAs(UnmanagedType.LPWStr)]string chatName, [MarshalAs(UnmanagedType.LPWStr)]ref StringBuilder messageData, ref int messageDataCapacity);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void StoreChat([MarshalAs(UnmanagedType.LPWStr)]string chatName, [MarshalAs(UnmanagedType.LPWStr)]string value);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void UpdateMessage([MarshalAs(UnmanagedType.LPWStr)]string chatName, [MarshalAs(UnmanagedType.LPWStr)]string value);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DeleteMessage([MarshalAs(UnmanagedType.LPWStr)]string chatName, [MarshalAs(UnmanagedType.LPWStr)]string messageId);

        /// <summary>
        /// The one-byte boolean result is passed on by HasCryptoContext_ through an out parameter
        /// rather than a return value.
        /// </summary>
        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool HasCryptoContext([MarshalAs(UnmanagedType.LPWStr)]string user);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void RemoveCryptoContext();

        // ********* roster *********

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SubscribeToRoster([MarshalAs(UnmanagedType.LPWStr)]string user, [MarshalAs(UnmanagedType.LPWStr)]string name);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void UnsubscribeFromRoster([MarshalAs(UnmanagedType.LPWStr)]string user, [MarshalAs(UnmanagedType.LPWStr)]string message);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void AddToRoster([MarshalAs(UnmanagedType.LPWStr)]string user, [MarshalAs(UnmanagedType.LPWStr)]string name);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void RemoveFromRoster([MarshalAs(UnmanagedType.LPWStr)]string user);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void CancelSubscription([MarshalAs(UnmanagedType.LPWStr)]string user, [MarshalAs(UnmanagedType.LPWStr)]string message);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool GetRosterItem([MarshalAs(UnmanagedType.LPWStr)]string user, [MarshalAs(UnmanagedType.LPWStr)]ref StringBuilder data, ref int dataCapacity);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool GetRosterList([MarshalAs(UnmanagedType.LPWStr)]ref StringBuilder data, ref int dataCapacity);

        // ********* message history *********

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void StoreMessage([MarshalAs(UnmanagedType.LPWStr)]string chatName, [MarshalAs(UnmanagedType.LPWStr)]string messageId, [MarshalAs(UnmanagedType.LPWStr)]string message);

        [DllImport("XMPPLib.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool LoadMessage([MarshalAs(UnmanagedType.LPWStr)]string chatName, [MarshalAs(UnmanagedType.LPWStr)]string messageId, [MarshalAs(UnmanagedType.LPWStr)]ref StringBuilder messageData, ref int messageDataCapacity);

        // ********* callbacks *********

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnConnected([MarshalAs(UnmanagedType.FunctionPtr)]CallbackDelegateOnConnected callback);

        /// <summary>
        /// The callback setters declare no CharSet or CallingConvention, so the DllImport defaults
        /// apply to them, unlike the Cdecl imports above.
        /// </summary>
        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnDisconnected([MarshalAs(UnmanagedType.FunctionPtr)]CallbackDelegateOnDisconnected callback);

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnConnectionFailed([MarshalAs(UnmanagedType.FunctionPtr)]CallbackDelegateOnConnectionFailed callback);

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnTextMessage([MarshalAs(UnmanagedType.FunctionPtr)]CallbackDelegateOnTextMessage callback);

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnFileMessage([MarshalAs(UnmanagedType.FunctionPtr)]CallbackDelegateOnFileMessage callback);

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnPresenceNotification([MarshalAs(UnmanagedType.FunctionPtr)]CallbackDelegateOnPresenceNotification callback);

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnChatStateNotification([MarshalAs(UnmanagedType.FunctionPtr)]CallbackDelegateOnChatStateNotification callback);

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnSubscriptionRequest([MarshalAs(UnmanagedType.FunctionPtr)]CallbackDelegateOnSubscriptionRequest callback);

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnReadReceipt([MarshalAs(UnmanagedType.FunctionPtr)]CallbackDelegateOnReadReceipt callback);

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnDeliveryReceipt([MarshalAs(UnmanagedType.FunctionPtr)]CallbackDelegateOnDeliveryReceipt callback);

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnHealthStatus([MarshalAs(UnmanagedType.FunctionPtr)]CallbackDelegateOnHealthStatus callback);

        [DllImport("XMPPLib.dll")]
        private static extern void SetCallbackOnLogging([MarshalAs(UnmanagedType.FunctionPtr)]CallbackDelegateOnLogging callback);

        // ********* delegates *********
 
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnConnected(string myJid);

        /// <summary>
        /// Each delegate type is StdCall, so the native side must invoke the function pointers with
        /// that convention. All of them except the connected callback take text as raw IntPtr
        /// values, which the private handlers below decode with Marshal.PtrToStringUni.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnDisconnected(IntPtr reason, int reasonCode);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnConnectionFailed(IntPtr reason);

        /// <summary>
        /// The send time arrives as a raw long and is forwarded unconverted by OnTextMessage_. By
        /// contrast, SendTextMessage_ converts its native send time into a DateTime.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnTextMessage(IntPtr messageId, IntPtr otherParty, IntPtr text, IntPtr subject, long senttime, bool sibling, bool secure, bool error);

        /// <summary>
        /// The file size is a 32-bit int, while the attachment descriptor is a pointer decoded to a
        /// string like the other text arguments.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnFileMessage(IntPtr messageId, IntPtr otherParty, IntPtr filepath, IntPtr filename, int filesize, long senttime, bool sibling, IntPtr attachmentDescriptor);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnPresenceNotification(IntPtr from, IntPtr message, int state);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnChatStateNotification(IntPtr from, int state);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnSubscriptionRequest(IntPtr from, IntPtr message);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnReadReceipt(IntPtr chatName, IntPtr messageId);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnDeliveryReceipt(IntPtr chatName, IntPtr messageId);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnHealthStatus(IntPtr reason, IntPtr error, IntPtr type, int code);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CallbackDelegateOnLogging(int level, IntPtr value);

        /// <summary>
        /// These fields keep every delegate reachable for as long as this object lives. The library
        /// holds only the function pointers made from them, so without a managed reference the
        /// garbage collector could reclaim a delegate whose pointer is still called.
        /// </summary>
        private readonly CallbackDelegateOnConnected onConnectedDelegate;
        private readonly CallbackDelegateOnDisconnected onDisconnectedDelegate;
        private readonly CallbackDelegateOnConnectionFailed onConnectionFailedDelegate;
        private readonly CallbackDelegateOnTextMessage onTextMessageDelegate;
        private readonly CallbackDelegateOnFileMessage onFileMessageDelegate;
        private readonly CallbackDelegateOnPresenceNotification onPresenceNotificationDelegate;
        private readonly CallbackDelegateOnChatStateNotification onChatStateNotificationDelegate;
        private readonly CallbackDelegateOnSubscriptionRequest onSubscriptionRequestDelegate;
        private readonly CallbackDelegateOnReadReceipt onReadReceiptDelegate;
        private readonly CallbackDelegateOnDeliveryReceipt onDeliveryReceiptDelegate;
        private readonly CallbackDelegateOnHealthStatus onHealthStatusDelegate;
        private readonly CallbackDelegateOnLogging onLoggingDelegate;

        /// <summary>
        /// Construction registers all twelve handlers. As a result, callbacks are wired before any
        /// Init_ call made through this instance.
        /// </summary>
        public XMPPLib(XMPPInterface xmppInterface)
        {
            // The interface is stored before registration because every handler forwards through
            // it. The library cannot call a handler before it has received that handler's pointer
            // below.
            this.xmppInterface = xmppInterface;

            //set callback delegates
            onConnectedDelegate = new CallbackDelegateOnConnected(OnConnected_);
            onDisconnectedDelegate = new CallbackDelegateOnDisconnected(OnDisconnected_);
            onConnectionFailedDelegate = new CallbackDelegateOnConnectionFailed(OnConnectionFailed_);
            onTextMessageDelegate = new CallbackDelegateOnTextMessage(OnTextMessage_);
            onFileMessageDelegate = new CallbackDelegateOnFileMessage(OnFileMessage_);
            onPresenceNotificationDelegate = new CallbackDelegateOnPresenceNotification(OnPresenceNotification_);
            onChatStateNotificationDelegate = new CallbackDelegateOnChatStateNotification(OnChatStateNotification_);
            onSubscriptionRequestDelegate = new CallbackDelegateOnSubscriptionRequest(OnSubscriptionRequest_);
            onReadReceiptDelegate = new CallbackDelegateOnReadReceipt(OnReadReceipt_);
            onDeliveryReceiptDelegate = new CallbackDelegateOnDeliveryReceipt(OnDeliveryReceipt_);
            onHealthStatusDelegate = new CallbackDelegateOnHealthStatus(OnHealthStatus_);
            onLoggingDelegate = new CallbackDelegateOnLogging(OnLogging_);

            // Registration runs only after all delegates are created and stored in fields, so each
            // pointer handed to the library belongs to a delegate that is already rooted.
            SetCallbackOnConnected(onConnectedDelegate);
            SetCallbackOnDisconnected(onDisconnectedDelegate);
            SetCallbackOnConnectionFailed(onConnectionFailedDelegate);
            SetCallbackOnTextMessage(onTextMessageDelegate);
            SetCallbackOnFileMessage(onFileMessageDelegate);
            SetCallbackOnPresenceNotification(onPresenceNotificationDelegate);
            SetCallbackOnChatStateNotification(onChatStateNotificationDelegate);
            SetCallbackOnSubscriptionRequest(onSubscriptionRequestDelegate);
            SetCallbackOnReadReceipt(onReadReceiptDelegate);
            SetCallbackOnDeliveryReceipt(onDeliveryReceiptDelegate);
            SetCallbackOnHealthStatus(onHealthStatusDelegate);
            SetCallbackOnLogging(onLoggingDelegate);
        }

        /// <summary>
        /// Every string, including the password, is marshaled as a UTF-16 pointer for the duration
        /// of this call only. Native code must copy any value it keeps.
        /// </summary>
        public void Init_(string server, string username, string password, int port, string deviceName, string hardwareIdentifier, string workingFolder)
        {
            Init(server, username, password, port, deviceName, hardwareIdentifier, workingFolder);
        }

        public void Exit_()
        {
            Exit();
        }

        public void Reconnect_()
        {
            Reconnect();
        }

        public void Disconnect_()
        {
            Disconnect();
        }

        public void InitStore_(string username)
        {
            InitStore(username);
        }

        /// <summary>
        /// Unlike the read methods, this one has no retry loop. The ID capacity goes in by value,
        /// and a single native call decides success.
        /// </summary>
        public bool SendTextMessage_(string recipient, string text, string subject, bool secure, out string messageId, out DateTime senttime)
        {
            // The message ID buffer holds 100 characters. Its capacity is read back from the
            // builder, so the number passed always matches the buffer actually handed over.
            StringBuilder messageIdStringBuilder = new StringBuilder(100);
            int messageIdCapacity = messageIdStringBuilder.Capacity;

            long senttimeLong;
            // The native call fills the ID buffer and writes the send time as a long. Both are
            // only used when the call returns true.
            if (SendTextMessage(recipient, text, subject, secure, ref messageIdStringBuilder, messageIdCapacity, out senttimeLong))
            {
                messageId = messageIdStringBuilder.ToString();
                // The raw long is converted to a DateTime by
                // Converter.UnixTimeSecondsUtcToLocalTime from TeamSIPUtilities.
                senttime = Converter.UnixTimeSecondsUtcToLocalTime(senttimeLong);

                return true;
            }

            // Out parameters must be assigned even on failure. So the ID becomes empty and the
            // time is the current local time, which is not a send time and should not be read as
            // one when the method returns false.
            messageId = string.Empty;
            senttime = DateTime.Now;

            return false;
        }

        public void SetGlobalPEPStatus_(int state, string message)
        {
            SetGlobalPEPStatus(state, message);
        }

        public void SetAutoPEPStatus_(int state, string message, long validUntil)
        {
            SetAutoPEPStatus(state, message, validUntil);
        }

        public void SetPhonePEPStatus_(int state, long validUntil)
        {
            SetPhonePEPStatus(state, validUntil);
        }

        /// <summary>
        /// Two buffers of 100 characters each are filled in a single native call. For example, if a
        /// call returns false and leaves 250 in messageCapacity and 100 in autoMessageCapacity, the
        /// message builder grows to 250, the auto-message builder stays at 100, and the call
        /// repeats.
        /// </summary>
        public void GetPEPStatus_(string user, out int state, out string message, out int autoState, out string autoMessage, out long autoStateValidUntil, out int phoneState, out long phoneStateValidUntil)
        {
            StringBuilder messageStringBuilder = new StringBuilder(100);
            StringBuilder autoMessageStringBuilder = new StringBuilder(100);
            int messageCapacity = messageStringBuilder.Capacity;
            int autoMessageCapacity = autoMessageStringBuilder.Capacity;
            // The loop ends only when the native call returns true. The integer and time out
            // values are overwritten by every call, so the ones returned come from that final
            // successful call.
            while (!GetPEPStatus(user, out state, ref messageStringBuilder, ref messageCapacity, out autoState, ref autoMessageStringBuilder, ref autoMessageCapacity, out autoStateValidUntil, out phoneState, out phoneStateValidUntil))
            {
                messageStringBuilder.Capacity = messageCapacity;
                autoMessageStringBuilder.Capacity = autoMessageCapacity;
            }

            message = messageStringBuilder.ToString();
            autoMessage = autoMessageStringBuilder.ToString();
        }

        public void SetChatState_(int state)
        {
            SetChatState(state);
        }

        public void AckSubscriptionRequest_(string user, bool ack)
        {
            AckSubscriptionRequest(user, ack);
        }

        /// <summary>
        /// Device info starts with a 500-character buffer.
        /// </summary>
        public void ReadOwnDeviceInfo_(out string info)
        {
            StringBuilder infoStringBuilder = new StringBuilder(500);
            int infoCapacity = infoStringBuilder.Capacity;

            // If the first call returns false and leaves 1300 in infoCapacity, the builder
            // capacity is set to 1300 and the second call gets a buffer of that size. This repeats
            // until a call returns true.
            while (!ReadOwnDeviceInfo(ref infoStringBuilder, ref infoCapacity))
            {
                infoStringBuilder.Capacity = infoCapacity;
            }

            // The string is taken only after a successful call, so it never reflects a buffer the
            // native side rejected.
            info = infoStringBuilder.ToString();
        }

        /// <summary>
        /// Works like ReadOwnDeviceInfo_ but for the given user. It starts at 500 characters and
        /// grows to whatever capacity each failed call writes back.
        /// </summary>
        public void ReadDeviceInfo_(string user, out string info)
        {
            StringBuilder infoStringBuilder = new StringBuilder(500);
            int infoCapacity = infoStringBuilder.Capacity;

            while (!ReadDeviceInfo(user, ref infoStringBuilder, ref infoCapacity))
            {
                infoStringBuilder.Capacity = infoCapacity;
            }

            info = infoStringBuilder.ToString();
        }

        /// <summary>
        /// The int argument widens to the long the import expects. The int the native call returns
        /// is handed back unchanged as newQueryTime.
        /// </summary>
        public void QueryMessages_(int lastQueryTime, out int newQueryTime)
        {
            newQueryTime = QueryMessages(lastQueryTime);
        }

        public void SendReadReceipt_(string messageId, string recipient)
        {
            SendReadReceipt(messageId, recipient);
        }

        public void SendDeliveryReceipt_(string messageId, string recipient)
        {
            SendDeliveryReceipt(messageId, recipient);
        }

        public void RemoveDevice_(string deviceId)
        {
            RemoveDevice(deviceId);
        }

        public void ReKeyDevice_(string user, string deviceId)
        {
            ReKeyDevice(user, deviceId);
        }

        public void RescanAndRepairEncryption_()
        {
            RescanAndRepairEncryption();
        }

        /// <summary>
        /// The chat names come back as a SafeArray of BSTRs through a StdCall import. The interop
        /// marshaler turns that into a managed string array before the copy below.
        /// </summary>
        public List<string> LoadChats_()
        {
            List<string> chats = new List<string>();

            string[] array;
            LoadChats(out array);

            // A null array leaves the list empty. Callers therefore always receive a list, never
            // null.
            if (array != null)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    chats.Add(array[i]);
                }
            }

            return chats;
        }

        /// <summary>
        /// Chat data uses the same grow-and-retry loop as the device info readers, starting at 500
        /// characters.
        /// </summary>
        public void LoadChat_(string chatName, out string data)
        {
            StringBuilder messageDataStringBuilder = new StringBuilder(500);
            int messageDataCapacity = messageDataStringBuilder.Capacity;
            // Each false result resizes the builder to the capacity the native call wrote into
            // messageDataCapacity before trying again.
            while (!LoadChat(chatName, ref messageDataStringBuilder, ref messageDataCapacity))
            {
                messageDataStringBuilder.Capacity = messageDataCapacity;
            }

            data = messageDataStringBuilder.ToString();
        }

        /// <summary>
        /// The value string is handed over as is; any format it must follow is defined by the
        /// native side and by LoadChat_, which returns the stored data.
        /// </summary>
        public void StoreChat_(string chatName, string value)
        {
            StoreChat(chatName, value);
        }

        /// <summary>
        /// UpdateMessage and DeleteMessage return nothing. The caller cannot tell from these
        /// wrappers whether the chat or message existed.
        /// </summary>
        public void UpdateMessage_(string chatName, string value)
        {
            UpdateMessage(chatName, value);
        }

        public void DeleteMessage_(string chatName, string messageId)
        {
            DeleteMessage(chatName, messageId);
        }

        /// <summary>
        /// The result goes out through a parameter, so a call site reads it from a variable instead
        /// of the return value.
        /// </summary>
        public void HasCryptoContext_(string user, out bool value)
        {
            value = HasCryptoContext(user);
        }

        public void RemoveCryptoContext_()
        {
            RemoveCryptoContext();
        }

        /// <summary>
        /// This wrapper and the roster wrappers that follow forward user and name or message
        /// strings directly. Because the imports return void, success or failure is not visible to
        /// the caller.
        /// </summary>
        public void SubscribeToRoster_(string user, string name)
        {
            SubscribeToRoster(user, name);
        }

        public void UnsubscribeFromRoster_(string user, string message)
        {
            UnsubscribeFromRoster(user, message);
        }

        public void AddToRoster_(string user, string name)
        {
            AddToRoster(user, name);
        }

        public void RemoveFromRoster_(string user)
        {
            RemoveFromRoster(user);
        }

        public void CancelSubscription_(string user, string message)
        {
            CancelSubscription(user, message);
        }

        /// <summary>
        /// A single roster entry is read with the 500-character grow-and-retry loop. The loop ends
        /// only when GetRosterItem returns true.
        /// </summary>
        public void GetRosterItem_(string user, out string data)
        {
            StringBuilder dataStringBuilder = new StringBuilder(500);
            int dataCapacity = dataStringBuilder.Capacity;
            while (!GetRosterItem(user, ref dataStringBuilder, ref dataCapacity))
            {
                dataStringBuilder.Capacity = dataCapacity;
            }

            data = dataStringBuilder.ToString();
        }

        /// <summary>
        /// The whole roster comes back as one string. It uses the same loop, so a large roster
        /// takes at least two native calls: one to report the needed capacity and one to fill it.
        /// </summary>
        public void GetRosterList_(out string data)
        {
            StringBuilder dataStringBuilder = new StringBuilder(500);
            int dataCapacity = dataStringBuilder.Capacity;
            while (!GetRosterList(ref dataStringBuilder, ref dataCapacity))
            {
                // Setting Capacity to the written-back size lets the next call receive a buffer
                // that large.
                dataStringBuilder.Capacity = dataCapacity;
            }

            data = dataStringBuilder.ToString();
        }

        /// <summary>
        /// The message is stored under both a chat name and a message ID. LoadMessage_ reads it
        /// back with the same pair.
        /// </summary>
        public void StoreMessage_(string chatName, string messageId, string message)
        {
            StoreMessage(chatName, messageId, message);
        }

        /// <summary>
        /// Reads one stored message by chat name and message ID with the 500-character
        /// grow-and-retry loop.
        /// </summary>
        public void LoadMessage_(string chatName, string messageId, out string data   )
        {
            StringBuilder dataStringBuilder = new StringBuilder(500);
            int dataCapacity = dataStringBuilder.Capacity;
            // The loop repeats while the native call returns false, each time growing the builder
            // to the capacity written into dataCapacity.
            while (!LoadMessage(chatName, messageId, ref dataStringBuilder, ref dataCapacity))
            {
                dataStringBuilder.Capacity = dataCapacity;
            }

            data = dataStringBuilder.ToString();
        }

        public event CallbackDelegateOnConnected OnConnected;
        public event CallbackDelegateOnDisconnected OnDisconnected;
        public event CallbackDelegateOnConnectionFailed OnConnectionFailed;
        public event CallbackDelegateOnTextMessage OnTextMessage;
        public event CallbackDelegateOnFileMessage OnFileMessage;
        public event CallbackDelegateOnPresenceNotification OnPresenceNotification;
        public event CallbackDelegateOnChatStateNotification OnChatStateNotification;
        public event CallbackDelegateOnSubscriptionRequest OnSubscriptionRequest;
        public event CallbackDelegateOnReadReceipt OnReadReceipt;
        public event CallbackDelegateOnDeliveryReceipt OnDeliveryReceipt;
        public event CallbackDelegateOnHealthStatus OnHealthStatus;
        public event CallbackDelegateOnLogging OnLogging;

        /// <summary>
        /// This is the only handler whose text arrives already converted by the runtime's delegate
        /// marshaling rather than as a raw pointer.
        /// </summary>
        private void OnConnected_(string myJid)
        {
            xmppInterface.RaiseOnConnected(myJid);
        }

        /// <summary>
        /// PtrToStringUni copies UTF-16 text up to the null terminator into a new managed string. A
        /// zero pointer yields null, and the reason code is passed on unchanged.
        /// </summary>
        private void OnDisconnected_(IntPtr reason, int reasonCode)
        {
            xmppInterface.RaiseOnDisconnected(System.Runtime.InteropServices.Marshal.PtrToStringUni(reason), reasonCode);
        }

        /// <summary>
        /// The failure reason is copied into a managed string before forwarding. The native memory
        /// therefore only needs to stay valid while this callback runs.
        /// </summary>
        private void OnConnectionFailed_(IntPtr reason)
        {
            xmppInterface.RaiseOnConnectionFailed(System.Runtime.InteropServices.Marshal.PtrToStringUni(reason));
        }

        /// <summary>
        /// Four pointers are decoded to strings. The send time and the sibling, secure and error
        /// flags are forwarded exactly as received, with no time conversion.
        /// </summary>
        private void OnTextMessage_(IntPtr messageId, IntPtr otherParty, IntPtr text, IntPtr subject, long senttime, bool sibling, bool secure, bool error)
        {
            xmppInterface.RaiseOnTextMessage(System.Runtime.InteropServices.Marshal.PtrToStringUni(messageId), System.Runtime.InteropServices.Marshal.PtrToStringUni(otherParty), System.Runtime.InteropServices.Marshal.PtrToStringUni(text), System.Runtime.InteropServices.Marshal.PtrToStringUni(subject), senttime, sibling, secure, error);
        }

        /// <summary>
        /// The file path, file name and attachment descriptor are decoded like the IDs, while file
        /// size and send time pass through as numbers.
        /// </summary>
        private void OnFileMessage_(IntPtr messageId, IntPtr otherParty, IntPtr filepath, IntPtr filename, int filesize, long senttime, bool sibling, IntPtr attachmentDescriptor)
        {                         
            xmppInterface.RaiseOnFileMessage(System.Runtime.InteropServices.Marshal.PtrToStringUni(messageId), System.Runtime.InteropServices.Marshal.PtrToStringUni(otherParty), System.Runtime.InteropServices.Marshal.PtrToStringUni(filepath), System.Runtime.InteropServices.Marshal.PtrToStringUni(filename), filesize, senttime, sibling, System.Runtime.InteropServices.Marshal.PtrToStringUni(attachmentDescriptor));
        }

        /// <summary>
        /// The sender and presence message are decoded, and the integer state is forwarded without
        /// interpretation.
        /// </summary>
        private void OnPresenceNotification_(IntPtr from, IntPtr message, int state)
        {
            xmppInterface.RaiseOnPresenceNotification(System.Runtime.InteropServices.Marshal.PtrToStringUni(from), System.Runtime.InteropServices.Marshal.PtrToStringUni(message), state);
        }

        /// <summary>
        /// Only the sender needs decoding. The chat state integer is passed on as received.
        /// </summary>
        private void OnChatStateNotification_(IntPtr from, int state)
        {
            xmppInterface.RaiseOnChatStateNotification(System.Runtime.InteropServices.Marshal.PtrToStringUni(from), state);
        }

        /// <summary>
        /// Both the requester and the accompanying message are decoded. Answering the request is
        /// done separately through AckSubscriptionRequest_.
        /// </summary>
        private void OnSubscriptionRequest_(IntPtr from, IntPtr message)
        {
            xmppInterface.RaiseOnSubscriptionRequest(System.Runtime.InteropServices.Marshal.PtrToStringUni(from), System.Runtime.InteropServices.Marshal.PtrToStringUni(message));
        }

        /// <summary>
        /// Read and delivery receipts carry the same pair of strings, the chat name and the message
        /// ID, and differ only in which interface method receives them.
        /// </summary>
        private void OnReadReceipt_(IntPtr chatName, IntPtr messageId)
        {
            xmppInterface.RaiseOnReadReceipt(System.Runtime.InteropServices.Marshal.PtrToStringUni(chatName), System.Runtime.InteropServices.Marshal.PtrToStringUni(messageId));
        }

        private void OnDeliveryReceipt_(IntPtr chatName, IntPtr messageId)
        {
            xmppInterface.RaiseOnDeliveryReceipt(System.Runtime.InteropServices.Marshal.PtrToStringUni(chatName), System.Runtime.InteropServices.Marshal.PtrToStringUni(messageId));
        }

        /// <summary>
        /// Three pointers are decoded and the numeric code is forwarded unchanged.
        /// </summary>
        private void OnHealthStatus_(IntPtr reason, IntPtr error, IntPtr type, int code)
        {
            xmppInterface.RaiseOnHealthStatus(System.Runtime.InteropServices.Marshal.PtrToStringUni(reason), System.Runtime.InteropServices.Marshal.PtrToStringUni(error), System.Runtime.InteropServices.Marshal.PtrToStringUni(type), code);
        }

        /// <summary>
        /// The log level stays an int. The text is decoded like every other pointer argument, so a
        /// zero pointer reaches RaiseOnLogging as null.
        /// </summary>
        private void OnLogging_(int level, IntPtr value)
        {
            xmppInterface.RaiseOnLogging(level, System.Runtime.InteropServices.Marshal.PtrToStringUni(value));
        }

        /// <summary>
        /// This reference is set once in the constructor, and every native callback goes through
        /// it. If the constructor was given null, every handler throws NullReferenceException when
        /// the library calls it.
        /// </summary>
        private readonly XMPPInterface xmppInterface;
    }
}
