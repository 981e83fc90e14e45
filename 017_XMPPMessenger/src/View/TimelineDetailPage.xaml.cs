/*
 * Shows the timeline for one Kontakt. The view model gets the shared application object, this page
 * and the contact. On load, the embedded timelineChat is given a data provider for that contact
 * and is then initialised. The constructor subscribes to five shared events and the Unloaded
 * handler removes the same five. A notification-window click brings the main window forward and
 * refreshes the chat's compose buttons and focus. The navigation buttons replace the page through
 * Switcher.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using XMPPMessenger.Model;
using XMPPMessenger.Model.AppEvents;
using XMPPMessenger.Model.Events;
using XMPPMessenger.Tools;
using XMPPMessenger.UserControls;
using XMPPMessenger.ViewModel;

namespace XMPPMessenger.View
{
	public partial class TimelineDetailPage : UserControl, INotifyPropertyChanged
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private ApplicationBase applicationBase;

		private Kontakt kontakt;
		public event PropertyChangedEventHandler PropertyChanged;

		public TimelineDetailViewModel ViewModel { get; set; }

		public TimelineDetailPage(ApplicationBase applicationBase, Kontakt kontakt)
		{
			this.applicationBase = applicationBase;
			this.kontakt = kontakt;

			ViewModel = new TimelineDetailViewModel(this.applicationBase, this, kontakt);
			this.applicationBase.EVENTS.XmppTextMessage += OnTextMessage;
			this.applicationBase.EVENTS.XmppSubscriptionRequest += OnSubscriptionRequest;
			this.applicationBase.EVENTS.XmppFileTransferRequest += OnFileTransferRequest;
			this.applicationBase.EVENTS.NotificationWindowClick += OnNotificationWindowClick;
			this.applicationBase.EVENTS.ForceRefreshBindings += OnForceRefreshBindings;
			InitializeComponent();
		}

		private async void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// The provider is set and awaited before InitChatAsync, so initialisation works on
			// this contact's data.
			await timelineChat.ViewModel.SetTimeLineDataProviderAsync(new TimelineDetailDataProvider(kontakt));
			await timelineChat.InitChatAsync();
		}
		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			applicationBase.EVENTS.XmppTextMessage -= OnTextMessage;
			applicationBase.EVENTS.XmppSubscriptionRequest -= OnSubscriptionRequest;
			applicationBase.EVENTS.XmppFileTransferRequest -= OnFileTransferRequest;
			applicationBase.EVENTS.NotificationWindowClick -= OnNotificationWindowClick;
			applicationBase.EVENTS.ForceRefreshBindings -= OnForceRefreshBindings;
		}
		private void OnForceRefreshBindings(object sender, EventArgs e)
		{
			// A null property name makes WPF read every binding on the page again.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
		}

		private void OnTextMessage(object sender, XmppTextMessageEventArgs args)
		{
		}

		private void OnSubscriptionRequest(object sender, XmppSubscriptionRequestEventArgs args)
		{
		}

		private void OnFileTransferRequest(object sender, XmppFileTransferRequestEventArgs args)
		{
		}

		public void OnNotificationWindowClick(object sender, NotificationWindowClickEventArgs args)
		{
			BringToFront();
		}

		/// <summary>
		/// The button is disabled before the await, so repeated clicks cannot create several chat
		/// pages.
		/// </summary>
		private async void btnKontakte_Click(object sender, AppButtonClickedEventArgs e)
		{
			(sender as IconTextButtonSVG).IsEnabled = false;
            var control = await ChatPage.CreateAsync(this.applicationBase, null);
            Switcher.Switch(control);
		}

		private async void btnKurzwahlen_Click(object sender, AppButtonClickedEventArgs e)
		{
			(sender as IconTextButtonSVG).IsEnabled = false;
            var control = await KurzwahlenPage.CreateAsync(this.applicationBase);
            Switcher.Switch(control);
		}

		private void btnVerlauf_Click(object sender, AppButtonClickedEventArgs e)
		{
		}

		private void btnEinstellungen_Click(object sender, AppButtonClickedEventArgs e)
		{
			(sender as IconTextButtonSVG).IsEnabled = false;
			Switcher.Switch(new SettingsPage(applicationBase));
		}


		public void BringToFront()
		{
			// Compose state is refreshed after the window is raised, so focus lands in the chat
			// once it is in front.
			Utils.BringToFront(Switcher.mainWindow);
			timelineChat.UpdateComposeButtons();
			timelineChat.SetComposeFocus();
		}

	}
}
