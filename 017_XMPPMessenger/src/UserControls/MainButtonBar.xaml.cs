using System.Windows;
using System.Windows.Controls;
using XMPPMessenger.Model;
using XMPPMessenger.Model.Events;

namespace XMPPMessenger.UserControls
{
    /// <summary>
    /// Interaction logic for MainButtonBar.xaml: the four page buttons at the top of each page.
    /// Each event hands on the pressed IconTextButtonSVG as sender.
    /// </summary>
    public partial class MainButtonBar : UserControl
    {
        public event AppButtonClickedEventHandler KontakteClick;
        public event AppButtonClickedEventHandler VerlaufClick;
        public event AppButtonClickedEventHandler KurzwahlenClick;
        public event AppButtonClickedEventHandler EinstellungenClick;

        public MainButtonBar()
        {
            InitializeComponent();
            // The bar is its own DataContext; setting it to null and back (CommonPage) re-reads
            // the two visibilities below after the settings changed.
            DataContext = this;
        }

        /// <summary>
        /// Unset display settings show the button.
        /// </summary>
        public Visibility VerlaufVisibility => DisplayButton(typeof(SettingDisplayButtonVerlauf));

        public Visibility KurzwahlenVisibility => DisplayButton(typeof(SettingDisplayButtonSpeeddials));

        private static Visibility DisplayButton(System.Type setting)
        {
            bool display = ((App)Application.Current)?.ApplicationBase?.Settings?.GetBoolValue(setting) ?? true;
            return display ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btnKontakte_Click(object sender, AppButtonClickedEventArgs e)
        {
            KontakteClick?.Invoke(sender, e);
        }

        private void btnVerlauf_Click(object sender, AppButtonClickedEventArgs e)
        {
            VerlaufClick?.Invoke(sender, e);
        }

        private void btnKurzwahlen_Click(object sender, AppButtonClickedEventArgs e)
        {
            KurzwahlenClick?.Invoke(sender, e);
        }

        private void btnEinstellungen_Click(object sender, AppButtonClickedEventArgs e)
        {
            EinstellungenClick?.Invoke(sender, e);
        }
    }
}
