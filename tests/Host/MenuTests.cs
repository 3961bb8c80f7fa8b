using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using ValdaRio.Framework;
using ValdaRio.Framework.Utils;
using Xunit;

namespace PluginHost.Tests
{
	/// <summary>
	/// The main window's menu items and buttons, through the handlers the designer wires.
	/// </summary>
	public class MenuTests
	{
		private static void SelectPlugin(MainForm form)
		{
			ListView plugins = Host.Field<ListView>(form, "pluginList");
			((TabControl)plugins.Parent.Parent).SelectedTab = (TabPage)plugins.Parent;
			Application.DoEvents();
			plugins.Items.Cast<ListViewItem>().First(i => i.Text == "TestPlugin").Selected = true;
		}

		private static void Click(MainForm form, string handler)
		{
			Host.Call(form, handler, null, EventArgs.Empty);
		}

		[Fact]
		public void EnablingStartsAPluginByTheProductsAuthorAndDisablingStopsIt()
		{
			QQClient client = QQClientTests.NewClient();
			using (MainForm form = Host.Open(client))
			{
				SelectPlugin(form);
				Click(form, "OnEnableClick");
				client.Network.Deliver("group 20001 10003 hello");
				Assert.True(Host.PumpUntilSent(client, "-> group 20001 plugin got hello"));
				Assert.Equal(new[] { "TestPlugin.dll" }, PluginConfig.Load().plugins);
				Click(form, "OnEnableClick");
				Assert.Empty(Host.LoadedPlugins(form));
				Assert.Empty(PluginConfig.Load().plugins);
			}
		}

		[Fact]
		public void EnablingRefusesAPluginByAnotherAuthor()
		{
			using (MainForm form = Host.Open(QQClientTests.NewClient(), "Tests"))
			{
				SelectPlugin(form);
				Assert.Single(Host.AnsweringMessageBoxes(DialogResult.OK, () => Click(form, "OnEnableClick")));
				Assert.Empty(Host.LoadedPlugins(form));
			}
		}

		[Fact]
		public void EncryptedExportWritesThePluginFileAesEncrypted()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".eqq");
			using (MainForm form = Host.Open(QQClientTests.NewClient()))
			{
				SelectPlugin(form);
				Host.AnsweringMessageBoxes(DialogResult.OK, () => Click(form, "SaveEncryptedFile"), file);
			}
			byte[] encrypted = File.ReadAllBytes(file);
			File.Delete(file);
			byte[] plain = Aes.Create().CreateDecryptor(new byte[16], new byte[16]).TransformFinalBlock(encrypted, 0, encrypted.Length);
			Assert.Equal(File.ReadAllBytes(Util.MapFile("Plugins/TestPlugin.dll")), plain);
		}

		[Fact]
		public void CleaningImagesMovesTheFilesNoPluginKeeps()
		{
			string images = Util.MapFile("Images");
			if (Directory.Exists(images))
			{
				Directory.Delete(images, true);
			}
			Directory.CreateDirectory(images);
			File.WriteAllText(Path.Combine(images, "keep.png"), "");
			File.WriteAllText(Path.Combine(images, "old.png"), "");
			using (MainForm form = Host.Open(QQClientTests.NewClient()))
			{
				Host.AnsweringMessageBoxes(DialogResult.OK, () => Click(form, "CleanImages"));
			}
			Assert.Equal(new[] { "keep.png" }, Directory.GetFiles(images).Select(Path.GetFileName));
			Assert.Contains(Directory.GetFiles(Util.MapFile("Deleted/Images"), "*", SearchOption.AllDirectories), f => Path.GetFileName(f) == "old.png");
		}

		[Fact]
		public void ApplyKeywordsFillsTheCategoryListAndKeepsAValidSelection()
		{
			using (MainForm form = Host.Open(QQClientTests.NewClient()))
			{
				TextBox keywords = Host.Field<TextBox>(form, "keywordsTextBox");
				ComboBox categories = Host.Field<ComboBox>(form, "categoryComboBox");
				keywords.Text = "news;jokes;weather";
				Click(form, "ApplyKeywords");
				Assert.Equal(new[] { "news", "jokes", "weather" }, categories.Items.Cast<string>());
				categories.SelectedIndex = 2;
				keywords.Text = "news;jokes";
				Click(form, "ApplyKeywords");
				Assert.Equal(new[] { "news", "jokes" }, categories.Items.Cast<string>());
				Assert.Equal(0, categories.SelectedIndex);
			}
		}

		[Fact]
		public void LogToggleMovesTheBufferedLinesIntoTheLogBox()
		{
			using (MainForm form = Host.Open(QQClientTests.NewClient()))
			{
				TextBox logBox = Host.Field<TextBox>(form, "logBox");
				string buffered = Host.Field<System.Text.StringBuilder>(form, "logBuffer").ToString();
				Assert.NotEmpty(buffered);
				Assert.Empty(logBox.Text);
				Click(form, "ToggleLogging");
				Assert.Contains(buffered.Trim(), logBox.Text);
				Assert.Empty(Host.Field<System.Text.StringBuilder>(form, "logBuffer").ToString());
			}
		}
	}
}
