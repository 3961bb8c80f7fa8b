/*
 * The base of every plugin. The host finds the first subclass in a plugin assembly, creates it
 * with its parameterless constructor, hands it the client and its log, starts it and then hands it
 * every client event through one handler per event. Each handler does nothing unless the plugin
 * overrides it; a plugin may also set sdk to a second object that receives the same events.
 */
using System;
using System.Collections.Generic;

namespace ValdaRio.Framework.SDK
{
	/// <summary>
	/// What the client's list of running plugins offers.
	/// </summary>
	public interface IPlugin
	{
		string PluginName { get; }

		Plugin sdk { get; }

		void OnVerifyImage(object sender, VerifyImageQQEventArgs e);
	}

	public abstract class Plugin : IPlugin
	{
		/// <summary>
		/// Raised with the log text as sender.
		/// </summary>
		public event EventHandler<EventArgs> Log;

		protected QQClient Client { get; private set; }

		public Plugin sdk { get; set; }

		/// <summary>
		/// The plugin's file name, relative to the Plugins folder.
		/// </summary>
		public string FileName { get; set; }

		public virtual string PluginName
		{
			get { return GetType().Name; }
		}

		public virtual string Author
		{
			get { return ""; }
		}

		public virtual string Description
		{
			get { return ""; }
		}

		public virtual int PluginId
		{
			get { return 0; }
		}

		/// <summary>
		/// The plugin's class; null for a plugin file that is no .NET assembly.
		/// </summary>
		public virtual Type PluginType
		{
			get { return GetType(); }
		}

		public void InitQQClient(QQClient client)
		{
			Client = client;
		}

		protected void WriteLog(string text)
		{
			Log?.Invoke(text, EventArgs.Empty);
		}

		public virtual bool Install()
		{
			return true;
		}

		public virtual bool Start()
		{
			return true;
		}

		public virtual bool Stop()
		{
			return true;
		}

		public virtual bool UnInstall()
		{
			return true;
		}

		public virtual void ShowForm()
		{
		}

		/// <summary>
		/// The cached image files the plugin still needs; the host keeps them when it cleans.
		/// </summary>
		public virtual List<string> DeleteImage()
		{
			return new List<string>();
		}

		/// <summary>
		/// The cached audio files the plugin still needs.
		/// </summary>
		public virtual List<string> DeleteAudio()
		{
			return new List<string>();
		}

		public override string ToString()
		{
			return PluginName;
		}

		public virtual void OnAddMeFriend(object sender, AddMeFriendQQEventArgs e)
		{
		}

		public virtual void OnAddMeFriendNeedAuth(object sender, AddMeFriendNeedAuthQQEventArgs e)
		{
		}

		public virtual void OnAddToClusterNeedAuth(object sender, AddToClusterNeedAuthQQEventArgs e)
		{
		}

		public virtual void OnAddedToCluster(object sender, AddedToClusterQQEventArgs e)
		{
		}

		public virtual void OnAddedToClusterInvite(object sender, AddedToClusterInviteQQEventArgs e)
		{
		}

		public virtual void OnCardChanged(object sender, CardChangedQQEventArgs e)
		{
		}

		public virtual void OnClusterAdminChanged(object sender, ClusterAdminChangedQQEventArgs e)
		{
		}

		public virtual void OnClusterEvent(object sender, ClusterEventArgs e)
		{
		}

		public virtual void OnClusterNoticeChanged(object sender, ClusterNoticeChangedEventArgs e)
		{
		}

		public virtual void OnKeepAlive(object sender, KeepAliveQQEventArgs e)
		{
		}

		public virtual void OnLoginStatusChanged(object sender, LoginStatusChangedQQEventArgs e)
		{
		}

		public virtual void OnLostConnection(object sender, LostConnectionQQEventArgs e)
		{
		}

		public virtual void OnMemberExitCluster(object sender, MemberExitClusterQQEventArgs e)
		{
		}

		public virtual void OnQQLevel(object sender, QQLevelQQEventArgs e)
		{
		}

		public virtual void OnQQPay(object sender, QQPayEventArgs e)
		{
		}

		public virtual void OnReceiveClusterIM(object sender, ReceiveClusterIMQQEventArgs e)
		{
		}

		public virtual void OnReceiveNormalIM(object sender, ReceiveNormalIMQQEventArgs e)
		{
		}

		public virtual void OnReceiveShuoShuo(object sender, ReceiveShuoShuoArgs e)
		{
		}

		public virtual void OnReceiveSubjectIM(object sender, ReceiveSubjectIMQQEventArgs e)
		{
		}

		public virtual void OnReceiveTempIM(object sender, ReceiveTempIMQQEventArgs e)
		{
		}

		public virtual void OnReceiveVibration(object sender, ReceiveVibrationQQEventArgs e)
		{
		}

		public virtual void OnRejectJoinCluster(object sender, RejectJoinClusterQQEventArgs e)
		{
		}

		public virtual void OnSignQQEvent(object sender, SignQQEventArgs e)
		{
		}

		public virtual void OnSignatureChanged(object sender, SignatureChangedQQEventArgs e)
		{
		}

		public virtual void OnSilencedQQEvent(object sender, SilencedQQEventArgs e)
		{
		}

		public virtual void OnStatusChanged(object sender, StatusChangedQQEventArgs e)
		{
		}

		public virtual void OnVerifyImage(object sender, VerifyImageQQEventArgs e)
		{
		}
	}
}
