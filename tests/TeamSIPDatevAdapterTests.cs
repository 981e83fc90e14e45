/*
 * Runs the host executable once in its own process, with a throwaway home folder, and lets every
 * test check its standard output. The output holds number lookups, tagged call-event lines, a
 * call-history XML document, and the handling of a click that arrives before the history. Output
 * is lazy, so the first test to read it starts the process and the four tests share that one run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 012 runs in the softphone host's datev-adapter command, a process of its own: the running
    /// object table gives native code managed objects, and Mono aborts when the test AppDomain
    /// holding such objects is unloaded.
    /// </summary>
    public class TeamSIPDatevAdapterTests
    {
        /// <summary>
        /// A default Lazy is thread-safe, so tests running in parallel still start the process only
        /// once.
        /// </summary>
        static readonly Lazy<string[]> Output = new Lazy<string[]>(() =>
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(folder, "SoftphoneHost.exe") + "\" datev-adapter")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, StandardOutputEncoding = Encoding.UTF8 };
            // A fresh home folder per run keeps files from an earlier run out of the output.
            start.EnvironmentVariables["HOME"] = Path.Combine(Path.GetTempPath(), "datev-" + Guid.NewGuid().ToString("N"));
            // Makes Mono resolve file paths case-insensitively and accept backslashes.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Together with the UTF-8 output encoding, this keeps umlauts such as "Müller" intact
            // for the assertions.
            start.EnvironmentVariables["LANG"] = "C.UTF-8";
            using (Process process = Process.Start(start))
            {
                // Standard output is read to the end before WaitForExit, so a full pipe cannot
                // block the child while the test waits.
                string[] lines = process.StandardOutput.ReadToEnd().Split('\n');
                process.WaitForExit();
                // A non-zero exit code fails with the child's standard error as the message.
                Assert.True(process.ExitCode == 0, process.StandardError.ReadToEnd());
                return lines;
            }
        });

        static string[] Datev(string prefix)
        {
            // Tagged lines whose text after the tag and a space begins with prefix. An empty
            // prefix returns every tagged line in output order.
            return Output.Value.Where(l => l.StartsWith("DATEV " + prefix)).ToArray();
        }

        [Fact]
        public void LooksUpContactsAndInstitutionsByNumber()
        {
            // Joined with "\n", so a multi-line block can be matched as one substring.
            string text = string.Join("\n", Output.Value);
            // One contact's number is held as "089 1234567", the other's as "+49 (89) 1234567".
            Assert.Contains("lookup +49891234567: 2 found\n  1002 Meier, Anna (DATEV_Adressaten)\n  1001 Müller Steuerberatung (DATEV_Adressaten)\n", text);
            Assert.Contains("lookup +498930920: 1 found\n  I-7 Finanzamt München (DATEV_Institutionen)\n", text);
            Assert.Contains("lookup +4930555555: 0 found\n", text);
        }

        [Fact]
        public void CallStatesReachDatev()
        {
            // The first four tagged lines are the first call's events. Each has 42 characters
            // removed from "call=" on, so the expected strings need not carry the call's
            // identifier.
            string[] call = Datev("").Take(4).Select(l => l.Remove(l.IndexOf("call="), 42)).ToArray();
            Assert.Equal(new[] {
                "DATEV NewCall: state=eCSOffered direction=eDirIncoming number=+49891234567 adressat=1001 Müller Steuerberatung note=",
                "DATEV CallStateChanged: state=eCSConnected direction=eDirIncoming number=+49891234567 adressat=1001 Müller Steuerberatung note=",
                "DATEV CallAdressatChanged: state=eCSConnected direction=eDirIncoming number=+49891234567 adressat=1002 Meier, Anna note=Rückruf",
                "DATEV CallStateChanged: state=eCSFinished direction=eDirIncoming number=+49891234567 adressat=1002 Meier, Anna note=Rückruf" }, call);
        }

        [Fact]
        public void HistoryFileKeepsAndMergesEntries()
        {
            // The third space-separated word of the first NewCall line, with its five-character
            // "call=" removed.
            string callId = Datev("NewCall").First().Split(' ')[2].Substring(5);
            // The XML runs from the "<?xml" line up to the first Dial line.
            string xml = string.Join("\n", Output.Value.SkipWhile(l => !l.StartsWith("<?xml")).TakeWhile(l => !l.StartsWith("DATEV Dial")));
            // Parses from "<CallHistory" on. Each CallData element is flattened to six child
            // values joined with "|"; a missing child casts to null and adds nothing between its
            // separators.
            string[] entries = XElement.Parse(xml.Substring(xml.IndexOf("<CallHistory"))).Elements("CallData").Select(c =>
                string.Join("|", new[] { "DatevID", "TS2goID", "AdressatId", "Name", "Duration", "Direction" }.Select(e => (string)c.Element(e)))).ToArray();
            // The softphone's entry ts-1 is merged into the call DATEV knew; ts-2's caller is looked up.
            Assert.Equal(callId + "|ts-1|1002|Meier, Anna|95|IN", entries[0]);
            Assert.EndsWith("|ts-2|I-7|Finanzamt München|30|OUT", entries[1]);
            Assert.Equal(2, entries.Length);
        }

        [Fact]
        public void DatevClickBeforeTheCallIsMatchedWhenTheHistoryComes()
        {
            // Lines after the marker line. Exactly one NewCall must follow: the held-back click,
            // reported as a finished outgoing call with the number in its original spelling.
            string[] after = Output.Value.SkipWhile(l => l != "clicks before the history: held back").Where(l => l.StartsWith("DATEV NewCall")).ToArray();
            Assert.EndsWith(" state=eCSFinished direction=eDirOutgoing number=089 30920 adressat=I-7 Finanzamt München note=", Assert.Single(after));
        }
    }
}
