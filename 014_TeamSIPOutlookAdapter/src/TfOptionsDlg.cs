using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;

namespace TeamSIPOutlookAdapter
{
    /// <summary>
    /// Chooses the calendars and what the presence text shows; the calendars go to the adapter key,
    /// the texts and switches to the softphone's key, where LoadSettings reads them.
    /// </summary>
    public class TfOptionsDlg : Form
    {
        private CheckedListBox calendarList;
        private Label calendarLabel;
        private Label imTextLabel;
        private TextBox textIMText;
        private CheckBox checkShowEndTime;
        private CheckBox checkShowDetails;
        private CheckBox checkShowDateTime;
        private Label imStatusLabel;
        private ComboBox cbIMStatus;
        private CheckBox checkShowFree;
        private CheckBox checkShowPrivate;
        private TextBox textPrivateText;
        private Button buttonOk;
        private Button buttonCancel;

        /// <summary>
        /// The values the combo box stands for, in the order of its items.
        /// </summary>
        private static readonly string[] IMStatusValues = { "away", "dnd" };

        /// <summary>
        /// EntryIDs of the calendars chosen for presence.
        /// </summary>
        private StringCollection m_ActiveCalendars = new StringCollection();

        public TfOptionsDlg()
        {
            InitializeComponent();
        }

        private void FillCalendarList()
        {
            foreach (KeyValuePair<MAPIFolder, TfCalendarInfo> calendar in TfUtil.GetCalendars(true))
            {
                TfFolderInfo fi = new TfFolderInfo();
                fi.m_Name = calendar.Value.navFolderName + (calendar.Value.navGroupName != string.Empty ? " [" + calendar.Value.navGroupName + (calendar.Value.pathPrefix != string.Empty ? " - " + calendar.Value.pathPrefix : "") + "]" : "");
                fi.m_EntryID = calendar.Key.EntryID;
                int index = this.calendarList.Items.Add(fi);
                if (this.m_ActiveCalendars.IndexOf(fi.m_EntryID) != -1)
                {
                    this.calendarList.SetItemCheckState(index, CheckState.Checked);
                }
            }
        }

        private void LoadValues()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(TfDefines.APP_REGISTRY_PATH);
            this.m_ActiveCalendars.Clear();
            TfUtil.ReadActiveCalendarsFromRegistry(ref key, ref this.m_ActiveCalendars);

