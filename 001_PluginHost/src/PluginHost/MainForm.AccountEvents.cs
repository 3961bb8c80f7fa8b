/*
 * Handles account events raised by the messaging client. Each handler first moves itself onto the
 * form's UI thread, then logs the event and acts only when a matching flag in client.Config is
 * set. Transfers can notify the admin, credit points in the database and reply to the payer. Mutes
 * and group invitations can make the account leave the group, and a status change can switch to
 * another account. Every handler catches its own exceptions and logs them, so none of them throws
 * back to the event source.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ValdaRio.Forms;
using ValdaRio.Framework;
using ValdaRio.Framework.Entities;
using ValdaRio.Framework.SDK;

namespace PluginHost
{
	internal sealed partial class MainForm : FormBase
	{
        private void OnPayReceived(object sender, QQPayEventArgs e)
        {
            // When raised off the UI thread, the same handler is queued on the UI thread with the
            // same arguments, and this call returns at once. The body therefore runs exactly once,
            // on the UI thread, and the raiser does not wait for it.
            if (InvokeRequired)
            {
                BeginInvoke(new System.Threading.ThreadStart(delegate { OnPayReceived(sender, e); }));
                return; 
            }
            try
            {
                string message = "收到支付宝转账：收到{0}({1})转入{2}元！支付留言：{3} 支付单号：{4}";
                // The placeholders are filled in order: account, nick, fee, note, then order id.
                // The same text goes to the log and, optionally, to the admin.
                message = string.Format(message, e.QQ, e.Nick, e.Fee, e.Intro, e.Id);
                Log(message);
                if (client.Config.PayMessage) client.SendAdminQQMessage(message);

                if (client.Config.AutoPay)
                {
                    //计算积分数量
                    int inner = (int)e.Fee;
                    // The amount is then scaled as a percentage. With 20 and PayRate 50, this
                    // gives 20 * 50 / 100 = 10 points.
                    inner = (int)(inner * client.Config.PayRate / 100);
                    //使用Ucenter添加积分
                    long changed = Dapper.ValdaRioDb.UpdateExtcredits(e.QQ, client.Config.PayType, inner);
                    // <fee>, <point> and <new> are replaced, and the two point values get the unit
                    // text that ExtcreditsType holds for PayType.
                    message = client.Config.PayReply.Replace("<fee>", e.Fee.ToString()).Replace("<point>", inner + client.Config.ExtcreditsType[client.Config.PayType]).Replace("<new>", changed + client.Config.ExtcreditsType[client.Config.PayType]);
                    client.SendQQMessage(e.QQ, message);
                }

                Task.Factory.StartNew(delegate
                {
                });
            }
            catch (Exception ex)
            {
                Log("支付宝转账接口异常", "异常类型", ex.Message, "异常调用", ex.StackTrace);
            }
        }

        private void OnShuoShuoReceived(object sender, ReceiveShuoShuoArgs e)
		{
            if (InvokeRequired)
            {
                BeginInvoke(new System.Threading.ThreadStart(delegate { OnShuoShuoReceived(sender, e); }));
				return;
			}
			try
			{
                Log("发表说说", e.QQ, e.Url, e.Message);
                Task.Factory.StartNew(delegate
                {
                });
			}
			catch (Exception ex)
			{
                Log("发表说说", "异常类型", ex.Message, ex.StackTrace);
			}
		}

		void OnClusterMemberSilenced(object sender, SilencedQQEventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new System.Threading.ThreadStart(delegate { OnClusterMemberSilenced(sender, e); }));
				return;
			}
			try
			{
				Log("黑名单事件", e.QQ, e.ClusterMemberAdmin, e.Time);
                if (client.Config.SilencedExitCluster)
                {
                    // Account 0 marks a group-wide mute.
                    if (e.QQ == 0)
                    {
                        //全员禁言
                        var admin = e.Cluster.members.FirstOrDefault(IsSelfMember);
                        // The group is left only when our own member entry is found and that
                        // member is neither the creator nor an admin.
                        if (admin != null && e.Cluster.Creator != admin.QQ && !admin.IsAdmin()) 
                        {
                            Log("群黑名单");
                            client.ExitCluster(e.Cluster.ExternalId);
                        }
                    }
                    else if (e.QQ == client.User.QQ)
                    {
                        //本人被禁言
                         Log("群黑名单");
                         client.ExitCluster(e.Cluster.ExternalId);
                    }
                }
                
                Task.Factory.StartNew(delegate
                {
                });
                
			}
			catch (Exception ex)
			{
				Log("黑名单事件", ex.Message, ex.StackTrace);
			}
		}

        private void OnQQSigned(object sender, SignQQEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new System.Threading.ThreadStart(delegate { OnQQSigned(sender, e); }));
                return;
            }
            try
            {
                Log("获取服务器", e.Cluster, e.Message);
                Task.Factory.StartNew(delegate
                {
                });  
            }
            catch (Exception ex)
            {
                Log("绑定服务器错误", ex.Message, ex.StackTrace);
            }
        }

        private void OnAddMeSubjectReceived(object sender, AddMeSubjectQQEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new System.Threading.ThreadStart(delegate { OnAddMeSubjectReceived(sender, e); }));
                return;
            }
            try
            {
            // The count and comma-joined list both read e.Members. If reading them fails, the
            // catch below logs the error.
            Log("收到群添加请求", e.QQ, e.CreateTime, e.ClusterId, e.Members.Count,
            string.Join(",", e.Members));
            // When ExitSubject is set, the group behind the request is left straight away by its
            // id, with no further checks.
            if (client.Config.ExitSubject)
            {
            Log("带妹群保护", e.ClusterId);
            client.ExitCluster(e.ClusterId);
            }
            }
            catch (Exception patch_exp)
            {
            Log("收到群添加请求异常错误", patch_exp.Message, patch_exp.StackTrace);
            }
        }
        /// <summary>
        /// 客户端状态改变事件
        /// </summary>
        void OnClientStatusChanged(object sender, QQClientStatusChangedQQEventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new System.Threading.ThreadStart(delegate { OnClientStatusChanged(sender, e); }));
				return;
			}
			try
			{
				Log("客户端下线通知");
				// The switch happens only when AutoChangeQQ is set. Otherwise the status change is
				// only logged.
				if (client.Config.AutoChangeQQ) { SwitchToLatestAccount(); }
			}
			catch (Exception ex)
			{
				Log("客户端下线事件", ex.Message, ex.StackTrace);
			}
		}
	}
}
