// Stand-in for WPFTaskbarNotifier (a popup window above the taskbar): a plain WPF window that
// shows at the lower right of the work area on Notify() and hides on ForceHidden().
using System.Windows;

namespace WPFTaskbarNotifier
{
    public class TaskbarNotifier : Window
    {
        public TaskbarNotifier()
        {
            WindowStyle = WindowStyle.ToolWindow;
            ShowInTaskbar = false;
            Topmost = true;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        /// <summary>
        /// Opens the window (or brings it back) and keeps it open until ForceHidden.
        /// </summary>
        public void Notify()
        {
            if (!IsVisible)
                Show();
            Left = SystemParameters.WorkArea.Right - ActualWidth;
            Top = SystemParameters.WorkArea.Bottom - ActualHeight;
        }

        public void ForceHidden()
        {
            Hide();
        }
    }
}
