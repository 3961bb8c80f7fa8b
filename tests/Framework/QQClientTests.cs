using System;
using System.IO;
using System.Linq;
using System.Threading;
using ValdaRio.Framework;
using ValdaRio.Framework.SDK;
using ValdaRio.Framework.Utils;
using Xunit;

namespace PluginHost.Tests
{
	public class QQClientTests
	{
		/// <summary>
		/// A client of the stand-in's account (10001, password "robot"), not signed in yet.
		/// </summary>
		internal static QQClient NewClient(PluginConfig config = null)
		{
			ChatNetwork network = new ChatNetwork(Util.MapFile("account.json"));
			return new QQClient(config ?? new PluginConfig(), new QQUser(10001, System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.ASCII.GetBytes("robot"))), network);
		}

		internal static QQClient SignedIn(PluginConfig config = null)
		{
			QQClient client = NewClient(config);
			Assert.True(client.Login());
			return client;
		}

		[Fact]
		public void SettingsSurviveSaveAndReload()
		{
			PluginConfig config = new PluginConfig { ServiceHost = "http://127.0.0.1:1" };
			config.AdminQQs.Add(10002);
			config.plugins.Add("Sample.dll");
			try
			{
				config.Save();
				PluginConfig loaded = PluginConfig.Load();
				Assert.Equal(new uint[] { 10002 }, loaded.AdminQQs);
				Assert.Equal(new[] { "Sample.dll" }, loaded.plugins);
				Assert.Equal("http://127.0.0.1:1/a/b?c=1", loaded.ServiceUrl("https://x.example/a/b?c=1"));
			}
			finally
			{
				File.Delete(Util.MapFile(PluginConfig.FileName));
			}
		}

		[Fact]
		public void SignInRefusesAWrongPassword()
		{
			QQClient client = new QQClient(new PluginConfig(), new QQUser(10001, new byte[16]), new ChatNetwork(Util.MapFile("account.json")));
			Assert.False(client.Login());
		}

		[Fact]
		public void ExitClusterAndRemoveMemberChangeTheModel()
		{
			QQClient client = SignedIn();
			client.RemoveMember(20001, 10003);
			Assert.DoesNotContain(client.FindCluster(20001).members, m => m.QQ == 10003);
			client.ExitCluster(20001);
			Assert.Null(client.FindCluster(20001));
		}

		[Fact]
		public void SendAdminQQMessageReachesEveryAdmin()
		{
			PluginConfig config = new PluginConfig();
			config.AdminQQs.AddRange(new uint[] { 10002, 10003 });
			QQClient client = SignedIn(config);
			client.SendAdminQQMessage("hi");
			Assert.Equal(new[] { "-> friend 10002 hi", "-> friend 10003 hi" }, client.Network.Sent);
		}

		[Fact]
		public void TypedLinesRaiseTheirEventsAndABadLineIsRefused()
		{
			QQClient client = SignedIn();
			ReceiveClusterIMQQEventArgs received = null;
			ManualResetEventSlim done = new ManualResetEventSlim();
			client.ReceiveClusterIM += (s, e) => { received = e; done.Set(); };
			client.Network.Listen(new StringReader("nonsense 1\ngroup 99 1 x\ngroup 20001 10002 hello there\n"));
			Assert.True(done.Wait(5000));
			Assert.Equal(20001u, received.Cluster.ExternalId);
			Assert.Equal("Alice", received.ClusterMember.Nick);
			Assert.Equal("hello there", received.Message);
		}
	}
}
