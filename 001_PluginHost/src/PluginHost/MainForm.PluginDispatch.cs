/*
 * Delivers account and group events from the host form to each loaded add-on, in list order. Each
 * small context class holds the host form, the original sender and the event arguments, so a
 * delegate bound to one of its methods carries that state with it. The Invoke methods pass that
 * state to a MainForm handler, and the Dispatch methods walk Host.loadedPlugins. Each add-on gets
 * its own handler first, with itself as sender, then its sdk handler with the original sender, if
 * it has one. A set Cancel flag ends the walk after a log entry, while an exception is logged with
 * its message and stack trace and the walk moves on.
 */
using ValdaRio.Framework.SDK;
using System;
namespace PluginHost
{
    internal sealed partial class MainForm : ValdaRio.Forms.FormBase
    {
        private sealed partial class LoginStatusContext
        {
            /// <summary>
            /// Every add-on's handlers get the same Args object, so a change made by one add-on is
            /// seen by every handler that runs after it, and a Cancel flag stays set once any
            /// handler sets it.
            /// </summary>
            public void DispatchLoginStatusChanged()
            {
                // The starting position comes from ResourceData rather than a literal, and the
                // amount added on each pass at the bottom of the loop does too.
                int index = ResourceData.ReadInt32(15344);
                // Count is read again on every pass, so the walk follows the list as it stands at
                // each step rather than a length taken at the start.
                while (index < Host.loadedPlugins.Count)
                {
                    try
                    {
                        // The add-on is passed as its own sender here, while the sdk call below
                        // passes the original Sender, so the two handlers can tell which source
                        // raised the call.
                        Host.loadedPlugins[index].OnLoginStatusChanged(Host.loadedPlugins[index], Args);
                        // An sdk object is optional, and an add-on without one only gets the call
                        // above.
                        if (Host.loadedPlugins[index].sdk != null)
                        {
                            Host.loadedPlugins[index].sdk.OnLoginStatusChanged(Sender, Args);
                        }
                        // Cancel is checked only after both handlers of the current add-on have
                        // run, so the sdk handler still runs even when the add-on's own handler
                        // set Cancel.
                        if (Args.Cancel)
                        {
                            MainForm host = Host;
                            // The cancellation message uses the same StringTable entry in every
                            // Dispatch method of this file.
                            string format = StringTable.GetString(32196);
                            // The array length and the slot it is filled at are both read from
                            // ResourceData, and the slot holds the PluginName of the add-on that
                            // cancelled.
                            object[] logArgs = new object[ResourceData.ReadInt32(15348)];
                            logArgs[ResourceData.ReadInt32(15352)] = Host.loadedPlugins[index].PluginName;
                            host.Log(format, logArgs);
                            // This leaves the loop without advancing, so no later add-on is
                            // called. If either handler throws, this check is skipped for that
                            // add-on, and a Cancel it set is only acted on after the next add-on's
                            // handlers run.
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        MainForm host = Host;
                        // The error format comes from a different StringTable entry than the one
                        // the other Dispatch methods in this file use for failures.
                        string format = StringTable.GetString(32219);
                        object[] logArgs = new object[ResourceData.ReadInt32(15356)];
                        // The first slot gets the add-on object joined with a table string, not
                        // its PluginName, unlike the cancellation entry.
                        logArgs[ResourceData.ReadInt32(15360)] = string.Concat(Host.loadedPlugins[index], StringTable.GetString(32534));
                        logArgs[ResourceData.ReadInt32(15364)] = ex.Message;
                        logArgs[ResourceData.ReadInt32(15368)] = ex.StackTrace;
                        // The exception is only logged here, so a failing add-on never stops the
                        // add-ons after it from being called.
                        host.Log(format, logArgs);
                    }
                    // The advance sits outside the try, so it runs after a caught exception as
                    // well and a throwing add-on is not retried.
                    index += ResourceData.ReadInt32(15372);
                }
            }
        }

