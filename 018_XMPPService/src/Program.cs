using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using NamedPipeServiceLibrary;
using TeamSIPUtilities;

[assembly: log4net.Config.XmlConfigurator]

namespace XMPPService
{
    static class Program
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Hosts the IPC service on a free port of this machine, tells the clients the port (HKCU)
        /// and that the service runs (named events), and runs until the last client has
        /// disconnected.
        /// </summary>
        [STAThread]
        static void Main()
        {
            ApplicationData.Instance().xmppInterface.InitXMPPLib();
            JsonIpcHandler.Instance();

            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            ServiceHost host = new ServiceHost(typeof(NamedPipeBindingService));
            host.AddServiceEndpoint(typeof(INamedPipeBindingService), new NetTcpBinding(SecurityMode.None), string.Format("net.tcp://127.0.0.1:{0}/XMPPService/NamedPipeBindingService", port))
                .Behaviors.Add(new MonoTaskBehavior());
            host.Open();
            log.Info("XMPPService listens on port " + port);
            RegistryUtils.SetRegistryValue("Software\\Quarolin\\TeamSIP 2go\\", "XmppServicePort", port);

            // the phone (006) and the messenger (017) wait for these before they connect
            new EventWaitHandle(false, EventResetMode.AutoReset, "Local\\TfIpcNotificationPhone").Set();
            new EventWaitHandle(false, EventResetMode.AutoReset, "Local\\TfIpcNotificationMessenger").Set();

            Application.Run();

            host.Abort();
            ApplicationData.Instance().xmppInterface.ExitAsync().Wait();
        }
    }
}
