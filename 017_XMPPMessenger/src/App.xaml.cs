/*
 * Starts the WPF messenger once per Windows user. The constructor uses a per-user named mutex to
 * detect a second instance; a second instance signals the running one through a per-user named
 * event and shuts down. A first instance logs most first-chance exceptions, starts the XMPP
 * service and waits for its IPC ready signal, points the data directory at a per-login folder,
 * builds the dependency container and the shared ApplicationBase, and picks the culture from a
 * registry setting. Application_Startup then starts AppCenter, checks the skin, parses
 * command-line switches into ApplicationBase.ARGS and sets the window mode, and Application_Exit
 * closes the named pipe and disposes the container.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using log4net;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using StructureMap;
using System.Security.Principal;
using System.DirectoryServices.AccountManagement;
using System.Security.AccessControl;
using System.IO;
using XMPPMessenger.Tools;
using XMPPMessenger.IPC;
using XMPPMessenger.Model;
using TeamSIPUtilities;
using System.Windows.Controls;
using PluginBase;

namespace XMPPMessenger
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Logger named after App; the event-handler lambdas below also write through it as
        /// App.log.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Dependency Injection
        /// </summary>
        public IContainer Container { get; private set; }

        /// <summary>
        /// Readonly Struct with Base Values
        /// </summary>
        public ApplicationBase ApplicationBase
        {
            get { return applicationBase; }
        }

        /// <summary>
        /// Base Values
        /// </summary>
        private ApplicationBase applicationBase;

        /// <summary>
        /// Kept in a static field so the handle, and with it the named mutex, stays open for the
        /// life of the process; later instances then find the name already taken.
        /// </summary>
        private static Mutex alreadyRunningMutex;

        /// <summary>
        /// constructor
        /// </summary>
        public App()
        {
            //App already exists
            if (IsAlreadyRunning())
            {
                // try to make this window top
                try
                {
                    var identity = WindowsIdentity.GetCurrent().User;
                    string currentUserSidString = UserPrincipal.Current.Sid.ToString();

                    EventWaitHandle eventWaitHandle;
                    // The event name carries the current user's SID, so only an instance of the
                    // same user is signalled; if no such event exists, nothing is set and no
                    // exception is raised.
                    if (EventWaitHandle.TryOpenExisting("Global\\TfOpenRunningWindowNotification_" + currentUserSidString, EventWaitHandleRights.Modify, out eventWaitHandle))
                        eventWaitHandle.Set();
                }
                catch (Exception ex)
                {
                    log.Error("", ex);
                }

                log.Info("App is already running");
                // On this path applicationBase and Container stay null, which Application_Startup
                // and Application_Exit check for.
                Current.Shutdown();
            }
            else
            {
                log.Info("************************************************************************");
                log.Info("App will be started");

                // Logs every first-chance exception at debug level except two kinds: timeouts
                // thrown from NamedPipeClientStream whose message lacks "NotConnectedException",
                // and InvalidDeploymentException.
                AppDomain.CurrentDomain.FirstChanceException += delegate (object s, FirstChanceExceptionEventArgs eventArgs)
                {
                    bool exceptionHandled = false;
                    if (eventArgs.Exception.Message.IndexOf("Timeout") != -1)
                    {
                        if (eventArgs.Exception.StackTrace.IndexOf("NamedPipeClientStream") != -1)
                        {
                            // A pipe timeout whose message mentions NotConnectedException is still
                            // logged.
                            if (eventArgs.Exception.Message.IndexOf("NotConnectedException") == -1)
                            {
                                // logging not needed - will be the XMPPClient-Fatal
                                exceptionHandled = true;
                            }
                        }
                    }
                    if (eventArgs.Exception is System.Deployment.Application.InvalidDeploymentException)
                    {
                        exceptionHandled = true;
                    }
                    if (!exceptionHandled)
                        log.Debug("FirstChanceException: " + eventArgs.Exception.ToString());
                };

                // Create temporary directory if not existing
                try
                { if (!Directory.Exists(Constants.AppDataRoamingPath)) Directory.CreateDirectory(Constants.AppDataRoamingPath); }
                catch (Exception ex)
                {
                    log.Error("", ex);
                }

                // Start main service
                bool xmppServiceRunning = this.StartXMPP();

                // Dirty hack to let all DB-Queries be saved in different folders
                var lp = Model.LoginProfile.GetCurrentLoginProfile();
                string username = string.Empty;
                // Without a profile the username stays empty, so the data directory becomes the
                // roaming path itself.
                if (lp != null)
                    username = lp.Username;
                else
                    log.Fatal("No login profile found");

                // "DataDirectory" is the AppDomain value that |DataDirectory| in connection
                // strings resolves to; the username is appended with no separator added, giving
                // one database folder per login.
                AppDomain.CurrentDomain.SetData("DataDirectory", Constants.AppDataRoamingPath + username);

                Container = Bootstrapper.Initialise();

                this.applicationBase = new ApplicationBase();
                // The StartXMPP result is stored before Settings are built, so settings and
                // post-initialization tasks can read it.
                applicationBase.AppData.XMPPServiceUpAndRunning = xmppServiceRunning;
                applicationBase.Settings = new Settings(applicationBase);
                applicationBase.Settings.Initialize();
                applicationBase.DoPostInitializationTasks();

                // Read the app language from HKCU
                string whitelabel_language = RegistryUtils.GetRegistrySetting("Software\\Quarolin\\TeamSIP 2go\\", "language");

                // Fixed a corporate design problem with String.Format()
                // see https://msdn.microsoft.com/en-us/library/system.globalization.dateformatinfo.abbreviateddaynames(v=vs.110).aspx
                switch (whitelabel_language)
                {
                    // Maps the three-letter registry codes to neutral cultures; any other value,
                    // including a missing setting, falls back to German.
                    case "deu":
                        this.ApplicationBase.Culture = new System.Globalization.CultureInfo("de");
                        break;
                    case "enu":
                        this.ApplicationBase.Culture = new System.Globalization.CultureInfo("en");
                        break;
                    case "fra":
                        this.ApplicationBase.Culture = new System.Globalization.CultureInfo("fr");
                        break;
                    default:
                        this.ApplicationBase.Culture = new System.Globalization.CultureInfo("de");
                        break;
                }

                // Applied to the thread running the constructor, so formatting and resource
                // lookups on it use the chosen culture.
                Thread.CurrentThread.CurrentUICulture = this.ApplicationBase.Culture;
                Thread.CurrentThread.CurrentCulture = this.ApplicationBase.Culture;
            }
        }


        /// <summary>
        /// Creates the IPC ready event, starts the XMPP service and blocks up to 15 seconds for the
        /// event; returns true only if it was signalled, otherwise or on any exception stops the
        /// service and returns false.
        /// </summary>
        public bool StartXMPP()
        {
            // Create Handle for IPC
            try
            {
                // Grants built-in Users modify and synchronize rights so another process can open
                // and signal the event.
                var accessRule = new EventWaitHandleAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), EventWaitHandleRights.Modify | EventWaitHandleRights.Synchronize, AccessControlType.Allow);
                var security = new EventWaitHandleSecurity();
                security.AddAccessRule(accessRule);
                bool createdNew;
                // Auto-reset and initially unsignalled; if the name already exists the existing
                // event is opened, createdNew is false, and that is only logged.
                var evt = new EventWaitHandle(false, EventResetMode.AutoReset, "Local\\TfIpcNotificationMessenger", out createdNew, security);

                if (!createdNew)
                    log.Error("Eventhandle for IPC-Initialized notification not created");

                // Start XmppService, if it is not running
                Utils.StartXmppService();

                // If the progamm is in the founder mode, the
                // eventhandle will be triggered by TeamSIP 2go
                if (Utils.xmppProcess == null)
                    evt.Set();

                // unerwünschten XMPP-Neustart eingrenzen
                if (!evt.WaitOne(15000))
                {
                    // Reached when no signal arrived within 15 seconds; handled the same way as an
                    // exception above.
                    Utils.StopXmppService();
                    return false;
                }
            }
            catch (Exception)
            {
                Utils.StopXmppService();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true when a mutex named after the user's SID already exists, meaning this user
        /// already runs an instance.
        /// </summary>
        private static bool IsAlreadyRunning()
        {
            bool createdNew;
            string name = "618B0402-C520-4F45-8649-24296ED996E5";

            // Instanz mehrfach unterdrücken je Benutzer auf dem Client
            // https://stackoverflow.com/questions/229565/what-is-a-good-pattern-for-using-a-global-mutex-in-c
            try
            {
                var identity = WindowsIdentity.GetCurrent().User;
                // If the SID lookup throws, the fixed fallback name above is used, which is then
                // shared by all users.
                name = UserPrincipal.Current.Sid.ToString();
            }
            catch (Exception) { }

            alreadyRunningMutex = new Mutex(true, "Global\\" + name, out createdNew);
            if (createdNew)
            {
                // Releasing gives up ownership only; the handle stays open in the static field, so
                // the name keeps existing for later checks.
                alreadyRunningMutex.ReleaseMutex();
            }
            return !createdNew;
        }

        /// <summary>
        /// shutdown-routine at the end of the app
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // closing NamedPipe
            XmppNamedPipeClient.Instance().DisConnect();

            // Container is null when the constructor took the already-running path.
            Container?.Dispose();
        }

        /// <summary>
        /// Shoe-Horn for AppCenter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Application_Startup(object sender, StartupEventArgs e)
        {
            // Null means the constructor detected a running instance and is shutting down, so no
            // startup work is done.
            if (applicationBase == null)
                return;

            // AppCenter is started before anything else in the handler runs.
            await InitializeAppCenter();

            // Load all ressources
            if (applicationBase.SKIN == null)
            {
                MessageBox.Show(Language.GetString("Common_ExitApp_UnableLoadSkin"), Utils.WhitelabelProductname, MessageBoxButton.OK, MessageBoxImage.Error);
                // Ends the process at once with exit code 0.
                Environment.Exit(0);
            }

            // Parse all arguments
            foreach (var _arg in e.Args)
            {
                Regex arg_regex = new Regex("^-{1,2}|^/|=|:", RegexOptions.IgnoreCase);
                Regex value_regex = new Regex("^['\"]?(.*?)['\"]?$", RegexOptions.IgnoreCase);

                // Splits on a leading "-", "--" or "/" and on "=" or ":", at most three parts:
                // "--lang=de" gives ["", "lang", "de"], "/minimize" gives ["", "minimize"],
                // "-a:b:c" gives ["", "a", "b:c"], and "value" stays as one part.
                string[] param = arg_regex.Split(_arg, 3);

                switch (param.Length)
                {
                    // Found a value (for the last argument found) (space separator)
                    case 1:
                        // A bare value with no switch prefix is ignored.
                        break;

                    // Found just a switch
                    case 2:
                        // Switch names are lower-cased, so "/Minimize" and "/minimize" are the
                        // same key.
                        applicationBase.ARGS.Add(param[1].ToLower(), string.Empty);
                        break;

                    // Found a argument with value
                    case 3:
                        // Strips one optional quote at each end: "'abc'" becomes abc.
                        param[2] = value_regex.Replace(param[2], "$1");
                        applicationBase.ARGS.Add(param[1].ToLower(), param[2]);
                        break;
                }
            }

            // If both switches are given, "minimize" wins and the tray flag is not set.
            if (applicationBase.ARGS.ContainsKey("minimize"))
            {
                applicationBase.WindowState = WindowState.Minimized;
            }
            else if (applicationBase.ARGS.ContainsKey("micromize"))
            {
                applicationBase.MinimizedToTray = true;
            }

            // Registered only at this point, so unhandled exceptions raised earlier are not logged
            // by this handler.
            AppDomain.CurrentDomain.UnhandledException += delegate (object s, UnhandledExceptionEventArgs eventArgs)
            {
                App.log.Fatal(eventArgs.ExceptionObject.ToString());
            };

            // Create the temp path if not existing
            Directory.CreateDirectory(Constants.TemporaryPath);
        }

        private async Task InitializeAppCenter()
        {
            // Starts AppCenter with the Analytics and Crashes services.
            AppCenter.Start("APPCENTER_APP_SECRET", typeof(Analytics), typeof(Crashes));

            // Only logs the previous session's crash; no report is handled here.
            if (await Crashes.HasCrashedInLastSessionAsync())
                App.log.Info("App crashed in the previous launch");
        }

    }
}
