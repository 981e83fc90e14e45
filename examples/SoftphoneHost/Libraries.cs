/*
 * Small commands that each make one library call, print its result and turn success into the exit
 * code. Number formatting, JSON message decoding and JID parsing return 1 when the library gives
 * back an empty string or null.
 */
using System;
using JsonIpc;
using PluginBase;
using TeamSIPHelper;

namespace SoftphoneHost
{
    static partial class Program
    {
        // format-number "030 1234567" DE
        static int FormatNumber(string[] args)
        {
            string laendercode, vorwahl, nummer;
            // The out parameters get the number's parts; the returned string is the formatted
            // number, and when it is empty the command exits with 1.
            string e164 = new LibPhonenumberAdapter.TfTeamSIP().FormatNumber(args[0], args[1], out laendercode, out vorwahl, out nummer);
            Console.WriteLine($"{e164} country={laendercode} area={vorwahl} number={nummer}");
            return e164.Length > 0 ? 0 : 1;
        }

        // region-code 39
        static int RegionCode(string[] args)
        {
            // A non-numeric argument makes int.Parse throw a FormatException.
            Console.WriteLine(new LibPhonenumberAdapter.TfTeamSIP().GetRegionCode(int.Parse(args[0])));
            return 0;
        }

        // ipc-message 'Ping{"Sender":"Phone"}': decode a message and encode it again
        static int IpcMessage(string[] args)
        {
            JsonMessage message = JsonMessage.Deserialize(args[0]);
            // A rejected message comes back as null; an accepted one is serialized again to show
            // how it re-encodes.
            Console.WriteLine(message == null ? "rejected" : message.GetType().Name + " " + message.Serialize());
            return message == null ? 1 : 0;
        }

        // list-plugins <folder>
        static int ListPlugins(string[] args)
        {
            var manager = new PluginManager();
            // Prints the value LoadPlugins returns for the folder, then each entry of
            // manager.Plugins.
            Console.WriteLine(manager.LoadPlugins(args[0]) + " plugin(s)");
            foreach (PluginInfo info in manager.Plugins.Values)
                Console.WriteLine($"{info.UniqueId} {info.Name} {info.Type} v{info.Version} caps={info.Capabilities}");
            return 0;
        }

        // parse-jid abcdejohn@host/pc
        static int ParseJid(string[] args)
        {
            Jid jid = Jid.Create(args[0]);
            // A null result prints "invalid" and gives exit code 1.
            Console.WriteLine(jid == null ? "invalid" : $"context={jid.Context} user={jid.User} server={jid.Server} resource={jid.Resource} bare={jid.Bare}");
            return jid == null ? 1 : 0;
        }
    }
}
