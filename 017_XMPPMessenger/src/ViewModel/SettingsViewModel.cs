/*
 * Holds the state of the settings screen. It builds one sub view model for each settings section,
 * each using the same application object, and tracks which section is shown and the state of the
 * sections. Changes to the shown section and to the state raise property change notices so the
 * view can switch.
 */
using System.ComponentModel;
using XMPPMessenger.Model;
using XMPPMessenger.ViewModel.Settings;


namespace XMPPMessenger.ViewModel
{
    public class SettingsViewModel : INotifyPropertyChanged
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private ApplicationBase applicationBase;

        public CommonViewModel Common
        {
            get;
            set;
        }
        public AudioViewModel Audio
        {
            get;
            set;
        }
        public MessagingViewModel Messaging
        {
            get;
            set;
        }
        public DevicesViewModel Devices
        {
            get;
            set;
        }
        public InfoViewModel Info
        {
            get;
            set;
        }
        public NotificationViewModel Notification
        {
            get;
            set;
        }

        public Skin Skin
        {
            get
            {
                return this.applicationBase.SKIN;
            }
        }

        /// <summary>
        /// All six sections are created at once here, so each is ready when the view switches to
        /// it.
        /// </summary>
        public SettingsViewModel(ApplicationBase applicationBase)
        {
            this.applicationBase = applicationBase;
            this.Common = new CommonViewModel(applicationBase);
            this.Audio = new AudioViewModel(applicationBase);
            this.Devices = new DevicesViewModel(applicationBase);
            this.Messaging = new MessagingViewModel(applicationBase);
            this.Info = new InfoViewModel(applicationBase);
            this.Notification = new NotificationViewModel(applicationBase);
        }

        /// <summary>
        /// Assign through State so bound views are notified; writing this field directly raises
        /// nothing.
        /// </summary>
        public SettingRubrikStateType state;

        public SettingRubrikStateType State
        {
            get
            {
                return this.state;
            }
            set
            {
                this.state = value;
                this.OnPropertyChanged("State");
            }
        }

        /// <summary>
        /// One value for each section held in the properties above; AktuelleAnsicht picks the one
        /// shown.
        /// </summary>
        public enum SettingPageType
        {
            Common,
            Devices,
            Messaging,
            Audio,
            Info,
            Notification
        }

        /// <summary>
        /// The screen opens on the common section.
        /// </summary>
        private SettingPageType aktuelleAnsicht = SettingPageType.Common;

        public SettingPageType AktuelleAnsicht
        {
            get
            {
                return this.aktuelleAnsicht;
            }
            set
            {
                this.aktuelleAnsicht = value;
                this.OnPropertyChanged("AktuelleAnsicht");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
