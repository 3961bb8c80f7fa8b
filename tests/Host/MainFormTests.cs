using System.Linq;
using System.Windows.Forms;
using QuestionBank;
using ValdaRio.Framework;
using Xunit;

namespace PluginHost.Tests
{
	public class MainFormTests
	{
		[Fact]
		public void ListsFriendsGroupsAndPluginsAfterSignInOnce()
		{
			QQClient client = QQClientTests.NewClient();
			using (MainForm form = Host.Open(client))
			{
				// Minimising to the tray and restoring make the window's handle again.
				form.ShowInTaskbar = false;
				form.ShowInTaskbar = true;
				Host.Pump(() => false, 0.5);
				Assert.Equal(new[] { "10002", "10003" }, Host.Field<ListView>(form, "friendList").Items.Cast<ListViewItem>().Select(i => i.Text));
				Assert.Equal(new[] { "20001" }, Host.Field<ListView>(form, "clusterList").Items.Cast<ListViewItem>().Select(i => i.Text));
				Assert.Contains(Host.Field<ListView>(form, "pluginList").Items.Cast<ListViewItem>(), i => i.Text == "TestPlugin");
			}
		}

		[Fact]
		public void GroupMessageReachesAPluginStartedAtStart()
		{
			QQClient client = Host.StartingThePlugin();
			using (MainForm form = Host.Open(client))
			{
				client.Network.Deliver("group 20001 10003 hello");
				Assert.True(Host.PumpUntilSent(client, "-> group 20001 plugin got hello"));
				Assert.Equal(new[] { "TestPlugin.dll" }, PluginConfig.Load().plugins);
			}
		}

		[Fact]
		public void PluginByAnotherAuthorIsNotStartedWithinADayOfSignIn()
		{
			QQClient client = Host.StartingThePlugin();
			using (MainForm form = Host.Open(client, "Tests"))
			{
				Assert.Contains(Host.Field<ListView>(form, "pluginList").Items.Cast<ListViewItem>(), i => i.Text == "TestPlugin");
				Assert.Empty(Host.LoadedPlugins(form));
			}
		}

		[Fact]
		public void AdminCommandGetsItsReplyAndNonAdminNone()
		{
			PluginConfig config = new PluginConfig();
			config.AdminQQs.Add(10002);
			QQClient client = QQClientTests.NewClient(config);
			using (MainForm form = Host.Open(client))
			{
				client.Network.Deliver("group 20001 10003 count");
				Assert.Empty(client.Network.Sent);
				client.Network.Deliver("group 20001 10002 count");
				Assert.Contains(client.Network.Sent, s => s.StartsWith("-> group 20001") && s.EndsWith("3"));
				client.Network.Deliver("friend 10002 members 20001");
				Assert.Contains(client.Network.Sent, s => s.StartsWith("-> friend 10002") && s.Contains("Bob(10003)"));
			}
		}

		[Fact]
		public void QuestionLoaderLoadsItsThreeRows()
		{
			Assert.Equal(new[] { 1, 2, 3 }, QuestionLoader.Questions.Select(q => q.QueId));
			Assert.Equal("道具(手气超好运)", QuestionLoader.Questions[1].QueName);
		}
	}
}
