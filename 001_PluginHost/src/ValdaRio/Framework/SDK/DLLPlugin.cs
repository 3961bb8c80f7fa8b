/*
 * Wraps a plugin file that is no .NET assembly: its name and version come from the file itself.
 */
using System;
using System.Diagnostics;
using System.IO;
using ValdaRio.Framework.Utils;

namespace ValdaRio.Framework.SDK
{
	public class DLLPlugin : Plugin
	{
		private string name;

		public string Version { get; private set; }

		public DLLPlugin(QQClient client, string fileName)
		{
			InitQQClient(client);
			FileName = fileName;
			name = Path.GetFileNameWithoutExtension(fileName);
			string path = Util.MapFile("Plugins/" + fileName);
			Version = File.Exists(path) ? FileVersionInfo.GetVersionInfo(path).FileVersion ?? "" : "";
		}

		public override string PluginName
		{
			get { return name; }
		}

		public override Type PluginType
		{
			get { return null; }
		}
	}
}
