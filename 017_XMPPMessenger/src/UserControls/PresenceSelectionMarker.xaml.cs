using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TeamSIPHelper;
using XMPPMessenger.Tools;

namespace XMPPMessenger.UserControls
{
    /// <summary>
    /// Interaction logic for PresenceSelectionMarker.xaml: the own presence marker in the main
    /// window; a press opens the window's presence menu.
    /// </summary>
    public partial class PresenceSelectionMarker : UserControl
    {
        public PresenceSelectionMarker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The own Jid; the marker shows its presence.
        /// </summary>
        public Jid JabberID
        {
            get { return contactMarker.JabberID; }
            set { contactMarker.JabberID = value; }
        }

        public string Text
        {
            get { return label.Text; }
            set { label.Text = value; }
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The menu lies over the whole main window under the name presenceMenu.
            var window = Window.GetWindow(this);
            var menu = window != null ? Utils.FindChild<PresenceMenu>(window, "presenceMenu") : null;
            if (menu != null)
            {
                menu.LoadPepMessages();
                menu.OpenMenu();
                e.Handled = true;
            }
        }
    }
}
