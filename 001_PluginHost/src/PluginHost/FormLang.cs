/*
 * Language dialog: lists the cultures the program ships texts for and, on OK, makes the chosen one
 * the culture of Language.Strings and of the current thread's UI.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using ValdaRio.Forms;

namespace PluginHost
{
    internal sealed class FormLang : FormBase
    {
        /// <summary>
        /// Only the neutral Strings.resx ships, so the default texts are the only choice.
        /// </summary>
        private static readonly CultureInfo[] cultures = { CultureInfo.InvariantCulture };

        private ComboBox languageComboBox;
        private Button okButton;

        public FormLang()
        {
            languageComboBox = new ComboBox();
            languageComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            languageComboBox.Location = new System.Drawing.Point(12, 12);
            languageComboBox.Width = 180;
            languageComboBox.Items.Add("默认（中文）");
            languageComboBox.SelectedIndex = 0;

            okButton = new Button();
            okButton.Text = "确定";
            okButton.Location = new System.Drawing.Point(198, 11);
            okButton.DialogResult = DialogResult.OK;
            okButton.Click += OkButton_Click;

            Text = "语言";
            ClientSize = new System.Drawing.Size(285, 46);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = okButton;
            Controls.Add(languageComboBox);
            Controls.Add(okButton);
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            CultureInfo culture = cultures[languageComboBox.SelectedIndex];
            Language.Strings.Culture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }
}
