/*
 * Hand-written strongly typed access to Resources.resx (embedded as ValdaRio.Properties.Resources):
 * the plugin event log formats, read through ResourceManager in Culture.
 */
using System.Globalization;
using System.Resources;

namespace ValdaRio.Properties
{
	internal static class Resources
	{
		public static ResourceManager ResourceManager { get; } = new ResourceManager("ValdaRio.Properties.Resources", typeof(Resources).Assembly);

		public static CultureInfo Culture { get; set; }

		public static string PLUGIN_EVENT_CANCEL => ResourceManager.GetString("PLUGIN_EVENT_CANCEL", Culture);

		public static string PLUGIN_EVENT_ERROR => ResourceManager.GetString("PLUGIN_EVENT_ERROR", Culture);
	}
}
