/*
 * Runs the plugin host's main window. Each row of the plugin list view carries a Plugin object in
 * its Tag, and its fourth column holds a status text. SavePluginList compares that text against a
 * decrypted marker to decide which plugins count as running. TogglePlugin loads a plugin's
 * assembly on first use, installs and starts it or stops and uninstalls it, and then calls
 * SavePluginList, which rebuilds loadedPlugins and writes the enabled file names to the config in
 * row order. Drag and drop also ends in SavePluginList, so the saved order follows the list, and
 * closing stops every loaded plugin before an optional restart, logout and process exit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ValdaRio.Framework;
using ValdaRio.Framework.SDK;
using ValdaRio.Framework.Entities;
using ValdaRio.Framework.Utils;
namespace PluginHost
{
    internal sealed partial class MainForm : ValdaRio.Forms.FormBase
    {
        #region Log
        /// <summary>
        /// 写一条日志，自动换行
        /// </summary>
        /// <param name="format">日志文本格式</param>
        /// <param name="args">日志对象列表</param>
        public void Log(string format, params object[] args)
        {
            // Logging is skipped entirely when the client config turns it off, so nothing reaches
            // the box, the buffer or the file.
            if (!client.Config.ShowLog)
                return;
            if (string.IsNullOrWhiteSpace(format))
                return;
            // Spins the message loop until the window handle exists, because InvokeRequired and
            // BeginInvoke rely on a handle to find the owning thread; an early call waits here
            // instead of going astray.
            while (!IsHandleCreated)
                Application.DoEvents();
            if (this.InvokeRequired)
            {
                // A call from another thread is re-queued onto the UI thread with the same
                // arguments and returns at once, so the caller never waits on the log box.
                this.BeginInvoke(new ThreadStart(() => Log(format, args)));
                return;
            }
            try
            {
                // Keeps the box bounded: past 10240 characters only the last 10240 are kept. For
                // example, 12000 characters shrink to the newest 10240 before the new line is
                // appended, so the box can briefly exceed the limit by one line.
                if (logBox.Text.Length > 10240)
                {
                    string tmp = logBox.Text.Substring(logBox.Text.Length - 10240);
                    logBox.Clear(); logBox.AppendText(tmp);
                }
                // Formatting happens only when arguments are given, so a plain message containing
                // braces passes through untouched; with arguments, the trimmed format string is
                // used.
                if (args != null)
                {
                    if (args.Length > 0)
                    {
                        var ss = string.Format(format.Trim(), args);
                        format = ss;
                    }
                }
                // Each line is the local time from DateTime.Now, a space, the message and a
                // newline.
                string line = string.Format("{0} {1}{2}", DateTime.Now, format, Environment.NewLine);
                // With debugEnabled off, lines go to logBuffer instead of the visible box; the
                // trimming above applies to the box only.
                if (debugEnabled)
                {
                    logBox.AppendText(line);
                }
                else
                {
                    logBuffer.Append(line);
                }
                if (client.Config.SaveLog)
                {
                    // The file write runs on a task with the finished line as its state, so disk
                    // delays do not hold up the UI thread.
                    Task.Factory.StartNew(AppendLogFile, line);
                }
            }
            catch (Exception)
            {
                // On any failure the raw format and arguments are appended to runing.log, so the
                // message still leaves a trace.
                File.AppendAllText(Util.MapFile(@"runing.log"), string.Format("Format:{0}\r\nArgs:{1}\r\n", format, string.Join(",", args)));
            }
        }

        private void OnPluginLog(object sender, EventArgs e)
        {
            // Plugin log events may be raised on any thread, so they are marshalled to the UI
            // thread before logging.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new ThreadStart(() => OnPluginLog(sender, e)));
                return;
            }
            try
            {
                if (sender != null)
                {
                    // The sender itself is the message; its ToString text is logged with no
                    // arguments, so braces in it are never treated as placeholders.
                    Log(sender.ToString());
                }
            }
            catch (Exception ex)
            {
                Log("{0}出错：{1}\r\n{2}", "插件日志", ex.Message, ex.StackTrace);
            }
        }
        #endregion

        /// <summary>
        /// 保存插件状态
        /// </summary>
        private void SavePluginList()
        {
            try
            {
                //1,先创建目标组
                List<ValdaRio.Framework.SDK.Plugin> AILLPlugin = new List<ValdaRio.Framework.SDK.Plugin>();
                // loadedPlugins is cleared and refilled from the rows, so the row status texts
                // alone decide which plugins count as running.
                List<string> plugins = new List<string>();
                loadedPlugins.Clear();
                //2,获取列表显示的值
                for (int i = 0; i < pluginList.Items.Count; i++)
                {
                    ListViewItem item = pluginList.Items[i];
                    ValdaRio.Framework.SDK.Plugin _Plugin = item.Tag as ValdaRio.Framework.SDK.Plugin;
                    // Every row's plugin goes into the full list in display order; this is how
                    // dragging changes the saved order.
                    AILLPlugin.Add(_Plugin);
                    // A row counts as running only when its fourth column equals the same
                    // decrypted text that TogglePlugin writes after a successful start; any other
                    // text, including the stopped text, leaves it out.
                    if (item.SubItems[3].Text == Crypto.Decrypt("O/fdxsNK+EB9wKoOAkTX+C1Vx9LIbJ41Y8UEWDsaaYEkF9V+", DefaultKeys.LicenseKey))
                    {
                        loadedPlugins.Add(_Plugin);
                        plugins.Add(_Plugin.FileName);
                    }
                }
                //3,保存配置
                client.Config.plugins = plugins;
                ((PluginConfig)client.Config).Save();
                //4，保存引用
                client.AllPlugin = AILLPlugin;
                // The client receives the same list instance that this class keeps clearing and
                // refilling, not a copy.
                client.RuningPlugin = loadedPlugins;
            }
            catch (Exception ex)
            {
                Log("保存插件列表出错：{0}\r\n{1}", ex.Message, ex.StackTrace);
            }
        }
        /// <summary>
        /// 启用或停用选中的插件
        /// </summary>
        /// <param name="showWindow">启用后是否显示插件窗口</param>
        private void TogglePlugin(bool showWindow)
        {
            try
            {
                // Only the first selected row is acted on; with no selection nothing happens and
                // nothing is saved.
                if (pluginList.SelectedItems.Count == 0)
                    return;
                ListViewItem item = pluginList.SelectedItems[0];
                ValdaRio.Framework.SDK.Plugin _Plugin = item.Tag as ValdaRio.Framework.SDK.Plugin;
                // When startTime is under 30 days after the account's login time, only plugins
                // whose Author matches SoftOEM.Instance.Author or a second decrypted name
                // (ignoring case) may be toggled. Others get a message and return without saving.
                // Example: a login 10 days before startTime gives 10 < 30, so the check applies.
                if ((startTime - client.User.LoginTime).TotalDays < 30)
                {
                    if (!_Plugin.Author.Equals(SoftOEM.Instance.Author, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!_Plugin.Author.Equals(Crypto.Decrypt("19aFTK56ZE7IbD/ZNO+O0DOG4RCi8JQSAFOeMcJURzNYgRjgLJ4AyIv4UtZ9k16BMF9h5b==", DefaultKeys.LicenseKey), StringComparison.InvariantCultureIgnoreCase))
                        {
                            MessageBox.Show(Crypto.Decrypt("OFSoDeX24DypmuNHaE/O4K0pmB9u2pbgYiBHiCcV/YFnOpOIhdqyCcFKJS2W/bAHdDlIg9oFTP+zPw3S7gEzi/5K0klqC76K", DefaultKeys.LicenseKey));
                            return;
                        }
                    }
                }
                // Membership in loadedPlugins decides the direction: absent means enable, present
                // means disable.
                if (!loadedPlugins.Contains(_Plugin))
                {
                    //标记：该插件当前未运行
                    try
                    {
                        // When PluginType is null, plugins\<FileName>.dll is loaded and a plugin
                        // instance is looked up in that assembly.
                        if (_Plugin.PluginType == null)
                        {
                            //尝试获取插件类对象
                            Assembly assembly = LoadAssemblyFromFile(Util.MapFile(string.Format(@"plugins\{0}.dll", _Plugin.FileName)));
                            if (assembly != null)
                            {
                                ValdaRio.Framework.SDK.Plugin loaded = FindPluginInAssembly(assembly);
                                if (loaded != null)
                                {
                                    // The new instance is bound to the client and to OnPluginLog,
                                    // takes over the file name, and replaces the row's Tag, so
                                    // later toggles reuse it and skip loading; the second column
                                    // then shows the assembly version.
                                    loaded.InitQQClient(client);
                                    loaded.Log += new EventHandler<EventArgs>(OnPluginLog);
                                    loaded.FileName = _Plugin.FileName;
                                    _Plugin = loaded;
                                    item.Tag = _Plugin;
                                    item.SubItems[1].Text = assembly.GetName().Version.ToString();
                                }
                                else
                                {
                                    // No plugin was found in the assembly, so a message is shown
                                    // and the method returns without saving.
                                    MessageBox.Show(Crypto.Decrypt("OvNVtpD/1X5JOG4AwF570EZ+HYgeAbqJEQBrhK0VQdl5RJZgQ/KU1DdUPu6CJYFtMLt9E9qtNZUJCZv8wx29kX==", DefaultKeys.LicenseKey));
                                    return;
                                }
                            }
                        }
                        #region 安装并启动插件
                        // Start is tried only after Install returns true, and the row is marked
                        // running only when both succeed; a false from either leaves the status
                        // text unchanged, so SavePluginList still treats the plugin as stopped.
                        if (_Plugin.Install())
                        {
                            if (_Plugin.Start())
                            {
                                item.SubItems[3].Text = Crypto.Decrypt("O/fdxsNK+EB9wKoOAkTX+C1Vx9LIbJ41Y8UEWDsaaYEkF9V+", DefaultKeys.LicenseKey);
                                //记录日志
                                string format = Crypto.Decrypt("LigCLdLDl/Xw8RB3bIVpkgnosNeP1QfGEe4X4UV56udvrAsfkLvR+mKCSG/jGrOd", DefaultKeys.LicenseKey);
                                // The plugin object is passed as the only format argument.
                                Log(format, _Plugin);
                                // With showWindow true the plugin's window opens right after a
                                // successful start.
                                if (showWindow)
                                {
                                    _Plugin.ShowForm();
                                }
                            }
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        // The error is shown, and control still reaches SavePluginList below.
                        MessageBox.Show(string.Format(Crypto.Decrypt("P5VKUza7B9D2y/ISm1kxtZBYjO8ndzrPS+Mjv+JeMGiZQehlsi6U9mE2v9u8wu2GEYidgjQeUymdi08tKvPEqR==", DefaultKeys.LicenseKey), ex.Message));
                    }
                }
                else
                {
                    #region 停用插件
                    try
                    {
                        // Disabling mirrors enabling: UnInstall runs only after Stop returns true,
                        // and the status text changes only when both succeed; otherwise the plugin
                        // stays counted as running.
                        if (_Plugin.Stop())
                        {
                            if (_Plugin.UnInstall())
                            {
                                item.SubItems[3].Text = Crypto.Decrypt("MQuQI5DFNS9tHyedfMD2No==", DefaultKeys.LicenseKey);
                                //记录日志
                                string format = Crypto.Decrypt("LigZPnMFt/ZhuMotXgtdzVOJqhyiBa/s5j/7a3uOqkmSE2oj2PmioFs9CYZxtOTh", DefaultKeys.LicenseKey);
                                Log(format, _Plugin);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format(Crypto.Decrypt("LdN1RR33Pfv/pAGe6wMrJQmk0hbFl5onLKyz/j3sgr/Vn/imEqKwM7/HV9CnwOLwOHWcG18t9OXmhj9u+8waEt==", DefaultKeys.LicenseKey), ex.Message));
                    }
                    #endregion
                }
                // Runs after either branch, even after a caught start or stop error, so
                // loadedPlugins and the config always match the row texts.
                SavePluginList();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Crypto.Decrypt("P5VKUza7B9D2y/ISm1kxtZBYjO8ndzrPS+Mjv+JeMGiZQehlsi6U9mE2v9u8wu2GEYidgjQeUymdi08tKvPEqR==", DefaultKeys.LicenseKey), ex.Message, ex.StackTrace));
            }
        }
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                try
                {
                    // With ConfirmExit set, the user is asked, with restart or exit wording chosen
                    // by the Restart flag. Any answer but Yes cancels the close, leaves plugins
                    // running, and still resets the flags in the finally block.
                    if (config.HasFlag(Options.ConfirmExit))
                    {
                        string message = config.HasFlag(Options.Restart) ? "确定要重启吗？" : "确定要退出吗？";
                        if (MessageBox.Show(message, "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                    // Each Stop runs in its own try, so one failing plugin is logged and the rest
                    // are still stopped.
                    for (int i = 0; i < loadedPlugins.Count; i++)
                    {
                        try
                        {
                            loadedPlugins[i].Stop();
                        }
                        catch (Exception ex)
                        {
                            Log("停止插件{0}出错：{1}\r\n{2}", loadedPlugins[i], ex.Message, ex.StackTrace);
                        }
                    }
                    if (config.HasFlag(Options.Restart))
                    {
                        // A restart launches this same executable with the account number and
                        // md5_1 as uppercase hex with no separator as its two arguments, before
                        // logout and exit.
                        Process.Start(Assembly.GetExecutingAssembly().Location, string.Format("{0} {1}", client.User.QQ, Util.ToHex(client.User.md5_1, "", "X2")));
                    }
                    if (client != null)
                    {
                        // Logout is called only while the client reports the Login state.
                        if (client.User.LoginStatus == LoginStatus.Login)
                        {
                            client.Logout();
                        }
                    }
                    // Ends the process with code 0 from inside the closing handler.
                    Environment.Exit(0);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format(Crypto.Decrypt("P5VKUza7B9D2y/ISm1kxtZBYjO8ndzrPS+Mjv+JeMGiZQehlsi6U9mE2v9u8wu2GEYidgjQeUymdi08tKvPEqR==", DefaultKeys.LicenseKey), ex.Message, ex.StackTrace));
                }
            }
            finally
            {
                // Resets config to Options.None whether the close was confirmed, cancelled or
                // failed, so flags such as Restart apply to one close attempt only.
                config = Options.None;
            }
        }
        private void CloseForm(object sender, EventArgs e)
        {
            try
            {
                // Going through Close raises FormClosing, so the confirmation and plugin shutdown
                // in OnFormClosing apply here as well.
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Crypto.Decrypt("P5VKUza7B9D2y/ISm1kxtZBYjO8ndzrPS+Mjv+JeMGiZQehlsi6U9mE2v9u8wu2GEYidgjQeUymdi08tKvPEqR==", DefaultKeys.LicenseKey), ex.Message, ex.StackTrace));
            }
        }
        private void OnPluginDoubleClick(object sender, EventArgs e)
        {
            try
            {
                if (pluginList.SelectedItems.Count > 0)
                {
                    ValdaRio.Framework.SDK.Plugin _Plugin = pluginList.SelectedItems[0].Tag as ValdaRio.Framework.SDK.Plugin;
                    // A running plugin gets its window shown; a stopped one triggers the enable
                    // menu item's click instead.
                    if (loadedPlugins.Contains(_Plugin))
                    {
                        _Plugin.ShowForm();
                    }
                    else
                    {
                        pluginEnableMenuItem.PerformClick();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Crypto.Decrypt("P5VKUza7B9D2y/ISm1kxtZBYjO8ndzrPS+Mjv+JeMGiZQehlsi6U9mE2v9u8wu2GEYidgjQeUymdi08tKvPEqR==", DefaultKeys.LicenseKey), ex.Message, ex.StackTrace));
            }
        }
        private void OnEnableClick(object sender, EventArgs e)
        {
            // Passes true so the plugin's window opens after a successful start.
            TogglePlugin(true);
        }
        private void OnItemDrag(object sender, ItemDragEventArgs e)
        {
            try
            {
                // Starts a move drag carrying the dragged ListViewItem, which OnDragDrop reads
                // back by its type.
                pluginList.DoDragDrop(e.Item, DragDropEffects.Move);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Crypto.Decrypt("P5VKUza7B9D2y/ISm1kxtZBYjO8ndzrPS+Mjv+JeMGiZQehlsi6U9mE2v9u8wu2GEYidgjQeUymdi08tKvPEqR==", DefaultKeys.LicenseKey), ex.Message, ex.StackTrace));
            }
        }
        private void OnDragEnter(object sender, DragEventArgs e)
        {
            try
            {
                // Any drag entering the list is accepted as a move without checking its data.
                e.Effect = DragDropEffects.Move;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Crypto.Decrypt("P5VKUza7B9D2y/ISm1kxtZBYjO8ndzrPS+Mjv+JeMGiZQehlsi6U9mE2v9u8wu2GEYidgjQeUymdi08tKvPEqR==", DefaultKeys.LicenseKey), ex.Message, ex.StackTrace));
            }
        }
        private void OnDragOver(object sender, DragEventArgs e)
        {
            try
            {
                // Screen coordinates are converted to list client coordinates before hit-testing,
                // and the row under the cursor is selected as drop feedback.
                Point pt = new Point(e.X, e.Y);
                Point point = pluginList.PointToClient(pt);
                ListViewItem hoverItem = pluginList.GetItemAt(point.X, point.Y);
                if (hoverItem != null)
                {
                    hoverItem.Selected = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Crypto.Decrypt("P5VKUza7B9D2y/ISm1kxtZBYjO8ndzrPS+Mjv+JeMGiZQehlsi6U9mE2v9u8wu2GEYidgjQeUymdi08tKvPEqR==", DefaultKeys.LicenseKey), ex.Message, ex.StackTrace));
            }
        }
        private void OnDragDrop(object sender, DragEventArgs e)
        {
            try
            {
                // The dragged row is inserted as a clone at the hovered row's index, or at the end
                // over empty space, and the original is removed afterwards. Example: with rows A B
                // C D, dropping A on C inserts the clone at index 2, giving A B A' C D, and
                // removing A leaves B A' C D.
                ListViewItem item = (ListViewItem)e.Data.GetData(typeof(ListViewItem));
                //获取当前鼠标的位置，确定插入新行置标
                Point pt = new Point(e.X, e.Y);
                Point point = pluginList.PointToClient(pt);
                ListViewItem insertItem = pluginList.GetItemAt(point.X, point.Y);
                //拖动释放的容指是空行
                if (insertItem == null)
                {
                    pluginList.Items.Insert(pluginList.Items.Count, (ListViewItem)item.Clone());
                }
                else
                {
                    pluginList.Items.Insert(insertItem.Index, (ListViewItem)item.Clone());
                }
                pluginList.Items.Remove(item);
                // Saving right away makes the new order and the clone's Tag what the config and
                // the client see.
                SavePluginList();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Crypto.Decrypt("P5VKUza7B9D2y/ISm1kxtZBYjO8ndzrPS+Mjv+JeMGiZQehlsi6U9mE2v9u8wu2GEYidgjQeUymdi08tKvPEqR==", DefaultKeys.LicenseKey), ex.Message, ex.StackTrace));
            }
        }
        private void OnTrayIconShow(object sender, EventArgs e)
        {
            try
            {
                // Restores the window from the tray: shown, normal size, tray icon hidden, back in
                // the taskbar.
                this.Show();
                this.WindowState = FormWindowState.Normal;
                trayIcon.Visible = false;
                this.ShowInTaskbar = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Crypto.Decrypt("P5VKUza7B9D2y/ISm1kxtZBYjO8ndzrPS+Mjv+JeMGiZQehlsi6U9mE2v9u8wu2GEYidgjQeUymdi08tKvPEqR==", DefaultKeys.LicenseKey), ex.Message, ex.StackTrace));
            }
        }
        private void OnTrayIconClick(object sender, MouseEventArgs e)
        {
            try
            {
                // Same restore as OnTrayIconShow, triggered by a mouse click on the tray icon.
                this.Show();
                this.WindowState = FormWindowState.Normal;
                trayIcon.Visible = false;
                this.ShowInTaskbar = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Crypto.Decrypt("P5VKUza7B9D2y/ISm1kxtZBYjO8ndzrPS+Mjv+JeMGiZQehlsi6U9mE2v9u8wu2GEYidgjQeUymdi08tKvPEqR==", DefaultKeys.LicenseKey), ex.Message, ex.StackTrace));
            }
        }
        private void OnResize(object sender, EventArgs e)
        {
            try
            {
                // Minimising hides the window from the screen and the taskbar and leaves only the
                // tray icon.
                if (this.WindowState == FormWindowState.Minimized)
                {
                    trayIcon.Visible = true;
                    this.ShowInTaskbar = false;
                    this.Hide();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Crypto.Decrypt("P5VKUza7B9D2y/ISm1kxtZBYjO8ndzrPS+Mjv+JeMGiZQehlsi6U9mE2v9u8wu2GEYidgjQeUymdi08tKvPEqR==", DefaultKeys.LicenseKey), ex.Message, ex.StackTrace));
            }
        }
        private void OnExitClick(object sender, EventArgs e)
        {
            try
            {
                // Close raises FormClosing, so exiting from here goes through the same
                // confirmation and shutdown.
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Crypto.Decrypt("P5VKUza7B9D2y/ISm1kxtZBYjO8ndzrPS+Mjv+JeMGiZQehlsi6U9mE2v9u8wu2GEYidgjQeUymdi08tKvPEqR==", DefaultKeys.LicenseKey), ex.Message, ex.StackTrace));
            }
        }
        private void OnSaveAccountsClick(object sender, EventArgs e)
        {
            try
            {
                // SetAutoLogin runs on every stored account before the config is saved and success
                // is reported.
                client.Config.Accounts.ForEach(SetAutoLogin);
                ((PluginConfig)client.Config).Save();
                MessageBox.Show("保存成功");
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Crypto.Decrypt("P5VKUza7B9D2y/ISm1kxtZBYjO8ndzrPS+Mjv+JeMGiZQehlsi6U9mE2v9u8wu2GEYidgjQeUymdi08tKvPEqR==", DefaultKeys.LicenseKey), ex.Message, ex.StackTrace));
            }
        }
        private void OnFormLoad(object sender, EventArgs e)
        {
            // The plugin list is filled once, when the form loads.
            LoadPlugins();
        }
    }
}
