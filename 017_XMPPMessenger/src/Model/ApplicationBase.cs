using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows;
using log4net;
using TeamSIPHelper;
using TeamSIPUtilities;
using XMPPMessenger.Business.Audio;
using XMPPMessenger.Tools;

namespace XMPPMessenger.Model
{
    /// <summary>
    /// The hub App creates: events, app data, settings, skin and the handlers of each job, all
    /// sharing this one instance.
    /// </summary>
    public class ApplicationBase
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly CancellationTokenSource shutdownTokenSource = new CancellationTokenSource();

        public ApplicationEvents EVENTS { get; } = new ApplicationEvents();
        public AppData AppData { get; }
        public Config CONFIG { get; } = new Config();
        public Settings Settings { get; set; }
        public Skin SKIN { get; set; }
        public JsonIpcInterface XMPP { get; }
        public PresenceHandler PresenceHandler { get; }
        public PhoneStateHandler PhoneStateHandler { get; }
        public SpeeddialHandler SpeeddialHandler { get; }
        public ChatHandler ChatHandler { get; }
        public RosterManager RosterManager { get; }
        public ConnectionManager ConnectionManager { get; }
        public AppInformationManager AppInformationManager { get; } = new AppInformationManager();
        public AudioManager AudioManager { get; private set; }
        /// <summary>
        /// Screen lock auto-away; registered for the main window when it is shown.
        /// </summary>
        public WTSSessionHandler WTSSessionHandler { get; private set; }
        /// <summary>
        /// The notification popup (View.Popup.Notification adds to it).
        /// </summary>
        public View.NotifierWindow NOTIFIER { get; set; }

        public CultureInfo Culture { get; set; }
        /// <summary>
        /// Command line switches by lower-case name, the value empty for a bare switch.
        /// </summary>
        public Dictionary<string, string> ARGS { get; } = new Dictionary<string, string>();
        public WindowState WindowState { get; set; } = WindowState.Normal;
        public bool MinimizedToTray { get; set; }
        public EventWaitHandle OpenRunningWindowWaitHandle { get; set; }
        public FrameworkElement SettingsMainButtonBar { get; set; }

        /// <summary>
        /// Cancelled when the main window closes, ending the web service calls still running.
        /// </summary>
        public CancellationToken ApplicationShutdowncancellationToken => shutdownTokenSource.Token;

        public ApplicationBase()
        {
            AppData = new AppData(this);
            PresenceHandler = new PresenceHandler(this);
            PhoneStateHandler = new PhoneStateHandler(this);
            ConnectionManager = new ConnectionManager(this);
            ChatHandler = new ChatHandler(this);
            RosterManager = new RosterManager(this);
            SpeeddialHandler = new SpeeddialHandler(this);

            EVENTS.OnPresenceNotification += (s, e) => PresenceHandler.HandlePresenceNotification(new Jid(e.From), e.Message, e.State, e.OnPhone);
            EVENTS.OnHealthStatus += (s, e) => log.Warn("Health status " + e.Type + " " + e.Code + ": " + e.Reason + " " + e.Error);

            // Connects the IPC client, so the handlers above are in place first.
            XMPP = new JsonIpcInterface(this);
        }

        /// <summary>
        /// Runs after the settings are initialised: the skin named in the registry and the audio
        /// devices (the local database schema is checked once the user is known, in
        /// Utils.CreateWorkingFoldersAndOtherTasks).
        /// </summary>
        public void DoPostInitializationTasks()
        {
            string skinName = RegistryUtils.GetRegistrySetting(CommonDefines.REG_PATH_TELEPHONYCLIENT, CommonDefines.REG_KEY_SKIN_NAME);
            SkinManager.LoadSkin(string.IsNullOrWhiteSpace(skinName) ? SkinManager.DefaultSkin : skinName, this);

            try
            {
                AudioManager = new AudioManager(this);
            }
            catch (Exception ex)
            {
                log.Error("Audio devices not available", ex);
            }
        }

        /// <summary>
        /// The main window is shown: the own status is set as the start settings say.
        /// </summary>
        public void WindowLoaded()
        {
            WTSSessionHandler = new WTSSessionHandler(this, Application.Current.MainWindow);
            NOTIFIER = new View.NotifierWindow(this);

            if (Settings.GetBoolValue(typeof(SettingStatusOnStart)) == true)
            {
                EVENTS.XmppConnected += OnFirstConnected;
            }
        }

        private async void OnFirstConnected(object sender, EventArgs e)
        {
            EVENTS.XmppConnected -= OnFirstConnected;
            await PresenceHandler.SetPEPStatusAsync(CommonDefines.Availabilities.AVAILABLE, Settings.GetStringValue(typeof(SettingStatusOnStartMessage)), PresenceHelper.StateSource.AppStart);
        }

        /// <summary>
        /// The main window closes: the status on close is set as the settings say and the
        /// running calls are cancelled.
        /// </summary>
        public async void WindowClosing()
        {
            if (Settings.GetBoolValue(typeof(SettingStatusOnClose)) == true && AppData.XmppConnected)
            {
                await PresenceHandler.SetPEPStatusAsync(Settings.GetIntValue(typeof(SettingStatusOnCloseStatus)) ?? PresenceDefines.PEP_STATE_AWAY,
                    Settings.GetStringValue(typeof(SettingStatusOnCloseMessage)), PresenceHelper.StateSource.AppStop);
            }
            WTSSessionHandler?.Unregister(Application.Current.MainWindow);
            shutdownTokenSource.Cancel();
        }
    }

    /// <summary>
    /// State of the running app: who is logged in, the connection, the histories.
    /// </summary>
    public class AppData
    {
        public bool XMPPServiceUpAndRunning { get; set; }
        public bool XmppConnected { get; set; }
        public bool AppClosing { get; set; }

        public string MyUsername { get; set; }
        public Jid MyJid { get; set; }
        public string MyContext { get; set; }
        public string MyXmppServer { get; set; }
        public string MyXmppUsername { get; set; }

        public HistorieHandler HistorieHandler { get; }
        public KontaktVerlaufHandler KontaktVerlaufHandler { get; }

        public Kontakt aktuellerKontakt;
        public TimelineItem.FilterType aktuellerVerlaufFilter = TimelineItem.FilterType.All;
        /// <summary>
        /// Outgoing files still being sent, by temporary id.
        /// </summary>
        public Dictionary<string, FileMessage> pendingFileMessages = new Dictionary<string, FileMessage>();
        /// <summary>
        /// File icons by file name or extension.
        /// </summary>
        public Dictionary<string, System.Windows.Media.ImageSource> fileIconCache = new Dictionary<string, System.Windows.Media.ImageSource>();

        public AppData(ApplicationBase applicationBase)
        {
            HistorieHandler = new HistorieHandler(applicationBase);
            KontaktVerlaufHandler = new KontaktVerlaufHandler();
        }
    }

    /// <summary>
    /// Product configuration read from the phone's registry branch.
    /// </summary>
    public class Config
    {
        public string WhitelabelProductName
        {
            get
            {
                string name = RegistryUtils.GetRegistrySetting(CommonDefines.REG_PATH_TELEPHONYCLIENT, "productname");
                return string.IsNullOrWhiteSpace(name) ? "TeamSIP 2go" : name;
            }
        }
    }
}
