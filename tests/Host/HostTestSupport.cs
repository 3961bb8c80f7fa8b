using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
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
	/// The plugin the host tests load: it answers every group message in the group.
	/// </summary>
	public class TestPlugin : Plugin
	{
		private readonly int pluginId;

		public TestPlugin() : this(0)
		{
		}

		public TestPlugin(int pluginId)
		{
			this.pluginId = pluginId;
		}

		public override int PluginId => pluginId;

		public override string Author => "Tests";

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
		/// Runs the message loop until the condition holds or 10 seconds pass.
		/// </summary>
		public static bool Pump(Func<bool> until)
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!until() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return until();
		}

		/// <summary>
		/// The main window as the program opens it, signed in to the stand-in account.
		/// </summary>
		public static MainForm Open(QQClient client)
		{
			MainForm form = Program.CreateMainForm(client, TextReader.Null);
			form.Show();
			Assert.True(Pump(() => Field<ListView>(form, "clusterList").Items.Count > 0));
			return form;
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
		/// Closes each message box as it opens and keeps its text.
		/// </summary>
		public static List<string> DismissMessageBoxes()
		{
			List<string> texts = new List<string>();
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += delegate
			{
				foreach (Form open in new List<Form>(Application.OpenForms.Cast<Form>()))
				{
					if (open.GetType().Name.Contains("MessageBox"))
					{
						texts.Add((string)open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(open) ?? open.Text);
						open.Close();
					}
				}
			};
			timer.Start();
			return texts;
		}
	}
}
