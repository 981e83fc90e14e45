using System;
using System.Threading.Tasks;
using log4net;
using TeamSIPHelper;
using XMPPMessenger.Model.AppEvents;

namespace XMPPMessenger.Model
{
    /// <summary>
    /// Logs in: first at the web service with the login profile, then with the chat login data
    /// the web service hands out at the chat service (IPC Connect). Turns the service's
    /// connection callbacks into the app's connected and disconnected events.
    /// </summary>
    public class ConnectionManager
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Client port of the chat server.
        /// </summary>
        private const int XmppPort = 5222;

        private readonly ApplicationBase applicationBase;

        /// <summary>
        /// Where file attachments are uploaded, from the login data.
        /// </summary>
        public string AttachmentServer { get; private set; }

        public ConnectionManager(ApplicationBase applicationBase)
        {
            this.applicationBase = applicationBase;
            applicationBase.EVENTS.OnLowLevelXmppConnected += OnLowLevelXmppConnected;
            applicationBase.EVENTS.OnLowLevelXmppDisconnected += OnLowLevelXmppDisconnected;
            applicationBase.EVENTS.OnLowLevelXmppConnectionFailed += OnLowLevelXmppConnectionFailed;
        }

        public async Task LoginAsync(LoginProfile loginProfile)
        {
            var webservice = ((App)System.Windows.Application.Current).Container.GetInstance<IWebservice>();
            await webservice.LoginAsync(loginProfile, OnWebserviceLogin, null);
        }

        /// <summary>
        /// Result of the web service login (RESTWebservice's error codes).
        /// </summary>
        private async void OnWebserviceLogin(string[] args, object userdata, int returnCode)
        {
            if (returnCode != RESTWebservice.ERROR_CODE_WEBSERVICECALL_CONNECT_OK)
            {
                log.Error("Webservice login failed: " + returnCode);
                applicationBase.EVENTS.RaiseLoginFailed(new LoginFailedEventArgs("", returnCode));
                return;
            }

            // The tokens of the session are kept for the next start (LoginProfile).
            var loginProfile = LoginProfile.GetCurrentLoginProfile();
            if (loginProfile != null && args != null && args.Length >= 2 && !string.IsNullOrEmpty(args[0]))
            {
                loginProfile.AccessToken = args[0];
                loginProfile.RefreshToken = args[1];
                loginProfile.Save();
            }

            applicationBase.EVENTS.RaiseWebserviceConnected(EventArgs.Empty);

            var webservice = ((App)System.Windows.Application.Current).Container.GetInstance<IWebservice>();
            var authInfo = await webservice.GetAuthInfoAsync(applicationBase.ApplicationShutdowncancellationToken);
            if (authInfo == null)
            {
                log.Error("No login data for the chat");
                return;
            }

            AttachmentServer = authInfo.AttachmentServer;
            applicationBase.AppData.MyContext = authInfo.Context;
            applicationBase.AppData.MyXmppServer = authInfo.ImServer;
            applicationBase.AppData.MyXmppUsername = authInfo.ImUserName;

            await applicationBase.XMPP.ConnectAsync(authInfo.ImServer, authInfo.ImUserName, authInfo.ImPassword, XmppPort, applicationBase.AppData.MyUsername);

            // The company's participants and the speed dials join the contact lookup.
            await ((App)System.Windows.Application.Current).Container.GetInstance<IContactManager>().DoPostLoginTasks();
        }

        /// <summary>
        /// Connected: speed dials not yet subscribed are subscribed, and subscription requests that
        /// came in while the app was away are handed on like new ones.
        /// </summary>
        private async void OnLowLevelXmppConnected(object sender, LowLevelXmppConnectedEventArgs e)
        {
            applicationBase.AppData.XmppConnected = true;
            if (!string.IsNullOrWhiteSpace(e.Jid))
                applicationBase.AppData.MyJid = new Jid(e.Jid);
            applicationBase.EVENTS.RaiseXmppConnected(EventArgs.Empty);

            await applicationBase.RosterManager.SubscribeAllSpeeddialsAsync();
            var pending = await applicationBase.XMPP.GetPendingSubscriptionRequestsAsync();
            foreach (var from in pending ?? new System.Collections.Generic.List<string>())
                applicationBase.EVENTS.RaiseOnSubscriptionRequest(new SubscriptionRequestEventArgs { From = from });
        }

        private void OnLowLevelXmppDisconnected(object sender, LowLevelXmppDisconnectedEventArgs e)
        {
            applicationBase.AppData.XmppConnected = false;
            applicationBase.EVENTS.RaiseXmppDisconnected(new XmppDisconnectedEventArgs { Reason = e.Reason, ReasonCode = e.ReasonCode });
        }

        private void OnLowLevelXmppConnectionFailed(object sender, LowLevelXmppConnectionFailedEventArgs e)
        {
            log.Error("XMPP connection failed: " + e.Reason);
            applicationBase.AppData.XmppConnected = false;
            applicationBase.EVENTS.RaiseXmppDisconnected(new XmppDisconnectedEventArgs { Reason = e.Reason, ReasonCode = CommonDefines.DISCONNECTED });
        }
    }
}
