using System.Windows.Controls;

namespace XMPPMessenger
{
    /// <summary>
    /// Switches the page shown in the main window.
    /// </summary>
    public static class Switcher
    {
        public static MainWindow mainWindow;

        public static void Switch(UserControl newPage)
        {
            mainWindow.Navigate(newPage);
        }
    }
}
