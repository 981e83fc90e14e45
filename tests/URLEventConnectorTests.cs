/*
 * Runs the URL connector's call events against settings in the current user's registry. Configure
 * rewrites the connector's key from name/value pairs, sets maxinternlength in a second key and
 * then creates a Class. OpenedUrls fires events at that Class and reads the filled URLs back from
 * a log4net memory appender. All events of one OpenedUrls call share a single
 * OLEEventConnectorInfo, so a handler that changes it changes what later events see. The tests
 * cover placeholder filling and escaping, the skip rules, and the options dialog writing both the
 * registry and Class's static fields.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using log4net.Appender;
using Microsoft.Win32;
using TeamfonEventConnectorInterop;
using URLEventConnector;
using Xunit;

namespace Tests
{
    public class URLEventConnectorTests
    {
        /// <summary>
        /// Shared by every test and found on the root logger by its name, so OpenedUrls can tell
        /// whether it is still attached.
        /// </summary>
        static readonly MemoryAppender Log = new MemoryAppender { Name = "urls" };

        /// <summary>
        /// Takes alternating names and values; an odd count throws IndexOutOfRangeException when
        /// the last name has no value. Deleting the tree first, with no error if it is missing,
        /// leaves only the given values, so earlier tests' settings don't leak in.
        /// </summary>
        static Class Configure(params string[] namesAndValues)
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Teamfon\URLEventConnector", false);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Teamfon\URLEventConnector"))
                for (int i = 0; i < namesAndValues.Length; i += 2)
                    key.SetValue(namesAndValues[i], namesAndValues[i + 1]);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Teamfon\TeamSIP 2go"))
                key.SetValue("maxinternlength", "2");
            return new Class();
        }

        // The URLs the connector filled for opening. Mono here never hands a URL to xdg-open:
        // Process.Start(url) throws Win32Exception after the URL is filled and logged.
        static string[] OpenedUrls(Class connector, params Action<OLEEventConnectorInfo>[] events)
        {
            // Another part's assembly may have configured log4net anew since.
            var root = ((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository()).Root;
            // The appender is re-attached only when it is missing from the root.
            if (root.GetAppender(Log.Name) == null)
                log4net.Config.BasicConfigurator.Configure(Log);
            // Lowers the root level so no URL message is dropped by level filtering.
            root.Level = log4net.Core.Level.All;
            // Clearing here makes each call return only its own URLs; the skip test calls
            // OpenedUrls twice with one connector.
            Log.Clear();
            var info = new OLEEventConnectorInfo { callerNumber = "030 1234567", callerName = "Müller & Söhne", callGuid = "g-42", callId = 42, duration = 95 };
            foreach (var e in events)
            {
                // Catching per event lets the remaining events still run after one Process.Start
                // fails.
                try { e(info); }
                catch (Win32Exception) { }
            }
            // Keeps only messages that start with "URL: " and cuts those five characters off,
            // leaving the bare URL in logged order.
            return Log.GetEvents().Select(e => e.RenderedMessage).Where(m => m.StartsWith("URL: ")).Select(m => m.Substring(5)).ToArray();
        }

        [Fact]
        public void EachEventOpensItsUrlFilledAndEscaped()
        {
            string query = "?nr=%CALLER_NUMBER%&name=%CALLER_NAME%&id=%CALL_ID%&guid=%CALL_GUID%&d=%DURATION%";
            string[] events = { "incoming", "outgoing", "established", "cleared", "missed" };
            Class connector = Configure(events.SelectMany(e => new[] { e, "http://localhost/" + e + query }).ToArray());

            string[] urls = OpenedUrls(connector, connector.OnIncomingCall, connector.OnOutgoingCall, connector.OnEstablishedCall,
                connector.OnClearedCallCall, connector.OnCancelledRinging);

            // The expected values show the caller number turned into +49301234567 and escaped as
            // %2B, the name's umlauts escaped as UTF-8 bytes (ü as %C3%BC), the space as %20 and
            // the ampersand as %26.
            Assert.Equal(events.Select(e => "http://localhost/" + e + "?nr=%2B49301234567&name=M%C3%BCller%20%26%20S%C3%B6hne&id=42&guid=g-42&d=95"), urls);
        }

        [Fact]
        public void InternalNumberShortCallAndUnsetUrlAreSkipped()
        {
            // Established has no URL, and cleared requires a duration of at least 100 while the
            // shared info has 95.
            Class connector = Configure("incoming", "http://localhost/in?%CALLER_NUMBER%", "onlyExternIncoming", "true",
                "outgoing", "http://localhost/out?%CALLER_NUMBER%", "cleared", "http://localhost/end", "minimumDuration", "100");

            // Of the three events, only incoming is expected to give a URL: cleared fails the
            // minimum duration and established has no URL set.
            Assert.Equal(new[] { "http://localhost/in?%2B49301234567" }, OpenedUrls(connector, connector.OnIncomingCall, connector.OnClearedCallCall, connector.OnEstablishedCall));
            // With maxinternlength at 2, the two-digit number "12" is expected to suppress the
            // incoming URL under onlyExternIncoming, while the outgoing URL gets the number
            // unchanged.
            Assert.Equal(new[] { "http://localhost/out?12" }, OpenedUrls(connector, i => { i.callerNumber = "12"; connector.OnIncomingCall(i); connector.OnOutgoingCall(i); }));
        }

        [Fact]
        public void DialogSavesTheSettings()
        {
            Configure();
            using (var dialog = new TfOptionsDlg())
            {
                // The form is shown before its controls are edited; Find searches only the form's
                // direct children.
                dialog.Show();
                dialog.Controls.Find("incoming", false)[0].Text = "http://localhost/%CALLER_NUMBER%";
                ((CheckBox)dialog.Controls.Find("onlyExternIncoming", false)[0]).Checked = true;
                dialog.Controls.Find("minimumDuration", false)[0].Text = "5";
                ((Button)dialog.Controls.Find("buttonOk", false)[0]).PerformClick();
            }

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Teamfon\URLEventConnector"))
            {
                Assert.Equal("http://localhost/%CALLER_NUMBER%", key.GetValue("incoming"));
                Assert.Equal("true", key.GetValue("onlyExternIncoming"));
                // A box the test never ticks is expected to be saved as the string "false", not
                // left out.
                Assert.Equal("false", key.GetValue("onlyExternCleared"));
                Assert.Equal("5", key.GetValue("minimumDuration"));
            }
            // Saving also updates Class's static fields, not just the registry.
            Assert.Equal("http://localhost/%CALLER_NUMBER%", Class._urlIncoming);
            Assert.True(Class._onlyExternIncoming);
        }
    }
}
