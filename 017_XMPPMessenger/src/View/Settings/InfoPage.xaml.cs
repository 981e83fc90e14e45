/*
 * Code-behind for the info settings page, which hides a developer-options switch behind a click
 * sequence. Clicks on the version label append "L" and clicks on the version number append "V" to
 * a buffer. Each click compares the buffer with the code, and a match makes the Info view model
 * show developer options. Loading the grid clears the buffer and binds the view model; unloading
 * hides the options again. A button removes all crypto contexts through the application's XMPP
 * object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using XMPPMessenger.Model;
using XMPPMessenger.ViewModel;

namespace XMPPMessenger.View.Settings
{
    /// <summary>
    /// Interaktionslogik für InfoPage.xaml
    /// </summary>
    public partial class InfoPage : ResourceDictionary
    {
        ViewModel.Settings.InfoViewModel viewModel;

        /// <summary>
        /// Matches label, label, number, number, label, label. The buffer only grows, so after a
        /// wrong click it cannot match until the grid loads again and clears it.
        /// </summary>
        private string hiddenDevModeActivationCode = "LLVVLL";
        private string hiddenDevModeActivationInput;

        public InfoPage()
        {
            this.InitializeComponent();        
        }

        private void versionLabel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            hiddenDevModeActivationInput += "L";
            CheckForDevModeActivation();
        }

        private void versionNumber_MouseDown(object sender, MouseButtonEventArgs e)
        {
            hiddenDevModeActivationInput += "V";
            CheckForDevModeActivation();
        }

        private void CheckForDevModeActivation()
        {
            if (hiddenDevModeActivationInput == hiddenDevModeActivationCode && viewModel != null)
            {
                viewModel.DeveloperOptionsVisibility = System.Windows.Visibility.Visible;
            }
        }

        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Resetting here means each visit to the page starts the sequence from scratch.
            hiddenDevModeActivationInput = string.Empty;

            var settingsVm = (SettingsViewModel)(sender as System.Windows.Controls.Grid).DataContext;
            viewModel = settingsVm.Info;
        }

        private void baseGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                // Hiding on unload means developer options must be unlocked again on every visit.
                viewModel.DeveloperOptionsVisibility = System.Windows.Visibility.Collapsed;
            }
        }

        private async void btnDeleteAllCryptoContexts_Click(object sender, RoutedEventArgs e)
        {
            await ((App)Application.Current)?.ApplicationBase.XMPP.RemoveCryptoContextAsync();            
        }
    }
}
