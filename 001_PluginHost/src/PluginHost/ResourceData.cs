/*
 * Holds one byte array that is read from an embedded resource and decoded through StreamDecoder,
 * and serves typed reads at byte offsets. The static constructor runs before any member is used,
 * so readers always see the array already filled. The resource name is kept base64-encoded and is
 * turned back into text before the lookup.
 */
using System;
using System.Text;
using System.Reflection;
using System.IO;

namespace PluginHost
{
	internal sealed class ResourceData
	{
		static ResourceData()
		{
			if (ResourceData.data == null)
			{
				string name = "UVFQbHVzJQ==";
				byte[] bytes = Convert.FromBase64String(name);
				name = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
				Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
				ResourceData.data = StreamDecoder.Decode(97L, manifestResourceStream);
			}
		}

		public ResourceData()
		{
		}

		/// <summary>
		/// BitConverter uses the machine's byte order. The offset plus the value's width must fit
		/// inside data.
		/// </summary>
		internal static int ReadInt32(int offset)
		{
			return BitConverter.ToInt32(ResourceData.data, offset);
		}

		internal static long ReadInt64(int offset)
		{
			return BitConverter.ToInt64(ResourceData.data, offset);
		}

		internal static float ReadSingle(int offset)
		{
			return BitConverter.ToSingle(ResourceData.data, offset);
		}

		internal static double ReadDouble(int offset)
		{
			return BitConverter.ToDouble(ResourceData.data, offset);
		}

		/// <summary>
		/// The length prefix is read from the top bits of the first byte: 0 gives a 7-bit length in
		/// one byte, 10 gives 14 bits over two bytes, 11 gives 30 bits over four bytes, high byte
		/// first. For example, 0x81 0x02 gives 258 bytes copied from offset+2. A zero length copies
		/// nothing, and target must hold num bytes.
		/// </summary>
		internal static void CopyBlock(Array target, int offset)
		{
			int num = 0;
			if ((ResourceData.data[offset] & 128) == 0)
			{
				num = (int)ResourceData.data[offset];
				offset++;
			}
			else if ((ResourceData.data[offset] & 64) == 0)
			{
				num = (int)((ResourceData.data[offset] & 127) << 8);
				num |= (int)ResourceData.data[offset + 1];
				offset += 2;
			}
			else
			{
				num = (int)((ResourceData.data[offset] & 63) << 24);
				num |= (int)(ResourceData.data[offset + 1] << 16);
				num |= (int)(ResourceData.data[offset + 2] << 8);
				num |= (int)ResourceData.data[offset + 3];
				offset += 4;
			}
			if (num < 1)
			{
				return;
			}
			Buffer.BlockCopy(ResourceData.data, offset, target, 0, num);
		}

		internal static readonly byte[] data;

		internal readonly int baseOffset;
	}
}
