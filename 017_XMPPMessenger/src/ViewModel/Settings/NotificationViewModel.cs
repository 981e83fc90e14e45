/*
 * Backs the notification settings page. The constructor reads the notification-sound flag, the
 * sound file path and three auto-subscription flags from applicationBase.Settings once, and the
 * properties hand them to the view. Only NotificationSoundFile can be changed through this class;
 * its setter raises PropertyChanged and writes the new value back to Settings at once. The flags
 * are exposed as Setting objects with getters only, so edits to them go through those objects.
 */
using log4net;
using System.ComponentModel;
using XMPPMessenger.Model;
using XMPPMessenger.Tools;

namespace XMPPMessenger.ViewModel.Settings
{
    public class NotificationViewModel : INotifyPropertyChanged
    {
        private ApplicationBase applicationBase;

        private Setting playNotifySound;
        private string notificationSoundFile;
        private Setting autoSubscriptionAll;
        private Setting autoSubscriptionCustomer;
        private Setting autoSubscriptionWebphone;

        public NotificationViewModel(ApplicationBase applicationBase)
        {
            this.applicationBase = applicationBase;

            // PlayNotifySound
            this.playNotifySound = this.applicationBase.Settings.GetSetting(typeof(SettingPlayNotifySound));
            // A missing file path becomes an empty string, so bindings never see null.
            this.notificationSoundFile = this.applicationBase.Settings.GetStringValue(typeof(SettingNotifySoundFile)) ?? string.Empty;

            // Auto-subscription
            this.autoSubscriptionAll = this.applicationBase.Settings.GetSetting(typeof(SettingAutoSubscriptionAll));
            this.autoSubscriptionCustomer = this.applicationBase.Settings.GetSetting(typeof(SettingAutoSubscriptionCustomer));
            this.autoSubscriptionWebphone = this.applicationBase.Settings.GetSetting(typeof(SettingAutoSubscriptionWebphone));
        }

        #region PlayNotifySound
        public Setting PlayNotifySound
        {
            get { return this.playNotifySound; }
        }
        public string NotificationSoundFile
        {
            get { return this.notificationSoundFile; }
            // Saves on every assignment, with no check that the path exists or differs from the
            // current value.
            set
            {
                this.notificationSoundFile = value;
                OnPropertyChanged("NotificationSoundFile");
                this.applicationBase.Settings.SetValue(typeof(SettingNotifySoundFile), value);
            }
        }
        #endregion

        #region AutoSubscription
        public Setting AutoSubscriptionAll
        {
            get { return this.autoSubscriptionAll; }
        }
        public Setting AutoSubscriptionCustomer
        {
            get { return this.autoSubscriptionCustomer; }
        }
        public Setting AutoSubscriptionWebphone
        {
            get { return this.autoSubscriptionWebphone; }
        }
        #endregion

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so callers outside the class can raise notifications for any property name.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
