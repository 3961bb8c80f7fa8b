/*
 * Collects a bug report about one plugin, checks that the title, contact number and module are
 * filled, and posts the report as UTF-8 JSON over HTTP. The plugin and client come in through the
 * constructor. The Load handler then copies the plugin id and pre-fills the details, so submitting
 * relies on Load having run first. On success the dialog closes; on failure the error is logged
 * and the dialog stays open.
 */
using System;
using System.Windows.Forms;
using ValdaRio.Framework;

namespace PluginHost
{
    internal sealed partial class SubmitForm : ValdaRio.Forms.FormBase
    {
        private ValdaRio.Framework.SDK.Plugin plugin;
        private ValdaRio.Framework.QQClient client;
        /// <summary>
        /// Stays 0 unless Load ran with a non-null plugin; it is sent as the first payload field.
        /// </summary>
        private int pluginId;


        public SubmitForm()
        {
            InitializeComponent();
        }

        public SubmitForm(ValdaRio.Framework.SDK.Plugin plugin, ValdaRio.Framework.QQClient client)
            : this()
        {
            this.plugin = plugin;
            this.client = client;
        }

        private void SubmitButton_Click(object sender, EventArgs e)
        {
            // Fields are checked in the order title, number, module. Only the first empty one is
            // reported, and each check returns before any network work.
            if (string.IsNullOrWhiteSpace(titleTextBox.Text))
            {
                MessageBox.Show(StringTable.Get(4358));
                return;
            }
            if (string.IsNullOrWhiteSpace(qqNumberTextBox.Text))
            {
                MessageBox.Show(StringTable.Get(4369));
                return;
            }
            if (string.IsNullOrWhiteSpace(moduleTextBox.Text))
            {
                MessageBox.Show(StringTable.Get(4380));
                return;
            }
            try
            {
                // All four fields are trimmed. The reporter's own QQ from client goes alongside
                // the typed contact number.
                NotifyPayload<int, uint, String, String, String, String> payload = new NotifyPayload<int, uint, String, String, String, String>(pluginId, client.User.QQ, titleTextBox.Text.Trim(), moduleTextBox.Text.Trim(), qqNumberTextBox.Text.Trim(), detailTextBox.Text.Trim());
                var json = ValdaRio.Framework.Utils.JSON.Serialize(payload);
                // The using block disposes the web client even when UploadData throws, before the
                // catch runs.
                using (System.Net.WebClient webClient = new ValdaRio.Framework.Utils.HttpWebClient())
                {
                    webClient.Headers.Add(StringTable.Get(4391), StringTable.Get(4416));
                    var response = webClient.UploadData(StringTable.Get(4435), StringTable.Get(4508), System.Text.Encoding.UTF8.GetBytes(json));
                }
                MessageBox.Show(StringTable.Get(4517));
                Close();
            }
            catch (Exception ex)
            {
                // Catches any exception from serializing or uploading. The form stays open so the
                // user can resubmit.
                ValdaRio.Framework.Utils.QQLog.Error(StringTable.Get(4562), ex);
                MessageBox.Show(StringTable.Get(4575));
            }
        }

        private void SubmitForm_Load(object sender, EventArgs e)
        {
            if (plugin != null)
            {
                pluginId = plugin.PluginId;
                // Replaces any existing details text with a template filled with the plugin's name
                // and author.
                detailTextBox.Text = string.Format(StringTable.Get(4584), plugin.PluginName, plugin.Author);
            }
        }
    }
}
