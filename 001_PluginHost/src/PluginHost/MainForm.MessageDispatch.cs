/*
 * Fans each incoming messenger event out to the loaded plugins through small per-event objects
 * that capture the form, the event sender and its arguments. Each object has a Forward method that
 * passes the captured event to the matching MainForm handler. Its dispatcher walks loadedPlugins
 * in list order, calling each plugin's own handler and then its sdk handler when one is set. Every
 * plugin receives the same Args instance, so a plugin that sets Cancel ends the walk, the
 * remaining plugins never see the event, and the cancelling plugin's name is logged. A plugin
 * exception is logged with its message and stack trace, and the walk moves on to the next plugin.
 */
#pragma warning disable 1591

namespace PluginHost {
    using ValdaRio.Forms;
    using ValdaRio.Framework.Entities;
    using ValdaRio.Framework.SDK;
    using System;
    using System.Linq;
    internal sealed partial class MainForm : FormBase {
        private sealed partial class AddMeFriendDispatcher {
            /// <summary>
            /// Passes the captured Sender and Args to the host form's add-me-friend handler, so
            /// both must be assigned before this is called.
            /// </summary>
            public void ForwardAddMeFriend() {
                Host.HandleAddMeFriend(this.Sender, this.Args);
            }
            public void DispatchAddMeFriend() {
                // The start index and the step added at the bottom are both read from
                // ResourceData. The bound is checked against loadedPlugins.Count on every pass, so
                // a list that changes size during dispatch changes how far the walk goes.
                int c = ResourceData.ReadInt32(15760);
                while (c < this.Host.loadedPlugins.Count) {
                    try {
                        // The plugin is passed as the sender to its own handler, while the sdk
                        // handler below receives the original event sender.
                        this.Host.loadedPlugins[c].OnAddMeFriend(this.Host.loadedPlugins[c], this.Args);
                        if (this.Host.loadedPlugins[c].sdk != null) {
                            this.Host.loadedPlugins[c].sdk.OnAddMeFriend(this.Sender, this.Args);
                        }

                        // Cancel is read only after both handlers of this plugin have run, so
                        // cancelling from either one skips every later plugin.
                        if (this.Args.Cancel) {
                            // Builds the format arguments for the cancellation log entry, holding
                            // the cancelling plugin's name.
                            object[] cancelArgs = new object[ResourceData.ReadInt32(15764)];
                            cancelArgs[ResourceData.ReadInt32(15768)] = this.Host.loadedPlugins[c].PluginName;
                            this.Host.Log(StringTable.GetString(32196), cancelArgs);
                            break;
                        }
                    } catch (System.Exception exc) {
                        // A failure in either handler of one plugin is logged and does not stop
                        // the walk. The entry holds the plugin joined with a StringTable text, the
                        // exception message and the stack trace.
                        object[] errorArgs = new object[ResourceData.ReadInt32(15772)];
                        errorArgs[ResourceData.ReadInt32(15776)] = string.Concat(this.Host.loadedPlugins[c], StringTable.GetString(10162));
                        errorArgs[ResourceData.ReadInt32(15780)] = exc.Message;
                        errorArgs[ResourceData.ReadInt32(15784)] = exc.StackTrace;
                        this.Host.Log(StringTable.GetString(8779), errorArgs);
                    }
                    // The step is added after the try/catch, so it runs after both success and a
                    // logged failure. Only break leaves the loop early.
                    c += ResourceData.ReadInt32(15788);
                }
            }
        }

        /// <summary>
        /// Holds one group-invitation event. Owner, Sender and Args must be assigned before either
        /// method is called.
        /// </summary>
        private sealed class AddedToClusterInviteContext {
            public MainForm Owner;
            public System.Object Sender;
            public AddedToClusterInviteQQEventArgs Args;
            public void ForwardAddedToClusterInvite() {
                Owner.HandleAddedToClusterInvite(this.Sender, this.Args);
            }
            public void DispatchAddedToClusterInvite() {
                // Same order as the add-me-friend walk: the plugin handler, then the sdk handler,
                // then a Cancel check that ends the walk.
                int c = ResourceData.ReadInt32(15792);
                while (c < this.Owner.loadedPlugins.Count) {
                    try {
                        this.Owner.loadedPlugins[c].OnAddedToClusterInvite(this.Owner.loadedPlugins[c], this.Args);
                        if (this.Owner.loadedPlugins[c].sdk != null) {
                            this.Owner.loadedPlugins[c].sdk.OnAddedToClusterInvite(this.Sender, this.Args);
                        }

                        if (this.Args.Cancel) {
                            object[] cancelArgs = new object[ResourceData.ReadInt32(15796)];
                            cancelArgs[ResourceData.ReadInt32(15800)] = this.Owner.loadedPlugins[c].PluginName;
                            this.Owner.Log(StringTable.GetString(32196), cancelArgs);
                            break;
                        }
                    } catch (System.Exception exc) {
                        object[] errorArgs = new object[ResourceData.ReadInt32(15804)];
                        // This error entry differs from the other dispatchers only in the
                        // StringTable text joined to the plugin.
                        errorArgs[ResourceData.ReadInt32(15808)] = string.Concat(this.Owner.loadedPlugins[c], StringTable.GetString(10054));
                        errorArgs[ResourceData.ReadInt32(15812)] = exc.Message;
                        errorArgs[ResourceData.ReadInt32(15816)] = exc.StackTrace;
                        this.Owner.Log(StringTable.GetString(8779), errorArgs);
                    }
                    c += ResourceData.ReadInt32(15820);
                }
            }
        }

