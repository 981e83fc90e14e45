using System;
using System.Drawing;
using System.Windows.Forms;

namespace EWSConnector
{
    /// <summary>
    /// Asks for the e-mail address whose EWS URL the autodiscover button looks up.
    /// </summary>
    public class RequestEmailForm : Form
    {
        private Label labelEmailAddress;
        private TextBox textBoxEmailAddress;
        private Button buttonOk;
        private Button buttonCancel;

        public RequestEmailForm()
        {
            InitializeComponent();

            // set all texts
            Text = Language.GetString("Autodiscover_Title");
            labelEmailAddress.Text = Language.GetString("Autodiscover_LabelEmailAddress");
            buttonOk.Text = Language.GetString("Common_ButtonOK");
            buttonCancel.Text = Language.GetString("Common_ButtonCancel");
        }

        public string EmailAddress
        {
            get { return textBoxEmailAddress.Text; }
            set { textBoxEmailAddress.Text = value; }
        }

        private void InitializeComponent()
        {
            this.labelEmailAddress = new Label();
            this.textBoxEmailAddress = new TextBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // labelEmailAddress
            // 
            this.labelEmailAddress.AutoSize = true;
            this.labelEmailAddress.Location = new Point(12, 15);
            this.labelEmailAddress.Name = "labelEmailAddress";
            this.labelEmailAddress.Text = "_E-Mail-Adresse";
            // 
            // textBoxEmailAddress
            // 
            this.textBoxEmailAddress.Location = new Point(118, 12);
            this.textBoxEmailAddress.Name = "textBoxEmailAddress";
            this.textBoxEmailAddress.Size = new Size(250, 20);
            this.textBoxEmailAddress.TabIndex = 0;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(212, 45);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "_OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(293, 45);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "_Abbrechen";
            // 
            // RequestEmailForm
            // 
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(380, 80);
            this.Controls.Add(this.labelEmailAddress);
            this.Controls.Add(this.textBoxEmailAddress);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RequestEmailForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
