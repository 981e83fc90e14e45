/*
 * Code-behind for the audio settings page: when its grid loads, it reads the grid's DataContext as
 * the SettingsViewModel and keeps that view model's Audio section in a field for this page.
 */
using System.Windows;
using XMPPMessenger.ViewModel;

namespace XMPPMessenger.View.Settings
{
    /// <summary>
    /// Interaktionslogik für AudioPage.xaml
    /// </summary>
    public partial class AudioPage : ResourceDictionary
    {
        ViewModel.Settings.AudioViewModel viewModel;
        public AudioPage()
        {
            this.InitializeComponent();
        }

        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            var settingsVm = (SettingsViewModel)(sender as System.Windows.Controls.Grid).DataContext;
            viewModel = settingsVm.Audio;
        }
    }
}