        /// <summary>
        /// Carries the licence event for a delegate and has no dispatch loop, so add-ons are
        /// reached only through whatever MainForm.OnLicence does.
        /// </summary>
        private sealed class LicenceContext
        {
            /// <summary>
            /// Set by whoever builds the context, before InvokeLicence is called, since it is used
            /// without a null check.
            /// </summary>
            public MainForm Host;

            public object Sender;

            public LicenceQQEventArgs EventArgs;

            /// <summary>
            /// Forwards the stored sender and arguments unchanged.
            /// </summary>
            public void InvokeLicence()
            {
                Host.OnLicence(Sender, EventArgs);
            }
        }

        /// <summary>
        /// Holds the state for a status change, so that a delegate bound to either method can run
        /// later with the same sender and arguments.
        /// </summary>
        private sealed class StatusChangedContext
        {
            public MainForm Host;

            public object Sender;

            public StatusChangedQQEventArgs EventArgs;

            /// <summary>
            /// Forwards to OnStatusChanged, which is a separate entry point from the add-on loop
            /// in DispatchStatusChanged.
            /// </summary>
            public void InvokeStatusChanged()
            {
                Host.OnStatusChanged(Sender, EventArgs);
            }

            /// <summary>
            /// Uses the same loop as the login-status dispatch: add-on handler, optional sdk
            /// handler, Cancel check, then advance, with failures logged and skipped.
            /// </summary>
            public void DispatchStatusChanged()
            {
                int index = ResourceData.ReadInt32(15376);
                while (index < Host.loadedPlugins.Count)
                {
                    try
                    {
                        // EventArgs is shared by all add-ons, so what an earlier add-on changes is
                        // what later ones receive.
                        Host.loadedPlugins[index].OnStatusChanged(Host.loadedPlugins[index], EventArgs);
                        if (Host.loadedPlugins[index].sdk != null)
                        {
                            Host.loadedPlugins[index].sdk.OnStatusChanged(Sender, EventArgs);
                        }
                        // A Cancel flag set by either handler of this add-on is acted on here,
                        // before the next add-on is called.
                        if (EventArgs.Cancel)
                        {
                            MainForm host = Host;
                            string format = StringTable.GetString(32196);
                            object[] logArgs = new object[ResourceData.ReadInt32(15380)];
                            logArgs[ResourceData.ReadInt32(15384)] = Host.loadedPlugins[index].PluginName;
                            host.Log(format, logArgs);
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        MainForm host = Host;
                        string format = StringTable.GetString(8779);
                        object[] logArgs = new object[ResourceData.ReadInt32(15388)];
                        // The StringTable entry added to the add-on object differs per dispatcher,
                        // while the format comes from the entry shared by the other failure logs
                        // here.
                        logArgs[ResourceData.ReadInt32(15392)] = string.Concat(Host.loadedPlugins[index], StringTable.GetString(9447));
                        logArgs[ResourceData.ReadInt32(15396)] = ex.Message;
                        logArgs[ResourceData.ReadInt32(15400)] = ex.StackTrace;
                        host.Log(format, logArgs);
                    }
                    index += ResourceData.ReadInt32(15404);
                }
            }
        }

        /// <summary>
        /// Holds the sender and arguments of a signature change for the two methods below.
        /// </summary>
        private sealed class SignatureChangedContext
        {
            public MainForm Host;

            public object Sender;

            public SignatureChangedQQEventArgs EventArgs;

            /// <summary>
            /// Forwards to OnSignatureChanged with the stored state, apart from the add-on loop.
            /// </summary>
            public void InvokeSignatureChanged()
            {
                Host.OnSignatureChanged(Sender, EventArgs);
            }

