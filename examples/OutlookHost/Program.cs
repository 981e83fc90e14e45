/*
 * Drives the add-in through a scripted session on the Outlook interop types and prints what it
 * shows. The session has two contact folders, an inbox mail, and a softphone object in the running
 * object table. Load's result picks the path: with no ribbon, the command bars are printed, a
 * number is clicked and the add-in unloads. Otherwise the ribbon XML is parsed, and its callbacks
 * are invoked by name. The statics ribbon and ui are set only on that path and are read by Call,
 * Control and PressPresence.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace OutlookHost
{
    /// <summary>
    /// Does Outlook's part for the add-in (011): an Outlook stand-in with contacts and a mail, loads
    /// the add-in, selects the mail and opens the ribbon's dial menu, dials, opens the options
    /// dialog and shuts the add-in down.
    ///   OutlookHost [version=16.0.0.0] [options=close]
    /// options=close shows the options dialog for a second, chooses "Kunden" and 6 speed dials and
    /// presses OK, and closes the info dialog after printing it.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Puts an object into the running object table under a CLSID; flags 0 registers it
        /// strongly, and the returned number is the token that would revoke it.
        /// </summary>
        [DllImport("oleaut32.dll")]
        static extern uint RegisterActiveObject([MarshalAs(UnmanagedType.IUnknown)] object punk, ref Guid rclsid, uint dwFlags, out uint pdwRegister);

        /// <summary>
        /// The add-in's ribbon object, set only on the ribbon path; Call looks its callbacks up by
        /// method name.
        /// </summary>
        static object ribbon;
        static XElement ui;

        class RibbonControl : IRibbonControl
        {
            public string Id { get; set; }
            public object Context { get; set; }
            public string Tag { get; set; }
        }

        class RibbonUI : IRibbonUI
        {
            // The host asks the callbacks again when it prints.
            public void Invalidate() { }
            public void InvalidateControl(string ControlID) { }
        }

        static string Option(string[] args, string name, string otherwise) =>
            args.Where(a => a.StartsWith(name + "=")).Select(a => a.Substring(name.Length + 1)).DefaultIfEmpty(otherwise).First();

        /// <summary>
        /// Calls the callback the XML names in the control's attribute, as Outlook does.
        /// </summary>
        static object Call(XElement control, string attribute, params object[] more)
        {
            // The attribute holds a method name of the ribbon object, such as the value of
            // onAction or getLabel.
            string callback = (string)control.Attribute(attribute);
            // The control comes first, then the extra values: PressPresence passes true, giving
            // (control, true) as a toggle's onAction takes it.
            var args = new object[] { new RibbonControl { Id = (string)control.Attribute("id"), Tag = (string)control.Attribute("tag") } }.Concat(more).ToArray();
            // GetMethod matches by name only, so the callback must be public and not overloaded,
            // or the lookup fails or throws.
            return ribbon.GetType().GetMethod(callback).Invoke(ribbon, args);
        }

        /// <summary>
        /// Searches all descendants, so controls nested in groups and menus are found; an unknown
        /// id throws from First.
        /// </summary>
        static XElement Control(XElement root, string id) => root.Descendants().First(e => (string)e.Attribute("id") == id);

        [STAThread]
        static int Main(string[] args)
        {
            // The version is set before Load, whose answer, ribbon or none, decides the rest of
            // the run.
            var outlook = new Application();
            ((ApplicationClass)outlook).Version = Option(args, "version", "16.0.0.0");
            MAPIFolder store = outlook.Session.Folders[1];
            MAPIFolder kontakte = store.Folders.Add("Kontakte"), kunden = store.Folders.Add("Kunden");
            MAPIFolder inbox = store.Folders.Add("Posteingang", OlDefaultFolders.olFolderInbox);
            // The contacts fill different phone fields, one of them twice with the same number,
            // and the third sits in the second folder, so the printed menus show which fields and
            // folders are read.
            var anna = (ContactItem)kontakte.Items.Add();
            (anna.FirstName, anna.LastName, anna.Email1Address, anna.BusinessTelephoneNumber, anna.MobileTelephoneNumber) = ("Anna", "Meier", "anna@meier.de", "030 1234567", "0171 5550001");
            var bernd = (ContactItem)kontakte.Items.Add();
            (bernd.FirstName, bernd.LastName, bernd.Email1Address, bernd.BusinessTelephoneNumber, bernd.PrimaryTelephoneNumber) = ("Bernd", "Schulz", "bernd@bauhaus.de", "089 7654321", "089 7654321");
            var carla = (ContactItem)kunden.Items.Add();
            (carla.FirstName, carla.LastName, carla.Email1Address, carla.HomeTelephoneNumber) = ("Carla", "Lang", "carla@lang.de", "040 111222");
            var mail = (MailItem)inbox.Items.Add();
            (mail.Subject, mail.SenderName, mail.SenderEmailAddress) = ("Angebot", "Anna Meier", "anna@meier.de");
            mail.Recipients.Add("bernd@bauhaus.de").Address = "bernd@bauhaus.de";
            mail.Recipients.Add("Carla Lang").Address = "carla@lang.de";

            // Message boxes (the command bar's pictures, see README) are counted and closed.
            int messages = 0;
            // A forms timer ticks only while a message loop runs, here inside the add-in's modal
            // boxes and dialogs, and every 200 ms it closes each box it finds.
            var closer = new Timer { Interval = 200, Enabled = true };
            closer.Tick += (s, e) =>
            {
                // ToList copies the open forms first, since closing one changes OpenForms during
                // the loop.
                foreach (Form box in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToList())
                {
                    messages++;
                    box.Close();
                }
            };

            // A running softphone (the automation object's stand-in, with one speed dial) registered
            // in the running object table under the CLSID of its ProgID, as the softphone does it.
            var phone = new TeamSIP2go.Application();
            phone.SpeedDials.Add("Anna", "030 1234567", "anna@im.meier.de");
            // Three uses of this CLSID must agree: the ProgID's CLSID key, the LocalServer32 entry
            // and the running object table.
            Guid clsid = new Guid("6F1C9F40-6C1B-4E0E-9C49-2D3A7B1E5A10");
            Registry.ClassesRoot.CreateSubKey(@"TeamSIP2go.Application\CLSID").SetValue("", clsid.ToString("B"));
            string phoneDir = Path.Combine(Path.GetTempPath(), "TeamSIP2go");
            Directory.CreateDirectory(phoneDir);
            File.WriteAllText(Path.Combine(phoneDir, "config.ini"), "[Branding]\nProductName=TeamSIP 2go Demo\n");
            Registry.ClassesRoot.CreateSubKey(@"CLSID\" + clsid.ToString("B") + @"\LocalServer32").SetValue("", "\"" + Path.Combine(phoneDir, "TeamSIP2go.exe") + "\" /automation");
            uint registration;
            RegisterActiveObject(phone, ref clsid, 0, out registration);

            // Outlook loads the add-in: hands it the Application, asks for the ribbon, raises Startup.
            var addIn = new FenviVex.TfAddIn();
            // A null result means no ribbon, and the command bar path below runs instead.
            IRibbonExtensibility extensibility = addIn.Load(outlook);
            Console.WriteLine("Outlook " + outlook.Version + ": add-in loaded, " + (extensibility != null ? "ribbon" : "command bar (Outlook 2007), " + messages + " message boxes"));
            if (extensibility == null)
            {
                Console.WriteLine("select the mail \"" + mail.Subject + "\" from " + mail.SenderName + ":");
                outlook.ActiveExplorer().AddToSelection(mail);
                foreach (CommandBar bar in outlook.ActiveExplorer().CommandBars)
                {
                    Console.WriteLine("  " + bar.Name + ":");
                    PrintControls(bar.Controls, "    ");
                }
                // The popup is found by its tag; its children are cast as popups, so a plain
                // button among them throws; the first button inside any of them is clicked.
                var dial = (CommandBarPopup)outlook.ActiveExplorer().CommandBars.FindControl(MsoControlType.msoControlPopup, null, "EmailPopupTag", null);
                CommandBarButton number = dial.Controls.Cast<CommandBarPopup>().SelectMany(c => c.Controls.OfType<CommandBarButton>()).FirstOrDefault();
                number?.Execute();
                Console.WriteLine("click \"" + number?.Caption + "\": the phone's calls: " + string.Join(", ", phone.Lines.Values) + " (none added: Marshal.GetActiveObject throws here)");
                addIn.Unload();
                Console.WriteLine("add-in shut down");
                return 0;
            }
            ribbon = extensibility;
            ui = XElement.Parse(extensibility.GetCustomUI("Microsoft.Outlook.Explorer"));
            // The root's onLoad callback gets the UI object before any get callback is asked.
            ribbon.GetType().GetMethod((string)ui.Attribute("onLoad")).Invoke(ribbon, new object[] { new RibbonUI() });
            Console.WriteLine("status: " + Call(Control(ui, "labelStatus"), "getLabel"));

            Console.WriteLine("the phone registers, Anna calls, the phone's presence goes to Do not disturb:");
            // The labels below are read after all three changes, each through its own get
            // callback.
            phone.Register("user", true);
            phone.ReceiveCall("Anna Meier", "030 1234567");
            phone.InstantMessaging.State = TeamSIP2go.IMStatus.tcDoNotDisturb;
            Console.WriteLine("  status: " + Call(Control(ui, "labelStatus"), "getLabel") + " | caller: " + Call(Control(ui, "labelInfo"), "getLabel") + " | " + Call(Control(ui, "labelLine"), "getLabel")
                + " | Nicht stören pressed: " + Call(Control(ui, "presenceDoNotDisturb"), "getPressed"));

            Console.WriteLine("select the mail \"" + mail.Subject + "\" from " + mail.SenderName + ", open the dial menu:");
            outlook.ActiveExplorer().AddToSelection(mail);
            // getContent returns the dynamic menu as XML text: menuSeparator elements with a
            // title, and button elements with a label, a tag holding the number and their own
            // onAction.
            XElement menu = XElement.Parse((string)Call(Control(ui, "menuDial"), "getContent"));
            foreach (XElement entry in menu.Elements())
            {
                Console.WriteLine(entry.Name.LocalName == "menuSeparator" ? "  " + entry.Attribute("title").Value : "    " + entry.Attribute("label").Value + "  -> dials " + entry.Attribute("tag").Value);
            }
            XElement first = menu.Elements().First(e => e.Name.LocalName == "button");
            Console.WriteLine("click \"" + first.Attribute("label").Value + "\": the phone's automation object is looked up (Marshal.GetActiveObject)");
            // Call reads the button's own onAction and passes its tag in RibbonControl.Tag.
            Call(first, "onAction");
            Console.WriteLine("  the phone's calls: " + string.Join(", ", phone.Lines.Values) + " (none added: Marshal.GetActiveObject throws here)");

            Console.WriteLine("press \"Abwesend\": pressed afterwards = " + PressPresence("presenceAway") + ", the phone's presence: " + phone.InstantMessaging.State);

            Console.WriteLine("open the options dialog:");
            // The options dialog is modal, so the onAction call below blocks until it closes; only
            // with options=close does this timer fill and confirm it after a second, otherwise the
            // user must.
            var timer = new Timer { Interval = 1000, Enabled = Option(args, "options", "") == "close" };
            timer.Tick += (s, e) =>
            {
                // Stopping first makes each enabling give a single tick; the timer is enabled
                // again for the info dialog.
                timer.Stop();
                foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                {
                    // A form without a folder list, such as the info dialog, has its first label
                    // printed, with line breaks as " / ", and is then closed.
                    if (!form.Controls.OfType<CheckedListBox>().Any())
                    {
                        Console.WriteLine("  \"" + form.Text + "\": " + form.Controls.OfType<Label>().First().Text.Replace("\n", " / "));
                        form.Close();
                        continue;
                    }
                    var folders = form.Controls.OfType<CheckedListBox>().First();
                    Console.WriteLine("  \"" + form.Text + "\": folders " + string.Join(", ", folders.Items.Cast<object>()));
                    // No item starting with "Kunden" gives index -1, and SetItemChecked then
                    // throws.
                    folders.SetItemChecked(folders.Items.Cast<object>().ToList().FindIndex(f => f.ToString().StartsWith("Kunden")), true);
                    form.Controls.OfType<GroupBox>().SelectMany(g => g.Controls.OfType<ComboBox>()).First().SelectedItem = "6";
                    // After OK, the settings below are read from the registry once onAction
                    // returns.
                    form.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                }
            };
            Call(Control(ui, "buttonOptions"), "onAction");
            // A missing key prints empty values through ?.; the folder's EntryID is printed to
            // compare with contactFolders.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Quarolin\Outlook-Addin");
            Console.WriteLine("  saved: contactFolders=" + key?.GetValue("contactFolders") + " speeddialCount=" + key?.GetValue("speeddialCount") + " (Kunden is " + kunden.EntryID + ")");

            Console.WriteLine("the mail's dial menu now searches the chosen folder:");
            menu = XElement.Parse((string)Call(Control(ui, "menuDial"), "getContent"));
            foreach (XElement entry in menu.Elements().Where(e => e.Name.LocalName == "button"))
            {
                Console.WriteLine("    " + entry.Attribute("label").Value);
            }

            Console.WriteLine("open the info dialog:");
            timer.Enabled = Option(args, "options", "") == "close";
            Call(Control(ui, "buttonInfo"), "onAction");

            addIn.Unload();
            Console.WriteLine("add-in shut down");
            return 0;
        }

        /// <summary>
        /// Prints each control's caption, its tag in brackets when set and "(disabled)" when off,
        /// recursing into popups two spaces deeper.
        /// </summary>
        static void PrintControls(CommandBarControls controls, string indent)
        {
            foreach (CommandBarControl control in controls)
            {
                Console.WriteLine(indent + control.Caption + (control.Tag != null ? " [" + control.Tag + "]" : "") + (control.Enabled ? "" : " (disabled)"));
                if (control is CommandBarPopup popup) PrintControls(popup.Controls, indent + "  ");
            }
        }

        /// <summary>
        /// Presses a toggle by calling its onAction with true as the new state, then reads its
        /// pressed state back through getPressed.
        /// </summary>
        static object PressPresence(string id)
        {
            Call(Control(ui, id), "onAction", true);
            return Call(Control(ui, id), "getPressed");
        }
    }
}