        /// <summary>
        /// Holds one group-join event. Its walk follows the same cancel and error rules as the
        /// other dispatchers.
        /// </summary>
        private sealed class AddedToClusterContext {
            public MainForm Owner;
            public System.Object Sender;
            public AddedToClusterQQEventArgs Args;
            public void ForwardAddedToCluster() {
                Owner.HandleAddedToCluster(this.Sender, this.Args);
            }
            public void DispatchAddedToCluster() {
                int c = ResourceData.ReadInt32(15824);
                while (c < this.Owner.loadedPlugins.Count) {
                    try {
                        this.Owner.loadedPlugins[c].OnAddedToCluster(this.Owner.loadedPlugins[c], this.Args);
                        if (this.Owner.loadedPlugins[c].sdk != null) {
                            this.Owner.loadedPlugins[c].sdk.OnAddedToCluster(this.Sender, this.Args);
                        }

                        if (this.Args.Cancel) {
                            object[] cancelArgs = new object[ResourceData.ReadInt32(15828)];
                            cancelArgs[ResourceData.ReadInt32(15832)] = this.Owner.loadedPlugins[c].PluginName;
                            this.Owner.Log(StringTable.GetString(32196), cancelArgs);
                            break;
                        }
                    } catch (System.Exception exc) {
                        object[] errorArgs = new object[ResourceData.ReadInt32(15836)];
                        errorArgs[ResourceData.ReadInt32(15840)] = string.Concat(this.Owner.loadedPlugins[c], StringTable.GetString(10342));
                        errorArgs[ResourceData.ReadInt32(15844)] = exc.Message;
                        errorArgs[ResourceData.ReadInt32(15848)] = exc.StackTrace;
                        this.Owner.Log(StringTable.GetString(8779), errorArgs);
                    }
                    c += ResourceData.ReadInt32(15852);
                }
            }
        }

        /// <summary>
        /// Captures a system notice. Besides forwarding to OnSystemMessage, it offers a predicate
        /// that matches a cluster against the notice.
        /// </summary>
        private sealed class SystemMessageContext {
            public MainForm Owner;
            public System.Object Sender;
            public SystemMessageQQEventArgs Args;
            public void ForwardSystemMessage() {
                Owner.OnSystemMessage(this.Sender, this.Args);
            }
            public System.Boolean ClusterMatchesExternalId(Cluster c) {
                // Compares the cluster's ExternalId with the notice's Id using ==. Args is read
                // when the predicate runs, so it must already be set.
                return c.ExternalId == this.Args.Id;
            }
        }
        /// <summary>
        /// Pairs a system-notice context with one index into the client's OtherQQRobots list,
        /// giving a member predicate for that one robot.
        /// </summary>
        private sealed class ClusterScanContext {
            public SystemMessageContext Parent;
            public System.Int32 RobotIndex;
            public System.Boolean IsOtherRobotMember(ClusterMember c) {
                // RobotIndex must lie within OtherQQRobots or the indexer throws. Parent and its
                // Owner must also be set.
                return c.QQ == Parent.Owner.client.Config.OtherQQRobots[this.RobotIndex];
            }
        }

        /// <summary>
        /// Holds one temporary-chat event, dispatched under the same cancel and error rules.
        /// </summary>
        private sealed class ReceiveTempImDispatcher {
            public MainForm Owner;
            public System.Object Sender;
            public ReceiveTempIMQQEventArgs Args;
            public void ForwardReceiveTempIM() {
                Owner.OnTempMessageReceived(this.Sender, this.Args);
            }
            public void DispatchReceiveTempIM() {
                int c = ResourceData.ReadInt32(15856);
                while (c < this.Owner.loadedPlugins.Count) {
                    try {
                        this.Owner.loadedPlugins[c].OnReceiveTempIM(this.Owner.loadedPlugins[c], this.Args);
                        if (this.Owner.loadedPlugins[c].sdk != null) {
                            this.Owner.loadedPlugins[c].sdk.OnReceiveTempIM(this.Sender, this.Args);
                        }

                        if (this.Args.Cancel) {
                            object[] cancelArgs = new object[ResourceData.ReadInt32(15860)];
                            cancelArgs[ResourceData.ReadInt32(15864)] = this.Owner.loadedPlugins[c].PluginName;
                            this.Owner.Log(StringTable.GetString(32196), cancelArgs);
                            break;
                        }
                    } catch (System.Exception exc) {
                        object[] errorArgs = new object[ResourceData.ReadInt32(15868)];
                        errorArgs[ResourceData.ReadInt32(15872)] = string.Concat(this.Owner.loadedPlugins[c], StringTable.GetString(10526));
                        errorArgs[ResourceData.ReadInt32(15876)] = exc.Message;
                        errorArgs[ResourceData.ReadInt32(15880)] = exc.StackTrace;
                        this.Owner.Log(StringTable.GetString(8779), errorArgs);
                    }
                    c += ResourceData.ReadInt32(15884);
                }
            }
        }