            /// <summary>
            /// Walks the add-ons like the other dispatchers, and a set Cancel flag stops it after
            /// logging the PluginName of the add-on that set it.
            /// </summary>
            public void DispatchSignatureChanged()
            {
                int index = ResourceData.ReadInt32(15408);
                while (index < Host.loadedPlugins.Count)
                {
                    try
                    {
                        Host.loadedPlugins[index].OnSignatureChanged(Host.loadedPlugins[index], EventArgs);
                        if (Host.loadedPlugins[index].sdk != null)
                        {
                            Host.loadedPlugins[index].sdk.OnSignatureChanged(Sender, EventArgs);
                        }
                        if (EventArgs.Cancel)
                        {
                            MainForm host = Host;
                            string format = StringTable.GetString(32196);
                            object[] logArgs = new object[ResourceData.ReadInt32(15412)];
                            logArgs[ResourceData.ReadInt32(15416)] = Host.loadedPlugins[index].PluginName;
                            host.Log(format, logArgs);
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        MainForm host = Host;
                        string format = StringTable.GetString(8779);
                        object[] logArgs = new object[ResourceData.ReadInt32(15420)];
                        logArgs[ResourceData.ReadInt32(15424)] = string.Concat(Host.loadedPlugins[index], StringTable.GetString(9518));
                        logArgs[ResourceData.ReadInt32(15428)] = ex.Message;
                        logArgs[ResourceData.ReadInt32(15432)] = ex.StackTrace;
                        host.Log(format, logArgs);
                    }
                    // Runs on both the normal and the caught-exception path, so the loop always
                    // moves past the current add-on.
                    index += ResourceData.ReadInt32(15436);
                }
            }
        }

        /// <summary>
        /// Holds the sender and arguments of a refused group join for the forward and dispatch
        /// methods.
        /// </summary>
        private sealed class RejectJoinClusterDispatch
        {
            public MainForm Host;

            public object Sender;

            public RejectJoinClusterQQEventArgs EventArgs;

            public void InvokeRejectJoinCluster()
            {
                Host.OnRejectJoinCluster(Sender, EventArgs);
            }

            /// <summary>
            /// Walks the add-ons in list order, with each sdk handler running after the add-on's
            /// own handler and getting the original Sender.
            /// </summary>
            public void DispatchRejectJoinCluster()
            {
                int index = ResourceData.ReadInt32(15440);
                while (index < Host.loadedPlugins.Count)
                {
                    try
                    {
                        Host.loadedPlugins[index].OnRejectJoinCluster(Host.loadedPlugins[index], EventArgs);
                        if (Host.loadedPlugins[index].sdk != null)
                        {
                            Host.loadedPlugins[index].sdk.OnRejectJoinCluster(Sender, EventArgs);
                        }
                        // Both handlers of an add-on have run by the time this is checked.
                        if (EventArgs.Cancel)
                        {
                            MainForm host = Host;
                            string format = StringTable.GetString(32196);
                            object[] logArgs = new object[ResourceData.ReadInt32(15444)];
                            logArgs[ResourceData.ReadInt32(15448)] = Host.loadedPlugins[index].PluginName;
                            host.Log(format, logArgs);
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        MainForm host = Host;
                        string format = StringTable.GetString(8779);
                        object[] logArgs = new object[ResourceData.ReadInt32(15452)];
                        logArgs[ResourceData.ReadInt32(15456)] = string.Concat(Host.loadedPlugins[index], StringTable.GetString(9576));
                        logArgs[ResourceData.ReadInt32(15460)] = ex.Message;
                        logArgs[ResourceData.ReadInt32(15464)] = ex.StackTrace;
                        host.Log(format, logArgs);
                    }
                    index += ResourceData.ReadInt32(15468);
                }
            }
        }

        /// <summary>
        /// Holds the sender and arguments of a vibration alert for the two methods below.
        /// </summary>
        private sealed class ReceiveVibrationDispatch
        {
            public MainForm Host;

            public object Sender;

            public ReceiveVibrationQQEventArgs EventArgs;

            public void InvokeReceiveVibration()
            {
                Host.OnReceiveVibration(Sender, EventArgs);
            }

