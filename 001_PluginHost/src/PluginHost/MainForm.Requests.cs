/*
 * Reacts to account events that can arrive on worker threads: friend requests, requests to join a
 * group, invitations into a group and members entering a group. Each handler first re-posts itself
 * onto the form's UI thread. It then logs the event, may answer it through client when the other
 * party is listed in client.Config.AdminQQs, and finally starts a task that shows a tray balloon
 * if boxNotify is checked. HandleAddedToCluster also keeps clusterList in step with the groups,
 * linking each group object and its ListViewItem through their Tag properties under
 * clusterListLock. Exceptions from the synchronous part of a handler are caught and logged under a
 * label for that handler's area.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Diagnostics;

using ValdaRio;
using ValdaRio.Forms;
using ValdaRio.Framework;
using ValdaRio.Framework.SDK;

namespace PluginHost
{
    sealed partial class MainForm : FormBase
    {
        /// <summary>
        /// Handles a request to join a group that needs approval; a request whose e.QQ is in
        /// client.Config.AdminQQs is answered at once and produces no balloon.
        /// </summary>
        private void HandleAddToClusterNeedAuth(object sender, AddToClusterNeedAuthQQEventArgs e)
        {
            //是线程时必须如下做
            if (InvokeRequired)
            { BeginInvoke(new System.Threading.ThreadStart(delegate()
            {
                // Off the UI thread, the same handler is queued with BeginInvoke using the same
                // sender and args, and this call returns at once without waiting; the queued call
                // then finds InvokeRequired false and takes the normal path.
                HandleAddToClusterNeedAuth(sender, e);
            })); return; }

            // Only the logging, the answer and the task start are guarded; anything thrown inside
            // the started task happens later on another thread and does not reach this catch.
            try
            {
                Log("收到邀请", new object[]
                {
                    e.QQ,
                    e.Cluster,
                    e.Message
                });

                //如果请求人是管理员则允许
                if (client.Config.AdminQQs.Contains(e.QQ))
                {
                    client.AgreeJoinCluster(e.Cluster.ExternalId, e.QQ, true, "");
                    // Returning here skips the balloon, so requests from admins are only logged
                    // and answered.
                    return;
                }
                // The task is started and not awaited, so the handler returns before the balloon
                // is shown.
                Task.Factory.StartNew(() =>
                {
                    // boxNotify.Checked is read when the task runs, not when the event arrived.
                    if (boxNotify.Checked)
                    {
                        messageNotify.Text = "QQPro:收到邀请";
                        string str = string.Format("收到群邀请:{0}\r\n{1}", e.Cluster.Name, e.Message);
                        // The whole formatted text, including the request message after a line
                        // break, goes into BalloonTipTitle, and ShowBalloonTip asks for a 5000
                        // millisecond timeout.
                        messageNotify.BalloonTipTitle = str;
                        messageNotify.ShowBalloonTip(5000);
                    }
                });
            }
            catch (Exception exc)
            {
                // The first item labels the handler's area so log lines from different handlers
                // can be told apart, followed by the exception message and stack trace.
                Log("线程转换处理异常", new object[]
                {
                    "群事件处理",
                    exc.Message,
                    exc.StackTrace
                });
            }
        }

        /// <summary>
        /// Handles a friend request that needs verification; unlike group join requests, nothing is
        /// answered automatically here, even for admins, so every request is logged and may be
        /// shown.
        /// </summary>
        private void HandleAddMeFriendNeedAuth(object sender, AddMeFriendNeedAuthQQEventArgs e)
        {
            //是线程时必须如下做
            if (InvokeRequired)
            {
                BeginInvoke(new System.Threading.ThreadStart(delegate()
                {
                    HandleAddMeFriendNeedAuth(sender, e);
                })); return;
            }
            try
            {
                Log("需要验证添加为好友", new object[]
                {
                    e.QQ,
                    e.Nick,
                    e.Message
                });

                // Same notification pattern as the group join request, with e.QQ and the request
                // message in the title.
                Task.Factory.StartNew(() =>
                {
                    if (boxNotify.Checked)
                    {
                        messageNotify.Text = "QQPro:需要验证添加为好友";
                        string str = string.Format("需要验证添加为好友:{0}\r\n{1}", e.QQ.ToString(), e.Message);
                        messageNotify.BalloonTipTitle = str;
                        messageNotify.ShowBalloonTip(5000);
                    }
                });
            }
            catch (Exception exc)
            {
                this.Log("线程转换处理异常", new object[]
                  {
                      "好友验证处理",
                      exc.Message,
                      exc.StackTrace
                  });
            }
        }

        /// <summary>
        /// Handles a friend addition that carries only e.QQ; it is logged and may be shown, with
        /// nothing answered.
        /// </summary>
        private void HandleAddMeFriend(object sender, AddMeFriendQQEventArgs e)
        {
            //是线程时必须如下做
            if (InvokeRequired)
            {
                BeginInvoke(new System.Threading.ThreadStart(delegate()
                {
                    HandleAddMeFriend(sender, e);
                })); return;
            }
            try
            {
                Log("添加为好友", new object[]
                  {
                      e.QQ
                  });

                Task.Factory.StartNew(() =>
                {
                    if (boxNotify.Checked)
                    {
                        messageNotify.Text = "QQPro:有人向你发出了请求";
                        string str = string.Format("添加为好友:{0}", e.QQ.ToString());
                        messageNotify.BalloonTipTitle = str;
                        messageNotify.ShowBalloonTip(5000);
                    }
                });
            }
            catch (Exception exc)
            {
                this.Log("线程转换处理异常", new object[]
                   {
                       "好友添加处理",
                       exc.Message,
                       exc.StackTrace
                   });
            }
        }

        /// <summary>
        /// Handles an invitation into a group; the branch depends on whether the invited member is
        /// the account's own user, compared with client.User.QQ.
        /// </summary>
        private void HandleAddedToClusterInvite(object sender, AddedToClusterInviteQQEventArgs e)
        {
            //是线程时必须如下做
            if (InvokeRequired)
            {
                BeginInvoke(new System.Threading.ThreadStart(delegate()
                {
                    HandleAddedToClusterInvite(sender, e);
                })); return;
            }
            try
            {
                if (e.ClusterMember.QQ == client.User.QQ)
                {
                    // The inviter may be null, so it is checked before the admin lookup; an invite
                    // from a non-admin is left unanswered and only logged.
                    if ((e.ClusterMemberAdmin != null) && client.Config.AdminQQs.Contains(e.ClusterMemberAdmin.QQ))
                    {
                        client.AgreeAddedToClusterInvite(e.Cluster.ExternalId, true, "");
                    }
                    Log("收到群邀请", new object[]
                       {
                           e.ClusterMemberAdmin,
                           e.Cluster
                       });
                    // This check runs after any answer above, so an admin invite to a group in
                    // autoExitClusters is still answered, then logged and returned from without a
                    // balloon; with AutoExit off every invite reaches the notification.
                    if (client.Config.AutoExit && autoExitClusters.Contains(e.Cluster.ExternalId))
                    {
                        Log("自动退出被邀请的群", new object[]
                            {
                                e.ClusterMemberAdmin,
                                e.Cluster
                            });
                        return;
                    }
                }
                else
                {
                    // Invitations of other members are only logged and then fall through to the
                    // balloon.
                    Log("群成员收到群邀请", new object[]
                    {
                        e.ClusterMember,
                        e.ClusterMemberAdmin,
                        e.Cluster
                    });
                }
                Task.Factory.StartNew(() =>
                {
                    if (boxNotify.Checked)
                    {
                        messageNotify.Text = "QQPro:收到人员被邀请通知";
                        string str = string.Format("收到人员被邀请通知:群:{0}\r\n邀请人:{1}", e.Cluster.Name, e.ClusterMemberAdmin?.QQ.ToString());
                        messageNotify.BalloonTipTitle = str;
                        messageNotify.ShowBalloonTip(5000);
                    }
                });
            }
            catch (Exception exc)
            {
                Log("线程转换处理异常", new object[]
                   {
                       "群事件处理",
                       exc.Message,
                       exc.StackTrace
                   });
            }
        }

        /// <summary>
        /// Handles someone entering a group, either the account itself or another member, and keeps
        /// clusterList's row for that group current.
        /// </summary>
        private void HandleAddedToCluster(object sender, AddedToClusterQQEventArgs e)
        {
            //是线程时必须如下做
            if (InvokeRequired)
            {
                BeginInvoke(new System.Threading.ThreadStart(delegate()
                {
                    HandleAddedToCluster(sender, e);
                })); return;
            }
            try
            {
                // clusterListLock serialises changes to the list rows and to Cluster.Tag, which
                // links each group to its row.
                lock (clusterListLock)
                {
                    // A null Tag means the group has no row yet, which is treated as the account
                    // itself entering; a set Tag means the group is known and another member
                    // entered it.
                    if (null == e.Cluster.Tag)
                    {
                        Log("自己进入群", new object[]
                        {
                            e.ClusterMemberAdmin,
                            e.Cluster
                        });
                        // Columns are external id, name, member count, creator and an empty fifth
                        // column; for example a group with 12 members shows "12" in the third
                        // column.
                        var item = new ListViewItem(new string[]{
                            e.Cluster.ExternalId.ToString(),
                            e.Cluster.Name,
                            e.Cluster.members.Count.ToString(),
                            e.Cluster.Creator.ToString(),
                            ""
                        });
                        item.Tag = e.Cluster;
                        // Tags point both ways, so later events for the same Cluster object find
                        // this row and update it instead of adding a second one.
                        e.Cluster.Tag = item;
                        this.clusterList.Items.Add(item);
                    }
                    else
                    {
                        // After logging, only the member-count sub-item at index 2 is rewritten
                        // from members.Count, for example 12 becoming 13 once the list holds 13
                        // members; name and creator keep the values first shown.
                        Log("群成员进入群", new object[]
                          {
                              e.ClusterMember,
                              e.ClusterMemberAdmin,
                              e.Cluster
                          });
                        (e.Cluster.Tag as ListViewItem).SubItems[2].Text = e.Cluster.members.Count.ToString();
                    }
                }
                Task.Factory.StartNew(() =>
                {
                    if (boxNotify.Checked)
                    {
                        messageNotify.Text = "QQPro:群成员添加成功";
                        // The balloon reports the group's current members.Count, not the number of
                        // people who just entered.
                        string str = string.Format("群成员添加成功:群:{0}\r\n成员添加成功人数:{1}", e.Cluster.Name, e.Cluster.members.Count.ToString());
                        messageNotify.BalloonTipTitle = str;
                        messageNotify.ShowBalloonTip(5000);
                    }
                });
            }
            catch (Exception exc)
            {
                Log("线程转换处理异常", new object[]
                {
                    "进群处理",
                    exc.Message,
                    exc.StackTrace
                });
            }
        }
    }
}
