/*
 * Hosts the settings screen, where SettingsViewModel.AktuelleAnsicht chooses the visible category,
 * a row of category buttons switches between categories, and navigation buttons replace the whole
 * page through Switcher. The constructor subscribes to the shared ForceRefreshBindings event and
 * the Unloaded handler unsubscribes it. A refresh raises PropertyChanged for all properties, so
 * every binding on the page is read again. Category clicks follow one pattern: reset the category
 * buttons, mark the clicked one active, then set the view. The page also hands its button bar to
 * applicationBase.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using XMPPMessenger.Model;
using XMPPMessenger.Model.Events;
using XMPPMessenger.Properties;
using XMPPMessenger.Tools;
using XMPPMessenger.UserControls;
using XMPPMessenger.ViewModel;

namespace XMPPMessenger.View
{
	public partial class SettingsPage : UserControl, INotifyPropertyChanged
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private ApplicationBase applicationBase;

		public event PropertyChangedEventHandler PropertyChanged;

		public SettingsViewModel ViewModel { get; set; }

		public SettingsPage(ApplicationBase applicationBase)
		{
			this.applicationBase = applicationBase;
			// The view model is created before InitializeComponent, so bindings to ViewModel find
			// it when the XAML is loaded.
			ViewModel = new SettingsViewModel(this.applicationBase);
			this.applicationBase.EVENTS.ForceRefreshBindings += OnForceRefreshBindings;
			InitializeComponent();
			this.applicationBase.SettingsMainButtonBar = buttonBar;

			// Marks the general category as the initially selected button.
			btnAllgemein.ActivationState = SettingRubrikStateType.Active;
		}
		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			applicationBase.EVENTS.ForceRefreshBindings -= OnForceRefreshBindings;
		}

		private void OnForceRefreshBindings(object sender, EventArgs e)
		{
			// A null property name tells WPF that all properties changed.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
		}

		/// <summary>
		/// The clicked button is disabled first, so a second click cannot start another page
		/// creation while the await is pending.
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

		private async void btnVerlauf_Click(object sender, AppButtonClickedEventArgs e)
		{
			(sender as IconTextButtonSVG).IsEnabled = false;
            var control = await VerlaufPage.CreateAsync(this.applicationBase);
            Switcher.Switch(control);
		}

		private void btnEinstellungen_Click(object sender, AppButtonClickedEventArgs e)
		{
			(sender as IconTextButtonSVG).IsEnabled = false;
			// A new page instance is built, so the settings screen starts over with a new view
			// model and the general category selected.
			Switcher.Switch(new SettingsPage(applicationBase));
		}

		private void btnAllgemein_Click(object sender, AppButtonClickedEventArgs e)
		{
			var rubrik = sender as CategoryButton;
			InactivateRubriken();
			rubrik.ActivationState = SettingRubrikStateType.Active;
			ViewModel.AktuelleAnsicht = SettingsViewModel.SettingPageType.Common;
		}

		private void btnGeräte_Click(object sender, AppButtonClickedEventArgs e)
		{
			var rubrik = sender as CategoryButton;
			InactivateRubriken();
			rubrik.ActivationState = SettingRubrikStateType.Active;
			ViewModel.AktuelleAnsicht = SettingsViewModel.SettingPageType.Devices;
		}

		private async void btnMessaging_Click(object sender, AppButtonClickedEventArgs e)
		{
			// Device info is loaded before the category switch, so the messaging view appears only
			// after the await completes.
			await ViewModel.Messaging.LoadDeviceInfo();
			var rubrik = sender as CategoryButton;
			InactivateRubriken();
			rubrik.ActivationState = SettingRubrikStateType.Active;
			ViewModel.AktuelleAnsicht = SettingsViewModel.SettingPageType.Messaging;
		}

		private void btnAudio_Click(object sender, AppButtonClickedEventArgs e)
		{
			var rubrik = sender as CategoryButton;
			InactivateRubriken();
			rubrik.ActivationState = SettingRubrikStateType.Active;
			ViewModel.AktuelleAnsicht = SettingsViewModel.SettingPageType.Audio;
		}

		private void btnInfo_Click(object sender, AppButtonClickedEventArgs e)
		{
			var rubrik = sender as CategoryButton;
			InactivateRubriken();
			rubrik.ActivationState = SettingRubrikStateType.Active;
			ViewModel.AktuelleAnsicht = SettingsViewModel.SettingPageType.Info;
		}

		private void btnNotification_Click(object sender, AppButtonClickedEventArgs e)
		{
			var rubrik = sender as CategoryButton;
			InactivateRubriken();
			rubrik.ActivationState = SettingRubrikStateType.Active;
			ViewModel.AktuelleAnsicht = SettingsViewModel.SettingPageType.Notification;
		}

		private void InactivateRubriken()
		{
			// Focus moves to focusCollector before the buttons change, which pulls keyboard focus
			// away from the controls of the view being left.
			focusCollector.Focus();
			btnAllgemein.ActivationState = SettingRubrikStateType.Inactive;
			btnGeräte.ActivationState = SettingRubrikStateType.Inactive;
			btnInfo.ActivationState = SettingRubrikStateType.Inactive;
			btnMessaging.ActivationState = SettingRubrikStateType.Inactive;
			btnNotification.ActivationState = SettingRubrikStateType.Inactive;
		}
	}
}
