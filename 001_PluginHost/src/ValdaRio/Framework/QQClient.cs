/*
 * The chat client: signs the account in through the network, keeps its model and raises one event
 * for every event that arrives, and carries out what the host and its plugins ask it to send.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using ValdaRio.Framework.Entities;
using ValdaRio.Framework.SDK;

namespace ValdaRio.Framework
{
	public class QQClient
	{
		public PluginConfig Config { get; private set; }

		public QQUser User { get; private set; }

		/// <summary>
		/// The network that carries what the client sends and delivers what arrives.
		/// </summary>
		public ChatNetwork Network { get; private set; }

		/// <summary>
		/// The font that messages are sent in.
		/// </summary>
		public Font FontStyle { get; set; }

		public List<Plugin> AllPlugin { get; set; } = new List<Plugin>();

		public List<Plugin> RuningPlugin { get; set; } = new List<Plugin>();

		public List<IPlugin> Plugins
		{
			get { return RuningPlugin.ConvertAll<IPlugin>(p => p); }
		}

		public QQClient(PluginConfig config, QQUser user, ChatNetwork network)
		{
			Config = config;
			User = user;
			Network = network;
			network.Client = this;
		}

		/// <summary>
		/// Signs the account in: the network fills the model, then the licence answer, the new
		/// status and the sign-in itself are raised.
		/// </summary>
		public bool Login()
		{
			if (!Network.SignIn(User))
			{
				return false;
			}
			User.LoginTime = DateTime.Now;
			User.LoginStatus = LoginStatus.Login;
			Raise(new LicenceQQEventArgs { Message = Network.AskLicence(User.QQ) });
			Raise(new LoginStatusChangedQQEventArgs { Status = User.LoginStatus });
			Raise(new LoginSuccessedQQEventArgs());
			return true;
		}

		public bool Logout()
		{
			Network.Send("logout", User.QQ, "");
			User.LoginStatus = LoginStatus.Offline;
			return true;
		}

		/// <summary>
		/// Raises the client event whose arguments have the type of e.
		/// </summary>
		internal void Raise(QQEventArgs e)
		{
			Type handlerType = typeof(EventHandler<>).MakeGenericType(e.GetType());
			foreach (FieldInfo field in typeof(QQClient).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
			{
				if (field.FieldType == handlerType)
				{
					((Delegate)field.GetValue(this))?.DynamicInvoke(this, e);
				}
			}
		}

		public Cluster FindCluster(uint clusterId)
		{
			return User.Clusters.FirstOrDefault(c => c.ExternalId == clusterId);
		}

		public string SendQQMessage(uint qq, string message, Font font = null, bool atSender = false, bool reply = false)
		{
			return Network.Send("friend", qq, message);
		}

		public string SendClusterMessage(uint clusterId, string message, Font font = null)
		{
			return Network.Send("group", clusterId, message);
		}

		/// <summary>
		/// Sends to a group; with atSender the member is named in front of the message.
		/// </summary>
		public string SendClusterMessage(Cluster cluster, ClusterMember member, string message, Font font, bool atSender, bool reply)
		{
			return Network.Send("group", cluster.ExternalId, atSender && member != null ? string.Format("@{0} {1}", member.Nick, message) : message);
		}

		public void SendAdminQQMessage(string message)
		{
			Config.AdminQQs.ForEach(qq => SendQQMessage(qq, message));
		}

		/// <summary>
		/// Mails the subject and body from the settings' mail account to itself, through the
		/// settings' SMTP host and port.
		/// </summary>
		public void SendAdminEmail(string subject, string body)
		{
			using (SmtpClient smtp = new SmtpClient(Config.SmtpHost, Config.SmtpPort))
			{
				smtp.Credentials = new NetworkCredential(Config.EmailAccount, Config.EmailPassword);
				smtp.Send(Config.EmailAccount, Config.EmailAccount, subject, body);
			}
		}

		public string ExitCluster(uint clusterId)
		{
			User.Clusters.RemoveAll(c => c.ExternalId == clusterId);
			return Network.Send("exitgroup", clusterId, "");
		}

		public string ExitSubject(uint subjectId)
		{
			return Network.Send("exitsubject", subjectId, "");
		}

		public void AgreeJoinCluster(uint clusterId, uint qq, bool agree, string reason)
		{
			Network.Send("joinanswer", clusterId, string.Format("{0} {1} {2}", qq, agree, reason));
		}

		public void AgreeAddedToClusterInvite(uint clusterId, bool agree, string reason)
		{
			Network.Send("inviteanswer", clusterId, string.Format("{0} {1}", agree, reason));
		}

		public string RemoveMember(uint clusterId, uint qq)
		{
			Cluster cluster = FindCluster(clusterId);
			if (cluster != null)
			{
				cluster.members.RemoveAll(m => m.QQ == qq);
			}
			return Network.Send("removemember", clusterId, qq.ToString());
		}

		/// <summary>
		/// Asks the network for the group's members again.
		/// </summary>
		public string SearchGroupMembers(uint clusterId)
		{
			return Network.Send("members", clusterId, "");
		}

		public event EventHandler<LicenceQQEventArgs> Licence;
		public event EventHandler<LoginStatusChangedQQEventArgs> LoginStatusChanged;
		public event EventHandler<LoginSuccessedQQEventArgs> LoginSuccessed;
		public event EventHandler<SystemMessageQQEventArgs> SystemMessage;
		public event EventHandler<ReceiveNormalIMQQEventArgs> ReceiveNormalIM;
		public event EventHandler<AddedToClusterQQEventArgs> AddedToCluster;
		public event EventHandler<AddedToClusterInviteQQEventArgs> AddedToClusterInvite;
		public event EventHandler<AddMeFriendQQEventArgs> AddMeFriend;
		public event EventHandler<AddMeFriendNeedAuthQQEventArgs> AddMeFriendNeedAuth;
		public event EventHandler<AddToClusterNeedAuthQQEventArgs> AddToClusterNeedAuth;
		public event EventHandler<CardChangedQQEventArgs> CardChanged;
		public event EventHandler<ClusterAdminChangedQQEventArgs> ClusterAdminChanged;
		public event EventHandler<KeepAliveQQEventArgs> KeepAlive;
		public event EventHandler<LostConnectionQQEventArgs> LostConnection;
		public event EventHandler<MemberExitClusterQQEventArgs> MemberExitCluster;
		public event EventHandler<QQLevelQQEventArgs> QQLevel;
		public event EventHandler<ReceiveClusterIMQQEventArgs> ReceiveClusterIM;
		public event EventHandler<ReceiveSubjectIMQQEventArgs> ReceiveSubjectIM;
		public event EventHandler<ReceiveTempIMQQEventArgs> ReceiveTempIM;
		public event EventHandler<ReceiveVibrationQQEventArgs> ReceiveVibration;
		public event EventHandler<RejectJoinClusterQQEventArgs> RejectJoinCluster;
		public event EventHandler<SignatureChangedQQEventArgs> SignatureChanged;
		public event EventHandler<StatusChangedQQEventArgs> StatusChanged;
		public event EventHandler<ClusterEventArgs> ClusterEvent;
		public event EventHandler<ClusterNoticeChangedEventArgs> ClusterNoticeChanged;
		public event EventHandler<VerifyImageQQEventArgs> VerifyImage;
		public event EventHandler<AddMeSubjectQQEventArgs> AddMeSubject;
		public event EventHandler<QQClientStatusChangedQQEventArgs> QQClientStatusChanged;
		public event EventHandler<SilencedQQEventArgs> SilencedQQEvent;
		public event EventHandler<SignQQEventArgs> SignQQEvent;
		public event EventHandler<QQPayEventArgs> QQPayEvent;
	}
}
