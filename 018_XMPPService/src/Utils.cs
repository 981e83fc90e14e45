using System;
using System.Linq;
using System.Net.NetworkInformation;
using TeamSIPHelper;

namespace XMPPService
{
    public static class Utils
    {
        /// <summary>
        /// User name, server and resource of a JID: "abcdejohn@host/pc" gives ("abcdejohn", "host",
        /// "pc").
        /// </summary>
        public static Tuple<string, string, string> ParseJid(string jid)
        {
            Jid parsed = new Jid(jid);
            return new Tuple<string, string, string>(parsed.Username, parsed.Server, parsed.Resource);
        }

        /// <summary>
        /// Null or empty input gives null. A value without '@' is a user name of the own context
        /// and server: "john" gives MyContext + "john@" + MyServer.
        /// </summary>
        public static Jid CreateJid(string imAddress)
        {
            if (string.IsNullOrEmpty(imAddress))
                return null;
            if (imAddress.IndexOf("@") != -1)
                return new Jid(imAddress);
            return new Jid(ApplicationData.Instance().MyContext + imAddress + "@" + ApplicationData.Instance().MyServer);
        }

        /// <summary>
        /// The hardware address of the first network interface that is up, loopback left out;
        /// empty when there is none.
        /// </summary>
        public static string GetMACAddress()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.OperationalStatus == OperationalStatus.Up)
                .Select(n => n.GetPhysicalAddress().ToString())
                .FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// The processor's identification as Windows gives it; empty where it is not set.
        /// </summary>
        public static string GetCPUId()
        {
            return Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? string.Empty;
        }
    }
}
