/*
 * A popup panel that shows one contact's details through a ContactDetailsPopupViewModel built from
 * the application's shared ApplicationBase. SetData fills the view model with the contact and,
 * when a Jid exists, its roster item. Loaded subscribes to presence notifications and to the
 * app-wide forced-refresh event, and Unloaded removes the refresh handler. Buttons subscribe to
 * the contact, load and show devices, re-key a device or dial a number. Closing hides the popup,
 * resets the device panel and raises CloseButtonClick.
 */
using log4net;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using XMPPMessenger.Model;
using XMPPMessenger.Model.AppEvents;
using XMPPMessenger.Model.DTO;
using XMPPMessenger.Tools;
using XMPPMessenger.ViewModel;
using NotConnectedException = XMPPService.NotConnectedException;

namespace XMPPMessenger.UserControls
{
    /// <summary>
    /// Interaction logic for ContactDetailsPopup.xaml
    /// </summary>
    public partial class ContactDetailsPopup : UserControl, INotifyPropertyChanged
    {
        #region private

        /// <summary>
        /// Application-wide services taken from the running App and used for presence, events,
        /// roster and XMPP calls.
        /// </summary>
        private ApplicationBase _applicationBase;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion private

        #region public events

        public event System.EventHandler CloseButtonClick;

        #endregion public events

        #region public properties

        public ContactDetailsPopupViewModel ViewModel { get; set; }

        #endregion public properties

        #region public methods

        public ContactDetailsPopup()
        {
            // The view model needs this, and ViewModel is a plain property with no change
            // notification, so both are created before InitializeComponent builds the bindings.
            _applicationBase = ((App)App.Current).ApplicationBase;

            this.ViewModel = new ContactDetailsPopupViewModel(_applicationBase);
            InitializeComponent();
        }

        /// <summary>
        /// A PropertyChangedEventArgs with a null name tells WPF that every property changed, so
        /// all bindings to this control re-read; contactMarker is refreshed separately.
        /// </summary>
        private void OnForceRefreshBindings(object sender, System.EventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
            contactMarker.Refresh();
        }

        /// <summary>
        /// The refresh handler added here is removed in Unloaded, so a load and unload cycle does
        /// not stack duplicate handlers.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            await _applicationBase.PresenceHandler.RegisterForPresenceEventsAsync(
                new XmppPresenceNotificationEventHandler(OnPresenceNotification), null);
            _applicationBase.EVENTS.ForceRefreshBindings += OnForceRefreshBindings;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _applicationBase.EVENTS.ForceRefreshBindings -= OnForceRefreshBindings;
        }

        /// <summary>
        /// The contact is set first so the view shows it even if the roster lookup fails or is
        /// skipped for a null Jid. An ArgumentNullException is logged and a NotConnectedException
        /// is swallowed; in both cases RosterItem keeps its previous value.
        /// </summary>
        public async Task SetData(Kontakt contact)
        {
            this.ViewModel.Contact = contact;

            if (contact.Jid != null)
            {
                try
                {
                    this.ViewModel.RosterItem = await ((App)App.Current)?.ApplicationBase.XMPP.GetRosterItemAsync(contact.Jid);
                }
                catch (System.ArgumentNullException ex)
                {
                    log.Warn(ex.Message);
                }
                catch (NotConnectedException)
                {
                }
            }
        }

        /// <summary>
        /// The presence payload is ignored; re-raising PresenceText makes the binding recompute it
        /// from current state.
        /// </summary>
        private void OnPresenceNotification(object sender, XmppPresenceNotificationEventArgs e)
        {
            ViewModel.OnPropertyChanged(nameof(ViewModel.PresenceText));
        }

        #endregion public methods

        /// <summary>
        /// Resets the device panel to its collapsed state so the next opening starts again with the
        /// show-devices button.
        /// </summary>
        private void btnClosePopup_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Visibility = System.Windows.Visibility.Hidden;

            this.btnShowDevices.Visibility = System.Windows.Visibility.Visible;
            this.deviceView.Visibility = System.Windows.Visibility.Hidden;

            if (CloseButtonClick != null)
            {
                CloseButtonClick(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// The contact comes from the button's Tag; a missing Tag, a Tag of another type or a null
        /// Jid does nothing.
        /// </summary>
        private async void btnSubscribe_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            if (b != null)
            {
                Kontakt kontakt = b.Tag as Kontakt;
                if (kontakt != null && kontakt.Jid != null)
                {
                    await _applicationBase.RosterManager.SubscribeAsync(kontakt.Jid, string.Empty);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The device view is shown only after loading completes, so an exception in the load
        /// leaves the button visible.
        /// </summary>
        private async void btnShowDevices_Click(object sender, RoutedEventArgs e)
        {
            await this.ViewModel.LoadDeviceInfoAsync();
            btnShowDevices.Visibility = System.Windows.Visibility.Hidden;
            deviceView.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// The device comes from the button's Tag and the Jid from the current contact, which may
        /// be null. ArgumentNullException is logged, and NotConnectedException is swallowed, so a
        /// re-key while offline does nothing visible.
        /// </summary>
        private async void btnReKeyDevice_Click(object sender, RoutedEventArgs e)
        {
            var b = sender as Button;

            ChatDevice cd = (ChatDevice)b.Tag;
            if (cd == null) return;

            try
            {
                await ((App)App.Current)?.ApplicationBase.XMPP.ReKeyDeviceAsync(ViewModel.Contact?.Jid, cd.Id);
            }
            catch (System.ArgumentNullException ex)
            {
                log.Warn(ex.Message);
            }
            catch (NotConnectedException)
            {
            }
        }

        /// <summary>
        /// The number is read from the grid's Tag; a null, empty or whitespace-only Tag skips
        /// dialling.
        /// </summary>
        private void number_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Grid gr = (Grid)sender;
            string number = (string)gr?.Tag;
            if (!string.IsNullOrWhiteSpace(number))
            {
                _applicationBase.XMPP.Dial(number);
            }
        }
    }
}
