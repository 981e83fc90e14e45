/*
 * Shows the Kurzwahl list: an async factory awaits the view model, subscribes the page to
 * ForceRefreshBindings and loads the XAML, and Unloaded unsubscribes and calls the view model's
 * Cleanup. Clicking an entry opens the edit popup for a Platzhalter entry and starts a chat for
 * any other entry. A touch-hold or right click opens a context menu whose Tag carries the entry
 * and whose items are enabled to match that entry. Starting a chat switches to a new ChatPage
 * created for the entry's Jid. Edits and deletions are reported to
 * SpeeddialHandler.SpeeddialEdited as an old value and a new value.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using XMPPMessenger.Model;
using XMPPMessenger.Model.Events;
using XMPPMessenger.Tools;
using XMPPMessenger.UserControls;
using XMPPMessenger.ViewModel;

namespace XMPPMessenger.View
{
    /// <summary>
    /// Interaktionslogik für KurzwahlenPage.xaml
    /// </summary>
    public partial class KurzwahlenPage : UserControl, INotifyPropertyChanged
    {
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public KurzwahlenViewModel ViewModel { get; set; }
        private ApplicationBase applicationBase;

        /// <summary>
        /// A constructor cannot await, so the page is returned only after the view model exists and
        /// the event is subscribed.
        /// </summary>
        public static Task<KurzwahlenPage> CreateAsync(ApplicationBase applicationBase)
        {
            var page = new KurzwahlenPage();
            return page.InitializeAsync(applicationBase);
        }

        private async Task<KurzwahlenPage> InitializeAsync(ApplicationBase applicationBase)
        {
            this.applicationBase = applicationBase;
            this.ViewModel = await KurzwahlenViewModel.CreateAsync(this.applicationBase, this);
            this.applicationBase.EVENTS.ForceRefreshBindings += OnForceRefreshBindings;
            InitializeComponent();
            return this;
        }

        new public event PropertyChangedEventHandler PropertyChanged;

        private void OnForceRefreshBindings(object sender, EventArgs e)
        {
            // A null property name refreshes every binding on the page before the view model
            // refreshes its list.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
            ViewModel.RefreshKurzwahlenView();
        }

        /// <summary>
        /// Each click creates a new ChatPage with no contact, so that page opens showing only its
        /// contact list.
        /// </summary>
        private async void btnKontakte_Click(object sender, AppButtonClickedEventArgs e)
        {
            Switcher.Switch(await ChatPage.CreateAsync(applicationBase));
        }

        private void btnKurzwahlen_Click(object sender, AppButtonClickedEventArgs e)
        {
            
        }

        private async void btnVerlauf_Click(object sender, AppButtonClickedEventArgs e)
        {
            Switcher.Switch(await VerlaufPage.CreateAsync(applicationBase));
        }

        private void btnEinstellungen_Click(object sender, AppButtonClickedEventArgs e)
        {
            Switcher.Switch(new SettingsPage(applicationBase));
        }

        private void btnKurzwahlBearbeiten_Click(object sender, RoutedEventArgs e)
        {
            contextMenuKurzwahl.IsOpen = false;
            var kurzwahl = (Kurzwahl)contextMenuKurzwahl.Tag;
            this.popupSpeeddialEdit.SetData(kurzwahl);
            this.popupSpeeddialEdit.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The handler receives the entry with null as its new value while the entry still holds
        /// its data. Only after that is the entry cleared and saved.
        /// </summary>
        private async void btnKurzwahlLöschen_Click(object sender, RoutedEventArgs e)
        {
            contextMenuKurzwahl.IsOpen = false;
            var speeddial = (Kurzwahl)contextMenuKurzwahl.Tag;
            await this.applicationBase.SpeeddialHandler.SpeeddialEdited(speeddial, null);
            await speeddial.ClearAsync();
            await speeddial.SaveAsync();
        }

        private void btnAnrufen_Click(object sender, RoutedEventArgs e)
        {
            contextMenuKurzwahl.IsOpen = false;
            var kurzwahl = (Kurzwahl)contextMenuKurzwahl.Tag;
            // Dials only when a number is set; ShowMenu also disables this item for a blank
            // number.
            if (!string.IsNullOrWhiteSpace(kurzwahl.Nummer))
                applicationBase.XMPP.Dial(kurzwahl.Nummer);
        }

        private void btnChatStarten_Click(object sender, RoutedEventArgs e)
        {
            contextMenuKurzwahl.IsOpen = false;
            var kurzwahl = (Kurzwahl)contextMenuKurzwahl.Tag;
            StartChat(kurzwahl);
        }

        /// <summary>
        /// Only the left button is acted on and marked handled. A hold of 0.4 seconds or longer
        /// opens the menu instead of the click action.
        /// </summary>
        private async void kurzwahlListEntry_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var element = (Grid)sender;
            var kurzwahl =  (Kurzwahl)element.Tag;
            if (e.ChangedButton == MouseButton.Left)
            {
                if (await Gestures.TouchHold(sender as FrameworkElement, TimeSpan.FromSeconds(0.4)))
                {
                    ShowMenu(kurzwahl, sender);
                }
                else
                {
                    // A Platzhalter entry opens the edit popup so that it can be filled in; any
                    // other entry goes to StartChat, which checks CanStartChat again.
                    if (kurzwahl.Platzhalter)
                    {
                        this.popupSpeeddialEdit.SetData(kurzwahl);
                        this.popupSpeeddialEdit.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        StartChat(kurzwahl);
                    }
                }
                e.Handled = true;
            }
        }

        private void kurzwahlListEntry_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var element = (Grid)sender;
            var kurzwahl = (Kurzwahl)element.Tag;
            if (e.ChangedButton == MouseButton.Right)
            {
                ShowMenu(kurzwahl, sender);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Opens the menu and enables its items for this entry: chat when CanStartChat holds, call
        /// when Nummer is not blank, and delete when the entry is not a Platzhalter.
        /// </summary>
        private void ShowMenu(Kurzwahl kurzwahl, object kurzwahlUIElement)
        {
            contextMenuKurzwahl.Tag = kurzwahl;
            contextMenuKurzwahl.IsOpen = true;
            btnChatStarten.IsEnabled = CanStartChat(kurzwahl);
            btnAnrufen.IsEnabled = !string.IsNullOrWhiteSpace(kurzwahl.Nummer);
            btnKurzwahlLöschen.IsEnabled = !kurzwahl.Platzhalter;
        }

        /// <summary>
        /// Does nothing when CanStartChat fails; otherwise it switches to a ChatPage that opens the
        /// chat for the entry's Jid.
        /// </summary>
        private async void StartChat(Kurzwahl kurzwahl)
        {
            if (this.CanStartChat(kurzwahl))
                Switcher.Switch(await ChatPage.CreateAsync(applicationBase, Utils.CreateJid(kurzwahl.Jid)));
        }

        /// <summary>
        /// For example, an entry with Platzhalter false and a Jid of only spaces returns false, and
        /// so does any Platzhalter entry.
        /// </summary>
        private bool CanStartChat(Kurzwahl kurzwahl)
        {
            return !kurzwahl.Platzhalter && !string.IsNullOrWhiteSpace(kurzwahl.Jid);
        }

        /// <summary>
        /// A placeholder is appended to the end of the list before the old and new values are
        /// reported to the handler.
        /// </summary>
        private async void popupSpeeddialEdit_OkButtonClick(object sender, SpeedialEditOkEventArgs args)
        {
            this.ViewModel.AddPlaceholderAtEnd();
            await this.applicationBase.SpeeddialHandler.SpeeddialEdited(args.OldValue, args.NewValue);
        }

        /// <summary>
        /// Reverses the subscription made in InitializeAsync and lets the view model release its
        /// resources through Cleanup.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            applicationBase.EVENTS.ForceRefreshBindings -= OnForceRefreshBindings;
            this.ViewModel.Cleanup();
        }
    }
}
