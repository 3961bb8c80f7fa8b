/*
 * The account's model as the chat client keeps it: its groups with their members, its friends and
 * their signatures.
 */
using System;
using System.Collections.Generic;

namespace ValdaRio.Framework.Entities
{
	public enum QQStatus
	{
		Offline,
		Online,
		Away,
		Busy,
		Hidden
	}

	public enum Gender
	{
		Unknown,
		Male,
		Female
	}

	public class Cluster
	{
		public uint ExternalId { get; set; }

		public string Name { get; set; }

		public uint Creator { get; set; }

		public string Description { get; set; }

		public string Notice { get; set; }

		public int gMaxMem { get; set; }

		public int gMemNum { get; set; }

		public DateTime gCrtTime { get; set; }

		public List<ClusterMember> members { get; set; } = new List<ClusterMember>();

		/// <summary>
		/// The host's list row of this group.
		/// </summary>
		public object Tag { get; set; }

		public override string ToString()
		{
			return string.Format("{0}({1})", Name, ExternalId);
		}
	}

	public class ClusterMember
	{
		public uint QQ { get; set; }

		public string Nick { get; set; }

		public string Card { get; set; }

		/// <summary>
		/// The card before its last change.
		/// </summary>
		public string OldCard { get; set; }

		public bool Admin { get; set; }

		public DateTime? LastTime { get; set; }

		public DateTime? JoinTime { get; set; }

		public bool? Black { get; set; }

		public int? Level { get; set; }

		public int? Points { get; set; }

		public Gender Gender { get; set; }

		public int QAge { get; set; }

		public bool IsAdmin()
		{
			return Admin;
		}

		public override string ToString()
		{
			return string.Format("{0}({1})", Nick, QQ);
		}
	}

	public class Signature
	{
		public string Sig { get; set; } = "";
	}

	public class Friend
	{
		public uint QQ { get; set; }

		public string NickName { get; set; }

		public QQStatus QQStatus { get; set; }

		public Signature Signature { get; set; } = new Signature();

		/// <summary>
		/// The host's list row of this friend.
		/// </summary>
		public object Tag { get; set; }

		public override string ToString()
		{
			return string.Format("{0}({1})", NickName, QQ);
		}
	}
}
