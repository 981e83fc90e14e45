/*
 * Builds the whole form in code: a number-format combo box, then one row per entry of Keys, each a
 * label plus a text box prefilled from Class after TfUtils.LoadValues. AddRow places each row and
 * moves down a shared y offset. On OK, the combo text and every box are written as strings under
 * the current user's registry key, and TfUtils.LoadValues runs again so Class holds the saved
 * values. Cancel writes nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace OdbcEventConnector
{
    /// <summary>
    /// Settings dialog: the data source, the number format and one SQL statement per call event,
    /// saved under TfDefines.APP_REGISTRY_PATH where TfUtils.LoadValues reads them.
    /// </summary>
    public class TfOptionsDlg : Form
    {
        /// <summary>
        /// The position in Keys links a registry value name to textBoxes[i] and values[i]. Index 0,
        /// the data source, is the only single-line box.
        /// </summary>
        private static readonly String[] Keys = { TfDefines.REGISTRY_KEY_DATA_SOURCE, TfDefines.REGISTRY_KEY_INCOMING_CALL,
            TfDefines.REGISTRY_KEY_OUTGOING_CALL, TfDefines.REGISTRY_KEY_ESTABLISHED_CALL, TfDefines.REGISTRY_KEY_CLEARED_CALL,
            TfDefines.REGISTRY_KEY_CANCELLED_RINGING };
        private TextBox[] textBoxes = new TextBox[Keys.Length];
        private ComboBox comboBoxNumberFormat = new ComboBox();

        public TfOptionsDlg()
        {
            TfUtils.LoadValues();
            // Must stay in the same order as Keys, or a value would be shown and saved under
            // another key's name.
            String[] values = { Class.DataSource, Class.IncomingCall, Class.OutgoingCall, Class.EstablishedCall, Class.ClearedCall, Class.CancelledRinging };

            Text = Language.GetString("Options_Title");
            ClientSize = new Size(600, 460);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;

            int y = 12;
            AddRow(TfDefines.REGISTRY_KEY_NUMBER_FORMAT, comboBoxNumberFormat, ref y, 24);
            comboBoxNumberFormat.Items.AddRange(new object[] { TfDefines.REGISTRY_KEY_NUMBER_FORMAT_PLUS, TfDefines.REGISTRY_KEY_NUMBER_FORMAT_E123,
                TfDefines.REGISTRY_KEY_NUMBER_FORMAT_PLUS_ZERO, TfDefines.REGISTRY_KEY_NUMBER_FORMAT_ZERO, TfDefines.REGISTRY_KEY_NUMBER_FORMAT_ZERO_ZERO,
                TfDefines.REGISTRY_KEY_NUMBER_FORMAT_PLUS_ZERO_BRACKET });
            // A missing or empty stored format shows the default. The combo box keeps its editable
            // default style, so the user may also type free text, and OK saves whatever text it
            // holds.
            comboBoxNumberFormat.Text = String.IsNullOrEmpty(Class._numberFormat) ? TfDefines.REGISTRY_KEY_NUMBER_FORMAT_DEFAULT : Class._numberFormat;
            for (int i = 0; i < Keys.Length; i++)
            {
                // The data source is one line; each statement gets a box of several lines.
                textBoxes[i] = new TextBox { Multiline = i > 0, ScrollBars = ScrollBars.Vertical, Text = values[i] };
                AddRow(Keys[i], textBoxes[i], ref y, i > 0 ? 56 : 24);
            }
            Controls.Add(new Label { Text = Language.GetString("Options_Placeholders"), Location = new Point(12, y), AutoSize = true });

            // Clicking sets the form's DialogResult, which ends a modal ShowDialog; the Click
            // handler added below does the saving.
            Button buttonOk = new Button { Name = "buttonOk", Text = Language.GetString("Common_ButtonOK"), DialogResult = DialogResult.OK, Location = new Point(424, 424) };
            Button buttonCancel = new Button { Text = Language.GetString("Common_ButtonCancel"), DialogResult = DialogResult.Cancel, Location = new Point(512, 424) };
            buttonOk.Click += new EventHandler(buttonOk_Click);
            Controls.Add(buttonOk);
            Controls.Add(buttonCancel);
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
        }

        /// <summary>
        /// Each row takes its height plus an 8-pixel gap. From y = 12, the combo row (24) gives 44,
        /// the data source row (24) gives 76, and the five statement rows (56 each) give 396, where
        /// the placeholder label goes, just above the buttons at 424.
        /// </summary>
        private void AddRow(String key, Control control, ref int y, int height)
        {
            // The caption is looked up as "Options_" plus the key, so every key needs a matching
            // language entry.
            Controls.Add(new Label { Text = Language.GetString("Options_" + key), Location = new Point(12, y + 3), Size = new Size(160, 20) });
            control.Name = key;
            control.Location = new Point(176, y);
            control.Size = new Size(412, height);
            Controls.Add(control);
            y += height + 8;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // CreateSubKey opens the path under the current user or creates it if it is missing;
            // the using block disposes the handle after the writes.
            using (RegistryKey registryKeyAppRoot = Registry.CurrentUser.CreateSubKey(TfDefines.APP_REGISTRY_PATH))
            {
                registryKeyAppRoot.SetValue(TfDefines.REGISTRY_KEY_NUMBER_FORMAT, comboBoxNumberFormat.Text);
                for (int i = 0; i < Keys.Length; i++)
                {
                    registryKeyAppRoot.SetValue(Keys[i], textBoxes[i].Text);
                }
            }
            // Reads the values back so Class matches what was just written.
            TfUtils.LoadValues();
        }
    }
}
