/*
 * Fans network events out to every loaded plugin, with one small class per event kind. Each class
 * holds the host form, the original sender and the event arguments. Its Relay method hands these
 * to a host handler, and its Dispatch method walks Host.loadedPlugins in list order. For each
 * plugin, the plugin's own handler runs first with the plugin as sender, then its sdk handler, if
 * present, with the original sender, and every plugin shares one Args object. A set Cancel stops
 * the walk and is logged with the plugin's name; an exception is logged and the walk moves on.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using ValdaRio.Framework.SDK;

namespace PluginHost
{
	internal sealed partial class MainForm : ValdaRio.Forms.FormBase
	{
		private sealed partial class MemberExitClusterDispatch
		{
			/// <summary>
			/// Every plugin receives the same Args instance, so a change made by one plugin is seen
			/// by all later plugins, and a Cancel set by any of them ends the walk.
			/// </summary>
			public void DispatchMemberExitCluster()
			{
				// The start index and the step come from ResourceData rather than literals. The
				// loop re-reads loadedPlugins.Count on every pass, so a list that grows or shrinks
				// during dispatch changes where the walk stops.
				int index = ResourceData.ReadInt32(15536);
				while (index < this.Host.loadedPlugins.Count)
				{
					try
					{
						// The plugin itself is passed as sender here, while the sdk call below
						// gets the original Sender. If this call throws, the sdk call and the
						// Cancel check for this plugin are skipped.
						this.Host.loadedPlugins[index].OnMemberExitCluster(this.Host.loadedPlugins[index], this.Args);
						if (this.Host.loadedPlugins[index].sdk != null)
						{
							this.Host.loadedPlugins[index].sdk.OnMemberExitCluster(this.Sender, this.Args);
						}
						// Cancel is checked only after both handlers of a plugin have run, so the
						// plugin that sets it still runs its own sdk handler, and plugins after it
						// receive nothing.
						if (this.Args.Cancel)
						{
							MainForm form = this.Host;
							string format = StringTable.GetString(32196);
							// The array size and the slot that takes PluginName both come from
							// ResourceData, and the format comes from StringTable, so the log text
							// depends on those tables agreeing.
							object[] parameters = new object[ResourceData.ReadInt32(15540)];
							parameters[ResourceData.ReadInt32(15544)] = this.Host.loadedPlugins[index].PluginName;
							form.Log(format, parameters);
							return;
						}
					}
					catch (Exception ex)
					{
						// A failing plugin is logged with its exception message and stack trace,
						// and the loop goes on with the next plugin, so a throw inside one handler
						// does not stop later plugins.
						MainForm form = this.Host;
						string format = StringTable.GetString(8779);
						object[] parameters = new object[ResourceData.ReadInt32(15548)];
						// The first log argument joins the plugin object with a per-event string
						// from StringTable, which tells the event kinds apart in the shared error
						// format.
						parameters[ResourceData.ReadInt32(15552)] = string.Concat(this.Host.loadedPlugins[index], StringTable.GetString(9709));
						parameters[ResourceData.ReadInt32(15556)] = ex.Message;
						parameters[ResourceData.ReadInt32(15560)] = ex.StackTrace;
						form.Log(format, parameters);
					}
					// The step sits after the try/catch, so it runs whether the handlers returned
					// or threw; only the Cancel branch leaves without reaching it.
					index += ResourceData.ReadInt32(15564);
				}
			}
		}

		/// <summary>
		/// Holds one lost-connection event for two routes: back to the host through
		/// RelayLostConnection, or to every plugin through DispatchLostConnection.
		/// </summary>
		private sealed class ConnectionLostState
		{
			/// <summary>
			/// Host must be assigned before dispatching, because the loop condition reads
			/// Host.loadedPlugins outside the try, where a null is not caught.
			/// </summary>
			public MainForm Host;

			public object Sender;

			/// <summary>
			/// One shared instance goes to every plugin, and its Cancel flag is what the dispatch
			/// reads to stop early.
			/// </summary>
			public ValdaRio.Framework.SDK.LostConnectionQQEventArgs Args;

			/// <summary>
			/// Forwards Sender and Args unchanged to the host's OnConnectionLost, with no plugin
			/// loop and no error handling of its own.
			/// </summary>
			public void RelayLostConnection()
			{
				this.Host.OnConnectionLost(this.Sender, this.Args);
			}

			/// <summary>
			/// Follows the same walk as the member-exit dispatch, calling OnLostConnection on each
			/// plugin and then on its sdk.
			/// </summary>
			public void DispatchLostConnection()
			{
				int index = ResourceData.ReadInt32(15568);
				while (index < this.Host.loadedPlugins.Count)
				{
					try
					{
						this.Host.loadedPlugins[index].OnLostConnection(this.Host.loadedPlugins[index], this.Args);
						if (this.Host.loadedPlugins[index].sdk != null)
						{
							this.Host.loadedPlugins[index].sdk.OnLostConnection(this.Sender, this.Args);
						}
						// Args is shared, so a Cancel set before a handler threw stays set when
						// the next plugin runs, and unless a handler clears it, the walk stops
						// after that next plugin.
						if (this.Args.Cancel)
						{
							MainForm form = this.Host;
							string format = StringTable.GetString(32196);
							object[] parameters = new object[ResourceData.ReadInt32(15572)];
							parameters[ResourceData.ReadInt32(15576)] = this.Host.loadedPlugins[index].PluginName;
							form.Log(format, parameters);
							return;
						}
					}
					catch (Exception ex)
					{
						MainForm form = this.Host;
						string format = StringTable.GetString(8779);
						object[] parameters = new object[ResourceData.ReadInt32(15580)];
						parameters[ResourceData.ReadInt32(15584)] = string.Concat(this.Host.loadedPlugins[index], StringTable.GetString(9779));
						parameters[ResourceData.ReadInt32(15588)] = ex.Message;
						parameters[ResourceData.ReadInt32(15592)] = ex.StackTrace;
						form.Log(format, parameters);
					}
					index += ResourceData.ReadInt32(15596);
				}
			}
		}

		/// <summary>
		/// Carries one keep-alive event; RelayKeepAlive sends it to the host's OnKeepAlive, and
		/// DispatchKeepAlive sends it to each plugin.
		/// </summary>
		private sealed class KeepAliveDispatcher
		{
			public MainForm Host;

			public object Sender;

			public ValdaRio.Framework.SDK.KeepAliveQQEventArgs Args;

			public void RelayKeepAlive()
			{
				this.Host.OnKeepAlive(this.Sender, this.Args);
			}

			/// <summary>
			/// Keep-alive events follow the same per-plugin order: OnKeepAlive with the plugin as
			/// sender, then the sdk's OnKeepAlive with the original Sender.
			/// </summary>
			public void DispatchKeepAlive()
			{
				int index = ResourceData.ReadInt32(15600);
				while (index < this.Host.loadedPlugins.Count)
				{
					try
					{
						this.Host.loadedPlugins[index].OnKeepAlive(this.Host.loadedPlugins[index], this.Args);
						if (this.Host.loadedPlugins[index].sdk != null)
						{
							this.Host.loadedPlugins[index].sdk.OnKeepAlive(this.Sender, this.Args);
						}
						if (this.Args.Cancel)
						{
							MainForm form = this.Host;
							string format = StringTable.GetString(32196);
							object[] parameters = new object[ResourceData.ReadInt32(15604)];
							parameters[ResourceData.ReadInt32(15608)] = this.Host.loadedPlugins[index].PluginName;
							form.Log(format, parameters);
							return;
						}
					}
					catch (Exception ex)
					{
						MainForm form = this.Host;
						string format = StringTable.GetString(8779);
						object[] parameters = new object[ResourceData.ReadInt32(15612)];
						// The string joined with the plugin differs from the other dispatchers, so
						// error log lines show which event was being handled.
						parameters[ResourceData.ReadInt32(15616)] = string.Concat(this.Host.loadedPlugins[index], StringTable.GetString(9803));
						parameters[ResourceData.ReadInt32(15620)] = ex.Message;
						parameters[ResourceData.ReadInt32(15624)] = ex.StackTrace;
						form.Log(format, parameters);
					}
					index += ResourceData.ReadInt32(15628);
				}
			}
		}

		/// <summary>
		/// Holds one admin-change event; the relay goes to the host's OnClusterAdminChanged, and
		/// the dispatch walks the plugins.
		/// </summary>
		private sealed class ClusterAdminDispatcher
		{
			public MainForm Host;

			public object Sender;

			public ValdaRio.Framework.SDK.ClusterAdminChangedQQEventArgs Args;

			public void RelayClusterAdminChanged()
			{
				this.Host.OnClusterAdminChanged(this.Sender, this.Args);
			}

			public void DispatchClusterAdminChanged()
			{
				int index = ResourceData.ReadInt32(15632);
				while (index < this.Host.loadedPlugins.Count)
				{
					try
					{
						this.Host.loadedPlugins[index].OnClusterAdminChanged(this.Host.loadedPlugins[index], this.Args);
						if (this.Host.loadedPlugins[index].sdk != null)
						{
							this.Host.loadedPlugins[index].sdk.OnClusterAdminChanged(this.Sender, this.Args);
						}
						// A plugin that cancels an admin change keeps every plugin later in
						// loadedPlugins from seeing it, so list order sets priority.
						if (this.Args.Cancel)
						{
							MainForm form = this.Host;
							string format = StringTable.GetString(32196);
							object[] parameters = new object[ResourceData.ReadInt32(15636)];
							parameters[ResourceData.ReadInt32(15640)] = this.Host.loadedPlugins[index].PluginName;
							form.Log(format, parameters);
							return;
						}
					}
					catch (Exception ex)
					{
						MainForm form = this.Host;
						string format = StringTable.GetString(8779);
						object[] parameters = new object[ResourceData.ReadInt32(15644)];
						parameters[ResourceData.ReadInt32(15648)] = string.Concat(this.Host.loadedPlugins[index], StringTable.GetString(9928));
						parameters[ResourceData.ReadInt32(15652)] = ex.Message;
						parameters[ResourceData.ReadInt32(15656)] = ex.StackTrace;
						form.Log(format, parameters);
					}
					index += ResourceData.ReadInt32(15660);
				}
			}
		}

		/// <summary>
		/// Follows the same pattern for card changes, with the relay going to the host's
		/// OnCardChanged.
		/// </summary>
		private sealed class CardChangedDispatcher
		{
			public MainForm Host;

			public object Sender;

			public ValdaRio.Framework.SDK.CardChangedQQEventArgs Args;

			public void RelayCardChanged()
			{
				this.Host.OnCardChanged(this.Sender, this.Args);
			}

			/// <summary>
			/// When loadedPlugins.Count is not above the start index, the loop body never runs and
			/// nothing is logged.
			/// </summary>
			public void DispatchCardChanged()
			{
				int index = ResourceData.ReadInt32(15664);
				while (index < this.Host.loadedPlugins.Count)
				{
					try
					{
						this.Host.loadedPlugins[index].OnCardChanged(this.Host.loadedPlugins[index], this.Args);
						if (this.Host.loadedPlugins[index].sdk != null)
						{
							this.Host.loadedPlugins[index].sdk.OnCardChanged(this.Sender, this.Args);
						}
						if (this.Args.Cancel)
						{
							MainForm form = this.Host;
							string format = StringTable.GetString(32196);
							object[] parameters = new object[ResourceData.ReadInt32(15668)];
							parameters[ResourceData.ReadInt32(15672)] = this.Host.loadedPlugins[index].PluginName;
							form.Log(format, parameters);
							return;
						}
					}
					catch (Exception ex)
					{
						MainForm form = this.Host;
						string format = StringTable.GetString(8779);
						object[] parameters = new object[ResourceData.ReadInt32(15676)];
						parameters[ResourceData.ReadInt32(15680)] = string.Concat(this.Host.loadedPlugins[index], StringTable.GetString(9998));
						parameters[ResourceData.ReadInt32(15684)] = ex.Message;
						parameters[ResourceData.ReadInt32(15688)] = ex.StackTrace;
						form.Log(format, parameters);
					}
					index += ResourceData.ReadInt32(15692);
				}
			}
		}

		/// <summary>
		/// Carries a join request that needs approval, and its relay goes to the host's
		/// HandleAddToClusterNeedAuth rather than an On method.
		/// </summary>
		private sealed class AddToClusterAuthDispatcher
		{
			public MainForm Host;

			public object Sender;

			public ValdaRio.Framework.SDK.AddToClusterNeedAuthQQEventArgs Args;

			public void RelayAddToClusterNeedAuth()
			{
				this.Host.HandleAddToClusterNeedAuth(this.Sender, this.Args);
			}

			/// <summary>
			/// Plugins see the request one at a time in list order and can act on the shared Args;
			/// the first one that sets Cancel keeps the rest from seeing it.
			/// </summary>
			public void DispatchAddToClusterNeedAuth()
			{
				int index = ResourceData.ReadInt32(15696);
				while (index < this.Host.loadedPlugins.Count)
				{
					try
					{
						this.Host.loadedPlugins[index].OnAddToClusterNeedAuth(this.Host.loadedPlugins[index], this.Args);
						if (this.Host.loadedPlugins[index].sdk != null)
						{
							this.Host.loadedPlugins[index].sdk.OnAddToClusterNeedAuth(this.Sender, this.Args);
						}
						if (this.Args.Cancel)
						{
							MainForm form = this.Host;
							string format = StringTable.GetString(32196);
							object[] parameters = new object[ResourceData.ReadInt32(15700)];
							parameters[ResourceData.ReadInt32(15704)] = this.Host.loadedPlugins[index].PluginName;
							form.Log(format, parameters);
							return;
						}
					}
					catch (Exception ex)
					{
						MainForm form = this.Host;
						string format = StringTable.GetString(8779);
						object[] parameters = new object[ResourceData.ReadInt32(15708)];
						parameters[ResourceData.ReadInt32(15712)] = string.Concat(this.Host.loadedPlugins[index], StringTable.GetString(10054));
						parameters[ResourceData.ReadInt32(15716)] = ex.Message;
						parameters[ResourceData.ReadInt32(15720)] = ex.StackTrace;
						form.Log(format, parameters);
					}
					index += ResourceData.ReadInt32(15724);
				}
			}
		}

		/// <summary>
		/// Follows the same pattern for a friend request that needs approval, with the relay going
		/// to HandleAddMeFriendNeedAuth.
		/// </summary>
		private sealed class AddMeFriendAuthDispatcher
		{
			public MainForm Host;

			public object Sender;

			public ValdaRio.Framework.SDK.AddMeFriendNeedAuthQQEventArgs Args;

			public void RelayAddMeFriendNeedAuth()
			{
				this.Host.HandleAddMeFriendNeedAuth(this.Sender, this.Args);
			}

			public void DispatchAddMeFriendNeedAuth()
			{
				int index = ResourceData.ReadInt32(15728);
				while (index < this.Host.loadedPlugins.Count)
				{
					try
					{
						this.Host.loadedPlugins[index].OnAddMeFriendNeedAuth(this.Host.loadedPlugins[index], this.Args);
						if (this.Host.loadedPlugins[index].sdk != null)
						{
							this.Host.loadedPlugins[index].sdk.OnAddMeFriendNeedAuth(this.Sender, this.Args);
						}
						if (this.Args.Cancel)
						{
							MainForm form = this.Host;
							string format = StringTable.GetString(32196);
							object[] parameters = new object[ResourceData.ReadInt32(15732)];
							parameters[ResourceData.ReadInt32(15736)] = this.Host.loadedPlugins[index].PluginName;
							form.Log(format, parameters);
							// Returning here skips the index step and ends the method. Only the
							// log entry and the Cancel flag left on Args show that the walk
							// stopped early.
							return;
						}
					}
					catch (Exception ex)
					{
						MainForm form = this.Host;
						string format = StringTable.GetString(8779);
						object[] parameters = new object[ResourceData.ReadInt32(15740)];
						parameters[ResourceData.ReadInt32(15744)] = string.Concat(this.Host.loadedPlugins[index], StringTable.GetString(10114));
						parameters[ResourceData.ReadInt32(15748)] = ex.Message;
						parameters[ResourceData.ReadInt32(15752)] = ex.StackTrace;
						form.Log(format, parameters);
					}
					index += ResourceData.ReadInt32(15756);
				}
			}
		}

		private sealed partial class AddMeFriendDispatcher
		{
			/// <summary>
			/// Holds the same host, sender and shared Args trio as the other dispatchers, here for
			/// a friend-add event.
			/// </summary>
			public MainForm Host;

			public object Sender;

			public ValdaRio.Framework.SDK.AddMeFriendQQEventArgs Args;
		}
	}
}
