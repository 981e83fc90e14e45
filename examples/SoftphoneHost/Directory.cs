/*
 * Runs a directory connector through the calls a host makes, driven by command-line options. The
 * options after the class name and context are split once into name/value pairs. Option looks up
 * values such as lang, number and settings, and every other pair with a value becomes a search
 * field. Entries are read chunk by chunk until an empty chunk or an exception ends the loop, so
 * the later steps run either way. Search, reverse search and the settings dialog each run only
 * when their options are present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NordaRel;

namespace SoftphoneHost
{
    static partial class Program
    {
        // tf-directory <Namespace.Class> <context> [lang=enu] [number=0301234] [FIELD=value ...] [settings|settings=close]
        // Does the softphone's part for a directory connector (ITfDirectory): creates it by class,
        // lists every entry chunk by chunk, searches by the fields given (names of OLESearchFieldType
        // or TfDirectoryEntryField, or numbers), reverse-searches the number, opens the settings.
        static int TfDirectory(string[] args)
        {
            // The first two arguments are required; with fewer, indexing throws
            // IndexOutOfRangeException.
            string className = args[0], context = args[1];
            // The split limit of 2 keeps any further '=' inside the value; an option without '='
            // becomes a one-element array.
            var options = args.Skip(2).Select(a => a.Split(new[] { '=' }, 2)).ToList();
            // Returns null when the option is absent, "" when it has no '=', and the first match
            // when it is repeated; for example "settings" gives "" and "settings=close" gives
            // "close".
            string Option(string name) => options.Where(o => o[0] == name).Select(o => o.Length > 1 ? o[1] : "").FirstOrDefault();

            // The assembly name is taken as everything before the last dot, so
            // "EWSConnector.Class" loads "EWSConnector.Class, EWSConnector"; the true flag makes
            // an unknown type throw instead of returning null.
            Type type = Type.GetType(className + ", " + className.Substring(0, className.LastIndexOf('.')), true);
            var connector = (ITfDirectory)Activator.CreateInstance(type);
            // Without a lang option the language is "deu".
            connector.SetLanguage(context, Option("lang") ?? "deu");

            var info = new OLEConnectorInfo();
            connector.GetInfo(context, ref info);
            Console.WriteLine($"{info.connectorname} {info.version} ({info.date}, {info.author}): {info.description}");
            int caps = 0;
            connector.GetConnectorCaps(context, ref caps);
            // Prints the raw flags in hex and through the ConnectorCap enum, so caps=5 shows as
            // 0x5 together with that enum's ToString of 5.
            Console.WriteLine($"caps=0x{caps:X} ({(ConnectorCap)caps})");

            int chunk = 0;
            while (true)
            {
                OLEPhoneBookEntry[] entries = null;
                try { connector.ReadEntries(context, ref entries); }
                catch (Exception e) { Console.WriteLine($"ReadEntries failed: {e.Message}"); break; }
                // A null or empty chunk marks the end of the entries; a failed read is printed and
                // also ends the loop.
                if (entries == null || entries.Length == 0) break;
                Console.WriteLine($"chunk {++chunk}: {entries.Length} entries");
                PrintEntries(entries);
            }

            var request = new List<OLEPhoneBookSearchRequestEntry>();
            // The lang, number and settings options and options without a value are left out of
            // the search.
            foreach (string[] o in options.Where(o => o.Length > 1 && o[0] != "lang" && o[0] != "number" && o[0] != "settings"))
            {
                OLESearchFieldType field;
                TfDirectoryEntryField entryField;
                // Enum.TryParse also accepts numeric strings, so "3=Muster" parses as
                // OLESearchFieldType 3; a name that neither enum knows makes Enum.Parse throw an
                // ArgumentException.
                int value = Enum.TryParse(o[0], out field) ? (int)field : (int)(TfDirectoryEntryField)Enum.Parse(typeof(TfDirectoryEntryField), o[0]);
                request.Add(new OLEPhoneBookSearchRequestEntry { field = value, value = o[1] });
            }
            if (request.Count > 0)
            {
                OLEPhoneBookSearchRequestEntry[] fields = request.ToArray();
                OLEPhoneBookEntry[] found = null;
                connector.Search(context, ref fields, ref found);
                // The fields are printed after the call because they are passed by ref; a null
                // result prints "null".
                Console.WriteLine($"search {string.Join(" ", fields.Select(f => f.field + "=" + f.value))}: {found?.Length.ToString() ?? "null"}");
                PrintEntries(found);
            }

            string number = Option("number");
            if (number != null)
            {
                OLEPhoneBookEntry[] found = null;
                connector.ReverseSearch(context, number, ref found);
                Console.WriteLine($"reverse search {number}: {found?.Length.ToString() ?? "null"}");
                PrintEntries(found);
            }

            string settings = Option("settings");
            if (settings != null)
            {
                // settings=close prints what the dialog shows and closes it, as a user pressing Cancel
                var timer = new Timer { Interval = 1000, Enabled = settings == "close" };
                timer.Tick += (s, e) =>
                {
                    // Stopping first makes the handler run only once.
                    timer.Stop();
                    // ToList copies the open forms, because closing a form removes it from
                    // Application.OpenForms during the loop.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        Console.WriteLine($"settings dialog \"{form.Text}\":");
                        // Only text boxes and checked list boxes are printed; each list item is
                        // shown as "[x] " or "[ ] " followed by the item.
                        foreach (Control c in form.Controls)
                            if (c is TextBox || c is CheckedListBox) Console.WriteLine($"  {c.Name}: {(c is CheckedListBox l ? string.Join(", ", l.Items.Cast<object>().Select((x, i) => (l.GetItemChecked(i) ? "[x] " : "[ ] ") + x)) : c.Text.Replace(Environment.NewLine, " "))}");
                        form.Close();
                    }
                };
                // The Windows Forms timer ticks through the thread's message loop, so it can close
                // the dialog only while this call keeps one running.
                connector.OpenSettings(context);
            }
            return 0;
        }

        static void PrintEntries(OLEPhoneBookEntry[] entries)
        {
            // A null array and null number lists print as empty; a default number gets a "*" after
            // its type.
            foreach (OLEPhoneBookEntry e in entries ?? new OLEPhoneBookEntry[0])
                Console.WriteLine($"  {e.lastname}, {e.firstname} | {e.company} | {e.city} | {string.Join(" ", (e.numbers ?? new OLEPhoneNumber[0]).Select(n => n.type + (n.isDefault != 0 ? "*" : "") + ":" + n.number))}");
        }
    }
}
