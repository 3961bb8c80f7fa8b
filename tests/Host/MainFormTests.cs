using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuestionBank;
using ValdaRio.Framework;
using ValdaRio.Framework.Utils;
using Xunit;

namespace PluginHost.Tests
{
	public class MainFormTests
	{
		[Fact]
		public void ListsFriendsGroupsAndPluginsAfterSignIn()
		{
			string plugin = Path.Combine(Util.MapPath("Plugins", true), "TestPlugin.dll");
			File.Copy(typeof(TestPlugin).Assembly.Location, plugin, true);
			try
			{
				using (MainForm form = Host.Open(QQClientTests.NewClient()))
				{
					Assert.Equal(new[] { "10002", "10003" }, Host.Field<ListView>(form, "friendList").Items.Cast<ListViewItem>().Select(i => i.Text));
					Assert.Equal("20001", Host.Field<ListView>(form, "clusterList").Items[0].Text);
					Assert.Contains(Host.Field<ListView>(form, "pluginList").Items.Cast<ListViewItem>(), i => i.Text == "TestPlugin");
				}
			}
			finally
			{
				File.Delete(plugin);
			}
		}

		[Fact]
		public void GroupMessageReachesALoadedPlugin()
		{
			QQClient client = QQClientTests.NewClient();
			using (MainForm form = Host.Open(client))
			{
				TestPlugin plugin = new TestPlugin();
				plugin.InitQQClient(client);
				Host.LoadedPlugins(form).Add(plugin);
				client.Network.Deliver("group 20001 10003 hello");
				Assert.True(Host.Pump(() => client.Network.Sent.Contains("-> group 20001 plugin got hello")));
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
