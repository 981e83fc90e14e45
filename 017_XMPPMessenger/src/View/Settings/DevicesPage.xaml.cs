/*
 * Stores the playback and recording devices the user picks in the settings as application
 * settings, keyed by the setting types `SettingAudioPlaybackDevice` and
 * `SettingAudioRecordingDevice`. Both selection handlers cast the first newly selected item to
 * `AudioDevice` and hand it to `ApplicationBase.Settings.SetValue`. When the base grid loads, its
 * `Devices` view model is kept in a field.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Data.Entity;
using XMPPMessenger.ViewModel.Settings;
using XMPPMessenger.Model;
using XMPPMessenger.Business.Audio;
using XMPPMessenger.ViewModel;
using log4net;

namespace XMPPMessenger.View.Settings
{
    /// <summary>
    /// Interaktionslogik für DevicesPage.xaml
    /// </summary>
    public partial class DevicesPage : ResourceDictionary
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        DevicesViewModel viewModel = null;

        public DevicesPage()
        {
            InitializeComponent();
        }

        private void playbackDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = (sender as ComboBox);
            // Selection changes raised while the ComboBox is not yet loaded are not saved to the
            // settings.
            if (!comboBox.IsLoaded) return;

            if (e.AddedItems?.Count > 0)
            {
                // Only the first added item is used, which matches a single-selection ComboBox.
                var device = (AudioDevice)e.AddedItems[0];

                (Application.Current as App)
                          ?.ApplicationBase.Settings.SetValue(typeof(SettingAudioPlaybackDevice), device);
            }
        }

        private void recordingDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = (sender as ComboBox);
            if (!comboBox.IsLoaded) return;

            if (e.AddedItems?.Count > 0)
            {
                var device = (AudioDevice)e.AddedItems[0];

                (Application.Current as App)
                            ?.ApplicationBase.Settings.SetValue(typeof(SettingAudioRecordingDevice), device);
            }
        }

        /// <summary>
        /// This expects the grid's DataContext to be a `SettingsViewModel`.
        /// </summary>
        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            var bg = sender as Grid;
            var dc = bg.DataContext as SettingsViewModel;
            viewModel = dc.Devices;
        }
    }
}
