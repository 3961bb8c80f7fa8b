/*
 * The start: reads the settings, takes the account from the arguments "QQ md5hex" (the restart
 * path starts the program that way) or else the saved account marked AutoLogin, signs it in
 * through the chat network once the main window first has its handle, and runs the main window.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SkinSharp;
using ValdaRio.Framework;
using ValdaRio.Framework.Utils;

namespace PluginHost
{
	internal static class Program
	{
		/// <summary>
		/// The main window on the client, which signs in once the window first has its handle (before
		/// Load lists the plugins) and then delivers the events typed on input.
		/// </summary>
		internal static MainForm CreateMainForm(QQClient client, TextReader input)
		{
			MainForm form = new MainForm(client, new SkinH_Net());
			EventHandler signIn = null;
			signIn = delegate
			{
				// The handle is made again when ShowInTaskbar changes; sign in only the first time.
				form.HandleCreated -= signIn;
				if (!client.Login())
				{
					Console.WriteLine("sign-in refused for {0}", client.User.QQ);
					Environment.Exit(1);
				}
				client.Network.Listen(input);
			};
			form.HandleCreated += signIn;
			return form;
		}

		[STAThread]
		private static void Main(string[] args)
		{
			PluginConfig config = PluginConfig.Load();
			uint qq;
			string md5;
			if (args.Length == 2)
			{
				qq = uint.Parse(args[0]);
				md5 = args[1];
			}
			else
			{
				Dapper.Account account = config.Accounts.FirstOrDefault(a => a.AutoLogin);
				if (account == null)
				{
					Console.WriteLine("usage: PluginHost.exe QQ md5hex (or mark a saved account AutoLogin)");
					return;
				}
				qq = account.QQ;
				md5 = account.Password;
			}
			byte[] hash = Enumerable.Range(0, md5.Length / 2).Select(i => Convert.ToByte(md5.Substring(i * 2, 2), 16)).ToArray();
			ChatNetwork network = new ChatNetwork(Util.MapFile("account.json"));
			QQClient client = new QQClient(config, new QQUser(qq, hash), network);
			Application.EnableVisualStyles();
			Application.Run(CreateMainForm(client, Console.In));
		}
	}
}
