/*
 * Builds the chat screen: an async factory awaits the view model, subscribes the page to
 * application-wide events and only then loads the XAML. When the page loads, the timeline control
 * gets a data provider and, if a contact was passed in, that contact is activated and its chat is
 * shown. Incoming XMPP events refresh the contact list on the UI dispatcher, while OpenChat and
 * UpdateChat events activate a contact and show its chat. Contact entries open a chat on click, or
 * open a context menu on touch-hold or right click; the menu's Tag carries the chosen Kontakt to
 * the menu item handlers. Unloaded removes every event subscription that InitializeAsync added.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using TeamSIPHelper;
using XMPPMessenger.Model;
using XMPPMessenger.Model.AppEvents;
using XMPPMessenger.Model.Events;
using XMPPMessenger.Tools;
using XMPPMessenger.UserControls;
using XMPPMessenger.View;
using XMPPMessenger.ViewModel;

namespace XMPPMessenger.View
{
    /// <summary>
    /// Interaktionslogik für ChatPage.xaml
    /// </summary>
    public partial class ChatPage : UserControl, INotifyPropertyChanged
    {
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Jid initialContact;
        public ChatViewModel ViewModel { get; set; }
        private ApplicationBase applicationBase;

        /// <summary>
        /// A constructor cannot await, so callers get the page only after InitializeAsync has
        /// created the view model and wired the events. A null otherParty means no chat is opened
        /// when the page loads.
        /// </summary>
        public static Task<ChatPage> CreateAsync(ApplicationBase applicationBase, Jid otherParty = null)
        {
            var page = new ChatPage();
            return page.InitializeAsync(applicationBase, otherParty);
        }

        private async Task<ChatPage> InitializeAsync(ApplicationBase applicationBase, Jid otherParty)
        {
            this.applicationBase = applicationBase;
            this.initialContact = otherParty;
            // The ViewModel setter raises no PropertyChanged, so the view model is assigned before
            // InitializeComponent and the XAML bindings see it when they are created.
            this.ViewModel = await ChatViewModel.CreateAsync(this.applicationBase, this);
            // These subscriptions stay active until UserControl_Unloaded, which removes each of
            // the eight handlers added here.
            this.applicationBase.EVENTS.XmppTextMessage += OnTextMessage;
            this.applicationBase.EVENTS.XmppSubscriptionRequest += OnSubscriptionRequest;
            this.applicationBase.EVENTS.XmppFileTransferRequest += OnFileTransferRequest;
            this.applicationBase.EVENTS.XmppChatStateNotification += OnChatStateNotification;
            this.applicationBase.EVENTS.NotificationWindowClick += OnNotificationWindowClick;
            this.applicationBase.EVENTS.OpenChat += OnOpenChat;
            this.applicationBase.EVENTS.UpdateChat += OnUpdateChat;
            this.applicationBase.EVENTS.ForceRefreshBindings += OnForceRefreshBindings;
            InitializeComponent();
            return this;
        }

        /// <summary>
        /// The data provider must be set before InitChatAsync runs. The chat for initialContact is
        /// shown only after the timeline is initialised.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            await timelineChat.ViewModel.SetTimeLineDataProviderAsync(new ChatDataProvider());
            await timelineChat.InitChatAsync();
            // Only a page created with a contact opens a chat here; a page created without one
            // shows just the contact list.
            if (initialContact != null) {
				var kontakt = await ViewModel.ActivateKontaktAsync(initialContact);
                // ActivateKontaktAsync may return null, and only a non-null contact is scrolled
                // into view.
                if (kontakt != null)
                    kontakteView.ScrollIntoView(kontakt);
				await timelineChat.ViewModel.ShowChatAsync(initialContact, false);
			}
        }

        /// <summary>
        /// Removes exactly the handlers subscribed in InitializeAsync, so the application events no
        /// longer call back into this page once it is unloaded.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            applicationBase.EVENTS.XmppTextMessage -= OnTextMessage;
            applicationBase.EVENTS.XmppSubscriptionRequest -= OnSubscriptionRequest;
            applicationBase.EVENTS.XmppFileTransferRequest -= OnFileTransferRequest;
            applicationBase.EVENTS.XmppChatStateNotification -= OnChatStateNotification;
            applicationBase.EVENTS.NotificationWindowClick -= OnNotificationWindowClick;
            applicationBase.EVENTS.OpenChat -= OnOpenChat;
            applicationBase.EVENTS.UpdateChat -= OnUpdateChat;
            applicationBase.EVENTS.ForceRefreshBindings -= OnForceRefreshBindings;
        }

        /// <summary>
        /// Raised only from OnForceRefreshBindings.
        /// </summary>
        new public event PropertyChangedEventHandler PropertyChanged;

        private void OnForceRefreshBindings(object sender, EventArgs e)
        {
            // A null property name means all properties changed, so every binding on the page
            // reads its value again.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
            ViewModel.RefreshKontakteView();
        }

        private void OnChatStateNotification(object sender, XmppChatStateNotificationEventArgs args)
        {
            // Logs the bare JID of the sender, then passes the full JID and the state to the view
            // model.
            log.Debug("From: " + args.From.Bare + " , state: " + Convert.ToString(args.State));
            ViewModel.SetChatState(args.From, args.State);
        }

        public void ScrollToEnd()
        {
            timelineChat.ScrollToEnd();
        }

        private void btnHistorie_Click(object sender, AppButtonClickedEventArgs e)
        {

        }

        private void btnAnhängeÖffnen_Click(object sender, AppButtonClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(Constants.AttachmentsPath);
        }

        private void btnGesendeteÖffnen_Click(object sender, AppButtonClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(Constants.SentAttachmentsPath);
        }

        /// <summary>
        /// A left press first awaits TouchHold with a 0.4 second threshold. If it reports a hold,
        /// the context menu opens; otherwise the contact's chat opens.
        /// </summary>
        private async void kontaktListEntry_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var element = (Grid)sender;
            var otherParty = (Kontakt)element.Tag;
            if (e.ChangedButton == MouseButton.Left)
            {
                if (await Gestures.TouchHold(sender as FrameworkElement, TimeSpan.FromSeconds(0.4)))
                {
                    ShowKontaktMenü(otherParty);
                }
                else
                {
                    // An entry without a Jid cannot be opened, so the press is dropped here.
                    if (otherParty.Jid == null)
                    {
                        log.Debug("Jid == null");
                        e.Handled = true;
                        return;
                    }
                    // Pending notifications for this contact are removed by bare JID before the
                    // contact is activated and its chat is shown.
                    applicationBase.NOTIFIER.RemoveNotifications(otherParty.Jid.Bare);
                    await ViewModel.ActivateKontaktAsync(otherParty.Jid, otherParty.Name);
                    await timelineChat.ViewModel.ShowChatAsync(otherParty.Jid, false);
                    timelineChat.SetComposeFocus();
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// A right-button release opens the same menu that a touch-hold opens. Releases of the
        /// other buttons are marked handled but do nothing else.
        /// </summary>
        private void kontaktListEntry_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var element = (Grid)sender;
            var otherParty = (Kontakt)element.Tag;
            if (e.ChangedButton == MouseButton.Right)
            {
                ShowKontaktMenü(otherParty);
            }
            e.Handled = true;
        }

        /// <summary>
        /// The menu item handlers read the contact back from contextMenuKontaktliste.Tag, so the
        /// Tag must be set before the menu opens.
        /// </summary>
        private void ShowKontaktMenü(Kontakt otherParty)
        {
            contextMenuKontaktliste.Tag = otherParty;
            contextMenuKontaktliste.IsOpen = true;
        }

        /// <summary>
        /// Replaces the add button with the inline editor and selects its text so that typing
        /// overwrites it.
        /// </summary>
        private void btnNewContact_MouseDown(object sender, MouseButtonEventArgs e)
        {
            btnNewContact.Visibility = Visibility.Collapsed;
            editNewContact.Visibility = Visibility.Visible;
            textBoxNewContact.Focus();
            textBoxNewContact.SelectAll();
        }

        private async void btnOk_MouseDown(object sender, MouseButtonEventArgs e)
        {
            await ConnectNewContactAsync(textBoxNewContact.Text);
        }

        private void btnCancel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            editNewContact.Visibility = Visibility.Collapsed;
            btnNewContact.Visibility = Visibility.Visible;
        }

        private async void textBoxNewContact_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                await ConnectNewContactAsync(textBoxNewContact.Text);
            }
            else if (e.Key == System.Windows.Input.Key.Escape)
            {
                editNewContact.Visibility = Visibility.Collapsed;
                btnNewContact.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Blank or whitespace-only input returns early and leaves the editor open. Otherwise the
        /// editor is closed, the text is turned into a Jid, the contact is activated, its chat is
        /// shown and the compose box gets focus.
        /// </summary>
        private async Task ConnectNewContactAsync(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return;
            editNewContact.Visibility = Visibility.Collapsed;
            btnNewContact.Visibility = Visibility.Visible;
            var jid = Utils.CreateJid(text);
            await ViewModel.ActivateKontaktAsync(jid);
            await timelineChat.ViewModel.ShowChatAsync(jid, false);
            timelineChat.SetComposeFocus();
        }

        /// <summary>
        /// If the deleted contact is the current one, the current contact is cleared and the
        /// timeline is invalidated before the contact is removed from the list.
        /// </summary>
        private async void btnKontaktLöschen_Click(object sender, RoutedEventArgs e)
        {
            contextMenuKontaktliste.IsOpen = false;
            var kontakt = (Kontakt)contextMenuKontaktliste.Tag;
            if (kontakt == applicationBase.AppData.aktuellerKontakt)
            {
                applicationBase.AppData.aktuellerKontakt = null;
                timelineChat.ViewModel.InvalidateChat();
            }
            await ViewModel.RemoveKontaktFromListAsync(kontakt);
        }

        private async void btnChatStarten_Click(object sender, RoutedEventArgs e)
        {
            contextMenuKontaktliste.IsOpen = false;
            var kontakt = (Kontakt)contextMenuKontaktliste.Tag;
            await timelineChat.ViewModel.ShowChatAsync(kontakt.Jid, false);
            timelineChat.UpdateComposeButtons();
            timelineChat.SetComposeFocus();
        }

        /// <summary>
        /// Dispatcher.Invoke runs FillContacts on the UI thread and blocks the raising thread until
        /// it has finished.
        /// </summary>
        private void OnTextMessage(object sender, XmppTextMessageEventArgs args)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ViewModel.FillContacts();
            });
        }

        private void OnSubscriptionRequest(object sender, XmppSubscriptionRequestEventArgs args)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ViewModel.FillContacts();
            });
        }

        private void OnFileTransferRequest(object sender, XmppFileTransferRequestEventArgs args)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ViewModel.FillContacts();
            });
        }

        /// <summary>
        /// Runs FillContacts directly, without the dispatcher call that the XMPP event handlers
        /// use.
        /// </summary>
        public void OnNotificationWindowClick(object sender, NotificationWindowClickEventArgs args)
        {
            //Einträge in der Kontaktliste aktualisieren
            ViewModel.FillContacts();

            //Fenster in den Vordergrund holen
            BringToFront();
        }

        /// <summary>
        /// After the main window is raised, the compose buttons are updated and the compose box
        /// receives focus.
        /// </summary>
        public void BringToFront()
        {
            Utils.BringToFront(Switcher.mainWindow);
            timelineChat.UpdateComposeButtons();
            timelineChat.SetComposeFocus();
        }

        /// <summary>
        /// Continues only when a screen image was captured and the current contact has a Jid. The
        /// image is then written as a bitmap to the temporary folder under a time-stamped name.
        /// </summary>
        private void btnScreenshot_Click(object sender, AppButtonClickedEventArgs e)
        {
            var image = Utils.GetScreenImage();
            if(image != null && applicationBase.AppData.aktuellerKontakt?.Jid != null)
            {
                var jid = new TeamSIPHelper.Jid(applicationBase.AppData.aktuellerKontakt.Jid.Bare);
                string fileName = XMPPMessenger.Tools.Constants.TemporaryPath + @"\" + "Screenshot_" + DateTime.Now.ToString("yyyy.MM.dd_HH.mm.ss") + ".bmp";
                Utils.SaveImageToFile(image, "bmp", fileName);
                FileInfo fileInfo = new FileInfo(fileName);
                string dataId = Guid.NewGuid().ToString();
            }
        }

        private void btnPartialScreenshot_Click(object sender, AppButtonClickedEventArgs e)
        {
            SnippingTool snippingTool = new SnippingTool();
            snippingTool.Show();
        }

        private void btnKontakte_Click(object sender, AppButtonClickedEventArgs e)
        {
            ViewModel.FillContacts();
        }

        /// <summary>
        /// The button is disabled before the await, so further clicks on it are ignored while the
        /// next page is being created.
        /// </summary>
        private async void btnKurzwahlen_Click(object sender, AppButtonClickedEventArgs e)
        {
            ((IconTextButtonSVG)sender).IsEnabled = false;
            Switcher.Switch(await KurzwahlenPage.CreateAsync(applicationBase));
        }

        private async void btnVerlauf_Click(object sender, AppButtonClickedEventArgs e)
        {
            ((IconTextButtonSVG)sender).IsEnabled = false;
            Switcher.Switch(await VerlaufPage.CreateAsync(applicationBase));
        }

        private void btnEinstellungen_Click(object sender, AppButtonClickedEventArgs e)
        {
            ((IconTextButtonSVG)sender).IsEnabled = false;
            Switcher.Switch(new SettingsPage(applicationBase));
        }

        private void btnGesendeteÖffnenClick(object sender, AppButtonClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(Constants.SentAttachmentsPath);
        }

        private void btnHistorieClick(object sender, AppButtonClickedEventArgs e)
        {

        }

        private void btnAnhängeÖffnenClick(object sender, AppButtonClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(Constants.AttachmentsPath);
        }

        private void OnLoggedOut(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// A null argument only brings the window to the front. Otherwise the async lambda
        /// activates the contact, shows its chat and sends any given message.
        /// </summary>
        private void OnOpenChat(object sender, OpenChatEventArgs e)
        {
            if (e != null)
            {
                // Invoke returns once the lambda reaches its first await, so the BringToFront call
                // below can run before the chat is shown or the message is sent.
                Application.Current.Dispatcher.Invoke(async () =>
                {
                    await ViewModel.ActivateKontaktAsync(e.OtherParty);
                    await timelineChat.ViewModel.ShowChatAsync(e.OtherParty, false);
                    if (!string.IsNullOrWhiteSpace(e.Message))
                    {
                        // The message is placed in the compose box and then sent through the
                        // timeline control.
                        timelineChat.textBoxCompose.Text = e.Message;
                        await timelineChat.SendAsync(e.Message);
                    }
                });

            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                BringToFront();
            });
        }

        /// <summary>
        /// Activates the contact with an empty name and moves it to the top of the list. The chat
        /// is shown with true as its second argument, while every other call in this page passes
        /// false.
        /// </summary>
        private void OnUpdateChat(object sender, UpdateChatEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(async () =>
            {
                var kontakt = await ViewModel.ActivateKontaktAsync(new Jid(e.Jid), "");
                ViewModel.MoveContactToTop(kontakt);
                await timelineChat.ViewModel.ShowChatAsync(new Jid(e.Jid), true);
            });
        }

        /// <summary>
        /// The timeline control raises this event when it shows a chat, and the contact list is
        /// updated to match and scrolled to that contact.
        /// </summary>
        private async void timelineChat_OnShowChat(object sender, ShowChatEventArgs e)
        {
            var kontakt = await ViewModel.ActivateKontaktAsync(e.Jid);
            if (kontakt != null)
                kontakteView.ScrollIntoView(kontakt);
        }

        /// <summary>
        /// Each chat message moves its contact to the top of the list.
        /// </summary>
        private void timelineChat_OnChatMessage(object sender, ChatMessageEventArgs e)
        {
            ViewModel.MoveContactToTop(e.OtherParty);
        }
    }
}
