/*
 * The arguments of every event that the chat client raises and the host hands on to its plugins.
 * Each carries Cancel: a plugin that sets it stops the event from reaching the plugins after it.
 */
using System;
using System.Collections.Generic;
using ValdaRio.Framework.Entities;

namespace ValdaRio.Framework.SDK
{
	public enum SystemMessage
	{
		AddedToCluster,
		FriendNickNameChanged,
		FriendSignatureChanged,
		FriendStatusChanged
	}

	public class QQEventArgs : EventArgs
	{
		public bool Cancel { get; set; }
	}

	public class VerifyImageQQEventArgs : QQEventArgs
	{
		public string Message { get; set; }
	}

	public class SystemMessageQQEventArgs : QQEventArgs
	{
		public uint Id { get; set; }

		public SystemMessage Message { get; set; }
	}

	public class SilencedQQEventArgs : QQEventArgs
	{
		public Cluster Cluster { get; set; }

		public ClusterMember ClusterMemberAdmin { get; set; }

		public uint QQ { get; set; }

		public int Time { get; set; }
	}

	public class SignQQEventArgs : QQEventArgs
	{
		public Cluster Cluster { get; set; }

		public string Message { get; set; }
	}

	public class ReceiveVibrationQQEventArgs : QQEventArgs
	{
		public uint QQ { get; set; }

		public bool First { get; set; }
	}

	public class ReceiveTempIMQQEventArgs : QQEventArgs
	{
		public uint ExternalId { get; set; }

		public uint QQ { get; set; }

		public string Message { get; set; }

		public DateTime SendTime { get; set; }
	}

	public class ReceiveSubjectIMQQEventArgs : QQEventArgs
	{
		public uint ClusterId { get; set; }

		public uint QQ { get; set; }

		public string Message { get; set; }

		public DateTime SendTime { get; set; }
	}

	public class ReceiveShuoShuoArgs : QQEventArgs
	{
		public uint QQ { get; set; }

		public string Url { get; set; }

		public string Message { get; set; }
	}

	public class QQPayEventArgs : QQEventArgs
	{
		public uint QQ { get; set; }

		public string Nick { get; set; }

		public decimal Fee { get; set; }

		public string Intro { get; set; }

		public string Id { get; set; }
	}

	public class QQLevelQQEventArgs : QQEventArgs
	{
	}

	public class QQClientStatusChangedQQEventArgs : QQEventArgs
	{
	}

	public class MemberExitClusterQQEventArgs : QQEventArgs
	{
		public Cluster Cluster { get; set; }

		public ClusterMember ClusterMember { get; set; }

		public ClusterMember ClusterMemberAdmin { get; set; }
	}

	public class ClusterNoticeChangedEventArgs : QQEventArgs
	{
	}

	public class ClusterEventArgs : QQEventArgs
	{
	}

	public class AddedToClusterQQEventArgs : QQEventArgs
	{
		public Cluster Cluster { get; set; }

		public ClusterMember ClusterMember { get; set; }

		public ClusterMember ClusterMemberAdmin { get; set; }
	}

	public class AddedToClusterInviteQQEventArgs : QQEventArgs
	{
		public Cluster Cluster { get; set; }

		public ClusterMember ClusterMember { get; set; }

		public ClusterMember ClusterMemberAdmin { get; set; }
	}

	public class AddMeSubjectQQEventArgs : QQEventArgs
	{
		public uint ClusterId { get; set; }

		public uint QQ { get; set; }

		public DateTime CreateTime { get; set; }

		public List<uint> Members { get; set; }
	}

	public class StatusChangedQQEventArgs : QQEventArgs
	{
		public uint QQ { get; set; }

		public QQStatus Status { get; set; }
	}

	public class SignatureChangedQQEventArgs : QQEventArgs
	{
		public uint QQ { get; set; }

		public Signature Signature { get; set; }
	}

	public class RejectJoinClusterQQEventArgs : QQEventArgs
	{
		public Cluster Cluster { get; set; }

		public string Message { get; set; }
	}

	public class ReceiveNormalIMQQEventArgs : QQEventArgs
	{
		public uint QQ { get; set; }

		public string Message { get; set; }

		public DateTime SendTime { get; set; }
	}

	public class ReceiveClusterIMQQEventArgs : QQEventArgs
	{
		public Cluster Cluster { get; set; }

		public ClusterMember ClusterMember { get; set; }

		public string Message { get; set; }

		public DateTime SendTime { get; set; }
	}

	public class LostConnectionQQEventArgs : QQEventArgs
	{
		public string Message { get; set; }
	}

	public class LoginSuccessedQQEventArgs : QQEventArgs
	{
	}

	public class LoginStatusChangedQQEventArgs : QQEventArgs
	{
		public LoginStatus Status { get; set; }
	}

	public class LicenceQQEventArgs : QQEventArgs
	{
		public string Message { get; set; }
	}

	public class KeepAliveQQEventArgs : QQEventArgs
	{
	}

	public class ClusterAdminChangedQQEventArgs : QQEventArgs
	{
		public Cluster Cluster { get; set; }

		public ClusterMember ClusterMember { get; set; }
	}

	public class CardChangedQQEventArgs : QQEventArgs
	{
		public Cluster Cluster { get; set; }

		public ClusterMember ClusterMember { get; set; }

		public bool IsRobot { get; set; }
	}

	public class AddToClusterNeedAuthQQEventArgs : QQEventArgs
	{
		public Cluster Cluster { get; set; }

		public uint QQ { get; set; }

		public string Message { get; set; }
	}

	public class AddMeFriendQQEventArgs : QQEventArgs
	{
		public uint QQ { get; set; }
	}

	public class AddMeFriendNeedAuthQQEventArgs : QQEventArgs
	{
		public uint QQ { get; set; }

		public string Nick { get; set; }

		public string Message { get; set; }
	}
}
