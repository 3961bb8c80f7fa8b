using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using ValdaRio.Forms;
using ValdaRio.Framework;
using ValdaRio.Framework.SDK;
using ValdaRio.Framework.Utils;

namespace PluginHost
{
    internal sealed partial class MainForm : FormBase
    {
        #region event handler

        private void SaveEncryptedFile(object sender, EventArgs e)
        {
            if (pluginList.SelectedItems.Count > 0)
            {
                Plugin plugin = pluginList.SelectedItems[0].Tag as Plugin;
                if (plugin is DLLPlugin)
                {
                    MessageBox.Show(Language.Strings.MessageBox_文件已损坏);
                    return;
                }
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = Language.Strings.MessageBox_Plugin_QPlus_Filter;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    byte[] data = File.ReadAllBytes(Util.MapFile(string.Concat(Language.Strings.MessageBox_Plugin_Real, plugin.FileName)));
                    byte[] ret = Aes.Create().CreateEncryptor(new byte[16], new byte[16]).TransformFinalBlock(data, 0, data.Length);
                    File.WriteAllBytes(dialog.FileName, ret);
                    MessageBox.Show(Language.Strings.MessageBox_SaveComplete);
                }
            }
        }

        private void ToggleLogging(object sender, EventArgs e)
        {
            if (debugEnabled)
            {
                Log(Language.Strings.Group_SaveAt, new object[0]);
                debugEnabled = false;
                return;
            }
            debugEnabled = true;
            Log(logBuffer.ToString(), new object[0]);
            logBuffer.Clear();
            Log(Language.Strings.MessageBox_消息记录已清空, new object[0]);
        }

        private void OpenFolder(object sender, EventArgs e)
        {
            string path = Util.MapFile("Help/Plugin.chm");
            Process.Start("hh.exe", string.Concat("mk:@MSITStore:", path));
        }

        private void CleanImages(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            List<string> ret = new List<string>(0);
            List<string> colNull = new List<string>(0);
            for (int i = 0; i < pluginList.Items.Count; i++)
            {
                try
                {
                    Plugin plg = pluginList.Items[i].Tag as Plugin;
                    List<string> files = plg.DeleteImage();
                    if (files != null && files.Count > 0)
                    {
                        ret.AddRange(files);
                        sb.AppendFormat(Language.Strings.MessageBox_ClearFile, plg.PluginName, files.Count);
                    }
                    else
                        colNull.Add(plg.PluginName);
                }
                catch (Exception ex)
                {
                    sb.AppendFormat(Language.Strings.MessageBox_EncounterError, pluginList.Items[i].SubItems[0].Text, ex.Message);
                }
            }

            string src = Util.MapPath(Language.Strings.DefaultPath_图片缓存, true);
            string[] infos = Directory.GetFiles(src);
            int n = infos.Length;

            int n1 = ret.Count;
            string info = Language.Strings.MessageBox_ClearInfo;
            if (
                MessageBox.Show(
                                string.Format(info, n, n1, sb, string.Join("\n", colNull)),
                                Language.Strings.MessageBox_Confirm, MessageBoxButtons.OKCancel) != DialogResult.OK)
                return;

            string p = Util.MapPath(string.Concat(Language.Strings.DefaultPath_已删除图片, DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss")), true);

            int moved = 0;
            foreach (string file in infos)
            {
                string fileName = Path.GetFileName(file);
                if (!ret.Contains(fileName))
                {
                    File.Move(file, Path.Combine(p, fileName));
                    moved++;
                }
            }

            MessageBox.Show(string.Format(Language.Strings.MessageBox_ClearInfo2, moved, p));
        }
        private void CleanAudio(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            List<string> ret = new List<string>(0);
            List<string> col = new List<string>(0);
            for (int i = 0; i < pluginList.Items.Count; i+=1)
            {
                try
                {
                    Plugin plg = pluginList.Items[i].Tag as Plugin;
                    List<string> files = plg.DeleteAudio();
                    if (files != null && files.Count > 0)
                    {
                        ret.AddRange(files);
                        sb.AppendFormat(Language.Strings.MessageBox_ClearFile, plg.PluginName, files.Count);
                    } else
                        col.Add(plg.PluginName);
                }
                catch (Exception ex)
                {
                    sb.AppendFormat(Language.Strings.MessageBox_EncounterError, pluginList.Items[i].SubItems[1].Text,ex.Message);
                }
            }
            string audioDir = Util.MapPath(Language.Strings.DefaultPath_音频缓存, true);
            string[] audioFiles = Directory.GetFiles(audioDir);
            int length = audioFiles.Length;
            int count = ret.Count;
            string format = Language.Strings.MessageBox_ClearInfo;
            if (MessageBox.Show(string.Format(format, length, count, sb, string.Join("\n", col)),
                Language.Strings.MessageBox_Confirm,
                MessageBoxButtons.OKCancel) != DialogResult.OK)
            {
                return;
            }
            string toPath =
                Util.MapPath(
                    string.Concat(Language.Strings.DefaultPath_已删除音频, DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss")),
                    true);
            int moved = 0;
            for (int i = 0; i < audioFiles.Length; i++)
            {
                string file = audioFiles[i];
                string fileName = Path.GetFileName(file);
                if (!ret.Contains(fileName))
                {
                    File.Move(file, Path.Combine(toPath, fileName));
                    moved++;
                }
            }
            MessageBox.Show(string.Format(Language.Strings.MessageBox_ClearInfo2, moved, toPath));
        }

        private void CopySelected(object sender, EventArgs e)
        {
            List<string> list =new List<string>(0);
            for (int i = 0; i < friendList.SelectedItems.Count; i++)
            {
                list.Add(this.friendList.SelectedItems[i].SubItems[1].Text);
            }
            Clipboard.Clear();
            Clipboard.SetText(string.Join("\n", list));
            MessageBox.Show(string.Format(Language.Strings.MessageBox_CopyToClipboard, this.friendList.SelectedItems.Count));
        }
        
        
        private void PickColor(object sender, MouseEventArgs e)
        {
            ColorDialog dialog = new ColorDialog();
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                bubbleTextBox.Text = string.Format("{0},{1},{2}", dialog.Color.B, dialog.Color.G, dialog.Color.R);
            }
        }
        private void ApplyKeywords(object sender, EventArgs e)
        {
            int currentIndex = this.categoryComboBox.SelectedIndex;
            this.categoryComboBox.Items.Clear();
            List<string> list = this.keywordsTextBox.Text.Trim().Split(";".ToCharArray(), StringSplitOptions.None).ToList<string>();
            list.ForEach(AddStatusItem);
            if (currentIndex >= list.Count)
            {
                this.categoryComboBox.SelectedIndex = 0;
                return;
            }
            this.categoryComboBox.SelectedIndex = currentIndex;
        }
        private void ShowAbout(object sender, MouseEventArgs e)
        {
            MessageBox.Show(Language.Strings.MessageBox_NullInfo);
        }
        private void OpenAdminForm(object sender, EventArgs e)
        {
            DialogResult result1 = new ExtCreditsForm(this.client).ShowDialog();
        }
        private void OpenLanguageForm(object sender, EventArgs e)
        {
            DialogResult result1 = new FormLang().ShowDialog();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing&&this.components!=null)
            { 
                this.components.Dispose(); 
            }
            base.Dispose(disposing);
        }
    }
}
