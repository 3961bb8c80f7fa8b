using Dapper;
using ValdaRio.Framework;
using Xunit;

namespace PluginHost.Tests
{
	/// <summary>
	/// The main window's answers to typed events, by the rules in the settings.
	/// </summary>
	public class EventHandlerTests
	{
		[Fact]
		public void AutoPayCreditsThePointsAndReplies()
		{
			PluginConfig config = new PluginConfig { AutoPay = true, PayRate = 50, PayType = 1, PayReply = "paid <fee>: <point>, now <new>" };
			config.ExtcreditsType.AddRange(new[] { " gold", " points" });
			QQClient client = QQClientTests.NewClient(config);
			Host.OnNewDatabase(() =>
			{
				ValdaRioDb.UpdateExtcredits(10002, 1, 3);
				using (MainForm form = Host.Open(client))
				{
					client.Network.Deliver("pay 10002 20 order1 Alice thanks");
					Assert.Contains("-> friend 10002 paid 20: 10 points, now 13 points", client.Network.Sent);
				}
			});
		}

		[Fact]
		public void MessageFromAnotherRobotMakesTheRobotLeaveButItsOwnDoesNot()
		{
			PluginConfig config = new PluginConfig();
			config.OtherQQRobots.AddRange(new uint[] { 10001, 10003 });
			QQClient client = QQClientTests.NewClient(config);
			using (MainForm form = Host.Open(client))
			{
				client.Network.Deliver("group 20001 10001 hello");
				Assert.DoesNotContain("-> exitgroup 20001 ", client.Network.Sent);
				client.Network.Deliver("group 20001 10003 hello");
				Assert.Contains("-> exitgroup 20001 ", client.Network.Sent);
			}
		}

		[Fact]
		public void JoinRequestsAndInvitesAreAcceptedFromAdminsOnly()
		{
			PluginConfig config = new PluginConfig();
			config.AdminQQs.Add(10002);
			QQClient client = QQClientTests.NewClient(config);
			using (MainForm form = Host.Open(client))
			{
				client.Network.Deliver("joinauth 20001 10003 let me in");
				client.Network.Deliver("invite 20001 10001 10003");
				Assert.Empty(client.Network.Sent);
				client.Network.Deliver("joinauth 20001 10002 let me in");
				client.Network.Deliver("invite 20001 10001 10002");
				Assert.Equal(new[] { "-> joinanswer 20001 10002 True ", "-> inviteanswer 20001 True " }, client.Network.Sent);
			}
		}

		[Fact]
		public void SilencedExitClusterLeavesWhenTheRobotOrTheWholeGroupIsMuted()
		{
			foreach (string muted in new[] { "10001", "0" })
			{
				QQClient client = QQClientTests.NewClient(new PluginConfig { SilencedExitCluster = true });
				using (MainForm form = Host.Open(client))
				{
					client.Network.Deliver("silenced 20001 10003 10002 60");
					Assert.Empty(client.Network.Sent);
					client.Network.Deliver("silenced 20001 " + muted + " 10002 60");
					Assert.Equal(new[] { "-> exitgroup 20001 " }, client.Network.Sent);
				}
			}
		}
	}
}
