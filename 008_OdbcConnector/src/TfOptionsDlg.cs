/*
 * Builds a small form with one label and text box per value, with texts taken from
 * Language.GetString. When the form loads, it calls TfUtils.LoadValues for the context given to
 * the constructor and copies Class's four values into the boxes. OK copies the boxes back into
 * Class, calls TfUtils.SaveValues for the same context and closes the form. Cancel, or Escape
 * through CancelButton, closes the form without touching Class or storage.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace OdbcConnector
{
    /// <summary>
    /// Settings dialog: edits the data source and the three statements of a context.
    /// </summary>
    public class TfOptionsDlg : Form
    {
        private string _context;
        private IContainer components;
        private Label labelDataSource;
        private Label labelSelectSearch;
        private Label labelSelectReversesearch;
        private Label labelSelectList;
        private TextBox textBoxDataSource;
        private TextBox textBoxSelectSearch;
        private TextBox textBoxSelectReversesearch;
        private TextBox textBoxSelectList;
        private Button buttonOk;
        private Button buttonCancel;

        public TfOptionsDlg(string context)
        {
            InitializeComponent();
            _context = context;

            // set all texts
            Text = Language.GetString("Options_Title");
            labelDataSource.Text = Language.GetString("Options_LabelDataSource");
            labelSelectSearch.Text = Language.GetString("Options_LabelSelectSearch");
            labelSelectReversesearch.Text = Language.GetString("Options_LabelSelectReversesearch");
            labelSelectList.Text = Language.GetString("Options_LabelSelectList");
            // These replace the placeholder captions set in InitializeComponent, so they must run
            // after it.
            buttonOk.Text = Language.GetString("Common_ButtonOK");
            buttonCancel.Text = Language.GetString("Common_ButtonCancel");
        }

        private void LoadValues()
        {
            // Must run before the reads below, which take whatever Class holds once loading for
            // this context is done.
            TfUtils.LoadValues(_context);
            textBoxDataSource.Text = Class.DataSource;
            textBoxSelectSearch.Text = Class.SelectSearch;
            textBoxSelectReversesearch.Text = Class.SelectReversesearch;
            textBoxSelectList.Text = Class.SelectList;
        }

        private void SaveValues()
        {
            Class.DataSource = textBoxDataSource.Text;
            Class.SelectSearch = textBoxSelectSearch.Text;
            Class.SelectReversesearch = textBoxSelectReversesearch.Text;
            Class.SelectList = textBoxSelectList.Text;
            // Class is filled first because SaveValues is given only the context, so the values
            // above are what it has to work with.
            TfUtils.SaveValues(_context);
        }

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
            LoadValues();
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
        /// Lays the four pairs out from top to bottom. top starts at 12, the single-line first box
        /// adds 50 and each multiline box adds 110, so the labels sit at 12, 62, 172 and 282, the
        /// buttons at 392, and the client height is 392 + 35 = 427. Tab order runs label then box
        /// for each pair (0 to 7), then OK (8) and Cancel (9).
        /// </summary>
        private void InitializeComponent()
        {
            this.labelDataSource = new Label();
            this.labelSelectSearch = new Label();
            this.labelSelectReversesearch = new Label();
            this.labelSelectList = new Label();
            this.textBoxDataSource = new TextBox();
            this.textBoxSelectSearch = new TextBox();
            this.textBoxSelectReversesearch = new TextBox();
            this.textBoxSelectList = new TextBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // labels and text boxes, one pair per value
            // 
            Label[] labels = { this.labelDataSource, this.labelSelectSearch, this.labelSelectReversesearch, this.labelSelectList };
            TextBox[] boxes = { this.textBoxDataSource, this.textBoxSelectSearch, this.textBoxSelectReversesearch, this.textBoxSelectList };
            string[] names = { "DataSource", "SelectSearch", "SelectReversesearch", "SelectList" };
            int top = 12;
            for (int i = 0; i < boxes.Length; i++)
            {
                labels[i].AutoSize = true;
                labels[i].Location = new Point(12, top);
                labels[i].Name = "label" + names[i];
                labels[i].TabIndex = 2 * i;
                boxes[i].Location = new Point(12, top + 18);
                boxes[i].Name = "textBox" + names[i];
                boxes[i].TabIndex = 2 * i + 1;
                // the statements may span several lines
                boxes[i].Multiline = i > 0;
                boxes[i].ScrollBars = i > 0 ? ScrollBars.Vertical : ScrollBars.None;
                boxes[i].Size = new Size(440, i > 0 ? 80 : 20);
                top += i > 0 ? 110 : 50;
            }
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new Point(286, top);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 8;
            this.buttonOk.Text = "_OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new Point(377, top);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 9;
            this.buttonCancel.Text = "_Abbrechen";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // TfOptionsDlg
            // 
            this.CancelButton = this.buttonCancel;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(467, top + 35);
            this.Controls.AddRange(labels);
            this.Controls.AddRange(boxes);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TfOptionsDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "_Einstellungen";
            this.Load += new EventHandler(this.TfOptionsDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
