/*
 * A Windows Forms dialog for editing Exchange Web Services login settings, which are held in
 * static fields of Class, and for choosing contact folders. On load, LoadValues fills
 * activeFolders and copies Class into the controls. FillContactFolderList then connects through a
 * new EWSHandler and lists the mailbox's contact folders, ticking those whose ids are saved.
 * Changing the username, password or address, or toggling Windows credentials, empties and
 * disables the list until it is refilled by the reload or autodiscover buttons. OK writes the
 * ticked ids and the fields back to Class and persists them through TfUtils; Cancel and Escape
 * close without saving.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Exchange.WebServices.Data;
using log4net;

namespace EWSConnector
{
    public class TfOptionsDlg : Form
    {
        /// <summary>
        /// Settings context passed unchanged to TfUtils.LoadValues and TfUtils.SaveValues.
        /// </summary>
        private string _context;
        private IContainer components;
        private Label contactFolderlabel;
        private Button buttonCancel;
        private Button buttonOk;
        private CheckedListBox contactFolderList;
        private GroupBox groupBoxLoginData;
        private Label labelPassword;
        private Label labelUsername;
        private TextBox textBoxPassword;
        private TextBox textBoxUsername;
        private TextBox textBoxAddress;
        private Label labelAddress;
        private CheckBox checkBoxUseWindowsCredentials;
        private Button buttonAutoDiscover;
        private GroupBox groupBoxKontakte;
        private Button buttonReloadList;
        /// <summary>
        /// Saved folder ids. Only LoadValues fills this, and FillContactFolderList uses it to
        /// decide which list items start ticked.
        /// </summary>
        private StringCollection activeFolders = new StringCollection();

        public TfOptionsDlg(string context)
        {
            // Must run first, because the control fields are null until InitializeComponent
            // creates them. The localized strings below then replace the designer placeholder
            // texts.
            InitializeComponent();
            _context = context;

            // set all texts
            Text = Language.GetString("Options_Title");
            groupBoxLoginData.Text = Language.GetString("Options_GroupBoxLoginData");
            checkBoxUseWindowsCredentials.Text = Language.GetString("Options_CheckboxUseWindowsCredentials");
            labelUsername.Text = Language.GetString("Options_Username");
            labelPassword.Text = Language.GetString("Options_Password");
            labelAddress.Text = Language.GetString("Options_LabelAddress");
            // The " ..." suffix marks that this button opens a further dialog.
            buttonAutoDiscover.Text = Language.GetString("Options_ButtonAutoDiscover") + " ...";
            groupBoxKontakte.Text = Language.GetString("Options_GroupBoxKontakte");
            contactFolderlabel.Text = Language.GetString("Options_ContactFolderLabel");
            buttonReloadList.Text = Language.GetString("Options_ButtonReloadList");
            buttonOk.Text = Language.GetString("Common_ButtonOK");
            buttonCancel.Text = Language.GetString("Common_ButtonCancel");
        }
        
        private void SaveValues()
        {
            // Builds a comma-separated list of ticked entry ids, e.g. ticked items "A" and "B"
            // give "A,B". If nothing is ticked it stays empty, and items that are not TfFolderInfo
            // are skipped.
            string l_folders = "";

            for (int i = 0; i < contactFolderList.Items.Count; i++)
            {
                TfFolderInfo fi = contactFolderList.Items[i] as TfFolderInfo;
                if (fi != null)
                {
                    if (contactFolderList.GetItemCheckState(i) == CheckState.Checked)
                    {
                        if (l_folders != String.Empty)
                        {
                            l_folders += ",";
                        }
                        l_folders += fi.m_EntryID;
                    }
                }
            }

            // Folders are stored first, then the text fields are copied into Class, and only then
            // does TfUtils persist the whole set for _context.
            Class.folders = l_folders;
            UpdateFields(true);
            TfUtils.SaveValues(_context);
            
        }

        private void LoadValues()
        {
            TfUtils.LoadValues(_context, ref activeFolders);
            // Class to controls. Setting the checkbox last may raise CheckedChanged, which copies
            // the fields back into Class; they already hold Class's values by then, so nothing is
            // lost.
            UpdateFields(false);
        }

        //////////////////////////////////////////////////////////////////////////////////////
        // Fill the listview containing all contact folders
        //////////////////////////////////////////////////////////////////////////////////////
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private void FillContactFolderList()
        {
            log.Debug("");
            // Re-enables the list before connecting, so a failed connection leaves it empty but
            // enabled.
            contactFolderList.Enabled = true;
            contactFolderlabel.Enabled = true;

            // clear contactFolderList and add all contacts folders of the mailbox
            contactFolderList.Items.Clear();

            object l_ewsHandler = new EWSHandler();
            // A fresh handler is built on every fill, so each reload reconnects.
            if (!((EWSHandler)l_ewsHandler).Connected)
            {
                log.Error("Not connected to EWS");
                return;
            }

            List<Tuple<string, Folder>> folders = EWSHandler.GetAllContactsFolders( ((EWSHandler)l_ewsHandler).service);
            // A null result leaves the list empty without an error.
            if (null != folders)
            {
                foreach (Tuple<String, Folder> currentTuple in folders)
                {
                    string prefix = currentTuple.Item1;
                    Folder folder = currentTuple.Item2;
                    string entryId = folder.Id.ToString();

                    TfFolderInfo fi = new TfFolderInfo();
                    // The text shown in the list gets the prefix in brackets when there is one,
                    // e.g. "Kontakte" with prefix "Team" becomes "Kontakte [Team]".
                    fi.m_Name = folder.DisplayName + (( String.IsNullOrEmpty(prefix)) ? String.Empty : " [" + prefix + "]");
                    fi.m_EntryID = entryId;

                    //add displayName/EntryID combination to contactFolderList listview
                    int itemIndex = contactFolderList.Items.Add(fi);

                    // if folder is listed in the saved settings, preselect it here
                    if (activeFolders.IndexOf(entryId) != -1)
                    {
                        // Ticks come only from activeFolders, so ticks changed since the dialog
                        // loaded are not kept across a reload.
                        contactFolderList.SetItemCheckState(itemIndex, CheckState.Checked);
                    }
                }
            }
        }

        private void InvalidateContactFolderList()
        {
            // Disabling the list as well as clearing it means a save before refilling stores an
            // empty folder string.
            contactFolderList.Items.Clear();
            contactFolderList.Enabled = false;
            contactFolderlabel.Enabled = false;
        }

        /// <summary>
        /// true copies controls into Class, and false copies Class into the controls. Both
        /// directions cover username, password, URL and the Windows-credentials flag.
        /// </summary>
        private void UpdateFields(bool fromFieldToModel)
        {
            if (fromFieldToModel)
            {
                Class.username = textBoxUsername.Text;
                Class.password = textBoxPassword.Text;
                Class.url = textBoxAddress.Text;
                Class.useWindowsCredentials = checkBoxUseWindowsCredentials.Checked;
            }
            else
            {
                textBoxUsername.Text = Class.username;
                textBoxPassword.Text = Class.password;
                textBoxAddress.Text = Class.url;
                checkBoxUseWindowsCredentials.Checked = Class.useWindowsCredentials;
            }
        }

        /// <summary>
        /// List item: CheckedListBox shows ToString (m_Name), while SaveValues stores m_EntryID.
        /// </summary>
        private sealed class TfFolderInfo
        {
            public string m_Name;
            public string m_EntryID;
            public override string ToString()
            {
                return m_Name;
            }
        };

        /// /////////////////////////////////////////////////////////////////////////////////
        // EVENT HANDLERS
        ////////////////////////////////////////////////////////////////////////////////////
        private void buttonOk_Click(object sender, EventArgs e)
        {
            SaveValues();
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

       
        private void TfOptionsDlg_Load(object sender, EventArgs e)
        {
            // Values must load before filling, or activeFolders would be empty and no folder would
            // be pre-ticked.
            LoadValues();
            FillContactFolderList();
        }

        private void contactFolderList_KeyDown(object sender, KeyEventArgs e)
        {
            // Only handled while the folder list has focus; it closes without saving, like Cancel.
            if (e.KeyData == Keys.Escape)
            {
                Close();
            }
        }

        private void checkBoxUseWindowsCredentials_CheckedChanged(object sender, EventArgs e)
        {
            InvalidateContactFolderList();
            if (((CheckBox)sender).Checked)
            {
                labelUsername.Enabled = false;
                textBoxUsername.Enabled = false;
                labelPassword.Enabled = false;
                textBoxPassword.Enabled = false;
            }
            else
            {
                labelUsername.Enabled = true;
                textBoxUsername.Enabled = true;
                labelPassword.Enabled = true;
                textBoxPassword.Enabled = true;
            }
            // Copies all fields to Class, not just the checkbox.
            UpdateFields(true);
        }

        private void buttonAutoDiscover_Click(object sender, EventArgs e)
        {
            // clear address field and request email adress for autodiscover
            textBoxAddress.Text = string.Empty;

            // Prefills the prompt with the last address used for autodiscover.
            RequestEmailForm emailForm = new RequestEmailForm();
            emailForm.EmailAddress = Class.emailAddress;

            if (emailForm.ShowDialog() == DialogResult.OK)
            {
                if (!string.IsNullOrEmpty(emailForm.EmailAddress))
                {
                    // start autodiscover and write result into address field, update contact folder list afterwards
                    InvalidateContactFolderList();

                    Class.emailAddress = emailForm.EmailAddress;
                    // The autodiscover call blocks the UI thread, so the wait cursor is shown
                    // around it.
                    Cursor.Current = Cursors.WaitCursor;
                    string ewsAddress = EWSHandler.AutoDiscoverAddress(emailForm.EmailAddress);
                    Cursor.Current = Cursors.Default;

                    // On failure the address field stays empty, as it was cleared above, and the
                    // list stays disabled.
                    if (string.IsNullOrEmpty(ewsAddress))
                    {
                        MessageBox.Show(Language.GetString("Autodiscover_WarningNoAddressFound"), Language.GetString("Autodiscover_WarningNoAddressFoundTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        textBoxAddress.Text = ewsAddress;
                        // Class.url receives the discovered address before FillContactFolderList
                        // creates its handler.
                        UpdateFields(true);
                        FillContactFolderList();
                    }
                }
            }
        }

        private void buttonReloadList_Click(object sender, EventArgs e)
        {
            FillContactFolderList();
        }

        /// <summary>
        /// The credentials are changed -> the list must be reloaded
        /// </summary>
        private void textBoxUsername_TextChanged(object sender, EventArgs e)
        {
            // These handlers also fire when LoadValues sets the text; the fill in Load runs
            // afterwards, so the list still ends up populated.
            InvalidateContactFolderList();
        }

        /// <summary>
        /// The credentials are changed -> the list must be reloaded
        /// </summary>
        private void textBoxPassword_TextChanged(object sender, EventArgs e)
        {
            InvalidateContactFolderList();
        }

        /// <summary>
        /// The address is changed -> the list must be reloaded
        /// </summary>
        private void textBoxAddress_TextChanged(object sender, EventArgs e)
        {
            InvalidateContactFolderList();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// contactFolderList is added to the form rather than to groupBoxKontakte. It sits over
        /// that box and, being added earlier, lies in front of it in z-order.
        /// </summary>
        private void InitializeComponent()
        {
            this.contactFolderlabel = new Label();
            this.buttonCancel = new Button();
            this.buttonOk = new Button();
            this.contactFolderList = new CheckedListBox();
            this.groupBoxLoginData = new GroupBox();
            this.buttonAutoDiscover = new Button();
            this.checkBoxUseWindowsCredentials = new CheckBox();
            this.textBoxAddress = new TextBox();
            this.labelAddress = new Label();
            this.textBoxPassword = new TextBox();
            this.textBoxUsername = new TextBox();
            this.labelPassword = new Label();
            this.labelUsername = new Label();
            this.groupBoxKontakte = new GroupBox();
            this.buttonReloadList = new Button();
            this.groupBoxLoginData.SuspendLayout();
            this.groupBoxKontakte.SuspendLayout();
            this.SuspendLayout();
            // 
            // contactFolderlabel
            // 
            this.contactFolderlabel.AutoSize = true;
            this.contactFolderlabel.Location = new Point(12, 34);
            this.contactFolderlabel.Name = "contactFolderlabel";
            this.contactFolderlabel.Size = new Size(39, 13);
            this.contactFolderlabel.TabIndex = 5;
            this.contactFolderlabel.Text = "_Label";
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new Point(240, 495);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "_Abbrechen";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new Point(150, 495);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 6;
            this.buttonOk.Text = "_OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            // 
            // contactFolderList
            // 
            this.contactFolderList.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.contactFolderList.CheckOnClick = true;
            this.contactFolderList.FormattingEnabled = true;
            this.contactFolderList.Location = new Point(35, 279);
            this.contactFolderList.Name = "contactFolderList";
            this.contactFolderList.Size = new Size(396, 154);
            this.contactFolderList.TabIndex = 4;
            this.contactFolderList.KeyDown += new KeyEventHandler(this.contactFolderList_KeyDown);
            // 
            // groupBoxLoginData
            // 
            this.groupBoxLoginData.Controls.Add(this.buttonAutoDiscover);
            this.groupBoxLoginData.Controls.Add(this.checkBoxUseWindowsCredentials);
            this.groupBoxLoginData.Controls.Add(this.textBoxAddress);
            this.groupBoxLoginData.Controls.Add(this.labelAddress);
            this.groupBoxLoginData.Controls.Add(this.textBoxPassword);
            this.groupBoxLoginData.Controls.Add(this.textBoxUsername);
            this.groupBoxLoginData.Controls.Add(this.labelPassword);
            this.groupBoxLoginData.Controls.Add(this.labelUsername);
            this.groupBoxLoginData.Location = new Point(20, 12);
            this.groupBoxLoginData.Name = "groupBoxLoginData";
            this.groupBoxLoginData.Size = new Size(429, 199);
            this.groupBoxLoginData.TabIndex = 8;
            this.groupBoxLoginData.TabStop = false;
            this.groupBoxLoginData.Text = "_Zugangsdaten";
            // 
            // buttonAutoDiscover
            // 
            this.buttonAutoDiscover.Location = new Point(174, 159);
            this.buttonAutoDiscover.Name = "buttonAutoDiscover";
            this.buttonAutoDiscover.Size = new Size(237, 23);
            this.buttonAutoDiscover.TabIndex = 9;
            this.buttonAutoDiscover.Text = "_Adresse automatisch ermitteln ...";
            this.buttonAutoDiscover.UseVisualStyleBackColor = true;
            this.buttonAutoDiscover.Click += new EventHandler(this.buttonAutoDiscover_Click);
            // 
            // checkBoxUseWindowsCredentials
            // 
            this.checkBoxUseWindowsCredentials.AutoSize = true;
            this.checkBoxUseWindowsCredentials.Location = new Point(15, 30);
            this.checkBoxUseWindowsCredentials.Name = "checkBoxUseWindowsCredentials";
            this.checkBoxUseWindowsCredentials.Size = new Size(319, 17);
            this.checkBoxUseWindowsCredentials.TabIndex = 8;
            this.checkBoxUseWindowsCredentials.Text = "_Anmeldedaten des aktuellen Windows-Benutzers verwenden";
            this.checkBoxUseWindowsCredentials.UseVisualStyleBackColor = true;
            this.checkBoxUseWindowsCredentials.CheckedChanged += new EventHandler(this.checkBoxUseWindowsCredentials_CheckedChanged);
            // 
            // textBoxAddress
            // 
            this.textBoxAddress.Location = new Point(118, 133);
            this.textBoxAddress.Name = "textBoxAddress";
            this.textBoxAddress.Size = new Size(293, 20);
            this.textBoxAddress.TabIndex = 6;
            this.textBoxAddress.TextChanged += new EventHandler(this.textBoxAddress_TextChanged);
            // 
            // labelAddress
            // 
            this.labelAddress.AutoSize = true;
            this.labelAddress.Location = new Point(12, 136);
            this.labelAddress.Name = "labelAddress";
            this.labelAddress.Size = new Size(73, 13);
            this.labelAddress.TabIndex = 5;
            this.labelAddress.Text = "EWS-Adresse";
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Location = new Point(118, 85);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new Size(293, 20);
            this.textBoxPassword.TabIndex = 3;
            this.textBoxPassword.UseSystemPasswordChar = true;
            this.textBoxPassword.TextChanged += new EventHandler(this.textBoxPassword_TextChanged);
            // 
            // textBoxUsername
            // 
            this.textBoxUsername.Location = new Point(118, 58);
            this.textBoxUsername.Name = "textBoxUsername";
            this.textBoxUsername.Size = new Size(293, 20);
            this.textBoxUsername.TabIndex = 2;
            this.textBoxUsername.TextChanged += new EventHandler(this.textBoxUsername_TextChanged);
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new Point(12, 88);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new Size(50, 13);
            this.labelPassword.TabIndex = 1;
            this.labelPassword.Text = "Passwort";
            // 
            // labelUsername
            // 
            this.labelUsername.AutoSize = true;
            this.labelUsername.Location = new Point(12, 61);
            this.labelUsername.Name = "labelUsername";
            this.labelUsername.Size = new Size(75, 13);
            this.labelUsername.TabIndex = 0;
            this.labelUsername.Text = "Benutzername";
            // 
            // groupBoxKontakte
            // 
            this.groupBoxKontakte.Controls.Add(this.buttonReloadList);
            this.groupBoxKontakte.Controls.Add(this.contactFolderlabel);
            this.groupBoxKontakte.Location = new Point(20, 222);
            this.groupBoxKontakte.Name = "groupBoxKontakte";
            this.groupBoxKontakte.Size = new Size(429, 260);
            this.groupBoxKontakte.TabIndex = 9;
            this.groupBoxKontakte.TabStop = false;
            this.groupBoxKontakte.Text = "_Kontakte";
            // 
            // buttonReloadList
            // 
            this.buttonReloadList.Location = new Point(241, 217);
            this.buttonReloadList.Name = "buttonReloadList";
            this.buttonReloadList.Size = new Size(170, 23);
            this.buttonReloadList.TabIndex = 10;
            this.buttonReloadList.Text = "_Liste aktualisieren";
            this.buttonReloadList.UseVisualStyleBackColor = true;
            this.buttonReloadList.Click += new EventHandler(this.buttonReloadList_Click);
            // 
            // TfOptionsDlg
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(467, 534);
            this.Controls.Add(this.groupBoxLoginData);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.contactFolderList);
            this.Controls.Add(this.groupBoxKontakte);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TfOptionsDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "_Einstellungen";
            this.Load += new EventHandler(this.TfOptionsDlg_Load);
            this.groupBoxLoginData.ResumeLayout(false);
            this.groupBoxLoginData.PerformLayout();
            this.groupBoxKontakte.ResumeLayout(false);
            this.groupBoxKontakte.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
