using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;

namespace CSOutlookConnector
{
    /// <summary>
    /// Settings dialog: the contact folders whose contacts the context lists and searches.
    /// </summary>
    public class TfOptionsDlg : Form
    {
        private string _context;
        private IContainer components;
        private CheckedListBox contactFolderList;
        private Label contactFolderlabel;
        private Button buttonOk;
        private Button buttonCancel;

        /// <summary>
        /// EntryIDs of the contact folders chosen so far
        /// </summary>
        private StringCollection m_ActiveFolders = new StringCollection();

        public TfOptionsDlg(string context)
        {
            InitializeComponent();
            _context = context;

            // set all texts
            this.Text = Language.GetString("Options_Title");
            this.contactFolderlabel.Text = Language.GetString("Options_ContactFolderLabel");
            this.buttonOk.Text = Language.GetString("Common_ButtonOK");
            this.buttonCancel.Text = Language.GetString("Common_ButtonCancel");
        }

        private void FillContactFolderList()
        {
            foreach (KeyValuePair<MAPIFolder, TfContactFolderInfo> folder in TfUtils.GetContactFolders(_context, true))
            {
                TfFolderInfo fi = new TfFolderInfo();
                // e.g. "Kunden [Outlook]"
                fi.m_Name = folder.Value.navFolderName + (folder.Value.navGroupName != string.Empty ? " [" + folder.Value.navGroupName + "]" : "");
                fi.m_EntryID = folder.Key.EntryID;
                int index = this.contactFolderList.Items.Add(fi);
                if (this.m_ActiveFolders.IndexOf(fi.m_EntryID) != -1)
                {
                    this.contactFolderList.SetItemCheckState(index, CheckState.Checked);
                }
            }
        }

        private void SaveValues()
        {
            // Checked folder EntryIDs are joined with commas, for example "A,B".
            string folderEntryIDs = "";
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
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(TfUtils.GetRegistryPath(_context)))
            {
                key.SetValue(TfDefines.REGISTRY_KEY_CONTACT_FOLDERS, folderEntryIDs);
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
            // The saved choice must be loaded before the list is filled and checked.
            TfUtils.LoadValues(_context, ref this.m_ActiveFolders);
            this.FillContactFolderList();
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

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.contactFolderList = new CheckedListBox();
            this.contactFolderlabel = new Label();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // contactFolderlabel
            // 
            this.contactFolderlabel.AutoSize = true;
            this.contactFolderlabel.Location = new Point(12, 12);
            this.contactFolderlabel.Name = "contactFolderlabel";
            this.contactFolderlabel.Size = new Size(39, 13);
            this.contactFolderlabel.TabIndex = 0;
            this.contactFolderlabel.Text = "_Label";
            // 
            // contactFolderList
            // 
            this.contactFolderList.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.contactFolderList.CheckOnClick = true;
            this.contactFolderList.FormattingEnabled = true;
            this.contactFolderList.Location = new Point(12, 36);
            this.contactFolderList.Name = "contactFolderList";
            this.contactFolderList.Size = new Size(378, 229);
            this.contactFolderList.TabIndex = 1;
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new Point(107, 280);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new Point(223, 280);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Abbrechen";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // TfOptionsDlg
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(402, 315);
            this.Controls.Add(this.contactFolderlabel);
            this.Controls.Add(this.contactFolderList);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TfOptionsDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Einstellungen";
            this.Load += new EventHandler(this.TfOptionsDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