            key = Registry.CurrentUser.CreateSubKey(TfDefines.TS2G_APP_REGISTRY_PATH);
            this.textIMText.Text = (string)key.GetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_IMTEXT, "");
            this.textPrivateText.Text = (string)key.GetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_IMTEXT_PRIVATE, "");
            this.checkShowEndTime.Checked = (string)key.GetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_SHOW_ENDTIME) == "true";
            this.checkShowDetails.Checked = (string)key.GetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_SHOW_DETAILS) == "true";
            this.checkShowDateTime.Checked = (string)key.GetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_SHOW_DATETIME) == "true";
            this.checkShowFree.Checked = (string)key.GetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_SHOW_FREE) == "true";
            this.checkShowPrivate.Checked = (string)key.GetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_SHOW_PRIVATE) == "true";
            // Away is chosen when no status is stored yet.
            this.cbIMStatus.SelectedIndex = Math.Max(0, Array.IndexOf(IMStatusValues, key.GetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_IMSTATUS)));
        }

        private void SaveValues()
        {
            // Checked calendar EntryIDs are joined with commas, for example "A,B".
            string calendarEntryIDs = "";
            for (int i = 0; i < this.calendarList.Items.Count; i++)
            {
                if (this.calendarList.GetItemCheckState(i) == CheckState.Checked)
                {
                    calendarEntryIDs += (calendarEntryIDs != string.Empty ? "," : "") + ((TfFolderInfo)this.calendarList.Items[i]).m_EntryID;
                }
            }
            RegistryKey key = Registry.CurrentUser.CreateSubKey(TfDefines.APP_REGISTRY_PATH);
            key.SetValue(TfDefines.REGISTRY_KEY_CALENDAR_FOLDERS, calendarEntryIDs);

            key = Registry.CurrentUser.CreateSubKey(TfDefines.TS2G_APP_REGISTRY_PATH);
            key.SetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_IMTEXT, this.textIMText.Text);
            key.SetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_IMTEXT_PRIVATE, this.textPrivateText.Text);
            // The switches are stored as the lowercase text LoadSettings compares with.
            key.SetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_SHOW_ENDTIME, this.checkShowEndTime.Checked ? "true" : "false");
            key.SetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_SHOW_DETAILS, this.checkShowDetails.Checked ? "true" : "false");
            key.SetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_SHOW_DATETIME, this.checkShowDateTime.Checked ? "true" : "false");
            key.SetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_SHOW_FREE, this.checkShowFree.Checked ? "true" : "false");
            key.SetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_SHOW_PRIVATE, this.checkShowPrivate.Checked ? "true" : "false");
            key.SetValue(TfDefines.TS2G_APP_OUTLOOK_PRESENCE_IMSTATUS, IMStatusValues[this.cbIMStatus.SelectedIndex]);
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            this.SaveValues();
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void TfOptionsDlg_Load(object sender, EventArgs e)
        {
            // Must run before FillCalendarList, which checks the calendars loaded here.
            this.LoadValues();
            this.FillCalendarList();
        }

        private sealed class TfFolderInfo
        {
            public string m_Name;
            public string m_EntryID;

            /// <summary>
            /// This text is what the CheckedListBox shows for each item.
            /// </summary>
            public override string ToString()
            {
                return this.m_Name;
            }
        }

        private CheckBox NewCheckBox(string name, string text, int y)
        {
            CheckBox check = new CheckBox();
            check.Name = name;
            check.AutoSize = true;
            check.Location = new Point(12, y);
            check.Text = text;
            this.Controls.Add(check);
            return check;
        }

        private Label NewLabel(string text, int y)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.Location = new Point(12, y);
            label.Text = text;
            this.Controls.Add(label);
            return label;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.calendarLabel = NewLabel("Kalender, deren Termine die Präsenz setzen:", 12);
            this.calendarList = new CheckedListBox();
            this.calendarList.Name = "calendarList";
            this.calendarList.CheckOnClick = true;
            this.calendarList.Location = new Point(12, 32);
            this.calendarList.Size = new Size(376, 109);
            this.Controls.Add(this.calendarList);
            this.imTextLabel = NewLabel("Präsenztext während eines Termins:", 152);
            this.textIMText = new TextBox();
            this.textIMText.Name = "textIMText";
            this.textIMText.Location = new Point(12, 172);
            this.textIMText.Size = new Size(376, 20);
            this.Controls.Add(this.textIMText);
            this.checkShowEndTime = NewCheckBox("checkShowEndTime", "Ende des Termins anzeigen", 200);
            this.checkShowDetails = NewCheckBox("checkShowDetails", "Betreff und Ort anzeigen", 224);
            this.checkShowDateTime = NewCheckBox("checkShowDateTime", "Beginn und Ende anzeigen", 248);
            this.checkShowFree = NewCheckBox("checkShowFree", "Auch Termine mit Status \"Frei\"", 272);
            this.imStatusLabel = NewLabel("Präsenzstatus während eines Termins:", 302);
            this.cbIMStatus = new ComboBox();
            this.cbIMStatus.Name = "cbIMStatus";
            this.cbIMStatus.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbIMStatus.Items.AddRange(new object[] { "Abwesend", "Nicht stören" });
            this.cbIMStatus.Location = new Point(250, 298);
            this.cbIMStatus.Size = new Size(138, 21);
            this.Controls.Add(this.cbIMStatus);
            this.checkShowPrivate = NewCheckBox("checkShowPrivate", "Private Termine anzeigen, mit dem Text:", 330);
            this.textPrivateText = new TextBox();
            this.textPrivateText.Name = "textPrivateText";
            this.textPrivateText.Location = new Point(12, 354);
            this.textPrivateText.Size = new Size(376, 20);
            this.Controls.Add(this.textPrivateText);
            // 
            // buttonOk
            // 
            this.buttonOk = new Button();
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Location = new Point(107, 392);
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            this.Controls.Add(this.buttonOk);
            // 
            // buttonCancel
            // 
            this.buttonCancel = new Button();
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Location = new Point(223, 392);
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.Text = "Abbrechen";
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            this.Controls.Add(this.buttonCancel);
            // 
            // TfOptionsDlg
            // 
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(400, 430);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.Text = "Präsenz aus dem Outlook-Kalender";
            this.Load += new EventHandler(this.TfOptionsDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
