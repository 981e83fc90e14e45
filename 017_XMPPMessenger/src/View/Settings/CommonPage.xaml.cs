/*
 * Code-behind for the common settings page. On grid load it keeps the SettingsViewModel's Common
 * section. Two display toggles, for the history and speed-dial buttons, share one handler path
 * that makes the application's settings main button bar re-evaluate its bindings, so the bar
 * reflects the changed settings.
 */
using System.Windows;
using System.Windows.Controls;
using XMPPMessenger.ViewModel;

namespace XMPPMessenger.View.Settings
{
    /// <summary>
    /// Interaktionslogik für CommonPage.xaml
    /// </summary>
    public partial class CommonPage : ResourceDictionary
    {
        ViewModel.Settings.CommonViewModel viewModel;
        public CommonPage()
        {
            this.InitializeComponent();
        }

        private void baseGrid_Loaded(object sender, RoutedEventArgs e)
        {
            var settingsVm = (SettingsViewModel)(sender as System.Windows.Controls.Grid).DataContext;
            viewModel = settingsVm.Common;
        }

        /// <summary>
        /// Both toggle handlers only refresh the button bar; the setting value itself is expected
        /// to change through the control's binding.
        /// </summary>
        private void displayButtonVerlauf_Click(object sender, RoutedEventArgs e)
        {
            UpdateMainButtonBar();
        }

        private void displayButtonSpeeddials_Click(object sender, RoutedEventArgs e)
        {
            UpdateMainButtonBar();
        }

        /// <summary>
        /// Updating the three main buttons.
        /// </summary>
        private void UpdateMainButtonBar()
        {
            // manually update the other parts of the GUI.
            FrameworkElement mainButtonBar = ((App)Application.Current)?.ApplicationBase.SettingsMainButtonBar;
            if (mainButtonBar != null) {
                object dataContext = mainButtonBar.DataContext;
                // Clearing the DataContext and assigning the same object again makes WPF
                // re-evaluate every binding on the bar, even though the view model raised no
                // change notification.
                mainButtonBar.DataContext = null;
                mainButtonBar.DataContext = dataContext;
            }
        }
    }
}
