using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Dapper;
using ValdaRio.Framework;
using ValdaRio.Framework.Entities;
using ValdaRio.Framework.SDK;
using ValdaRio.Framework.Utils;
using Xunit;

// The windows share one UI thread, the settings file and the program folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PluginHost.Tests
{
	/// <summary>
	/// The plugin the host tests load from its file: it answers every group message in the group
	/// and keeps keep.png in the image cache. Its id and author are read from the application
	/// domain, so every loaded copy of the assembly gives the same.
	/// </summary>
	public class TestPlugin : Plugin
	{
		public static int Id
		{
			get { return (int?)AppDomain.CurrentDomain.GetData("TestPlugin.Id") ?? 0; }
			set { AppDomain.CurrentDomain.SetData("TestPlugin.Id", value); }
		}

		public static string AuthorName
		{
			get { return (string)AppDomain.CurrentDomain.GetData("TestPlugin.Author"); }
			set { AppDomain.CurrentDomain.SetData("TestPlugin.Author", value); }
		}

		public override int PluginId => Id;

		public override string Author => AuthorName;

		public override List<string> DeleteImage()
		{
			return new List<string> { "keep.png" };
		}

		public override void OnReceiveClusterIM(object sender, ReceiveClusterIMQQEventArgs e)
		{
			Client.SendClusterMessage(e.Cluster.ExternalId, "plugin got " + e.Message);
		}
	}

	internal static class Host
	{
		public static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		public static object Call(object owner, string name, params object[] args)
		{
			return owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, args);
		}

		/// <summary>
		/// Runs the message loop until the condition holds or the seconds pass.
		/// </summary>
		public static bool Pump(Func<bool> until, double seconds = 10)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!until() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return until();
		}

		/// <summary>
		/// The main window as the program opens it, signed in to the stand-in account, with the
		/// test plugin's file in Plugins (id 0, by the given author or the product's own).
		/// </summary>
		public static MainForm Open(QQClient client, string author = null)
		{
			File.Copy(typeof(TestPlugin).Assembly.Location, Path.Combine(Util.MapPath("Plugins", true), "TestPlugin.dll"), true);
			TestPlugin.Id = 0;
			TestPlugin.AuthorName = author ?? SoftOEM.Instance.Author;
			MainForm form = Program.CreateMainForm(client, TextReader.Null);
			form.Show();
			Assert.True(Pump(() => Field<ListView>(form, "clusterList").Items.Count > 0));
			return form;
		}

		/// <summary>
		/// A client whose settings, read back from the settings file, start the test plugin.
		/// </summary>
		public static QQClient StartingThePlugin(PluginConfig config = null)
		{
			config = config ?? new PluginConfig();
			config.plugins.Add("TestPlugin.dll");
			config.Save();
			return QQClientTests.NewClient(PluginConfig.Load());
		}

		/// <summary>
		/// Runs the action on a new points database file.
		/// </summary>
		public static void OnNewDatabase(Action action)
		{
			string saved = ValdaRioDb.DataSource;
			ValdaRioDb.DataSource = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
			try
			{
				action();
			}
			finally
			{
				File.Delete(ValdaRioDb.DataSource);
				ValdaRioDb.DataSource = saved;
			}
		}

		/// <summary>
		/// Waits until the client has sent the line; plugins get their events on other threads.
		/// </summary>
		public static bool PumpUntilSent(QQClient client, string line)
		{
			return Pump(() =>
			{
				lock (client.Network.Sent)
				{
					return client.Network.Sent.Contains(line);
				}
			});
		}

		public static List<Plugin> LoadedPlugins(MainForm form)
		{
			return Field<List<Plugin>>(form, "loadedPlugins");
		}

		private static string webServices;

		/// <summary>
		/// Starts the web services stand-in in this process once, and gives its address.
		/// </summary>
		public static string WebServices()
		{
			if (webServices == null)
			{
				webServices = "http://127.0.0.1:" + new Random().Next(20000, 40000);
				MethodInfo main = Assembly.Load("WebServices").GetType("WebServices.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
				Thread thread = new Thread(() => main.Invoke(null, new object[] { new[] { webServices + "/" } })) { IsBackground = true };
				thread.Start();
				Thread.Sleep(500);
			}
			return webServices;
		}

		/// <summary>
		/// Runs the action while each window that opens meanwhile is handed to answer.
		/// </summary>
		public static void Answering(Action<Form> answer, Action action)
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += delegate
			{
				foreach (Form open in new List<Form>(Application.OpenForms.Cast<Form>()))
				{
					answer(open);
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				timer.Dispose();
			}
		}

		/// <summary>
		/// The text of a message box, or null for another window.
		/// </summary>
		public static string MessageBoxText(Form open)
		{
			return open.GetType().Name.Contains("MessageBox") ? (string)open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(open) ?? open.Text : null;
		}

		/// <summary>
		/// Runs the action and gives the text of the message box it ends with, answered here so
		/// that no later test meets it.
		/// </summary>
		public static string MessageBoxAfter(Action action)
		{
			string shown = null;
			Answering(open =>
			{
				string text = MessageBoxText(open);
				if (text != null)
				{
					shown = text;
					open.DialogResult = DialogResult.OK;
				}
			}, () =>
			{
				action();
				Assert.True(Pump(() => shown != null));
			});
			return shown;
		}

		/// <summary>
		/// Runs the action while each message box that opens is answered with the result, each
		/// file dialog with the file; gives the message boxes' texts.
		/// </summary>
		public static List<string> AnsweringMessageBoxes(DialogResult result, Action action, string file = null)
		{
			List<string> texts = new List<string>();
			Answering(open =>
			{
				string text = MessageBoxText(open);
				if (text != null)
				{
					texts.Add(text);
					open.DialogResult = result;
				}
				else if (open.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(open) is FileDialog dialog)
				{
					((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).Text = file;
					((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).PerformClick();
				}
			}, action);
			return texts;
		}
	}
}
