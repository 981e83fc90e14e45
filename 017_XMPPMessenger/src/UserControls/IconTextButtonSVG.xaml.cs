using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using XMPPMessenger.Model.Events;

namespace XMPPMessenger.UserControls
{
    /// <summary>
    /// Interaction logic for IconTextButtonSVG.xaml: an icon with a label that raises Click on a
    /// mouse press.
    /// </summary>
    public partial class IconTextButtonSVG : UserControl
    {
        /// <summary>
        /// Raised on any mouse button press, like CategoryButton; a disabled button gets no press.
        /// </summary>
        public event AppButtonClickedEventHandler Click;

        public IconTextButtonSVG()
        {
            InitializeComponent();
        }

        public string Icon
        {
            get { return icon.Icon; }
            set { icon.Icon = value; }
        }

        public Brush IconColor
        {
            get { return icon.IconColor; }
            set { icon.IconColor = value; }
        }

        public string Text
        {
            get { return text.Text; }
            set { text.Text = value; }
        }

        public Brush TextColor
        {
            get { return text.Foreground; }
            set { text.Foreground = value; }
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Click?.Invoke(this, new AppButtonClickedEventArgs());
        }
    }
}
