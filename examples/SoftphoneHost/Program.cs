using System;
using System.Linq;
using System.Reflection;

namespace SoftphoneHost
{
    /// <summary>
    /// Does the softphone's part: creates a component and calls it. The first argument names the
    /// command ("format-number" runs FormatNumber); each command lives in a file of its own.
    /// </summary>
    static partial class Program
    {
        static int Main(string[] args)
        {
            MethodInfo command = args.Length == 0 ? null : typeof(Program).GetMethod(args[0].Replace("-", ""),
                BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.IgnoreCase, null, new[] { typeof(string[]) }, null);
            if (command == null)
            {
                Console.Error.WriteLine("usage: SoftphoneHost <command> [arguments]; see README.md");
                return 2;
            }
            return (int)command.Invoke(null, new object[] { args.Skip(1).ToArray() });
        }
    }
}