            /// <summary>
            /// Walks the add-ons, stopping on Cancel and logging then skipping any add-on that
            /// throws.
            /// </summary>
            public void DispatchReceiveVibration()
            {
                int index = ResourceData.ReadInt32(15472);
                while (index < Host.loadedPlugins.Count)
                {
                    try
                    {
                        Host.loadedPlugins[index].OnReceiveVibration(Host.loadedPlugins[index], EventArgs);
                        if (Host.loadedPlugins[index].sdk != null)
                        {
                            Host.loadedPlugins[index].sdk.OnReceiveVibration(Sender, EventArgs);
                        }
                        // When this ends the walk, the PluginName logged is that of the add-on
                        // whose handlers just ran.
                        if (EventArgs.Cancel)
                        {
                            MainForm host = Host;
                            string format = StringTable.GetString(32196);
                            object[] logArgs = new object[ResourceData.ReadInt32(15476)];
                            logArgs[ResourceData.ReadInt32(15480)] = Host.loadedPlugins[index].PluginName;
                            host.Log(format, logArgs);
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        MainForm host = Host;
                        string format = StringTable.GetString(8779);
                        object[] logArgs = new object[ResourceData.ReadInt32(15484)];
                        logArgs[ResourceData.ReadInt32(15488)] = string.Concat(Host.loadedPlugins[index], StringTable.GetString(9641));
                        logArgs[ResourceData.ReadInt32(15492)] = ex.Message;
                        logArgs[ResourceData.ReadInt32(15496)] = ex.StackTrace;
                        host.Log(format, logArgs);
                    }
                    index += ResourceData.ReadInt32(15500);
                }
            }
        }

        /// <summary>
        /// Holds the sender and arguments of a level change, and its forward method calls
        /// OnQQLevelChanged rather than a method with a 2 suffix.
        /// </summary>
        private sealed class QQLevelDispatch
        {
            public MainForm Host;

            public object Sender;

            public QQLevelQQEventArgs EventArgs;

            public void InvokeQQLevel()
            {
                Host.OnQQLevelChanged(Sender, EventArgs);
            }

            /// <summary>
            /// Walks the add-ons with the same order of handler calls, Cancel checks and logging as
            /// the dispatchers above.
            /// </summary>
            public void DispatchQQLevel()
            {
                int index = ResourceData.ReadInt32(15504);
                while (index < Host.loadedPlugins.Count)
                {
                    try
                    {
                        Host.loadedPlugins[index].OnQQLevel(Host.loadedPlugins[index], EventArgs);
                        if (Host.loadedPlugins[index].sdk != null)
                        {
                            Host.loadedPlugins[index].sdk.OnQQLevel(Sender, EventArgs);
                        }
                        if (EventArgs.Cancel)
                        {
                            MainForm host = Host;
                            string format = StringTable.GetString(32196);
                            object[] logArgs = new object[ResourceData.ReadInt32(15508)];
                            logArgs[ResourceData.ReadInt32(15512)] = Host.loadedPlugins[index].PluginName;
                            host.Log(format, logArgs);
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        MainForm host = Host;
                        string format = StringTable.GetString(8779);
                        object[] logArgs = new object[ResourceData.ReadInt32(15516)];
                        logArgs[ResourceData.ReadInt32(15520)] = string.Concat(Host.loadedPlugins[index], StringTable.GetString(9650));
                        logArgs[ResourceData.ReadInt32(15524)] = ex.Message;
                        logArgs[ResourceData.ReadInt32(15528)] = ex.StackTrace;
                        host.Log(format, logArgs);
                    }
                    // The step is read from ResourceData on every pass, like the starting
                    // position.
                    index += ResourceData.ReadInt32(15532);
                }
            }
        }

        private sealed partial class MemberExitClusterDispatch
        {
            /// <summary>
            /// Set before InvokeMemberExitCluster is called, since it is used without a null check.
            /// </summary>
            public MainForm Host;

            public object Sender;

            /// <summary>
            /// Named Args rather than EventArgs, like the field the login-status dispatch reads.
            /// </summary>
            public MemberExitClusterQQEventArgs Args;

            /// <summary>
            /// Forwards the stored sender and arguments to OnMemberExitCluster unchanged.
            /// </summary>
            public void InvokeMemberExitCluster()
            {
                Host.OnMemberExitCluster(Sender, Args);
            }
        }
    }
}
