using System;
using System.ComponentModel;
using System.Security;
using System.Windows.Forms;
using System.IO;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Web;
using System.Linq;
using System.Net.Sockets;
using System.Drawing.Drawing2D;
using System.Security.Cryptography;
using Ionic.Zip;
using ValdaRio.Framework;
using ValdaRio.Framework.Entities;
using ValdaRio.Framework.Utils;
using ValdaRio.Framework.SDK;
using ValdaRio.Forms;
using System.Linq.Expressions;
using System.Reflection.Emit;
using Dapper;

namespace PluginHost {
    internal sealed partial class MainForm : FormBase {

        #region Member


        private bool IsSelfMember(ClusterMember c) {
            return c.QQ == client.User.QQ;
        }

        private static DateTime GetLastTime(Dapper.Account c) { return c.LastTime; }
        private bool IsOtherAccount(Account c) { return c.QQ != client.User.QQ; }
        private bool IsSelfClusterMember(ClusterMember c) {
            return c.QQ == client.User.QQ;
        }

        private bool IsOwnClusterMember(ClusterMember c) {
            return c.QQ == client.User.QQ;
        }

        #region Process & Property Listener &  Timer
        private void RelaunchWithLogin() {
            Thread.Sleep(6000);
            Process.Start(Util.MapFile(@"\QQ.exe"), string.Format("/param:L{0}Len{1}", client.User.QQ, Util.ToHex(client.User.md5_1, "", "32")));
            client.Logout();
            Environment.Exit(0);
        }

        private void RelaunchAndShowLogin() {
            Thread.Sleep(2000);
            client.Logout();
            Process.Start(Util.MapFile(@"\QQ.exe"), string.Format("/param:L{0}Len{1}", client.User.QQ, Util.ToHex(client.User.md5_1, "", "32")));
            config = default(Options);
            Environment.Exit(0);
        }

        /// <summary>
        /// 全局异常捕获
        /// </summary>
        private void OnUnobservedTaskException(object o, UnobservedTaskExceptionEventArgs e) {
            var exceMessage = "客户端出现问题:\n{0}:{1}\n{2}";
            var arg = new object[3];
            arg[1] = e.Exception.Message;
            arg[2] = e.Exception.StackTrace;
            base.Log(exceMessage, arg);
            e.SetObserved();
        }


        private void RefreshLists(object o) {
            CheckPluginUpdates();
            ForwardNewMessages();
        }
        #endregion

        #region QQClientStatus
        private sealed class ClientStatusChangedDispatch {
            public MainForm Owner;
            public object Sender;
            public QQClientStatusChangedQQEventArgs Args;

            public void InvokeClientStatusChanged() {
                Owner.OnClientStatusChanged(Sender, Args);
            }
        }
        #endregion

        #region QQFriend & Group & Numbere

        /// <summary>
        /// ListView中插入群数据
        /// </summary>
        private void AddClusterItem(
            Cluster c) {
            if (c.Tag != null) { return; }
            string[] array = new string[6];
            array[0] = c.ExternalId.ToString();
            array[1] = c.Name;
            array[2] = c.members.Count.ToString();
            array[3] = c.Creator.ToString();
            array[4] = "";
            var listViewItem = new System.Windows.Forms.ListViewItem(array);
            listViewItem.Tag = c;
            c.Tag = listViewItem;
            clusterList.Items.Add(listViewItem);
        }

        /// <summary>
        /// ListView中插入好友数据
        /// </summary>
        private void AddFriendItem(
            Friend c) {
            string[] array = new string[5];
            array[0] = c.QQ.ToString();
            array[1] = c.NickName;
            array[2] = c.QQStatus.ToString();
            array[3] = c.Signature.Sig;
            var listViewItem = new System.Windows.Forms.ListViewItem(array);
            listViewItem.Tag = c;
            c.Tag = listViewItem;
            friendList.Items.Add(listViewItem);
        }
        #endregion