        /// <summary>
        /// Routes a subject message either to a single plugin or to all of them, depending on who
        /// sent it.
        /// </summary>
        private sealed class ReceiveSubjectImDispatcher {
            public MainForm Owner;
            public System.Object Sender;
            public ReceiveSubjectIMQQEventArgs Args;
            public void ForwardReceiveSubjectIM() {
                Owner.OnSubjectMessageReceived(this.Sender, this.Args);
            }
            /// <summary>
            /// Created on first use and shared by all instances, because the filter reads no
            /// instance state.
            /// </summary>
            private static System.Func<Plugin, System.Boolean> pluginFilterCache;
            public void RouteSubjectIM() {
                // A message whose QQ equals the logged-in user's goes only to the first plugin
                // that IsRobotPlugin accepts, never through the general walk below.
                if (this.Args.QQ == this.Owner.client.User.QQ) {
                    if (pluginFilterCache == null) {
                        pluginFilterCache = new System.Func<Plugin, System.Boolean>(IsRobotPlugin);
                    }
                    // FirstOrDefault yields null when no plugin matches, and the message is then
                    // dropped. On this path the handler gets the event's Sender rather than the
                    // plugin, and there is no sdk call or Cancel check.
                    var c = this.Owner.loadedPlugins.FirstOrDefault(pluginFilterCache);
                    if (c != null) {
                        c.OnReceiveSubjectIM(this.Sender, this.Args);
                    }

                    // Returning here keeps the user's own message from also reaching every plugin.
                    return;
                }

                // The same walk as in the other dispatchers, written as a for loop. Its start and
                // step come from ResourceData, and a Cancel break ends it.
                for (int i = ResourceData.ReadInt32(15888); i < (this.Owner.loadedPlugins.Count); i += ResourceData.ReadInt32(15916)) {
                    try {
                        this.Owner.loadedPlugins[i].OnReceiveSubjectIM(this.Owner.loadedPlugins[i], this.Args);
                        if (this.Owner.loadedPlugins[i].sdk != null) {
                            this.Owner.loadedPlugins[i].sdk.OnReceiveSubjectIM(this.Sender, this.Args);
                        }

                        if (this.Args.Cancel) {
                            object[] cancelArgs = new object[ResourceData.ReadInt32(15892)];
                            cancelArgs[ResourceData.ReadInt32(15896)] = this.Owner.loadedPlugins[i].PluginName;
                            this.Owner.Log(StringTable.GetString(32196), cancelArgs);
                            break;
                        }
                    } catch (System.Exception exc) {
                        object[] errorArgs = new object[ResourceData.ReadInt32(15900)];
                        errorArgs[ResourceData.ReadInt32(15904)] = string.Concat(this.Owner.loadedPlugins[i], StringTable.GetString(32547));
                        errorArgs[ResourceData.ReadInt32(15908)] = exc.Message;
                        errorArgs[ResourceData.ReadInt32(15912)] = exc.StackTrace;
                        this.Owner.Log(StringTable.GetString(8779), errorArgs);
                    }
                }
            }
            /// <summary>
            /// Matches plugins whose FileName starts with a StringTable prefix. StartsWith with a
            /// single string argument compares culture-sensitively.
            /// </summary>
            private static System.Boolean IsRobotPlugin(Plugin c) {
                return c.FileName.StartsWith(StringTable.GetString(32562));
            }
        }

        private sealed partial class ClusterEventClosure {
            /// <summary>
            /// Owner, Sender and Args capture one group message for ForwardClusterIM.
            /// </summary>
            public MainForm Owner;
            public System.Object Sender;
            public ReceiveClusterIMQQEventArgs Args;
            /// <summary>
            /// Static, so one cached filter is shared by every instance of this class.
            /// </summary>
            private static System.Func<Plugin, System.Boolean> cachedPluginFilter;
            public void ForwardClusterIM() {
                Owner.OnClusterMessageReceived(this.Sender, this.Args);
            }
        }
    }
}
#pragma warning restore 1591
