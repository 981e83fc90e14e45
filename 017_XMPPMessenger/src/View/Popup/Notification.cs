using System;
using System.Windows;
using TeamSIPUtilities;
using XMPPMessenger.Model;

namespace XMPPMessenger.View.Popup
{
    /// <summary>
    /// Shows an incoming message in the taskbar notifier while the main window is not active, and
    /// plays the notification sound if the setting asks for it.
    /// </summary>
    public static class Notification
    {
        public delegate void OnNotificationClickDelegate(NotificationInfo info);

        /// <summary>
        /// Safe to call from any thread: the work is queued to the UI thread. The notifier window
        /// is the one ApplicationBase.WindowLoaded created.
        /// </summary>
        public static void NotifyIfInactive(OnNotificationClickDelegate clickHandler, string otherParty, string text, ApplicationBase applicationBase)
        {
            Application.Current?.Dispatcher.BeginInvoke((Action)(() =>
            {
                Window mainWindow = Application.Current.MainWindow;
                if (mainWindow != null && mainWindow.IsActive)
                    return;

                applicationBase.NOTIFIER?.AddNotification(new NotificationInfo(clickHandler, otherParty, text, false));

                if (applicationBase.Settings.GetBoolValue(typeof(SettingPlayNotifySound)) ?? false)
                    AudioTools.PlayWavAsync(applicationBase.Settings.GetStringValue(typeof(SettingNotifySoundFile)));
            }));
        }
    }
}