        #region Combobox
        private void AddFileNameItem(string plugin) {
            fileComboBox.Items.Add(Path.GetFileName(plugin));
        }
        private void AddMessageItem(string plugin) {
            categoryComboBox.Items.Add(plugin);
        }
        private static void AppendLogFile(object text) {
            var file = Util.MapPath(@"\logs\", true);
            var now = DateTime.Now;
            var filePath = Path.Combine(file, now.ToString("yyyy-MM-dd") + ".log");
            lock (eventLock) File.AppendAllText(filePath, text.ToString());
        }

        private static void SetAutoLogin(Account account) {
            account.AutoLogin = true;
        }
        private void AddStatusItem(string keyword) {
            categoryComboBox.Items.Add(keyword);
        }
        #endregion

        #region OnPay & OnReceiveShuoShuo & OnSilencedQQEvent & OnSignQQEvent
        private sealed class QQPayDispatch {
            public MainForm Owner;
            public object Sender;
            public QQPayEventArgs Args;

            public void InvokeQQPay() {
                Owner.OnPayReceived(Sender, Args);
            }

            public void RunQQPayHandlers() {
                int i = 0;
                while (i < Owner.loadedPlugins.Count) {
                    try {
                        Owner.loadedPlugins[i].OnQQPay(Owner.loadedPlugins[i], Args);
                        if (Args.Cancel) {
                            var exceMessage = "插件{0}吞噬了支付请求消息";
                            Owner.Log(exceMessage, Owner.loadedPlugins[i].PluginName);
                            return;
                        }

                    } catch (Exception ae) {
                        var exceMessage = "插件{0}在处理支付请求消息时出现问题:\n{1}\n{2}";
                        var arg = new object[3];
                        arg[0] = Owner.loadedPlugins[i].ToString();
                        arg[1] = ae.Message;
                        arg[2] = ae.StackTrace;
                        Owner.Log(exceMessage, arg);
                    }
                    i++;
                }
            }
        }

        private sealed class ReceiveShuoShuoDispatch {
            public MainForm Owner;
            public object Sender;
            public ReceiveShuoShuoArgs Args;

            public void InvokeReceiveShuoShuo() {
                Owner.OnShuoShuoReceived(Sender, Args);
            }

            public void RunReceiveShuoShuoHandlers() {
                int i = 0;
                while (i < Owner.loadedPlugins.Count) {
                    try {
                        Owner.loadedPlugins[i].OnReceiveShuoShuo(Owner.loadedPlugins[i], Args);
                        if (Owner.loadedPlugins[i].sdk != null) {
                            Owner.loadedPlugins[i].sdk.OnReceiveShuoShuo(Sender, Args);
                        }
                        if (Args.Cancel) {
                            var exceMessage = "插件{0}吞噬了说说请求消息";
                            Owner.Log(exceMessage, Owner.loadedPlugins[i].PluginName);
                            return;
                        }
                    } catch (Exception ae) {
                        var exceMessage = "插件{0}在处理说说请求消息时出现问题:\n{1}\n{2}";
                        var arg = new object[3];
                        arg[0] = Owner.loadedPlugins[i].ToString();
                        arg[1] = ae.Message;
                        arg[2] = ae.StackTrace;
                        Owner.Log(exceMessage, arg);
                    }
                    i++;
                }
            }
        }

        private sealed class SilencedQQEventDispatch {
            public MainForm Owner;
            public object Sender;
            public SilencedQQEventArgs Args;

            public void InvokeSilencedQQEvent() {
                Owner.OnClusterMemberSilenced(Sender, Args);
            }

            public void RunSilencedQQEventHandlers() {
                int i = 0;
                while (i < Owner.loadedPlugins.Count) {
                    try {
                        Owner.loadedPlugins[i].OnSilencedQQEvent(Owner.loadedPlugins[i], Args);
                        if (Owner.loadedPlugins[i].sdk != null) {
                            Owner.loadedPlugins[i].sdk.OnSilencedQQEvent(Sender, Args);
                        }
                        if (Args.Cancel) {
                            var exceMessage = "插件{0}吞噬了禁言QQ事件消息";
                            Owner.Log(exceMessage, Owner.loadedPlugins[i].PluginName);
                            return;
                        }
                    } catch (Exception ae) {
                        var exceMessage = "插件{0}在处理禁言QQ事件消息时出现问题:\n{1}\n{2}";
                        var arg = new object[3];
                        arg[0] = Owner.loadedPlugins[i].ToString();
                        arg[1] = ae.Message;
                        arg[2] = ae.StackTrace;
                        Owner.Log(exceMessage, arg);
                    }
                    i += 1;
                }
            }
        }

        private sealed class SignQQEventDispatch {
            public MainForm Owner;
            public object Sender;
            public SignQQEventArgs Args;

            public void InvokeSignQQEvent() {
                Owner.OnQQSigned(Sender, Args);
            }

            public void RunSignQQEventHandlers() {
                int i = 0;
                while (i < Owner.loadedPlugins.Count) {
                    try {
                        Owner.loadedPlugins[i].OnSignQQEvent(Owner.loadedPlugins[i], Args);
                        if (Args.Cancel) {
                            var exceMessage = "Plugin {0} have processed sign event.";
                            Owner.Log(exceMessage, Owner.loadedPlugins[i].PluginName);
                            return;
                        }
                    } catch (Exception ae) {
                        var exceMessage = "Plugin {0} have a problem while processing sign event:\n{1}\n{2}";
                        var arg = new object[3];
                        arg[0] = Owner.loadedPlugins[i].ToString();
                        arg[1] = ae.Message;
                        arg[2] = ae.StackTrace;
                        Owner.Log(exceMessage, arg);
                    }
                    i++;
                }
            }
        }
        #endregion
        #region AddMeSubject & VerifyImage
        private sealed class AddMeSubjectDispatch {
            public MainForm Owner;
            public object Sender;
            public AddMeSubjectQQEventArgs Args;

            public void InvokeAddMeSubject() {
                Owner.OnAddMeSubjectReceived(Sender, Args);
            }
        }

        private sealed partial class VerifyImageContext {
            public MainForm Owner;
            public object Sender;
            public VerifyImageQQEventArgs Args;

            public void InvokeVerifyImage() {
                Owner.OnVerifyImage(Sender, Args);
            }
        }
        #endregion
        #region 私徽Class
        internal sealed class PushResult {

            public PushResult() {

            }

            public int Id { get; set; }

            public string Title { get; set; }

            public string UserName { get; set; }

            public string Description { get; set; }

            public string Ver { get; set; }

            public DateTime AddTime { get; set; }

            public DateTime UpdateTime { get; set; }

            public string FileDesc { get; set; }

            public bool Free { get; set; }
        }
        #endregion
        #endregion
    }
}
