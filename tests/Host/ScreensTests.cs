using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using ValdaRio.Forms;
using ValdaRio.Framework;
using ValdaRio.Framework.Utils;
using Xunit;

namespace PluginHost.Tests
{
	public class ScreensTests
	{
		private static PluginConfig ServiceConfig()
		{
			PluginConfig config = new PluginConfig { ServiceHost = Host.WebServices() };
			config.AdminQQs.AddRange(new uint[] { 10002, 10003 });
			config.Save();
			return config;
		}

		[Fact]
		public void NoticeForwardReachesEveryAdminOnce()
		{
			QQClient client = QQClientTests.NewClient(ServiceConfig());
			using (MainForm form = Host.Open(client))
			{
				Host.Call(form, "ForwardNewMessages");
				Host.Call(form, "ForwardNewMessages");
				Assert.Equal(new uint[] { 10002, 10003 }, client.Network.Sent.Select(s => uint.Parse(s.Split(' ')[2])));
			}
		}

		[Fact]
		public void UpdateCheckOpensTheUpdateOnlyForANewerRelease()
		{
			QQClient client = Host.StartingThePlugin(ServiceConfig());
			using (MainForm form = Host.Open(client))
			{
				string update = Util.MapFile("Temp1/TestPlugin.dll");
				File.Delete(update);
				TestPlugin.Id = 1002;
				Host.Call(form, "CheckPluginUpdates");
				Application.DoEvents();
				Assert.False(File.Exists(update));
				// A release that fails to download is reported and installs nothing.
				using (UpdateForm failing = new UpdateForm(Host.LoadedPlugins(form)[0], new System.Version(9, 0)))
				{
					Assert.Contains("404", Host.MessageBoxAfter(() => failing.Show()));
				}
				Assert.False(File.Exists(update));
				TestPlugin.Id = 1001;
				Host.Call(form, "CheckPluginUpdates");
				Assert.True(Host.Pump(() => File.Exists(update)));
			}
		}

		// Takes the update download's connection and answers it only after the cancel.
		private static readonly TcpListener lateServer = new TcpListener(IPAddress.Loopback, 0);

		[Fact]
		public void UpdateWindowCancelStopsItsDownload()
		{
			QQClient client = Host.StartingThePlugin(ServiceConfig());
			using (MainForm form = Host.Open(client))
			{
				lateServer.Start();
				PluginConfig settings = PluginConfig.Load();
				settings.ServiceHost = "http://127.0.0.1:" + ((IPEndPoint)lateServer.LocalEndpoint).Port;
				settings.Save();
				string update = Util.MapFile("Temp1/TestPlugin.dll");
				File.Delete(update);
				TestPlugin.Id = 1001;
				Form updateForm = null;
				Host.Answering(open =>
				{
					if (open is UpdateForm && updateForm == null && lateServer.Pending())
					{
						updateForm = open;
						Host.Field<Button>(open, "btnCancel").PerformClick();
					}
				}, () =>
				{
					Host.Call(form, "CheckPluginUpdates");
					Assert.True(Host.Pump(() => updateForm != null && !updateForm.Visible));
				});
				// A download still running would install this answer.
				using (TcpClient download = lateServer.AcceptTcpClient())
				using (StreamReader request = new StreamReader(download.GetStream()))
				{
					try
					{
						while (!string.IsNullOrEmpty(request.ReadLine()))
						{
						}
						byte[] release = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 7\r\nConnection: close\r\n\r\nrelease");
						download.GetStream().Write(release, 0, release.Length);
					}
					catch (IOException)
					{
						// The cancelled download has closed its connection.
					}
				}
				Assert.False(Host.Pump(() => File.Exists(update), 2));
			}
		}

		[Fact]
		public void MarketDownloadPutsTheFileInPluginsDownloadAndReportsAFailedOne()
		{
			ServiceConfig();
			string file = Util.MapFile("plugins/Download/hello.txt");
			File.Delete(file);
			using (FormPlugins market = new FormPlugins())
			{
				// The page names the plugin and its file each by its own id.
				Assert.Equal("下载插件完成", Host.MessageBoxAfter(() => market.Download(1001, 1)));
				Assert.True(File.Exists(file));
				// The file of record 3 is gone from the market.
				Assert.Contains("404", Host.MessageBoxAfter(() => market.DownloadNew(3)));
			}
		}

		[Fact]
		public void ClusterInfoFormListsTheGroupsMembers()
		{
			QQClient client = QQClientTests.SignedIn();
			using (ClusterInfoForm info = new ClusterInfoForm(client, 20001))
			{
				info.Show();
				Host.Pump(() => Host.Field<ListView>(info, "listMembers").Items.Count > 0);
				Assert.Equal(new[] { "10001", "10002", "10003" }, Host.Field<ListView>(info, "listMembers").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
			}
		}

		[Fact]
		public void SubmitFormRefusesAnEmptyTitle()
		{
			using (SubmitForm submit = new SubmitForm(null, null))
			{
				var shown = Host.AnsweringMessageBoxes(DialogResult.OK, () => Host.Call(submit, "SubmitButton_Click", null, System.EventArgs.Empty));
				Assert.Equal(new[] { StringTable.Get(4358) }, shown);
			}
		}
	}
}
