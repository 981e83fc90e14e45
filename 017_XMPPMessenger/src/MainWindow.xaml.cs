/*
 * Main window of the messenger. The constructor restores the startup window state and subscribes
 * to application events. Window_Loaded restores the saved geometry and fits it to the screens,
 * then runs InitializeAsync to load profile, settings, store and histories and to start the
 * bring-to-front listener. It then registers for presence, logs in and switches to the chat page.
 * Bindable properties raise PropertyChanged. Geometry is saved on move and resize only after
 * windowLoaded is set. A WndProc hook is added once the HWND exists and removed in OnClosing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.ComponentModel;
using System.DirectoryServices.AccountManagement;
using System.Windows.Media;
using log4net;
using TeamSIPHelper;
using XMPPMessenger.Model;
using XMPPMessenger.Tools;
using XMPPMessenger.View;
using Timer = System.Threading.Timer;
using Jid = TeamSIPHelper.Jid;

namespace XMPPMessenger
{
	/// <summary>
	/// Interaktionslogik für MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window, INotifyPropertyChanged
	{
		private readonly ApplicationBase applicationBase;
		/// <summary>
		/// Stays false until Window_Loaded has finished its startup work. Until then the move and
		/// size handlers return early, so the saved geometry applied in Window_Loaded is not
		/// written straight back.
		/// </summary>
		private bool windowLoaded;
		private string titleText;
		private string trayToolTip;
		private string trayIcon;
		private Visibility presenceMarkerVisibility;

		public MainWindow()
		{
			// OverrideMetadata changes the default font for every TextElement and TextBlock in the
			// process. WPF throws if metadata is overridden twice for the same type, so this
			// constructor can run only once per process.
			TextElement.FontFamilyProperty.OverrideMetadata(typeof(TextElement), new FrameworkPropertyMetadata(new FontFamily("Segoe UI")));
			TextBlock.FontFamilyProperty.OverrideMetadata(typeof(TextBlock), new FrameworkPropertyMetadata(new FontFamily("Segoe UI")));

			applicationBase = ((App) Application.Current).ApplicationBase;
			trayIcon = @"./Resources/Tray.ico";
			trayToolTip = Utils.WhitelabelProductname;

			InitializeComponent();

			// The window state comes from applicationBase, but MinimizedToTray takes precedence
			// and forces Minimized.
			WindowState = applicationBase.WindowState;

			if (applicationBase.MinimizedToTray)
			{
				WindowState = WindowState.Minimized;
			}

			// Handlers that touch UI state marshal to the dispatcher, because these events can be
			// raised off the UI thread.
			applicationBase.EVENTS.XmppConnected += OnXMPPConnected;
			applicationBase.EVENTS.XmppDisconnected += OnXMPPDisconnected;
			applicationBase.EVENTS.SettingsLoaded += OnSettingsLoaded;
			applicationBase.EVENTS.ForceRefreshBindings += OnForceRefreshBindings;
			applicationBase.EVENTS.LoginFailed += OnLoginFailed;
			applicationBase.EVENTS.OpenSettings += OnOpenSettings;

			Switcher.mainWindow = this;
			TitleText = Utils.WhitelabelProductname;
		}

		/// <summary>
		/// Returns false only when there is no current login profile; otherwise it returns true,
		/// even if the named-event setup fails. MyUsername and MyJid are set first because
		/// InitStoreAsync and LoadKontaktVerlaufAsync receive them.
		/// </summary>
		private async Task<bool> InitializeAsync()
		{
			var loginProfile = LoginProfile.GetCurrentLoginProfile();
			if (loginProfile == null)
			{
				// return false if no login profiles exist
				return false;
			}

			applicationBase.AppData.MyUsername = loginProfile.Username;
			applicationBase.AppData.MyJid = loginProfile.Jid;

			log.Debug($"my username: {loginProfile.Username}");
			log.Debug($"my jid: {loginProfile.Jid?.Full}");

			Utils.CreateWorkingFoldersAndOtherTasks();

			await applicationBase.Settings.LoadUserSettingsAsync();
			await applicationBase.XMPP.InitStoreAsync(applicationBase.AppData.MyUsername);
			await applicationBase.AppData.HistorieHandler.LoadHistorieAsync(null);
			await applicationBase.AppData.KontaktVerlaufHandler.LoadKontaktVerlaufAsync(applicationBase.AppData.MyJid);

			// Queued on the dispatcher so the presence marker is updated on the UI thread,
			// whichever thread resumes after the awaits.
			Application.Current.Dispatcher.BeginInvoke((Action) (() =>
			{
				presenceSelectionMarker.JabberID = applicationBase.AppData.MyJid;
				presenceSelectionMarker.Text = applicationBase.AppData.MyJid?.User;
			}));

			// Shows a "not connected" error entry with manual destruct mode. Clicking it runs
			// appError_MouseDown, which removes it.
			applicationBase.AppInformationManager.Add(Tools.Language.GetString("AppInfo_NotConnected"), AppInformationManager.AppInformationType.Error, true, AppInformationManager.AppInformationDestructMode.Manual);

			// load contacts
			var cm = ((App) Application.Current)?.Container.GetInstance<IContactManager>();
			// Not awaited, so initialization continues while the contact repository loads.
			cm?.LoadContactRepositoryAsync();

			// create event to open a running instance of the app
			try
			{
				// allow all users to modify
				EventWaitHandleAccessRule eventRule = new EventWaitHandleAccessRule(
					new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
					EventWaitHandleRights.Modify | EventWaitHandleRights.Synchronize, AccessControlType.Allow);
				// Grants built-in Users Modify and Synchronize, so another process of an ordinary
				// user can signal the event and wait on it.
				EventWaitHandleSecurity security = new EventWaitHandleSecurity();
				security.AddAccessRule(eventRule);

				// append user sid string to event name
				var identity = WindowsIdentity.GetCurrent();
				var user = identity.User;
				// The user's SID is appended to the name. Each user on the machine therefore gets
				// a separate event, even in the Global namespace.
				var sid = UserPrincipal.Current.Sid.ToString();

				// The Global\ prefix makes the name visible across terminal sessions. createdNew
				// is false when an event with this name already existed and was only opened.
				applicationBase.OpenRunningWindowWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, $"Global\\TfOpenRunningWindowNotification_{sid}", out var createdNew, security);
				if (!createdNew)
				{
					log.Warn($"Eventhandle for open running app notification not created");
				}

				// start task
				Task.Run(async () =>
				{
					// Runs on a thread-pool thread for the life of the process. Each time another
					// process signals the event, WaitOne returns and the window is brought to the
					// front.
					while (true)
					{
						if (applicationBase.OpenRunningWindowWaitHandle.WaitOne())
						{
							Utils.BringToFront(this);
							
							applicationBase.OpenRunningWindowWaitHandle.Reset();
						}
					}
				});
			}
			catch (Exception ex)
			{
				// Any failure while creating the event or starting the listener is only logged.
				// InitializeAsync still goes on to return true.
				log.Warn($"", ex);
			}

			return true;
		}
		public ObservableCollection<IAppInformation> AppInformations => applicationBase.AppInformationManager.AppInformations;
		public Skin Skin => applicationBase.SKIN;

		public string TitleText
		{
			get => titleText;
			set
			{
				titleText = value;

				OnPropertyChanged(nameof(TitleText));
			}
		}
		/// <summary>
		/// Read-only and computed on each get. OnPresenceNotification raises its change
		/// notification so bindings re-read it.
		/// </summary>
		public string PresenceText => applicationBase.PresenceHandler.CurrentPEPStatusMessage;


		public string TrayToolTip
		{
			get => trayToolTip;
			set
			{
				trayToolTip = value;
				OnPropertyChanged(nameof(TrayToolTip));
			}
		}

		public string TrayIcon
		{
			get => trayIcon;
			set
			{
				trayIcon = value;
				OnPropertyChanged(nameof(TrayIcon));
			}
		}

		public Visibility PresenceMarkerVisibility
		{
			get => presenceMarkerVisibility;
			set
			{
				presenceMarkerVisibility = value;
				OnPropertyChanged(nameof(PresenceMarkerVisibility));
			}
		}

		/// <summary>
		/// Queues the marker update on the dispatcher. A null jid sets both JabberID and Text to
		/// null.
		/// </summary>
		public void UpdatePresenceMarker(Jid jid, int reasonCode)
		{
			Application.Current.Dispatcher.BeginInvoke((Action) (() =>
			{
				presenceSelectionMarker.JabberID = jid;
				presenceSelectionMarker.Text = jid?.User;
			}));
		}

		/// <summary>
		/// CurrentPageType is set only by the Navigate overloads, while CurrentPage always reflects
		/// contentHolder directly.
		/// </summary>
		public object CurrentPage => contentHolder.Content;

		public Type CurrentPageType { get; private set; }

		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		
		private void OnPresenceNotification(object sender, Model.AppEvents.XmppPresenceNotificationEventArgs e)
		{
			OnPropertyChanged(nameof(PresenceText));
		}

		public void Navigate(UserControl nextPage)
		{
			log.Debug(nextPage.GetType().Name);
			CurrentPageType = nextPage.GetType();
			contentHolder.Content = nextPage;
		}

		/// <summary>
		/// The page is placed in contentHolder before the ISwitchable check. A page that does not
		/// implement ISwitchable is therefore already shown when the ArgumentException is thrown.
		/// </summary>
		public void Navigate(UserControl nextPage, object state)
		{
			log.Debug(nextPage.GetType().Name);

			CurrentPageType = nextPage.GetType();

			contentHolder.Content = nextPage;

			if (nextPage is ISwitchable s)
				s.UtilizeState(state);
			else
				throw new ArgumentException("NextPage is not ISwitchable! " + nextPage.Name);
		}

		/// <summary>
		/// AppClosing is set before the notifier is closed, so code that checks the flag sees that
		/// the app is closing.
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			log.Debug("");
			applicationBase.AppData.AppClosing = true;
			
			if (applicationBase.NOTIFIER != null)
			{
				// cleanup
				log.Info("Destroy taskbar notifier");
				applicationBase.NOTIFIER.Close();
			}
		}

		/// <summary>
		/// Example: product name "P", user "user" and server "host" give the title "P  -
		/// user@host".
		/// </summary>
		private void OnXMPPConnected(object sender, EventArgs e)
		{
			Application.Current?.Dispatcher.BeginInvoke((Action)(() =>
			{
				TitleText = Utils.WhitelabelProductname + "  -  " + applicationBase.AppData.MyXmppUsername +
				            "@" + applicationBase.AppData.MyXmppServer;
			}));
		}

		/// <summary>
		/// ReasonCode 1 is treated as logging out and leaves the title unchanged. Any other code
		/// resets it to the bare product name.
		/// </summary>
		private void OnXMPPDisconnected(object sender, Model.AppEvents.XmppDisconnectedEventArgs e)
		{
			// if logging out
			if (e.ReasonCode == 1)
			{
				return;
			}

			Application.Current?.Dispatcher.BeginInvoke((Action)(() =>
			{
				TitleText = Utils.WhitelabelProductname;
			}));
		}

		private void OnSettingsLoaded(object sender, EventArgs e)
		{
		}

		private void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Begin dragging the window
			if (e.LeftButton == MouseButtonState.Pressed)
				DragMove();
		}

		private void Window_LocationChanged(object sender, EventArgs e)
		{
			// Deferred through the dispatcher, so Left and Top are read after the current
			// dispatcher work has finished.
			Dispatcher.BeginInvoke((Action) (HandleWindowLocationChanged));
		}

		private void HandleWindowLocationChanged()
		{
			if (!windowLoaded)
			{
				return;
			}

			// Minimized and maximized positions are not saved, so the stored values are the
			// normal-state position. The int cast truncates, so 120.7 is stored as 120.
			if (WindowState != WindowState.Minimized && WindowState != WindowState.Maximized)
			{
				applicationBase.Settings.SetValue(typeof(SettingWindowLeft), (int) Left);
				applicationBase.Settings.SetValue(typeof(SettingWindowTop), (int) Top);
			}
		}

		private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (!windowLoaded)
			{
				return;
			}

			// Unlike the location handler, the size is saved whatever the WindowState is.
			applicationBase.Settings.SetValue(typeof(SettingWindowWidth), (int) Width);
			applicationBase.Settings.SetValue(typeof(SettingWindowHeight), (int) Height);
		}

		private void btnCloseApp_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left)
			{
				// GetBoolValue returns a nullable. A missing setting counts as false, so the app
				// closes instead of hiding to the tray.
				var minimize = applicationBase.Settings.GetBoolValue(typeof(SettingMinimizeInsteadOfClose));

				if (minimize ?? false)
				{
					log.Debug("Minimize to tray");
					Hide();
				}
				else
				{
					CloseApp();
				}
			}
		}

		public void CloseApp()
		{
			log.Info("Closing app");
			
			Utils.SendAppMessage(this, 0xF060);
		}

		private void btnMinimizeApp_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left)
			{
				log.Debug("Minimize app");

				WindowState = WindowState.Minimized;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// WPF treats a null property name as "all properties changed", so every binding to this
		/// window is refreshed.
		/// </summary>
		private void OnForceRefreshBindings(object sender, EventArgs e)
		{
			OnPropertyChanged(null);
		}

		private void OnLoginFailed(object sender, Model.AppEvents.LoginFailedEventArgs e)
		{
			applicationBase.AppInformationManager.Add(
				Tools.Language.GetString("AppInfo_InvalidGrant"),
				AppInformationManager.AppInformationType.Error, true,
				AppInformationManager.AppInformationDestructMode.Manual);
		}
		/// <summary>
		/// The service asks to show the settings (raised off the UI thread by the IPC client).
		/// </summary>
		private void OnOpenSettings(object sender, EventArgs e)
		{
			Application.Current?.Dispatcher.BeginInvoke((Action)(() =>
			{
				Switcher.Switch(new SettingsPage(applicationBase));
				Utils.BringToFront(this);
			}));
		}

		/// <summary>
		/// async void event handler with a fixed order: restore geometry, fit it to the screens,
		/// initialize, register presence, set windowLoaded, log in, then show the chat page. A
		/// false result from InitializeAsync only shows a warning, and startup continues. Login is
		/// skipped when there is no profile.
		/// </summary>
		private async void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// load window size and position
			if (applicationBase.Settings.GetBoolValue(typeof(SettingSaveWindowPositionAndSize)) ?? false)
			{
				if (applicationBase.Settings.GetIntValue(typeof(SettingWindowLeft)) != null)
				{
					Left = applicationBase.Settings.GetIntValue(typeof(SettingWindowLeft)) ?? 0;
				}

				if (applicationBase.Settings.GetIntValue(typeof(SettingWindowTop)) != null)
				{
					Top = applicationBase.Settings.GetIntValue(typeof(SettingWindowTop)) ?? 0;
				}

				// A nullable comparison with null is false, so a missing or non-positive width is
				// never applied.
				if (applicationBase.Settings.GetIntValue(typeof(SettingWindowWidth)) != null && applicationBase.Settings.GetIntValue(typeof(SettingWindowWidth)) > 0)
				{
					Width = applicationBase.Settings.GetIntValue(typeof(SettingWindowWidth)) ?? 0;
				}

				if (applicationBase.Settings.GetIntValue(typeof(SettingWindowHeight)) != null && applicationBase.Settings.GetIntValue(typeof(SettingWindowHeight)) > 0)
				{
					Height = applicationBase.Settings.GetIntValue(typeof(SettingWindowHeight)) ?? 0;
				}
			}

			// Runs after the saved values are applied, so off-screen positions from another
			// monitor layout are corrected.
			CheckWindowPosition();

			if (!await InitializeAsync())
			{
				MessageBox.Show(Tools.Language.GetString("Common_InitialLoginMissing"), Utils.WhitelabelProductname,
					MessageBoxButton.OK, MessageBoxImage.Warning);
			}

			await applicationBase.PresenceHandler.RegisterForPresenceEventsAsync(OnPresenceNotification);

			applicationBase.WindowLoaded();
			windowLoaded = true;

			var loginProfile = LoginProfile.GetCurrentLoginProfile();

			if (loginProfile != null)
			{
				await applicationBase.ConnectionManager.LoginAsync(loginProfile);
			}
			else
			{
				log.Error("no login profile found");
			}

			Switcher.Switch(await ChatPage.CreateAsync(applicationBase));

			// When the XMPP service is not running, a warning is shown and the window stays
			// visible even if MinimizedToTray is set.
			if (!applicationBase.AppData.XMPPServiceUpAndRunning)
			{
				MessageBox.Show(Tools.Language.GetString("Common_ErrorConnectingXmppService"), "", MessageBoxButton.OK, MessageBoxImage.Warning);
			}
			else if (applicationBase.MinimizedToTray)
			{
				log.Debug("Minimize to tray");
				Hide();
			}
		}

		/// <summary>
		/// MyNotifyIcon is disposed and the hook removed before base.OnClosing. base.OnClosing
		/// raises the Closing event, so Window_Closing runs after these steps.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			MyNotifyIcon.Dispose();
			HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
			source.RemoveHook(WndProc);
			applicationBase.WindowClosing();
			base.OnClosing(e);
		}
		/// <summary>
		/// Only session-change messages are handled. HandleMessageAsync is started without
		/// awaiting. For all other messages handled stays false, so WPF processes them normally.
		/// </summary>
		private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == Defines.WM_WTSSESSION_CHANGE)
			{
				applicationBase?.WTSSessionHandler?.HandleMessageAsync(wParam, lParam);
				handled = true;
			}
			
			return IntPtr.Zero;
		}
		/// <summary>
		/// SourceInitialized is the first point where the window's HWND exists, so the hook can be
		/// attached here.
		/// </summary>
		private void Window_SourceInitialized(object sender, EventArgs e)
		{
			HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
			source.AddHook(WndProc);
		}

		private void appError_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// The clicked Grid's Tag holds its IAppInformation. Removing it from the manager drops
			// it from the AppInformations collection this window exposes.
			var appInfo = (IAppInformation) ((Grid) sender).Tag;
			applicationBase.AppInformationManager.Remove(appInfo);
		}

		private void appWarning_MouseDown(object sender, MouseButtonEventArgs e)
		{
			var appInfo = (IAppInformation) ((Grid) sender).Tag;
			applicationBase.AppInformationManager.Remove(appInfo);
		}

		private void appInfo_MouseDown(object sender, MouseButtonEventArgs e)
		{
			var appInfo = (IAppInformation)((Grid)sender).Tag;
			applicationBase.AppInformationManager.Remove(appInfo);
		}

		/// <summary>
		/// The window counts as in bounds only when both its top-left and bottom-right points lie
		/// inside the full bounds of one screen. Otherwise it is shrunk to fit the primary screen's
		/// working area and centred. Example: a 1920x1040 working area and an 800x600 window give
		/// Left 560 and Top 220. The centring offsets are measured from 0, not from the working
		/// area's origin.
		/// </summary>
		private void CheckWindowPosition()
		{
			var screens = System.Windows.Forms.Screen.AllScreens;
			// Before the window has a presentation source, the identity matrix is used, so device
			// pixels are taken as DIPs.
			var fromDevice = PresentationSource.FromVisual(this)?.CompositionTarget?.TransformFromDevice ?? Matrix.Identity;
			bool inbounds = false;
			foreach (var screen in screens)
			{
				var workingArea = ToDips(screen.Bounds, fromDevice);
				// lx is the right edge and rx the bottom edge, both compared against the same
				// screen.
				var lx = Left + this.Width;
				var rx = Top + this.Height;

				// Min and Max make the tests hold even if the transform flips the rectangle's
				// corners.
				if ((Left >= Math.Min(workingArea.Left, workingArea.Right) && Left <= Math.Max(workingArea.Left, workingArea.Right)) && (Top >= Math.Min(workingArea.Top, workingArea.Bottom) && Top <= Math.Max(workingArea.Top, workingArea.Bottom)) &&
				    (lx >= Math.Min(workingArea.Left, workingArea.Right) && lx <= Math.Max(workingArea.Left, workingArea.Right)) && (rx >= Math.Min(workingArea.Top, workingArea.Bottom) && rx <= Math.Max(workingArea.Top, workingArea.Bottom)))
				{
					inbounds = true;
					break;
				}
			}

			if (!inbounds)
			{
				var workingArea = ToDips(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea, fromDevice);
				Width = Math.Min(workingArea.Width, Width);
				Height = Math.Min(workingArea.Height, Height);

				Left = (workingArea.Width - Width) / 2;
				Top = (workingArea.Height - Height) / 2;
			}
		}

		/// <summary>
		/// Converts a screen rectangle from device pixels to WPF device-independent units. At 150
		/// percent scaling the matrix scales by 1/1.5, so a 1920-pixel edge becomes 1280.
		/// </summary>
		private static Rect ToDips(System.Drawing.Rectangle r, Matrix fromDevice)
		{
			return new Rect(fromDevice.Transform(new Point(r.Left, r.Top)), fromDevice.Transform(new Point(r.Right, r.Bottom)));
		}
	}
}
