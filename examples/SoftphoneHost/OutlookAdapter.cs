/*
 * Opens the calendar presence settings through the adapter's COM interface and, with
 * settings=close, lets a one-shot timer fill, print and confirm the open dialog. The registry
 * values stored under the user's key are then printed to show what was saved. After that, calendar
 * presence is switched on, the command waits, and it is switched off again and the adapter reset.
 * The check for a running application object only prints whether one was found; an exception there
 * is caught and printed.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SoftphoneHost
{
    static partial class Program
    {
        // outlook-adapter [settings=close] [Control=value ...] [wait=seconds]
        // Creates TeamSIPOutlookAdapter.TfTeamSIP through its COM interface and opens the calendar
        // presence settings; settings=close sets the named controls (text, true/false, or the
        // index of a list entry), prints the dialog's fields, presses OK after a second and prints
        // what was saved. Then activates calendar presence, waits (default 0 s) and resets.
        static int OutlookAdapter(string[] args)
        {
            TeamSIPOutlookAdapter.ITfTeamSIP adapter = new TeamSIPOutlookAdapter.TfTeamSIP();
            // The timer runs only when the exact argument settings=close is given; otherwise the
            // dialog waits for the user.
            var timer = new System.Windows.Forms.Timer { Interval = 1000, Enabled = args.Contains("settings=close") };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    Console.WriteLine($"settings dialog \"{form.Text}\":");
                    // Every argument containing '=' is tried as a control name, including
                    // settings=close and wait=N; form.Controls returns null for an unknown name,
                    // so those arguments are skipped.
                    foreach (string arg in args.Where(a => a.Contains("=")))
                    {
                        string[] pair = arg.Split(new[] { '=' }, 2);
                        Control c = form.Controls[pair[0]];
                        // Only the exact text "true" checks the box; a combo box takes an item
                        // index through int.Parse; any other control gets the value as its text.
                        if (c is CheckBox box) box.Checked = pair[1] == "true";
                        else if (c is ComboBox list) list.SelectedIndex = int.Parse(pair[1]);
                        else if (c != null) c.Text = pair[1];
                    }
                    foreach (Control c in form.Controls)
                    {
                        // A checked list box shows only its item count; text boxes and combo boxes
                        // show their text after the changes above.
                        if (c is CheckBox box) Console.WriteLine($"  {c.Name}: {box.Checked}");
                        else if (c is CheckedListBox calendars) Console.WriteLine($"  {c.Name}: {calendars.Items.Count} calendars");
                        else if (c is TextBox || c is ComboBox) Console.WriteLine($"  {c.Name}: {c.Text}");
                    }
                    ((Button)form.AcceptButton).PerformClick();
                }
            };
            adapter.OpenCalendarPresenceSettings();
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Quarolin\TeamSIP 2go");
            // When the key is missing, key?. yields null and the loop runs over an empty array.
            foreach (string name in key?.GetValueNames().Where(n => n.StartsWith("outlookPresence")) ?? new string[0])
            {
                Console.WriteLine($"saved {name}={key.GetValue(name)}");
            }
            Console.WriteLine("calendarPresenceFolder=" + Registry.CurrentUser.OpenSubKey(@"Software\Quarolin\TeamSIP 2go\Outlook")?.GetValue("calendarPresenceFolder"));

            adapter.ActivateCalendarPresence(true);
            try
            {
                // The adapter attaches to Outlook the same way.
                Marshal.GetActiveObject("Outlook.Application");
                Console.WriteLine("calendar presence activated, Outlook found");
            }
            catch (Exception e)
            {
                Console.WriteLine($"calendar presence activated; Outlook is not reached here (Marshal.GetActiveObject: {e.GetType().Name}), the adapter looks for it every 20 s");
            }
            // wait=N sleeps N seconds; without it the default "0" means no wait, and a non-numeric
            // value makes int.Parse throw.
            Thread.Sleep(1000 * int.Parse(args.Where(a => a.StartsWith("wait=")).Select(a => a.Substring(5)).DefaultIfEmpty("0").First()));
            adapter.ActivateCalendarPresence(false);
            adapter.Reset();
            Console.WriteLine("deactivated and reset");
            return 0;
        }
    }
}
