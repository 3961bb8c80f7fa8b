/*
 * The signed-in account: its number, sign-in time and status, and its groups and friends.
 */
using System;
using System.Collections.Generic;
using ValdaRio.Framework.Entities;

namespace ValdaRio.Framework
{
	public enum LoginStatus
	{
		Offline,
		Login
	}

	public class QQUser
	{
		public uint QQ;

		public byte[] md5_1;

		public string Nick = "";

		public DateTime LoginTime;

		public LoginStatus LoginStatus;

		public List<Cluster> Clusters = new List<Cluster>();

		public List<Friend> Friends = new List<Friend>();

		public QQUser(uint qq, byte[] md5)
		{
			QQ = qq;
			md5_1 = md5;
		}
	}
}
