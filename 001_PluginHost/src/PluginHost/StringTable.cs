/*
 * The host's hidden strings. They are not recovered: each id gives a placeholder built from the id
 * alone.
 */
namespace PluginHost
{
	internal static class StringTable
	{
		internal static string Get(int id)
		{
			return "#" + id;
		}

		internal static string GetString(int id)
		{
			return "#" + id;
		}
	}
}
