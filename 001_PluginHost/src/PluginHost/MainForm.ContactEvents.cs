using Dapper;
using ValdaRio.Forms;
using ValdaRio.Framework;
using ValdaRio.Framework.Entities;
using ValdaRio.Framework.SDK;
using ValdaRio.Framework.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
namespace PluginHost
{
	internal sealed partial class MainForm : FormBase
	{
		private void OnReceiveVibration(object sender, ReceiveVibrationQQEventArgs e)
		{
			MainForm.ReceiveVibrationDispatch context = new MainForm.ReceiveVibrationDispatch();
			context.Sender = sender;
			context.EventArgs = e;
			context.Host = this;
			if (base.InvokeRequired)
			{
				base.BeginInvoke(new ThreadStart(context.InvokeReceiveVibration));
				return;
			}
			try
			{
                if (context.EventArgs.First)
				{
					string format = StringTable.Get(9591);
					object[] args = new object[ResourceData.ReadInt32(6348)];
					args[ResourceData.ReadInt32(6352)] = context.EventArgs.QQ;
					this.Log(format, args);
				}
                else
				{
					string format = StringTable.Get(9620);
					object[] args = new object[ResourceData.ReadInt32(6356)];
					args[ResourceData.ReadInt32(6360)] = context.EventArgs.QQ;
					this.Log(format, args);
				}
				TaskFactory factory = Task.Factory;
				factory.StartNew(new Action(context.DispatchReceiveVibration));
			}
			catch (Exception ex)
			{
				string format = StringTable.Get(8779);
				object[] args = new object[ResourceData.ReadInt32(6364)];
				args[ResourceData.ReadInt32(6368)] = StringTable.Get(9641);
				args[ResourceData.ReadInt32(6372)] = ex.Message;
				args[ResourceData.ReadInt32(6376)] = ex.StackTrace;
				this.Log(format, args);
			}
		}
        private void OnQQLevelChanged(object sender, QQLevelQQEventArgs e)
		{
			MainForm.QQLevelDispatch context = new MainForm.QQLevelDispatch();
			context.Sender = sender;
			context.EventArgs = e;
			context.Host = this;
			if (base.InvokeRequired)
			{
				base.BeginInvoke(new ThreadStart(context.InvokeQQLevel));
				return;
			}
			try
			{
				TaskFactory factory = Task.Factory;
				factory.StartNew(new Action(context.DispatchQQLevel));
			}
			catch (Exception ex)
			{
				string format = StringTable.Get(8779);
				object[] args = new object[ResourceData.ReadInt32(6380)];
				args[ResourceData.ReadInt32(6384)] = StringTable.Get(9650);
				args[ResourceData.ReadInt32(6388)] = ex.Message;
				args[ResourceData.ReadInt32(6392)] = ex.StackTrace;
				this.Log(format, args);
			}
		}
		private void OnMemberExitCluster(object sender, MemberExitClusterQQEventArgs e)
		{
			MainForm.MemberExitClusterDispatch context = new MainForm.MemberExitClusterDispatch();
			context.Sender = sender;
			context.Args = e;
			context.Host = this;
			if (base.InvokeRequired)
			{
				base.BeginInvoke(new ThreadStart(context.InvokeMemberExitCluster));
				return;
			}
			try
			{
                ListViewItem listViewItem = context.Args.Cluster.Tag as ListViewItem;
				if (listViewItem != null && context.Args.ClusterMember.QQ == this.client.User.QQ)
				{
					string format = StringTable.Get(9663);
					object[] args = new object[ResourceData.ReadInt32(6396)];
					args[ResourceData.ReadInt32(6400)] = context.Args.ClusterMemberAdmin;
					args[ResourceData.ReadInt32(6404)] = context.Args.Cluster;
					this.Log(format, args);
					this.clusterList.Items.Remove(listViewItem);
				}
				else
				{
					if (listViewItem != null && context.Args.Cluster.members != null)
					{
						string format = StringTable.Get(9688);
						object[] args = new object[ResourceData.ReadInt32(6408)];
						args[ResourceData.ReadInt32(6412)] = context.Args.ClusterMember;
						args[ResourceData.ReadInt32(6416)] = context.Args.Cluster;
						this.Log(format, args);
						listViewItem.SubItems[ResourceData.ReadInt32(6420)].Text = context.Args.Cluster.members.Count.ToString();
					}
				}
				TaskFactory factory = Task.Factory;
				factory.StartNew(new Action(context.DispatchMemberExitCluster));
			}
			catch (Exception ex)
			{
				string format = StringTable.Get(8779);
				object[] args = new object[ResourceData.ReadInt32(6424)];
				args[ResourceData.ReadInt32(6428)] = StringTable.Get(9709);
				args[ResourceData.ReadInt32(6432)] = ex.Message;
				args[ResourceData.ReadInt32(6436)] = ex.StackTrace;
				this.Log(format, args);
			}
		}
		private void OnConnectionLost(object sender, LostConnectionQQEventArgs e)
		{
			MainForm.ConnectionLostState context = new MainForm.ConnectionLostState();
			context.Sender = sender;
			context.Args = e;
			context.Host = this;
			if (base.InvokeRequired)
			{
				base.BeginInvoke(new ThreadStart(context.RelayLostConnection));
				return;
			}
			try
			{
				string format = StringTable.Get(9718);
				object[] args = new object[ResourceData.ReadInt32(6440)];
				args[ResourceData.ReadInt32(6444)] = context.Args.Message;
				this.Log(format, args);
				string text = string.Format(StringTable.Get(9733), this.client.User.QQ, context.Args.Message);
				string mailFormat = StringTable.Get(9752);
				object[] mailArgs = new object[ResourceData.ReadInt32(6448)];
				mailArgs[ResourceData.ReadInt32(6452)] = this.client.Config.EmailAccount;
				mailArgs[ResourceData.ReadInt32(6456)] = text;
				this.Log(mailFormat, mailArgs);
				this.client.SendAdminEmail(text, "");
				TaskFactory factory = Task.Factory;
				factory.StartNew(new Action(context.DispatchLostConnection));
			}
			catch (Exception ex)
			{
				string format = StringTable.Get(8779);
				object[] args = new object[ResourceData.ReadInt32(6460)];
				args[ResourceData.ReadInt32(6464)] = StringTable.Get(9779);
				args[ResourceData.ReadInt32(6468)] = ex.Message;
				args[ResourceData.ReadInt32(6472)] = ex.StackTrace;
				this.Log(format, args);
			}
			finally
			{
				this.Log(StringTable.Get(9784), new object[ResourceData.ReadInt32(6476)]);
				Thread.Sleep(ResourceData.ReadInt32(6480));
				this.config = (Options)ResourceData.ReadInt32(6484);
				base.Close();
			}
		}
        private void OnKeepAlive(object sender, KeepAliveQQEventArgs e)
		{
			MainForm.KeepAliveDispatcher context = new MainForm.KeepAliveDispatcher();
			context.Sender = sender;
			context.Args = e;
			context.Host = this;
			if (base.InvokeRequired)
			{
				base.BeginInvoke(new ThreadStart(context.RelayKeepAlive));
				return;
			}
			try
			{
				this.keepAliveCount += ResourceData.ReadInt32(6488);
				if (this.client.Config.ChangeRobotTime > ResourceData.ReadInt32(6492) && this.keepAliveCount >= this.client.Config.ChangeRobotTime)
				{
					this.SwitchToLatestAccount();
				}
				else
				{
					if (this.client.Config.RestartTime > ResourceData.ReadInt32(6496) && this.keepAliveCount >= this.client.Config.RestartTime)
					{
						this.config = (Options)ResourceData.ReadInt32(6500);
						base.Close();
					}
					else
					{
						if (this.client.Config.Restart.Contains(DateTime.Now.Hour) && DateTime.Now.Minute == 0)
						{
							this.config = (Options)ResourceData.ReadInt32(6504);
							base.Close();
						}
						else
						{
							TaskFactory factory = Task.Factory;
							factory.StartNew(new Action(context.DispatchKeepAlive));
						}
					}
				}
			}
			catch (Exception ex)
			{
				string format = StringTable.Get(8779);
				object[] args = new object[ResourceData.ReadInt32(6508)];
				args[ResourceData.ReadInt32(6512)] = StringTable.Get(9803);
				args[ResourceData.ReadInt32(6516)] = ex.Message;
				args[ResourceData.ReadInt32(6520)] = ex.StackTrace;
				this.Log(format, args);
			}
		}
		private void SwitchToLatestAccount()
		{
			    List<Account> accounts = this.client.Config.Accounts;
			    Account account = accounts.OrderByDescending(GetLastTime).FirstOrDefault(IsOtherAccount);
			    if (account != null)
			    {
				    this.client.Logout();
				    Process.Start(Util.MapFile(StringTable.Get(9808)), string.Format(StringTable.Get(9829), account.QQ, account.Password));
				    this.config = (Options)ResourceData.ReadInt32(6524);
                    Environment.Exit(ResourceData.ReadInt32(6528));
			    }
		}
        private void OnClusterAdminChanged(object sender, ClusterAdminChangedQQEventArgs e)
		{
			MainForm.ClusterAdminDispatcher context = new MainForm.ClusterAdminDispatcher();
			context.Sender = sender;
			context.Args = e;
			context.Host = this;
			if (base.InvokeRequired)
			{
				base.BeginInvoke(new ThreadStart(context.RelayClusterAdminChanged));
				return;
			}
			try
			{
				string format = StringTable.Get(9872);
				object[] args = new object[ResourceData.ReadInt32(6532)];
				args[ResourceData.ReadInt32(6536)] = context.Args.ClusterMember;
				args[ResourceData.ReadInt32(6540)] = context.Args.Cluster;
				args[ResourceData.ReadInt32(6544)] = (context.Args.ClusterMember != null) ? context.Args.ClusterMember.IsAdmin().ToString() : StringTable.Get(9917);
				this.Log(format, args);
                Cluster cluster = context.Args.Cluster;
                ListViewItem listViewItem = cluster.Tag as ListViewItem;
				List<ClusterMember> members = cluster.members;
				ClusterMember clusterMember = members.FirstOrDefault(IsSelfClusterMember);
				if (listViewItem != null && (cluster.Creator == this.client.User.QQ || (clusterMember != null && clusterMember.IsAdmin())))
				{
					listViewItem.SubItems[ResourceData.ReadInt32(6548)].Text = StringTable.Get(9922);
				}
				else
				{
					if (listViewItem != null)
					{
						listViewItem.SubItems[ResourceData.ReadInt32(6552)].Text = StringTable.Get(9925);
					}
				}
				TaskFactory factory = Task.Factory;
				factory.StartNew(new Action(context.DispatchClusterAdminChanged));
			}
			catch (Exception ex)
			{
				string format = StringTable.Get(8779);
				object[] args = new object[ResourceData.ReadInt32(6556)];
				args[ResourceData.ReadInt32(6560)] = StringTable.Get(9928);
				args[ResourceData.ReadInt32(6564)] = ex.Message;
				args[ResourceData.ReadInt32(6568)] = ex.StackTrace;
				this.Log(format, args);
			}
		}
        private void OnCardChanged(object sender, CardChangedQQEventArgs e)
		{
			MainForm.CardChangedDispatcher context = new MainForm.CardChangedDispatcher();
			context.Sender = sender;
			context.Args = e;
			context.Host = this;
			if (base.InvokeRequired)
			{
				base.BeginInvoke(new ThreadStart(context.RelayCardChanged));
				return;
			}
			try
			{
				string format = StringTable.Get(9941);
				object[] args = new object[ResourceData.ReadInt32(6572)];
				args[ResourceData.ReadInt32(6576)] = context.Args.ClusterMember;
				args[ResourceData.ReadInt32(6580)] = context.Args.Cluster;
				args[ResourceData.ReadInt32(6584)] = context.Args.ClusterMember.Card;
				args[ResourceData.ReadInt32(6588)] = context.Args.ClusterMember.OldCard;
				args[ResourceData.ReadInt32(6592)] = context.Args.IsRobot;
				this.Log(format, args);
				TaskFactory factory = Task.Factory;
				factory.StartNew(new Action(context.DispatchCardChanged));
			}
			catch (Exception ex)
			{
				string format = StringTable.Get(8779);
				object[] args = new object[ResourceData.ReadInt32(6596)];
				args[ResourceData.ReadInt32(6600)] = StringTable.Get(9998);
				args[ResourceData.ReadInt32(6604)] = ex.Message;
				args[ResourceData.ReadInt32(6608)] = ex.StackTrace;
				this.Log(format, args);
			}
		}
	}
}
