using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using log4net;
using TeamSIPHelper;
using XMPPMessenger.Model;
using System.Reflection;

namespace XMPPMessenger.Tools
{
    /// <summary>
    /// Detects locking and unlocking of the Windows session
    /// </summary>
    public class WTSSessionHandler
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Win32-Calls
        const int NOTIFY_FOR_THIS_SESSION = 0;
        const int NOTIFY_FOR_ALL_SESSIONS = 1;
        /// <summary>
        /// The values match the Win32 WTS_* session change codes delivered in wParam.
        /// </summary>
        public enum WTSMessage : int
        {
            /// <summary>
            /// A session was connected to the console session. 
            /// </summary>
            WTS_CONSOLE_CONNECT = 1,

            /// <summary>
            /// A session was disconnected from the console session. 
            /// </summary>
            WTS_CONSOLE_DISCONNECT = 2,

            /// <summary>
            /// A session was connected to the remote session.
            /// </summary>
            WTS_REMOTE_CONNECT = 3,

            /// <summary>
            /// A session was disconnected from the remote session. 
            /// </summary>
            WTS_REMOTE_DISCONNECT = 4,

            /// <summary>
            /// A user has logged on to the session.  
            /// </summary>
            WTS_SESSION_LOGON = 5,

            /// <summary>
            /// A user has logged off the session. 
            /// </summary>
            WTS_SESSION_LOGOFF = 6,

            /// <summary>
            /// A session has been locked.  
            /// </summary>
            WTS_SESSION_LOCK = 7,

            /// <summary>
            /// A session has been unlocked. 
            /// </summary>
            WTS_SESSION_UNLOCK = 8,

            /// <summary>
            /// A session has changed its remote controlled status. To determine the status.  
            /// </summary>
            WTS_SESSION_REMOTE_CONTROL = 9,
        }


        [DllImport("WtsApi32.dll")]
        private static extern bool WTSRegisterSessionNotification(IntPtr hWnd, [MarshalAs(UnmanagedType.U4)] int dwFlags);

        [DllImport("WtsApi32.dll")]
        private static extern bool WTSUnRegisterSessionNotification(IntPtr hWnd);

        [DllImport("kernel32.dll")]
        public static extern int WTSGetActiveConsoleSessionId();
        #endregion

        private ApplicationBase applicationBase;
        private int initialSessionId;

        /// <summary>
        /// Registers the window for the session notifications of this session (flag 0).
        /// </summary>
        public WTSSessionHandler(ApplicationBase applicationBase, Window window)
        {
            this.applicationBase = applicationBase;
            initialSessionId = Process.GetCurrentProcess().SessionId;
            WTSRegisterSessionNotification(new WindowInteropHelper(window).Handle, 0);
        }

        /// <summary>
        /// The handle is IntPtr.Zero when the window has no source yet.
        /// </summary>
        public void Unregister(Window window)
        {
            // Unregister the Application Window handle from Windows session notifications.
            WTSUnRegisterSessionNotification(new WindowInteropHelper(window).Handle);
        }

        // Handle the message notification that is sent.
        public async Task HandleMessageAsync(IntPtr wParam, IntPtr lParam)
        {
            // wParam carries the event code. Only lock and unlock change anything; every other
            // event is logged and ignored.
            WTSMessage sessionMessage = (WTSMessage)wParam.ToInt32();
            log.Debug("Handle WTS-message: " + Convert.ToString(sessionMessage));
            int sessionId = WTSGetActiveConsoleSessionId();
            // Check what type of session change has been sent.
            switch (sessionMessage)
            {
                case WTSMessage.WTS_SESSION_LOCK:
                    await ScreenLockAsync(true);
                    break;

                case WTSMessage.WTS_SESSION_UNLOCK:
                    await ScreenLockAsync(false);
                    break;

                case WTSMessage.WTS_CONSOLE_CONNECT:
                    break;

                case WTSMessage.WTS_CONSOLE_DISCONNECT:
                    break;

                case WTSMessage.WTS_REMOTE_CONNECT:
                    break;

                case WTSMessage.WTS_REMOTE_DISCONNECT:
                    break;

                case WTSMessage.WTS_SESSION_LOGON:
                    break;

                case WTSMessage.WTS_SESSION_LOGOFF:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Both directions are gated by the same auto-away setting, which is read at each event.
        /// Unlock always sets Available with an empty message, whatever the status was before the
        /// lock.
        /// </summary>
        private async Task ScreenLockAsync(bool locked)
        {
            if (locked)
            {
                log.Debug("Screen locked");
                if (applicationBase.Settings.GetBoolValue(typeof(SettingScreenlockAutoAway)) == true)
                {
                    log.Debug("Set presence away");
                    await applicationBase.PresenceHandler.SetPEPStatusAsync(CommonDefines.Availabilities.XA, applicationBase.Settings.GetStringValue(typeof(SettingScreenlockAutoAwayMessage)), PresenceHelper.StateSource.Screenlock_Handler);
                }
            }
            else
            {
                log.Debug("Screen unlocked");
                if (applicationBase.Settings.GetBoolValue(typeof(SettingScreenlockAutoAway)) == true)
                {
                    log.Debug("Set presence available");
                    await applicationBase.PresenceHandler.SetPEPStatusAsync(CommonDefines.Availabilities.AVAILABLE, string.Empty, PresenceHelper.StateSource.Screenlock_Handler);
                }
            }
        }
    }
}
