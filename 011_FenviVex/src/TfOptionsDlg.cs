/*
 * Lets the user pick which Outlook contact folders are searched for email contacts' phone numbers
 * and set the number of speed-dial buttons, keeping both in the current user's registry key. On
 * Load, LoadValues reads the stored folder EntryIDs into m_ActiveFolders and the count into the
 * combo box. FillContactFolderList then runs, so folders already stored start checked. OK calls
 * SaveValues, which writes the checked EntryIDs and the count, then closes. Cancel, or Escape in
 * the folder list, closes without writing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace FenviVex
{
    public class TfOptionsDlg : Form
    {
        private IContainer components;
        private CheckedListBox contactFolderList;
        private Label contactFolderlabel;
        private Button buttonOk;
        private Button buttonCancel;
        private Label speedDialCountLabel;
        private ComboBox cbSpeedDialCount;
        private GroupBox groupBox1;
        private GroupBox speedDialGroupBox;

        public TfOptionsDlg()
        {
            InitializeComponent();
            // Replaces the designer's placeholder texts; the "\n" breaks make the folder label
            // three lines.
            this.contactFolderlabel.Text = "Kontakte-Ordner in denen\nTelefonnummern für Email-Kontakte\ngesucht werden sollen:";
            this.speedDialCountLabel.Text = "Anzahl Kurzwahltasten";
        }

        /// <summary>
        /// Only hides the speed-dial controls. SaveValues still writes the count from the hidden
        /// combo box's current selection.
        /// </summary>
        public void HideSpeedDialSettings()
        {
            this.speedDialCountLabel.Visible = false;
            this.speedDialGroupBox.Visible = false;
            this.cbSpeedDialCount.Visible = false;
        }

        /// <summary>
        /// StringCollection der IDs aller Kontakate-Ordner, deren Kontakte durchsucht werden sollen
        /// </summary>
        private StringCollection m_ActiveFolders = new StringCollection();

        private void FillContactFolderList()
        {
            IEnumerator<KeyValuePair<Microsoft.Office.Interop.Outlook.MAPIFolder, TfContactFolderInfo>> enumerator = TfUtils.GetContactFolders(true).GetEnumerator();
            while (enumerator.MoveNext())
            {
                TfFolderInfo fi = new TfFolderInfo();
                // Display name example: folder "Kontakte", group "G", prefix "P" gives "Kontakte
                // [G - P]". With an empty group the brackets and prefix are dropped, giving just
                // "Kontakte".
                string folderPath = enumerator.Current.Value.pathPrefix != string.Empty ? " - " + enumerator.Current.Value.pathPrefix : "";
                fi.m_Name = enumerator.Current.Value.navFolderName + (enumerator.Current.Value.navGroupName != string.Empty ? " [" + enumerator.Current.Value.navGroupName + folderPath + "]" : "");
                fi.m_EntryID = enumerator.Current.Key.EntryID;
                // Add returns the new item's index, which is needed to set its check state.
                int index = this.contactFolderList.Items.Add(fi);
                // A folder starts checked only if its EntryID exactly equals one of the stored
                // IDs.
                if (this.m_ActiveFolders.IndexOf(enumerator.Current.Key.EntryID) != -1)
                {
                    this.contactFolderList.SetItemCheckState(index, CheckState.Checked);
                }
            }
        }

        private void SaveValues()
        {
            string folderEntryIDs = "";
            // Joins the checked EntryIDs with commas, e.g. checked items with IDs A and C give
            // "A,C". With nothing checked an empty string is written, which clears the stored
            // selection.
            for (int i = 0; i < this.contactFolderList.Items.Count; i++)
            {
                TfFolderInfo fi = this.contactFolderList.Items[i] as TfFolderInfo;
                if (fi != null && this.contactFolderList.GetItemCheckState(i) == CheckState.Checked)
                {
                    if (folderEntryIDs != string.Empty)
                    {
                        folderEntryIDs += ",";
                    }
                    folderEntryIDs += fi.m_EntryID;
                }
            }
            RegistryKey key = Registry.CurrentUser.CreateSubKey(TfDefines.APP_REGISTRY_PATH);
            key.SetValue(TfDefines.REGISTRY_KEY_CONTACT_FOLDERS, folderEntryIDs);
            try
            {
                // With no item selected, Text is empty and ToInt32 throws. The old registry count
                // is then left unchanged.
                int number = Convert.ToInt32(cbSpeedDialCount.Text);
                key.SetValue(TfDefines.REGISTRY_KEY_SPEEDDIAL_COUNT, number);
            }
            catch (Exception)
            {
                // do nothing
            }
        }

        private void LoadValues()
        {
            // Cleared first so only what the registry now holds can pre-check folders.
            this.m_ActiveFolders.Clear();
            RegistryKey key = Registry.CurrentUser.CreateSubKey(TfDefines.APP_REGISTRY_PATH);
            TfUtils.ReadActiveContactFoldersFromRegistry(ref key, ref this.m_ActiveFolders);
            try
            {
                // The unboxing cast throws if the value is missing or stored as a non-integer
                // type, which selects the default instead.
                int count = (int)key.GetValue(TfDefines.REGISTRY_KEY_SPEEDDIAL_COUNT);
                this.cbSpeedDialCount.SelectedItem = Convert.ToString(count);
            }
            catch (Exception)
            {
                this.cbSpeedDialCount.SelectedItem = Convert.ToString(TfDefines.DEFAULT_SPEEDDIAL_COUNT);
            }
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
            // Values must load before the list is filled, since filling reads m_ActiveFolders to
            // set check marks.
            this.LoadValues();
            this.FillContactFolderList();
        }

        /// <summary>
        /// List entry pairing a display name with its folder EntryID. ToString supplies the text
        /// the CheckedListBox shows.
        /// </summary>
        private sealed class TfFolderInfo
        {
            public string m_Name;
            public string m_EntryID;

            public override string ToString()
            {
                return this.m_Name;
            }
        }

        private void contactFolderList_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes like Cancel, discarding changes.
            if (e.KeyValue == (int)Keys.Escape)
            {
                this.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The count combo box is a DropDownList limited to 0, 3, 6, 9, 12 and 15. SaveValues
        /// therefore sees only these strings or an empty one.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TfOptionsDlg));
            this.contactFolderList = new CheckedListBox();
            this.contactFolderlabel = new Label();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.speedDialCountLabel = new Label();
            this.cbSpeedDialCount = new ComboBox();
            this.groupBox1 = new GroupBox();
            this.speedDialGroupBox = new GroupBox();
            this.groupBox1.SuspendLayout();
            this.speedDialGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // contactFolderList
            // 
            this.contactFolderList.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.contactFolderList.CheckOnClick = true;
            this.contactFolderList.FormattingEnabled = true;
            this.contactFolderList.Location = new Point(25, 78);
            this.contactFolderList.Name = "contactFolderList";
            this.contactFolderList.Size = new Size(349, 199);
            this.contactFolderList.TabIndex = 0;
            this.contactFolderList.KeyDown += new KeyEventHandler(this.contactFolderList_KeyDown);
            // 
            // contactFolderlabel
            // 
            this.contactFolderlabel.AutoSize = true;
            this.contactFolderlabel.Location = new Point(10, 16);
            this.contactFolderlabel.Name = "contactFolderlabel";
            this.contactFolderlabel.Size = new Size(39, 13);
            this.contactFolderlabel.TabIndex = 1;
            this.contactFolderlabel.Text = "_Label";
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new Point(107, 402);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new Point(223, 402);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Abbrechen";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // speedDialCountLabel
            // 
            this.speedDialCountLabel.AutoSize = true;
            this.speedDialCountLabel.Location = new Point(10, 27);
            this.speedDialCountLabel.Name = "speedDialCountLabel";
            this.speedDialCountLabel.Size = new Size(120, 13);
            this.speedDialCountLabel.TabIndex = 4;
            this.speedDialCountLabel.Text = "_Anzahl Kurzwahltasten";
            // 
            // cbSpeedDialCount
            // 
            this.cbSpeedDialCount.Anchor = AnchorStyles.Right;
            this.cbSpeedDialCount.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbSpeedDialCount.FormattingEnabled = true;
            this.cbSpeedDialCount.Items.AddRange(new object[] {
                "0",
                "3",
                "6",
                "9",
                "12",
                "15"});
            this.cbSpeedDialCount.Location = new Point(289, 20);
            this.cbSpeedDialCount.Name = "cbSpeedDialCount";
            this.cbSpeedDialCount.Size = new Size(70, 21);
            this.cbSpeedDialCount.TabIndex = 5;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Controls.Add(this.contactFolderlabel);
            this.groupBox1.Location = new Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(378, 280);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            // 
            // speedDialGroupBox
            // 
            this.speedDialGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.speedDialGroupBox.Controls.Add(this.cbSpeedDialCount);
            this.speedDialGroupBox.Controls.Add(this.speedDialCountLabel);
            this.speedDialGroupBox.Location = new Point(12, 298);
            this.speedDialGroupBox.Name = "speedDialGroupBox";
            this.speedDialGroupBox.Size = new Size(378, 60);
            this.speedDialGroupBox.TabIndex = 7;
            this.speedDialGroupBox.TabStop = false;
            // 
            // TfOptionsDlg
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(406, 453);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.contactFolderList);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.speedDialGroupBox);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TfOptionsDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Einstellungen";
            this.Load += new EventHandler(this.TfOptionsDlg_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.speedDialGroupBox.ResumeLayout(false);
            this.speedDialGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
