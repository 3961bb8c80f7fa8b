/*
 * Passes incoming chat messages to the host's loaded plugins and builds text listings of groups,
 * friends and members. Each nested class holds the state that one callback needs: the owner form,
 * sender and event args for message dispatch, or a shared StringBuilder, counter or target group
 * id for walking lists. Group and private dispatch both visit plugins in list order, calling each
 * plugin and then its sdk. A plugin that throws is logged and skipped. The formatters append text
 * with no separator between entries.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ValdaRio;
using ValdaRio.Framework.Entities;
using ValdaRio.Forms;
using ValdaRio.Framework.SDK;
using System.Text.RegularExpressions;

namespace PluginHost
{
	internal sealed partial class MainForm : FormBase
	{
		private sealed partial class ClusterEventClosure
		{
			public void DispatchClusterIM()
			{
				// When the group message comes from the signed-in account itself, only the first
				// plugin whose file name starts with the given prefix receives it, and the
				// broadcast loop below is skipped.
				if (this.Args.ClusterMember.QQ == this.Owner.client.User.QQ)
				{
					// The filter delegate is created on first use and reused on later calls.
					if (cachedPluginFilter == null)
					{
						cachedPluginFilter = new Func<Plugin, bool>(IsPluginForFile);
					}
					// FirstOrDefault yields null when no plugin matches, and the message then goes
					// to no plugin at all.
					Plugin plugin = this.Owner.loadedPlugins.FirstOrDefault(cachedPluginFilter);
					if (plugin != null)
					{
						plugin.OnReceiveClusterIM(this.Sender, this.Args);
						return;
					}
					return;
				}
				else
				{
					for (int i = 0; i < this.Owner.loadedPlugins.Count; i++)
					{
						try
						{
							// The plugin object is passed as its own sender here, while its sdk
							// receives the original sender.
							this.Owner.loadedPlugins[i].OnReceiveClusterIM(this.Owner.loadedPlugins[i], this.Args);
							if (this.Owner.loadedPlugins[i].sdk != null)
							{
								this.Owner.loadedPlugins[i].sdk.OnReceiveClusterIM(this.Sender, this.Args);
							}
							// Cancel is read only after both calls, so either the plugin or its
							// sdk can set it to stop every later plugin from seeing the message.
							if (this.Args.Cancel)
							{
								this.Owner.Log("插件 \"{0}\" 取消处理事件 OnReceiveClusterIM", new object[]
								{
									this.Owner.loadedPlugins[i].PluginName
								});
								break;
							}
						}
						catch (Exception ex)
						{
							// Logging instead of rethrowing lets the remaining plugins still run.
							// The Cancel check is skipped for the plugin that threw.
							this.Owner.Log("插件 \"{0}\" 处理 OnReceiveClusterIM 时发生异常: {1}\r\n{2}", new object[]
							{
								this.Owner.loadedPlugins[i].ToString(),
								ex.Message,
								ex.StackTrace
							});
						}
					}
					return;
				}
			}

			/// <summary>
			/// The prefix test uses StartsWith(string), which compares using the current culture.
			/// </summary>
			private static bool IsPluginForFile(Plugin c)
			{
				return c.FileName.StartsWith("Global.Plugin.QunServer");
			}
		}

		private sealed class NormalEventClosure
		{
			public NormalEventClosure()
			{
			}

			/// <summary>
			/// Hands the private message to the owner form's own handler rather than to the
			/// plugins.
			/// </summary>
			public void RunNormalIM()
			{
				this.Owner.OnNormalMessageReceived(this.Sender, this.Args);
			}

			/// <summary>
			/// Unlike group dispatch, there is no check on the sending account: every plugin is
			/// offered the message in order until one cancels.
			/// </summary>
			public void DispatchNormalIM()
			{
				for (int i = 0; i < this.Owner.loadedPlugins.Count; i++)
				{
					try
					{
						this.Owner.loadedPlugins[i].OnReceiveNormalIM(this.Owner.loadedPlugins[i], this.Args);
						if (this.Owner.loadedPlugins[i].sdk != null)
						{
							this.Owner.loadedPlugins[i].sdk.OnReceiveNormalIM(this.Sender, this.Args);
						}
						if (this.Args.Cancel)
						{
							this.Owner.Log("插件 \"{0}\" 取消处理事件 OnReceiveNormalIM", new object[]
							{
								this.Owner.loadedPlugins[i].PluginName
							});
							break;
						}
					}
					catch (Exception ex)
					{
						this.Owner.Log("插件 \"{0}\" 处理 OnReceiveNormalIM 时发生异常: {1}\r\n{2}", new object[]
						{
							this.Owner.loadedPlugins[i].ToString(),
							ex.Message,
							ex.StackTrace
						});
					}
				}
			}

			/// <summary>
			/// Owner, Sender and Args must be set before either method runs, because both methods
			/// use them directly.
			/// </summary>
			public MainForm Owner;

			public object Sender;

			public ReceiveNormalIMQQEventArgs Args;
		}

		private sealed class ClusterLookupState
		{
			public ClusterLookupState()
			{
			}

			public Match IdMatch;

			public MainForm Owner;

			public uint ExternalId;
		}

		private sealed class ClusterInfoFormatter
		{
			public ClusterInfoFormatter()
			{
			}

			public void AppendClusterLine(Cluster c)
			{
				// Writes one group's text and member count. For example, a group with 12 members
				// produces text ending in "有12名成员".
				StringBuilder stringBuilder = this.Output.AppendFormat("@qun<{0}> 有{1}名成员", c.ToString(), c.members.Count);
			}

			public MainForm.ClusterLookupState State;

			public StringBuilder Output;
		}

		private sealed class ClusterCountContext
		{
			public ClusterCountContext()
			{
			}

			public void AddMemberCount(Cluster c)
			{
				// Summed across a ForEach over groups. Starting from 0, groups of 10 and 25
				// members leave MemberTotal at 35.
				this.MemberTotal += c.members.Count;
			}

			public MainForm.ClusterLookupState State;

			public int MemberTotal;
		}

		private sealed class ExportContext
		{
			public ExportContext()
			{
			}

			public void AppendFriendLine(Friend c)
			{
				StringBuilder stringBuilder = this.Output.AppendFormat("@Friend<{0}> {1}", c.QQ, c.NickName);
			}

			public void AppendClusterMembers(Cluster c)
			{
				// A new formatter is made for each group so every member line can carry that
				// group's external id and name.
				MainForm.ExportContext.MemberRowFormatter formatter = new MainForm.ExportContext.MemberRowFormatter();
				formatter.Parent = this;
				formatter.State = this.State;
				formatter.Cluster = c;
				formatter.Cluster.members.ForEach(new Action<ClusterMember>(formatter.AppendMemberLine));
			}

			public MainForm.ClusterLookupState State;

			public StringBuilder Output;

			private sealed class MemberRowFormatter
			{
				public MemberRowFormatter()
				{
				}

				public void AppendMemberLine(ClusterMember c)
				{
					StringBuilder stringBuilder = this.Parent.Output.AppendFormat("@ClusterMember<{0}> {1} IN Cluster<{2}> {3}", new object[]
					{
						c.QQ,
						c.Nick,
						this.Cluster.ExternalId,
						this.Cluster.Name
					});
				}

				public MainForm.ExportContext Parent;

				public MainForm.ClusterLookupState State;

				public Cluster Cluster;
			}
		}

		private sealed class FriendLabelFormatter
		{
			public FriendLabelFormatter()
			{
			}

			public void AppendFriendLabel(Friend c)
			{
				StringBuilder stringBuilder = this.Output.AppendFormat("@Friend<{0}> 在线", c);
			}

			public MainForm.ClusterLookupState State;

			public StringBuilder Output;
		}

		private sealed class ClusterIdMatcher
		{
			public ClusterIdMatcher()
			{
			}

			public bool MatchesExternalId(Cluster c)
			{
				// Compares only ExternalId, so it can serve as the predicate for picking one group
				// out of a list.
				return c.ExternalId == this.ExternalId;
			}

			public MainForm.ClusterLookupState State;

			public uint ExternalId;
		}

		private sealed class ClusterIdFinder
		{
			public ClusterIdFinder()
			{
			}

			public bool MatchesClusterId(Cluster c)
			{
				return c.ExternalId == this.ExternalId;
			}

			public MainForm.ClusterLookupState State;

			public uint ExternalId;
		}

		private sealed class ClusterMembersContext
		{
			public ClusterMembersContext()
			{
			}

			public void AppendMemberLabel(ClusterMember c)
			{
				StringBuilder stringBuilder = this.Output.AppendFormat("@ClusterMember<{0}> 在线", c.ToString());
			}

			public MainForm.ClusterIdFinder Finder;

			public MainForm.ClusterLookupState State;

			public StringBuilder Output;
		}

		private sealed class ClusterMemberRemover
		{
			public ClusterMemberRemover()
			{
			}

			public bool MatchesCluster(Cluster c)
			{
				return c.ExternalId == this.ExternalId;
			}

			public void RemoveMember(ClusterMember c)
			{
				// Asks the client to remove this member from the stored group, addressed by the
				// group's external id. The returned string is not examined.
				string str = this.State.Owner.client.RemoveMember(this.Cluster.ExternalId, c.QQ);
			}

			public bool IsRemovable(ClusterMember c)
			{
				// True only for members who are not the signed-in account, are not the group
				// creator, and for whom IsAdmin returns true.
				return c.QQ != this.State.Owner.client.User.QQ && c.QQ != this.Cluster.Creator && c.IsAdmin();
			}

			public MainForm.ClusterLookupState State;

			public uint ExternalId;

			public Cluster Cluster;
		}

		private sealed partial class ClusterFlagsHolder
		{
			public ClusterFlagsHolder()
			{
			}

			public MainForm.ClusterLookupState Context;

			public ushort Flags;
		}
	}
}
