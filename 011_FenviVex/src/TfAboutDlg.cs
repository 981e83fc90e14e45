/*
 * Builds a fixed-size info dialog. Its label shows the config's ProductName, or a default name
 * when the config reports that value missing, followed by the running assembly's version.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace FenviVex
{
    /// <summary>
    /// Shows the add-in's version and the softphone's product name from its config.ini.
    /// </summary>
    public class TfAboutDlg : Form
    {
        private Label labelInfo;
        private Button buttonOk;

        public TfAboutDlg()
        {
            InitializeComponent();
            // InitializeComponent must run first, because labelInfo is null until it creates it.
            string product = new TfConfig().GetValue("ProductName");
            this.labelInfo.Text = (product != "_MissingValue_" ? product : "TeamSIP 2go") + " Outlook-Add-in\nVersion " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void InitializeComponent()
        {
            this.labelInfo = new Label();
            this.buttonOk = new Button();
            this.SuspendLayout();
            // 
            // labelInfo
            // 
            this.labelInfo.Location = new Point(12, 12);
            this.labelInfo.Size = new Size(276, 40);
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(112, 60);
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.Text = "OK";
            // 
            // TfAboutDlg
            // 
            this.AcceptButton = this.buttonOk;
            this.ClientSize = new Size(300, 95);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.Text = "Info";
            this.ResumeLayout(false);
        }
    }
}
