/*
 * Code-behind for the notification settings dictionary. It lets the user pick a WAV notification
 * sound, preview the stored sound, and renew presence subscriptions for contacts and speed dials.
 * The picked file goes into the settings view model taken from the clicked control's DataContext,
 * while the preview reads the value stored in application settings.
 */
using Microsoft.Win32;
using TeamSIPHelper;
using TeamSIPUtilities;
using XMPPMessenger.Model;
using XMPPMessenger.ViewModel;
using XMPPMessenger.ViewModel.Settings;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace XMPPMessenger.View.Settings
{
    /// <summary>
    /// Interaktionslogik für NotificationPage.xaml
    /// </summary>
    public partial class NotificationPage : ResourceDictionary
    {
        NotificationViewModel viewModel;

        public NotificationPage()
        {
            InitializeComponent();
        }

        private void btnChangeNotificationSound_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = "WAV Files|*.wav";
            // Preselects the stored sound file, or an empty name when no value comes back.
            openFileDialog.FileName = ((App)Application.Current)?.ApplicationBase.Settings.GetStringValue(typeof(SettingNotifySoundFile)) ?? string.Empty;
            if (openFileDialog.ShowDialog() == true)
                ((SettingsViewModel)(sender as Control).DataContext).Notification.NotificationSoundFile = openFileDialog.FileName;
        }

        private void textBlockNotifySoundFileName_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AudioTools.PlayWavAsync(((App)Application.Current)?.ApplicationBase.Settings.GetStringValue(typeof(SettingNotifySoundFile)));
        }

        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            SettingsViewModel settingsViewModel = (SettingsViewModel)(sender as Grid).DataContext;
            // Keeps the Notification part of the settings view model that the grid is bound to.
            viewModel = settingsViewModel.Notification;
        }

        private async void btnStateReSubscribeAll_Click(object sender, RoutedEventArgs e)
        {
            // A set, so contacts sharing one JID are subscribed once; entries without a JID are
            // skipped.
            HashSet<Jid> contactJids = new HashSet<Jid>();
            foreach (KeyValuePair<string, Kontakt> item in ((App)Application.Current)?.ApplicationBase.AppData.KontaktVerlaufHandler.KontaktVerlauf)
            {
                if (item.Value.Jid != null)
                    contactJids.Add(item.Value.Jid);
            }
            // Contacts are subscribed before all speed dials, and the second call starts only
            // after the first completes.
            await ((App)Application.Current)?.ApplicationBase.RosterManager.SubscribeAsync(contactJids);
            await ((App)Application.Current)?.ApplicationBase.RosterManager.SubscribeAllSpeeddialsAsync(true);
        }
    }
}
