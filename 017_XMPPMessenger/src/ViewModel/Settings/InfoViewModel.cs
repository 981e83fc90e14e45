/*
 * Backs the info settings page. It supplies the product name, the version of the running assembly,
 * the LogChatLib setting object and a developer options visibility. That visibility starts
 * collapsed and tells bindings when it changes.
 */
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using XMPPMessenger.Model;

namespace XMPPMessenger.ViewModel.Settings
{
    /// <summary>
    /// Product and version, and the developer options that InfoPage unlocks.
    /// </summary>
    public class InfoViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts collapsed, so the developer options stay hidden until something sets
        /// DeveloperOptionsVisibility.
        /// </summary>
        private Visibility developerOptionsVisibility = Visibility.Collapsed;

        public InfoViewModel(ApplicationBase applicationBase)
        {
            LogChatLib = applicationBase.Settings.GetSetting(typeof(SettingLogChatLib));
        }

        public string ProductName => Tools.Utils.WhitelabelProductname;

        /// <summary>
        /// Read from the executing assembly each time a binding asks for it.
        /// </summary>
        public string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public Setting LogChatLib { get; }

        public Visibility DeveloperOptionsVisibility
        {
            get { return developerOptionsVisibility; }
            set
            {
                developerOptionsVisibility = value;
                // The event is raised on every set, even when the value is unchanged, so bound
                // elements always re-read it.
                OnPropertyChanged("DeveloperOptionsVisibility");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
