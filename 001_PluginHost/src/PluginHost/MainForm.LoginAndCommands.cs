/*
 * Handlers that the constructor hooks: the licence answer, login and friend status, signatures,
 * refused group joins, verify images and the sign-in itself, each following OnCardChanged: back
 * onto the UI thread, log the event, hand it to the plugins on a task. Also the admin chat
 * commands, the plugin update check, the login-status context's relay and the verify-image
 * context's dispatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ValdaRio.Framework.Entities;
using ValdaRio.Framework.SDK;
using ValdaRio.Framework.Utils;
using ValdaRio.Properties;

namespace PluginHost
{
	internal sealed partial class MainForm : ValdaRio.Forms.FormBase
	{
		private sealed partial class LoginStatusContext
		{
			public MainForm Host;

			public object Sender;

			public LoginStatusChangedQQEventArgs Args;

			public void InvokeLoginStatusChanged()
			{
				Host.OnLoginStatusChanged(Sender, Args);
			}
		}

		private sealed partial class VerifyImageContext
		{
			public void DispatchVerifyImage()
			{
				for (int i = 0; i < Owner.loadedPlugins.Count; i++)
				{
					try
					{
						Owner.loadedPlugins[i].OnVerifyImage(Owner.loadedPlugins[i], Args);
						if (Owner.loadedPlugins[i].sdk != null)
						{
							Owner.loadedPlugins[i].sdk.OnVerifyImage(Sender, Args);
						}
						if (Args.Cancel)
						{
							Owner.Log(Resources.PLUGIN_EVENT_CANCEL, Owner.loadedPlugins[i].PluginName);
							break;
						}
					}
					catch (Exception ex)
					{
						Owner.Log(Resources.PLUGIN_EVENT_ERROR, Owner.loadedPlugins[i], ex.Message, ex.StackTrace);
					}
				}
			}
		}

		/// <summary>
		/// Logs the licence answer; nothing else receives it.
		/// </summary>
		private void OnLicence(object sender, LicenceQQEventArgs e)
		{
			if (InvokeRequired)
			{
				LicenceContext context = new LicenceContext { Host = this, Sender = sender, EventArgs = e };
				BeginInvoke(new ThreadStart(context.InvokeLicence));
				return;
			}
			Log("授权验证结果:{0}", e.Message);
		}

		private void OnLoginStatusChanged(object sender, LoginStatusChangedQQEventArgs e)
		{
			LoginStatusContext context = new LoginStatusContext { Host = this, Sender = sender, Args = e };
			if (InvokeRequired)
			{
				BeginInvoke(new ThreadStart(context.InvokeLoginStatusChanged));
				return;
			}
			try
			{
				Log("登录状态改变:{0}", e.Status);
				Task.Factory.StartNew(context.DispatchLoginStatusChanged);
			}
			catch (Exception ex)
			{
				Log("{0}出错：{1}\r\n{2}", "登录状态", ex.Message, ex.StackTrace);
			}
		}

		private void OnStatusChanged(object sender, StatusChangedQQEventArgs e)
		{
			StatusChangedContext context = new StatusChangedContext { Host = this, Sender = sender, EventArgs = e };
			if (InvokeRequired)
			{
				BeginInvoke(new ThreadStart(context.InvokeStatusChanged));
				return;
			}
			try
			{
				Log("好友状态改变:{0} {1}", e.QQ, e.Status);
				Task.Factory.StartNew(context.DispatchStatusChanged);
			}
			catch (Exception ex)
			{
				Log("{0}出错：{1}\r\n{2}", "好友状态", ex.Message, ex.StackTrace);
			}
		}

		private void OnSignatureChanged(object sender, SignatureChangedQQEventArgs e)
		{
			SignatureChangedContext context = new SignatureChangedContext { Host = this, Sender = sender, EventArgs = e };
			if (InvokeRequired)
			{
				BeginInvoke(new ThreadStart(context.InvokeSignatureChanged));
				return;
			}
			try
			{
				Log("好友签名改变:{0} {1}", e.QQ, e.Signature.Sig);
				Task.Factory.StartNew(context.DispatchSignatureChanged);
			}
			catch (Exception ex)
			{
				Log("{0}出错：{1}\r\n{2}", "好友签名", ex.Message, ex.StackTrace);
			}
		}

		private void OnRejectJoinCluster(object sender, RejectJoinClusterQQEventArgs e)
		{
			RejectJoinClusterDispatch context = new RejectJoinClusterDispatch { Host = this, Sender = sender, EventArgs = e };
			if (InvokeRequired)
			{
				BeginInvoke(new ThreadStart(context.InvokeRejectJoinCluster));
				return;
			}
			try
			{
				Log("加群被拒绝:{0} {1}", e.Cluster, e.Message);
				Task.Factory.StartNew(context.DispatchRejectJoinCluster);
			}
			catch (Exception ex)
			{
				Log("{0}出错：{1}\r\n{2}", "加群被拒绝", ex.Message, ex.StackTrace);
			}
		}

		private void OnVerifyImage(object sender, VerifyImageQQEventArgs e)
		{
			VerifyImageContext context = new VerifyImageContext { Owner = this, Sender = sender, Args = e };
			if (InvokeRequired)
			{
				BeginInvoke(new ThreadStart(context.InvokeVerifyImage));
				return;
			}
			try
			{
				Log("收到验证码:{0}", e.Message);
				Task.Factory.StartNew(context.DispatchVerifyImage);
			}
			catch (Exception ex)
			{
				Log("{0}出错：{1}\r\n{2}", "验证码", ex.Message, ex.StackTrace);
			}
		}

		/// <summary>
		/// Fills the friend and group lists and starts the timer that checks for plugin updates and
		/// new notices.
		/// </summary>
		private void OnLoginSucceeded(object sender, LoginSuccessedQQEventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new ThreadStart(() => OnLoginSucceeded(sender, e)));
				return;
			}
			try
			{
				Log("登录成功:{0}", client.User.QQ);
				client.User.Friends.ForEach(AddFriendItem);
				lock (clusterListLock)
				{
					client.User.Clusters.ForEach(AddClusterItem);
				}
				refreshTimer = new System.Threading.Timer(RefreshLists, null, 60000, 600000);
			}
			catch (Exception ex)
			{
				Log("{0}出错：{1}\r\n{2}", "登录成功", ex.Message, ex.StackTrace);
			}
		}

		/// <summary>
		/// The reply to a chat command: empty unless the sender is an admin and the message is one
		/// of the commands (see README.md).
		/// </summary>
		private string ProcessCommand(uint clusterId, uint qq, string message, ref bool flag)
		{
			if (!client.Config.AdminQQs.Contains(qq))
			{
				return "";
			}
			ClusterLookupState state = new ClusterLookupState { Owner = this, IdMatch = Regex.Match(message.Trim(), @"^(members|remove) (\d+)$") };
			if (state.IdMatch.Success)
			{
				state.ExternalId = uint.Parse(state.IdMatch.Groups[2].Value);
			}
			StringBuilder output = new StringBuilder();
			switch (state.IdMatch.Success ? state.IdMatch.Groups[1].Value : message.Trim())
			{
				case "groups":
					client.User.Clusters.ForEach(new ClusterInfoFormatter { State = state, Output = output }.AppendClusterLine);
					break;
				case "count":
					ClusterCountContext count = new ClusterCountContext { State = state };
					client.User.Clusters.ForEach(count.AddMemberCount);
					output.Append(count.MemberTotal);
					break;
				case "export":
					ExportContext export = new ExportContext { State = state, Output = output };
					client.User.Friends.ForEach(export.AppendFriendLine);
					client.User.Clusters.ForEach(export.AppendClusterMembers);
					break;
				case "friends":
					client.User.Friends.ForEach(new FriendLabelFormatter { State = state, Output = output }.AppendFriendLabel);
					break;
				case "members":
					ClusterIdFinder finder = new ClusterIdFinder { State = state, ExternalId = state.ExternalId };
					Cluster cluster = client.User.Clusters.FirstOrDefault(finder.MatchesClusterId);
					if (cluster != null)
					{
						cluster.members.ForEach(new ClusterMembersContext { Finder = finder, State = state, Output = output }.AppendMemberLabel);
					}
					break;
				case "remove":
					ClusterMemberRemover remover = new ClusterMemberRemover { State = state, ExternalId = state.ExternalId };
					remover.Cluster = client.User.Clusters.FirstOrDefault(remover.MatchesCluster);
					if (remover.Cluster != null)
					{
						remover.Cluster.members.Where(remover.IsRemovable).ToList().ForEach(remover.RemoveMember);
					}
					break;
			}
			return output.ToString();
		}

		/// <summary>
		/// Asks the update service for the newest release of each loaded plugin and opens the
		/// update for one whose release is newer than the loaded version.
		/// </summary>
		private void CheckPluginUpdates()
		{
			foreach (Plugin plugin in loadedPlugins.ToList())
			{
				try
				{
					string text = new HttpWebClient().DownloadString(client.Config.ServiceUrl(string.Format("http://plugins.example/plugin/GetVersion.aspx?pluginid={0}", plugin.PluginId)));
					PushResult release = JSON.Deserialize<PushResult>(text);
					Version version;
					if (release != null && Version.TryParse(release.Ver, out version) && version > plugin.GetType().Assembly.GetName().Version)
					{
						BeginInvoke(new ThreadStart(() => new UpdateForm(plugin, version).ShowDialog()));
					}
				}
				catch (Exception ex)
				{
					Log("检查插件更新出错：{0} {1}", plugin, ex.Message);
				}
			}
		}
	}
}
