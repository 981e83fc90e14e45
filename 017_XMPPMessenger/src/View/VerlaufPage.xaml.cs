/*
 * Shows the history page and ties it to its `VerlaufViewModel` and to the application-wide events.
 * `CreateAsync` builds the page in two steps. It first creates the view model asynchronously and
 * subscribes to `EVENTS`, and only then loads the XAML. `UserControl_Unloaded` removes the same
 * two subscriptions. Footer buttons navigate to other pages through `Switcher`. Clicking a contact
 * entry opens that contact's timeline. A filter popup opens when the pointer is over its button,
 * and short timers close it once the pointer has left both the button and the popup. Each filter
 * button sets `ViewModel.Filter`.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using XMPPMessenger.Model;
using XMPPMessenger.ViewModel;
using log4net;
using System.Windows.Threading;
using System.Diagnostics.CodeAnalysis;
using XMPPMessenger.Model.Events;
using System.Data.Entity;

namespace XMPPMessenger.View
{
    /// <summary>
    /// Interaktionslogik für VerlaufPage.xaml
    /// </summary>
    public partial class VerlaufPage : UserControl, INotifyPropertyChanged
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private ApplicationBase applicationBase;
        public VerlaufViewModel ViewModel { get; set; }

        /// <summary>
        /// Use this factory instead of `new`. The page is only complete after `InitializeAsync` has
        /// created the view model and subscribed to the events.
        /// </summary>
        public static Task<VerlaufPage> CreateAsync(ApplicationBase applicationBase)
        {
            var VerlaufPage = new VerlaufPage();
            return VerlaufPage.InitializeAsync(applicationBase);
        }

        private async Task<VerlaufPage> InitializeAsync(ApplicationBase applicationBase)
        {
            this.applicationBase = applicationBase;
            // `ViewModel` is assigned without raising `PropertyChanged`, so it has to be set
            // before `InitializeComponent` for bindings created from the XAML to see it.
            this.ViewModel = await VerlaufViewModel.CreateAsync(this.applicationBase);
            // `EVENTS` holds references to these handlers, and so to this page, until
            // `UserControl_Unloaded` detaches them.
            applicationBase.EVENTS.CalllistUpdate += OnCalllistUpdate;
            applicationBase.EVENTS.ForceRefreshBindings += OnForceRefreshBindings;

            InitializeComponent();

            return this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnForceRefreshBindings(object sender, EventArgs e)
        {
            // A null property name tells WPF that every property changed, so all bindings on this
            // page are read again before the view model refreshes its view.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));

            ViewModel.RefreshVerlaufView();
        }

        private void OnCalllistUpdate(object sender, EventArgs args)
        {

        }

        #region Footer

        /// <summary>
        /// The sender is disabled so further clicks cannot start another page creation while
        /// `CreateAsync` is being awaited.
        /// </summary>
        private async void btnKontakte_Click(object sender, AppButtonClickedEventArgs e)
        {
            (sender as UserControls.IconTextButtonSVG).IsEnabled = false;
            Switcher.Switch(await ChatPage.CreateAsync(applicationBase, null));
        }

        private async void btnKurzwahlen_Click(object sender, AppButtonClickedEventArgs e)
        {
            (sender as UserControls.IconTextButtonSVG).IsEnabled = false;
            Switcher.Switch(await KurzwahlenPage.CreateAsync(applicationBase));
        }

        private void btnVerlauf_Click(object sender, AppButtonClickedEventArgs e)
        {
        }

        private void btnEinstellungen_Click(object sender, AppButtonClickedEventArgs e)
        {
            (sender as UserControls.IconTextButtonSVG).IsEnabled = false;
            // `SettingsPage` is constructed synchronously, unlike the pages built through
            // `CreateAsync`.
            Switcher.Switch(new SettingsPage(applicationBase));
        }

        #endregion Footer

        /// <summary>
        /// Only `VerlaufKontaktItem` entries lead anywhere. A fresh `Kontakt` is built from the
        /// item's Jid and ContactInfo and passed to `TimelineDetailPage`. Other item types are
        /// ignored.
        /// </summary>
        public async Task VerlaufItemClicked(VerlaufItem verlaufItem)
        {
            if (verlaufItem is VerlaufKontaktItem)
            {
                XMPPMessenger.Model.Kontakt kontakt = new Model.Kontakt();
                kontakt.SetJid(verlaufItem.Jid);
                kontakt.ContactInfo = (verlaufItem as VerlaufKontaktItem).ContactInfo;

                Switcher.Switch(new TimelineDetailPage(applicationBase, kontakt));
            }
        }


        #region Filter

        /// <summary>
        /// These flags record whether the pointer is over the filter button or over the popup. A
        /// close timer only closes the popup when the other flag is false.
        /// </summary>
        private bool mouseOnPopupFilter = false;
        private bool mouseOnButtonFilter = false;

        /// <summary>
        /// A mouse press is handled like entering the button, so it reopens the popup after a
        /// filter choice has closed it.
        /// </summary>
        private void btnFilter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            btnFilter_MouseEnter(sender, e);
        }

        private void btnFilter_MouseEnter(object sender, MouseEventArgs e)
        {
            mouseOnButtonFilter = true;

            popupFilter.IsOpen = true;
        }

        private void btnFilter_MouseLeave(object sender, MouseEventArgs e)
        {
            mouseOnButtonFilter = false;

            // The 100 ms delay gives the pointer time to move from the button onto the popup. For
            // example, the pointer leaves the button at 0 ms and enters the popup at 40 ms, which
            // sets `mouseOnPopupFilter`, so the tick at 100 ms leaves the popup open.
            DispatcherTimer popupTimer = new DispatcherTimer(DispatcherPriority.Normal);
            popupTimer.Interval = TimeSpan.FromMilliseconds(100);
            popupTimer.Tick += new EventHandler((object obj, EventArgs evt) =>
            {
                if (!mouseOnPopupFilter) popupFilter.IsOpen = false;

                // Stopping the timer in its own tick makes it fire once. Every leave event creates
                // a new timer.
                popupTimer.Stop();
            });
            popupTimer.Start();
        }

        private void popupFilter_MouseEnter(object sender, MouseEventArgs e)
        {
            mouseOnPopupFilter = true;
        }

        private void popupFilter_MouseLeave(object sender, MouseEventArgs e)
        {
            mouseOnPopupFilter = false;

            // This mirrors the button's leave timer. It keeps the popup open if the pointer moved
            // back onto the button within 100 ms.
            DispatcherTimer popupTimer = new DispatcherTimer(DispatcherPriority.Normal);
            popupTimer.Interval = TimeSpan.FromMilliseconds(100);
            popupTimer.Tick += new EventHandler((object obj, EventArgs evt) =>
            {
                if (!mouseOnButtonFilter) popupFilter.IsOpen = false;

                popupTimer.Stop();
            });
            popupTimer.Start();
        }

        /// <summary>
        /// Each filter button closes the popup before changing the view model's filter.
        /// </summary>
        private void btnFilterAll_Click(object sender, RoutedEventArgs e)
        {
            popupFilter.IsOpen = false;
            ViewModel.Filter = TimelineItem.FilterType.All;
        }

        private void btnFilterMissedCalls_Click(object sender, RoutedEventArgs e)
        {
            popupFilter.IsOpen = false;
            ViewModel.Filter = TimelineItem.FilterType.MissedCalls;
        }

        private void btnFilterAllCalls_Click(object sender, RoutedEventArgs e)
        {
            popupFilter.IsOpen = false;
            ViewModel.Filter = TimelineItem.FilterType.AllCalls;
        }

        private void btnChats_Click(object sender, RoutedEventArgs e)
        {
            popupFilter.IsOpen = false;
            ViewModel.Filter = TimelineItem.FilterType.Chats;
        }

        private void btnSecure_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// This detaches exactly the two handlers that `InitializeAsync` attached.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            applicationBase.EVENTS.CalllistUpdate -= OnCalllistUpdate;
            applicationBase.EVENTS.ForceRefreshBindings -= OnForceRefreshBindings;
        }
    }
}
