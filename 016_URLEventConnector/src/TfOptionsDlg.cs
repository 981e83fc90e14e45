/*
 * Builds the dialog in code: the constructor reloads the stored values, lays rows out top to
 * bottom with AddRow sharing one y coordinate, and fills each control from Class's static fields.
 * UrlKeys, OnlyExternKeys, textBoxes, checkBoxes and the local urls and onlyExtern arrays are
 * parallel, so index i refers to the same call event in each. OK writes every control back to the
 * registry and reloads, while Cancel writes nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace URLEventConnector
{
    /// <summary>
    /// Settings dialog: the number format, one URL and one "only external" switch per call event
    /// and the minimum duration, saved under TfDefines.APP_REGISTRY_PATH where TfUtils.LoadValues
    /// reads them.
    /// </summary>
    public class TfOptionsDlg : Form
    {
        /// <summary>
        /// Order sets the row order and must match the urls array in the constructor; its length
        /// sizes textBoxes and checkBoxes.
        /// </summary>
        private static readonly string[] UrlKeys = { TfDefines.REGISTRY_KEY_INCOMING, TfDefines.REGISTRY_KEY_OUTGOING,
            TfDefines.REGISTRY_KEY_ESTABLISHED, TfDefines.REGISTRY_KEY_CLEARED, TfDefines.REGISTRY_KEY_MISSED };
        /// <summary>
        /// Entry i is the switch for the event of UrlKeys[i]; it also becomes that check box's
        /// Name.
        /// </summary>
        private static readonly string[] OnlyExternKeys = { TfDefines.REGISTRY_KEY_ONLY_EXTERN_INCOMING, TfDefines.REGISTRY_KEY_ONLY_EXTERN_OUTGOING,
            TfDefines.REGISTRY_KEY_ONLY_EXTERN_ESTABLISHED, TfDefines.REGISTRY_KEY_ONLY_EXTERN_CLEARED, TfDefines.REGISTRY_KEY_ONLY_EXTERN_MISSED };
        private TextBox[] textBoxes = new TextBox[UrlKeys.Length];
        private CheckBox[] checkBoxes = new CheckBox[UrlKeys.Length];
        private ComboBox comboBoxNumberFormat = new ComboBox();
        private TextBox textBoxMinimumDuration = new TextBox();

        public TfOptionsDlg()
        {
            // Refreshes Class's static fields from the registry first, so the dialog shows what is
            // stored now and not older in-memory values.
            TfUtils.LoadValues();
            string[] urls = { Class._urlIncoming, Class._urlOutgoing, Class._urlEstablished, Class._urlCleared, Class._urlMissed };
            bool[] onlyExtern = { Class._onlyExternIncoming, Class._onlyExternOutgoing, Class._onlyExternEstablished, Class._onlyExternCleared, Class._onlyExternMissed };

            Text = Language.GetString("Options_Title");
            ClientSize = new Size(700, 300);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;

            // Top of the next row; AddRow adds 32 per row, so the format row is at 12, the five
            // URL rows at 44 to 172, minimum duration at 204 and the hint label at 236.
            int y = 12;
            AddRow(TfDefines.REGISTRY_KEY_NUMBER_FORMAT, comboBoxNumberFormat, ref y);
            comboBoxNumberFormat.Items.AddRange(new object[] { TfDefines.REGISTRY_KEY_NUMBER_FORMAT_PLUS, TfDefines.REGISTRY_KEY_NUMBER_FORMAT_E123,
                TfDefines.REGISTRY_KEY_NUMBER_FORMAT_PLUS_ZERO, TfDefines.REGISTRY_KEY_NUMBER_FORMAT_ZERO, TfDefines.REGISTRY_KEY_NUMBER_FORMAT_ZERO_ZERO,
                TfDefines.REGISTRY_KEY_NUMBER_FORMAT_PLUS_ZERO_BRACKET });
            // Null or empty falls back to the default; Text is set instead of SelectedItem, so a
            // stored value not in the list is still shown and saved back unchanged.
            comboBoxNumberFormat.Text = string.IsNullOrEmpty(Class._numberFormat) ? TfDefines.REGISTRY_KEY_NUMBER_FORMAT_DEFAULT : Class._numberFormat;
            for (int i = 0; i < UrlKeys.Length; i++)
            {
                textBoxes[i] = new TextBox { Text = urls[i] };
                // Placed at the current y before AddRow advances it, so it sits on its URL row; x
                // 580 is just right of the text box, which spans 196 to 572.
                checkBoxes[i] = new CheckBox { Name = OnlyExternKeys[i], Text = Language.GetString("Options_onlyExtern"), Checked = onlyExtern[i],
                    Location = new Point(580, y), AutoSize = true };
                Controls.Add(checkBoxes[i]);
                AddRow(UrlKeys[i], textBoxes[i], ref y);
            }
            textBoxMinimumDuration.Text = Class._minimumDuration;
            AddRow(TfDefines.REGISTRY_KEY_MINIMUM_DURATION, textBoxMinimumDuration, ref y);
            Controls.Add(new Label { Text = Language.GetString("Options_Placeholders"), Location = new Point(12, y), AutoSize = true });

            Button buttonOk = new Button { Name = "buttonOk", Text = Language.GetString("Common_ButtonOK"), DialogResult = DialogResult.OK, Location = new Point(524, 264) };
            Button buttonCancel = new Button { Text = Language.GetString("Common_ButtonCancel"), DialogResult = DialogResult.Cancel, Location = new Point(612, 264) };
            buttonOk.Click += new EventHandler(buttonOk_Click);
            Controls.Add(buttonOk);
            Controls.Add(buttonCancel);
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
        }

        /// <summary>
        /// Label text comes from the resource "Options_" plus the key, so each key needs a matching
        /// string; the control gets the key as Name, a fixed place and width, and y then moves down
        /// one row.
        /// </summary>
        private void AddRow(string key, Control control, ref int y)
        {
            Controls.Add(new Label { Text = Language.GetString("Options_" + key), Location = new Point(12, y + 3), Size = new Size(180, 20) });
            control.Name = key;
            control.Location = new Point(196, y);
            control.Width = 376;
            Controls.Add(control);
            y += 32;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // CreateSubKey opens the key or creates it if absent, so the first save works; all
            // values are written as strings.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(TfDefines.APP_REGISTRY_PATH))
            {
                key.SetValue(TfDefines.REGISTRY_KEY_NUMBER_FORMAT, comboBoxNumberFormat.Text);
                key.SetValue(TfDefines.REGISTRY_KEY_MINIMUM_DURATION, textBoxMinimumDuration.Text);
                for (int i = 0; i < UrlKeys.Length; i++)
                {
                    key.SetValue(UrlKeys[i], textBoxes[i].Text);
                    // TfUtils.LoadValues turns a filter on only for the exact string "true".
                    key.SetValue(OnlyExternKeys[i], checkBoxes[i].Checked ? "true" : "false");
                }
            }
            // Reloads so Class's static fields hold the values just saved.
            TfUtils.LoadValues();
        }
    }
}
