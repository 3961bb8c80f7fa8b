/*
 * Reacts to client events for the main window: system notices refresh the friend and cluster list
 * views, and incoming temporary and subject chats are logged, filtered and then passed to a
 * background task. Each handler packs sender, args and the form into a small context object. When
 * it is called off the UI thread, it queues that object's forward method with BeginInvoke and
 * returns, so the code after the check runs on the UI thread. Changes to the cluster list happen
 * under clusterListLock. Failures inside a handler are caught and logged with their message and
 * stack trace instead of being rethrown.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using ValdaRio.Framework;
using ValdaRio.Framework.SDK;
using ValdaRio.Forms;
using ValdaRio.Framework.Entities;

namespace PluginHost
{
	internal sealed partial class MainForm : FormBase
	{
        private void OnSystemMessage(object sender, SystemMessageQQEventArgs args)
        {
            // Holds the object actually passed to Monitor.Enter, so the finally block exits the
            // same monitor that was entered.
            object lockObject = default(object);
            {
                ListViewItem nickItem;
                Friend nickFriend;
                ListViewItem signatureItem;
                Friend signatureFriend;
                ListViewItem statusItem;
                Friend statusFriend;
                Cluster cluster;
                Func<ValdaRio.Framework.Entities.ClusterMember, bool> isOtherRobot;
                ClusterScanContext scan;
                ListViewItem clusterItem;
                ValdaRio.Framework.Entities.ClusterMember ownMember;
                bool lockTaken;
                ThreadStart forward;
                Func<ValdaRio.Framework.Entities.Cluster, bool> matchesCluster;
                SystemMessageContext context;
                // The context carries sender, args and the form. Delegates built from it, such as
                // matchesCluster and the forward call, read these values instead of the method's
                // parameters.
                context = new SystemMessageContext();
                context.Sender = sender;
                context.Args = args;
                context.Owner = this;
                // Off the UI thread the call is queued with BeginInvoke and the handler returns at
                // once without waiting, so no list view is touched from a background thread.
                if (base.InvokeRequired)
                {
                    forward = new ThreadStart(context.ForwardSystemMessage);
                    var asyncResult = BeginInvoke(forward);
                    return;
                }
                try
                {
                    SystemMessage message;
                    message = context.Args.Message;
                    switch (message)
                    {
                        case SystemMessage.FriendNickNameChanged:
                            {
                                // The loop rewrites every friend row from its own Friend object.
                                // It does not look up one changed friend.
                                var nickEnumerator = friendList.Items.GetEnumerator();
                                try
                                {
                                    while (nickEnumerator.MoveNext())
                                    {
                                        nickItem = (ListViewItem)nickEnumerator.Current;
                                        // The as-cast yields null when a row's Tag is not a
                                        // Friend. The next line then throws, the outer catch logs
                                        // it, and the rows after it keep their old text.
                                        nickFriend = nickItem.Tag as Friend;
                                        // The column index comes from ResourceData.ReadInt32. The
                                        // other two friend cases read theirs the same way.
                                        nickItem.SubItems[ResourceData.ReadInt32(6840)].Text = nickFriend.NickName;
                                    }
                                }
                                finally
                                {
                                    // Disposing the enumerator when it supports IDisposable
                                    // repeats what a foreach loop does after enumeration.
                                    var nickDisposable = (nickEnumerator as System.IDisposable);
                                    if (nickDisposable != null)
                                    {
                                        nickDisposable.Dispose();
                                    }
                                }
                            }
                            break;
                        case SystemMessage.FriendSignatureChanged:
                            {
                                var signatureEnumerator = friendList.Items.GetEnumerator();
                                try
                                {
                                    while (signatureEnumerator.MoveNext())
                                    {
                                        signatureItem = (ListViewItem)signatureEnumerator.Current;
                                        signatureFriend = signatureItem.Tag as Friend;
                                        // The value is boxed before ToString, so the column shows
                                        // the type's own string form.
                                        signatureItem.SubItems[ResourceData.ReadInt32(6844)].Text = signatureFriend.Signature.ToString();
                                    }
                                }
                                finally
                                {
                                    var signatureDisposable = (signatureEnumerator as System.IDisposable);
                                    if (signatureDisposable != null)
                                    {
                                        signatureDisposable.Dispose();
                                    }
                                }
                            }
                            break;
                        case SystemMessage.FriendStatusChanged:
                            {
                                var statusEnumerator = friendList.Items.GetEnumerator();
                                try
                                {
                                    while (statusEnumerator.MoveNext())
                                    {
                                        statusItem = (ListViewItem)statusEnumerator.Current;
                                        statusFriend = statusItem.Tag as Friend;
                                        statusItem.SubItems[ResourceData.ReadInt32(6848)].Text = statusFriend.QQStatus.ToString();
                                    }
                                }
                                finally
                                {
                                    var statusDisposable = (statusEnumerator as System.IDisposable);
                                    if (statusDisposable != null)
                                    {
                                        statusDisposable.Dispose();
                                    }
                                }
                            }
                            break;
                        case SystemMessage.AddedToCluster:
                            // Monitor.Enter with a ref flag sets lockTaken only once the lock is
                            // held, so the finally block releases it only in that case.
                            lockTaken = (false);
                            try
                            {
                                System.Threading.Monitor.Enter(lockObject = clusterListLock, ref lockTaken);
                                matchesCluster = new Func<ValdaRio.Framework.Entities.Cluster, bool>(context.ClusterMatchesExternalId);
                                // FirstOrDefault returns null when no joined cluster matches the
                                // event's external id. Then no exit happens and no row is added or
                                // changed.
                                cluster = client.User.Clusters.FirstOrDefault(matchesCluster);
                                {
                                    // RobotIndex sits on the shared scan object, so the
                                    // isOtherRobot predicate reads the current loop index each
                                    // time it runs.
                                    scan = new ClusterScanContext();
                                    scan.Parent = context;
                                    scan.RobotIndex = 0;
                                    isOtherRobot = new Func<ValdaRio.Framework.Entities.ClusterMember, bool>(scan.IsOtherRobotMember);
                                    while (scan.RobotIndex < client.Config.OtherQQRobots.Count)
                                    {
                                        // Entries equal to the logged-in account are skipped, so
                                        // the bot never leaves a cluster just because it finds
                                        // itself there.
                                        if (client.Config.OtherQQRobots[scan.RobotIndex] != client.User.QQ)
                                        {
                                            // Example: if the config lists accounts A and B, the
                                            // bot is A and B is a member, then the bot leaves the
                                            // cluster on the iteration where RobotIndex points at
                                            // B.
                                            if (cluster != null && cluster.members.FirstOrDefault(isOtherRobot) != null)
                                            {
                                                string exitResult = client.ExitCluster(cluster.ExternalId);
                                                // The Contains check before Add records each
                                                // external id once, even when the same cluster is
                                                // joined and left again.
                                                Boolean added = (autoExitClusters.Contains(cluster.ExternalId) ? (false) : autoExitClusters.Add(cluster.ExternalId));
                                                string logText = "机器人自动退出群时结果";
                                                Log(logText, new object[]{
                                            cluster,
                                            client.Config.OtherQQRobots[scan.RobotIndex]});
                                                // Returning here skips creating the row. The finally
                                                // block still releases clusterListLock.
                                                return;
                                            }
                                        }
                                        scan.RobotIndex += 1;
                                    }
                                }
                                if (cluster != null)
                                {
                                    // Cluster.Tag and the row's Tag point at each other, so a
                                    // later notice for the same cluster reuses the existing row
                                    // instead of adding a second one.
                                    clusterItem = cluster.Tag as ListViewItem;
                                    if (clusterItem == null)
                                    {
                                        clusterItem = new ListViewItem(new string[]{
                                            cluster.ExternalId.ToString(),
                                            cluster.Name,
                                            cluster.members.Count.ToString(),
                                            cluster.Creator.ToString(),
                                            ""});
                                        clusterItem.Tag = cluster;
                                        cluster.Tag = clusterItem;
                                        clusterList.Items.Add(clusterItem);
                                    }
                                    // Rewriting columns 0 to 3 updates the name, member count and
                                    // creator of a row that already existed. For a new row they
                                    // get the same values again.
                                    clusterItem.SubItems[0].Text = cluster.ExternalId.ToString();
                                    clusterItem.SubItems[1].Text = cluster.Name;
                                    clusterItem.SubItems[2].Text = cluster.members.Count.ToString();
                                    clusterItem.SubItems[3].Text = cluster.Creator.ToString();
                                    ownMember = cluster.members.FirstOrDefault(IsOwnClusterMember);
                                    // Column 4 is "True" when the logged-in account created the
                                    // cluster, even if IsOwnClusterMember finds no member.
                                    // Otherwise it depends on that member's IsAdmin.
                                    if (cluster.Creator == client.User.QQ || (ownMember != null && ownMember.IsAdmin()))
                                    {
                                        clusterItem.SubItems[4].Text = ("True");
                                    }
                                    else
                                    {
                                        clusterItem.SubItems[4].Text = ("False");
                                    }
                                }
                                // This break leaves the switch from inside the try. The finally
                                // block below runs first and releases the lock.
                                break;
                            }
                            finally
                            {
                                if (lockTaken)
                                {
                                    System.Threading.Monitor.Exit(lockObject);
                                }
                            }
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the cases above is logged here with message and stack
                    // trace. For the cluster case, the lock has already been released by then.
                    string errorText = "消息分发时出错";
                    Log(errorText, new object[]{
                        "消息分发",
                        ex.Message,
                        ex.StackTrace});
                }
            }
        }

        private void OnTempMessageReceived(object sender, ReceiveTempIMQQEventArgs args)
        {
            ThreadStart forward;
            Action dispatch;
            ReceiveTempImDispatcher dispatcher;
            dispatcher = new ReceiveTempImDispatcher();
            dispatcher.Sender = sender;
            dispatcher.Args = args;
            dispatcher.Owner = this;
            // As in the system handler, off the UI thread the work is queued with BeginInvoke and
            // this call returns without waiting.
            if (base.InvokeRequired)
            {
                forward = new ThreadStart(dispatcher.ForwardReceiveTempIM);
                var asyncResult = BeginInvoke(forward);
                return;
            }
            try
            {
                // The raw message text also goes to the console, besides the log entry below.
                Console.WriteLine(dispatcher.Args.Message);
                string logText;
                logText = "收到临时会话消息";
                Log(logText, new object[]{
                    dispatcher.Args.QQ,
                    dispatcher.Args.ExternalId > (uint)0 ? dispatcher.Args.ExternalId.ToString() : "unknow",
                    dispatcher.Args.Message});
                // When OfflineMessage is off, messages sent before login are logged and dropped.
                // Example: logged in at 10:00, a message sent at 09:58 stops here, while one sent
                // at 10:01 goes on to dispatch.
                if (!client.Config.OfflineMessage)
                {
                    if (dispatcher.Args.SendTime < client.User.LoginTime)
                    {
                        string offlineText;
                        offlineText = "处理离线消息已关闭";
                        Log(offlineText, new object[]{
                            dispatcher.Args.QQ,
                            dispatcher.Args.Message});
                        return;
                    }
                }
                TaskFactory factory;
                factory = Task.Factory;
                dispatch = new Action(dispatcher.DispatchReceiveTempIM);
                // StartNew returns at once. The catch below only sees exceptions raised before the
                // task is scheduled, not ones thrown inside DispatchReceiveTempIM.
                factory.StartNew(dispatch);
            }
            catch (Exception ex)
            {
                string errorText = "时出错";
                Log(errorText, new object[]{
                    "☆临时会话☆",
                    ex.Message,
                    ex.StackTrace});
            }
        }

        private void OnSubjectMessageReceived(object sender, ReceiveSubjectIMQQEventArgs args)
        {
            ThreadStart forward;
            Action route;
            ReceiveSubjectImDispatcher dispatcher;
            dispatcher = new ReceiveSubjectImDispatcher();
            dispatcher.Sender = sender;
            dispatcher.Args = args;
            dispatcher.Owner = this;
            if (base.InvokeRequired)
            {
                forward = new ThreadStart(dispatcher.ForwardReceiveSubjectIM);
                var asyncResult = BeginInvoke(forward);
                return;
            }
            try
            {
                string logText;
                logText = "收到群消息";
                Log(logText, new object[]{
                    dispatcher.Args.QQ,
                    dispatcher.Args.ClusterId,
                    dispatcher.Args.Message});
                // ExitSubject is checked before the offline filter. While it is set, every subject
                // message is logged, the bot leaves that subject, and nothing reaches
                // RouteSubjectIM.
                if (client.Config.ExitSubject)
                {
                    string exitText;
                    exitText = "机器人自动退出来讨论组时";
                    Log(exitText, new object[]{
                        dispatcher.Args.ClusterId});
                    string exitResult;
                    // The string returned by ExitSubject is stored but not logged.
                    exitResult = client.ExitSubject(dispatcher.Args.ClusterId);
                    return;
                }
                // This is the same pre-login filter as for temporary chats, but its log entry
                // carries ClusterId instead of the sender.
                if (!client.Config.OfflineMessage)
                {
                    if (dispatcher.Args.SendTime < client.User.LoginTime)
                    {
                        string offlineText;
                        offlineText = "处理离线消息已关闭";
                        Log(offlineText, new object[]{
                            dispatcher.Args.ClusterId,
                            dispatcher.Args.Message});
                        return;
                    }
                }
                TaskFactory factory;
                factory = Task.Factory;
                route = new Action(dispatcher.RouteSubjectIM);
                // Routing runs on a thread-pool task, so the UI thread is free again as soon as
                // the task is queued.
                factory.StartNew(route);
            }
            catch (Exception ex)
            {
                string errorText = "☆群聊(讨论组)会话☆时出错";
                Log(errorText, new object[]{
                    "☆群聊(讨论组)会话☆",
                    ex.Message,
                    ex.StackTrace});
            }
        }
	}
}
