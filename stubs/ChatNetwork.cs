/*
 * Stand-in for the chat network's servers and its sign-in service, which can't be had here. It
 * signs in the account listed in the data file account.json beside the program, records what the
 * client sends (printed on standard output and kept in Sent), refuses every licence request, and
 * delivers incoming events that a person types, one line per event (see README.md for the forms).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ValdaRio.Framework.Entities;
using ValdaRio.Framework.SDK;
using ValdaRio.Framework.Utils;

namespace ValdaRio.Framework
{
	public class ChatNetwork
	{
		public class AccountData
		{
			public uint QQ { get; set; }

			public string Password { get; set; }

			public string Nick { get; set; }

			public List<Cluster> Clusters { get; set; }

			public List<Friend> Friends { get; set; }
		}

		private AccountData account;

		public QQClient Client { get; set; }

		public List<string> Sent { get; } = new List<string>();

		public ChatNetwork(string accountFile)
		{
			account = JSON.Deserialize<AccountData>(File.ReadAllText(accountFile));
		}

		/// <summary>
		/// Accepts only the listed account with its password hash, and fills its model.
		/// </summary>
		public bool SignIn(QQUser user)
		{
			if (user.QQ != account.QQ || !string.Equals(Util.ToHex(user.md5_1, "", "x2"), account.Password, StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			user.Nick = account.Nick;
			user.Clusters = account.Clusters;
			user.Friends = account.Friends;
			return true;
		}

		public string AskLicence(uint qq)
		{
			return "licence refused";
		}

		public string Send(string kind, uint target, string text)
		{
			string line = string.Format("-> {0} {1} {2}", kind, target, text);
			lock (Sent)
			{
				Sent.Add(line);
			}
			Console.WriteLine(line);
			return line;
		}

		/// <summary>
		/// Delivers every line of the reader, on a background thread, until it ends.
		/// </summary>
		public void Listen(TextReader reader)
		{
			Thread thread = new Thread(() =>
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					try
					{
						Deliver(line);
					}
					catch (Exception ex)
					{
						Console.WriteLine("refused: {0} ({1})", line, ex.Message);
					}
				}
			});
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Turns one typed line into the client event it stands for; an unknown or malformed line
		/// throws.
		/// </summary>
		public void Deliver(string line)
		{
			string[] w = line.Trim().Split(new[] { ' ' }, 2);
			string[] a = w.Length > 1 ? w[1].Split(' ') : new string[0];
			Func<int, uint> n = i => uint.Parse(a[i]);
			Func<int, string> rest = i => string.Join(" ", a.Skip(i));
			Func<int, Cluster> group = i => Client.FindCluster(n(i)) ?? throw new ArgumentException("no such group " + a[i]);
			Func<int, int, ClusterMember> member = (g, i) => group(g).members.FirstOrDefault(m => m.QQ == n(i)) ?? new ClusterMember { QQ = n(i), Nick = a[i] };
			QQEventArgs e;
			switch (w[0])
			{
				case "group": e = new ReceiveClusterIMQQEventArgs { Cluster = group(0), ClusterMember = member(0, 1), Message = rest(2), SendTime = DateTime.Now }; break;
				case "friend": e = new ReceiveNormalIMQQEventArgs { QQ = n(0), Message = rest(1), SendTime = DateTime.Now }; break;
				case "temp": e = new ReceiveTempIMQQEventArgs { ExternalId = n(0), QQ = n(1), Message = rest(2), SendTime = DateTime.Now }; break;
				case "subject": e = new ReceiveSubjectIMQQEventArgs { ClusterId = n(0), QQ = n(1), Message = rest(2), SendTime = DateTime.Now }; break;
				case "subjectadd": e = new AddMeSubjectQQEventArgs { ClusterId = n(0), QQ = n(1), CreateTime = DateTime.Now, Members = a.Skip(2).Select(uint.Parse).ToList() }; break;
				case "addfriend": e = new AddMeFriendQQEventArgs { QQ = n(0) }; break;
				case "addfriendauth": e = new AddMeFriendNeedAuthQQEventArgs { QQ = n(0), Nick = a[1], Message = rest(2) }; break;
				case "joinauth": e = new AddToClusterNeedAuthQQEventArgs { Cluster = group(0), QQ = n(1), Message = rest(2) }; break;
				case "added": e = new AddedToClusterQQEventArgs { Cluster = group(0), ClusterMember = member(0, 1), ClusterMemberAdmin = member(0, 2) }; break;
				case "invite": e = new AddedToClusterInviteQQEventArgs { Cluster = group(0), ClusterMember = member(0, 1), ClusterMemberAdmin = member(0, 2) }; break;
				case "exit": e = new MemberExitClusterQQEventArgs { Cluster = group(0), ClusterMember = member(0, 1), ClusterMemberAdmin = a.Length > 2 ? member(0, 2) : null }; break;
				case "card": e = new CardChangedQQEventArgs { Cluster = group(0), ClusterMember = member(0, 1), IsRobot = n(1) == Client.User.QQ }; break;
				case "admin": e = new ClusterAdminChangedQQEventArgs { Cluster = group(0), ClusterMember = member(0, 1) }; break;
				case "silenced": e = new SilencedQQEventArgs { Cluster = group(0), QQ = n(1), ClusterMemberAdmin = member(0, 2), Time = int.Parse(a[3]) }; break;
				case "sign": e = new SignQQEventArgs { Cluster = group(0), Message = rest(1) }; break;
				case "reject": e = new RejectJoinClusterQQEventArgs { Cluster = group(0), Message = rest(1) }; break;
				case "notice": e = new ClusterNoticeChangedEventArgs(); break;
				case "clusterevent": e = new ClusterEventArgs(); break;
				case "system": e = new SystemMessageQQEventArgs { Id = n(0), Message = (SystemMessage)Enum.Parse(typeof(SystemMessage), a[1]) }; break;
				case "pay": e = new QQPayEventArgs { QQ = n(0), Fee = decimal.Parse(a[1]), Id = a[2], Nick = a[3], Intro = rest(4) }; break;
				case "vibration": e = new ReceiveVibrationQQEventArgs { QQ = n(0), First = true }; break;
				case "signature": e = new SignatureChangedQQEventArgs { QQ = n(0), Signature = new Signature { Sig = rest(1) } }; break;
				case "status": e = new StatusChangedQQEventArgs { QQ = n(0), Status = (QQStatus)Enum.Parse(typeof(QQStatus), a[1]) }; break;
				case "loginstatus": e = new LoginStatusChangedQQEventArgs { Status = (LoginStatus)Enum.Parse(typeof(LoginStatus), a[0]) }; break;
				case "clientstatus": e = new QQClientStatusChangedQQEventArgs(); break;
				case "verify": e = new VerifyImageQQEventArgs { Message = rest(0) }; break;
				case "level": e = new QQLevelQQEventArgs(); break;
				case "keepalive": e = new KeepAliveQQEventArgs(); break;
				case "lost": e = new LostConnectionQQEventArgs { Message = rest(0) }; break;
				default: throw new ArgumentException("unknown event " + w[0]);
			}
			Client.Raise(e);
		}
	}
}
