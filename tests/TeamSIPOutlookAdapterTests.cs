/*
 * Drives the calendar adapter's settings dialog and its log through reflection on private members.
 * The first test types values into the dialog, clicks OK, then has a new TfAdapter run its private
 * LoadSettings and compares its private fields. The second turns logging on with a registry value,
 * points XDG_DATA_HOME at a new folder, and expects a log file inside it after a failed
 * connection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using TeamSIPOutlookAdapter;
using Xunit;

namespace Tests
{
    public class TeamSIPOutlookAdapterTests
    {
        /// <summary>
        /// Reads a non-public instance field by name. Renaming such a field in the dialog or
        /// adapter breaks these tests only at run time.
        /// </summary>
        static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        [Fact]
        public void SettingsDialogSavesWhatLoadSettingsReads()
        {
            using (var dialog = new TfOptionsDlg())
            {
                dialog.Show();
                Field<TextBox>(dialog, "textIMText").Text = "Im Termin bis";
                Field<CheckBox>(dialog, "checkShowEndTime").Checked = true;
                Field<CheckBox>(dialog, "checkShowDetails").Checked = false;
                // Index 1 of the status box is stored as "dnd", as the assertion below expects.
                Field<ComboBox>(dialog, "cbIMStatus").SelectedIndex = 1;
                Field<TextBox>(dialog, "textPrivateText").Text = "Privater Termin";
                Field<Button>(dialog, "buttonOk").PerformClick();
            }
            var adapter = new TfAdapter();
            typeof(TfAdapter).GetMethod("LoadSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(adapter, null);
            Assert.Equal(("Im Termin bis", true, false, "dnd", "Privater Termin"),
                (Field<string>(adapter, "imText"), Field<bool>(adapter, "showEndTime"), Field<bool>(adapter, "showDetails"), Field<string>(adapter, "imStatus"), Field<string>(adapter, "privateText")));
        }

        // The log folder is created when missing; before, the exception reached the softphone.
        [Fact]
        public void LogCreatesItsFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "tflog" + Guid.NewGuid().ToString("N"));
            RegistryKey admin = Registry.CurrentUser.CreateSubKey(@"Software\Quarolin\TeamSIP 2go\Admin");
            // The log is expected under this folder, which does not exist yet, so its creation is
            // part of what is tested.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
            admin.SetValue("enableOutlookAdapterLog", "true");
            try
            {
                // Connecting to the softphone fails here and is logged.
                new TfAdapter().SetPresence(TeamSIP2go.IMStatus.tcAway, "##OUTLOOK_TERMIN##");
            }
            finally
            {
                // Reset in finally, so a throwing SetPresence leaves no logging switch or
                // environment change behind for later tests.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
                admin.DeleteValue("enableOutlookAdapterLog");
            }
            // The file lies in subfolders of the new folder, so reading it proves the missing
            // folders were made.
            Assert.Contains("Failed connecting TeamSIP", File.ReadAllText(Path.Combine(dir, "QuaroLin", "TeamSIP 2go", "OutlookAdapter.log")));
        }
    }
}
