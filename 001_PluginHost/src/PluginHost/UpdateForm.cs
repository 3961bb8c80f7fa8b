/*
 * Downloads a new version of a plugin into a temporary file while showing progress, then renames
 * it to the plugin's file name and, if that name ends in ".zip", unpacks it over the application
 * folder. Load sets the captions and runs Install on a background task. Install starts an
 * asynchronous WebClient download. The download's progress and completion events are brought back
 * to the UI thread before they touch controls. Completion sets DialogResult to OK and closes the
 * form, and closing the form cancels the download held in the shared webClient field.
 */
using Ionic.Zip;
using ValdaRio.Framework.SDK;
using ValdaRio.Framework.Utils;
using ValdaRio.Forms;
using ValdaRio.Framework;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
namespace PluginHost
{
	internal sealed class UpdateForm : FormBase
	{
		private Plugin plugin;
		private Version version;
		private string TmpPath;
		private string TmpFile;
		private IContainer components;
		private ProgressBar proInstall;
		private StatusStrip statusStrip1;
		private ToolStripStatusLabel lblProgress;
		private Button btnCancel;
		private WebClient webClient;
		public UpdateForm(Plugin plugin, Version version)
		{
			this.TmpPath = Util.MapPath("\\Temp1\\", true);
			// The name comes from the current tick count, so each form downloads into its own file
			// in the Temp1 folder.
			this.TmpFile = DateTime.Now.Ticks.ToString() + ".ipm";
			this.plugin = plugin;
			this.version = version;
			this.InitializeComponent();
		}
		private void FormInstallPlugin_Load(object sender, EventArgs e)
		{
			this.Text = string.Format("升级 {0}...", this.plugin);
			this.lblProgress.Text = string.Format("升级到 {0}...", this.version);
			// Install only starts the download, so the task ends quickly; all later work happens
			// in the WebClient event handlers.
			Task.Factory.StartNew(new Action(this.Install));
		}
		private void Wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			// Off the UI thread, the handler re-posts itself with BeginInvoke and returns; the
			// re-posted call runs on the UI thread, sees InvokeRequired false and updates the bar.
			if (base.InvokeRequired && base.IsHandleCreated)
			{
				base.BeginInvoke(new MethodInvoker(delegate
				{
					this.Wc_DownloadProgressChanged(sender, e);
				}));
				return;
			}
			// ProgressPercentage runs from 0 to 100, which matches the bar's default range.
			this.proInstall.Value = e.ProgressPercentage;
		}
		private void Wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			if (base.InvokeRequired && base.IsHandleCreated)
			{
				base.BeginInvoke(new MethodInvoker(delegate
				{
					this.Wc_DownloadFileCompleted(sender, e);
				}));
				return;
			}
			((WebClient)sender).Dispose();
			// A cancelled download installs nothing; a failed one is shown and installs nothing.
			if (e.Cancelled)
			{
				return;
			}
			if (e.Error != null)
			{
				MessageBox.Show(e.Error.Message);
				return;
			}
			string downloadedPath = Path.Combine(this.TmpPath, this.TmpFile);
			string pluginPath = Path.Combine(this.TmpPath, this.plugin.FileName);
			// File.Move throws when the target already exists, so an older copy is deleted first.
			if (File.Exists(pluginPath))
			{
				File.Delete(pluginPath);
			}
			File.Move(downloadedPath, pluginPath);
			// The ".zip" check is case-sensitive, so ".ZIP" is not unpacked; any other file stays
			// in Temp1 under the plugin's file name.
			if (pluginPath.EndsWith(".zip", StringComparison.CurrentCulture))
			{
				ReadOptions readOptions = new ReadOptions();
				readOptions.Encoding = Encoding.Default;
				using (ZipFile zipFile = ZipFile.Read(pluginPath, readOptions))
				{
					// Extracted files replace existing ones in the application root without
					// asking.
					zipFile.ExtractAll(Util.MapPath("\\", true), ExtractExistingFileAction.OverwriteSilently);
				}
			}
			base.DialogResult = DialogResult.OK;
			base.Close();
		}
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Closing the window, as the cancel button does, cancels a download still running.
			this.webClient?.CancelAsync();
			base.OnFormClosed(e);
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.proInstall = new ProgressBar();
			this.statusStrip1 = new StatusStrip();
			this.lblProgress = new ToolStripStatusLabel();
			this.btnCancel = new Button();
			this.statusStrip1.SuspendLayout();
			base.SuspendLayout();
			this.proInstall.Location = new Point(15, 12);
			this.proInstall.Name = "proInstall";
			this.proInstall.Size = new Size(321, 23);
			this.proInstall.TabIndex = 0;
			ToolStripItemCollection items = this.statusStrip1.Items;
			ToolStripItem[] value = new ToolStripItem[]
			{
				this.lblProgress
			};
			items.AddRange(value);
			this.statusStrip1.Location = new Point(0, 107);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new Size(354, 22);
			this.statusStrip1.TabIndex = 3;
			this.statusStrip1.Text = "statusStrip1";
			this.lblProgress.Name = "lblProgress";
			this.lblProgress.Size = new Size(335, 17);
			this.lblProgress.Text = "lblProgress";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(261, 71);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "取消更新(&C)";
			this.btnCancel.UseVisualStyleBackColor = true;
			base.AutoScaleDimensions = new SizeF(8f, 17f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(354, 129);
			base.Controls.Add(this.btnCancel);
			base.Controls.Add(this.statusStrip1);
			base.Controls.Add(this.proInstall);
			base.FormBorderStyle = FormBorderStyle.FixedSingle;
			base.MaximizeBox = false;
			base.Name = "FormInstallPlugin";
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "FormInstallPlugin";
			base.Load += new EventHandler(this.FormInstallPlugin_Load);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
		private void Install()
		{
			try
			{
				string address = PluginConfig.Load().ServiceUrl(string.Format("http://plugins.example/plugin/DownloadVersion.aspx?pluginid={0}", this.plugin.PluginId));
				// The client is kept in a field so that OnFormClosed can cancel it.
				this.webClient = new WebClient();
				this.webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(this.Wc_DownloadFileCompleted);
				this.webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(this.Wc_DownloadProgressChanged);
				this.webClient.DownloadFileAsync(new Uri(address), Path.Combine(this.TmpPath, this.TmpFile), this);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
	}
}
