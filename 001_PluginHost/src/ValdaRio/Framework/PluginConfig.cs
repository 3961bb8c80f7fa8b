/*
 * The client's settings: read once at start from one plain settings file beside the program
 * (defaults when it is missing) and written back by Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dapper;
using ValdaRio.Framework.Utils;

namespace ValdaRio.Framework
{
	public class PluginConfig
	{
		public const string FileName = "settings.json";

		public List<string> plugins = new List<string>();

		public List<Account> Accounts = new List<Account>();

		public List<uint> AdminQQs = new List<uint>();

		public List<uint> OtherQQRobots = new List<uint>();

		public List<int> Restart = new List<int>();

		public bool ShowLog = true;

		public bool SaveLog;

		public bool OfflineMessage;

		public bool ExitSubject;

		public bool AutoExit;

		public bool SilencedExitCluster;

		public bool AutoChangeQQ;

		public int ChangeRobotTime;

		public int RestartTime;

		public bool PayMessage;

		public bool AutoPay;

		public int PayRate = 100;

		public int PayType;

		public string PayReply = "";

		public List<string> ExtcreditsType = new List<string>();

		public string EmailAccount = "";

		public string EmailPassword = "";

		public string SmtpHost = "";

		public int SmtpPort = 25;

		/// <summary>
		/// When set (e.g. http://127.0.0.1:8765), it replaces the scheme and host of every web
		/// service address in the code; empty leaves the addresses as they are.
		/// </summary>
		public string ServiceHost = "";

		public string ServiceUrl(string url)
		{
			if (string.IsNullOrEmpty(ServiceHost))
			{
				return url;
			}
			Uri uri = new Uri(url);
			return ServiceHost.TrimEnd('/') + uri.PathAndQuery;
		}

		public static PluginConfig Load()
		{
			string path = Util.MapFile(FileName);
			if (!File.Exists(path))
			{
				return new PluginConfig();
			}
			return JSON.Deserialize<PluginConfig>(File.ReadAllText(path)) ?? new PluginConfig();
		}

		public void Save()
		{
			File.WriteAllText(Util.MapFile(FileName), JSON.Serialize(this));
		}
	}
}
