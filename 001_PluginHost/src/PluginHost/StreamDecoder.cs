/*
 * Gives the bytes of an embedded stream unchanged; it decodes nothing.
 */
using System.IO;

namespace PluginHost
{
	internal static class StreamDecoder
	{
		internal static byte[] Decode(long key, Stream stream)
		{
			MemoryStream copy = new MemoryStream();
			stream.CopyTo(copy);
			return copy.ToArray();
		}
	}
}
