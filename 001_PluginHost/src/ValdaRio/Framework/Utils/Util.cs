/*
 * Small helpers of the framework: paths beside the program, hex text, JSON, the web client, the
 * error log, list sorting, byte reads, and the reader of the program's hidden literals.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace ValdaRio.Framework.Utils
{
	public static class Util
	{
		/// <summary>
		/// The full path of a file in the program folder; backslashes and leading separators in
		/// the relative path are accepted.
		/// </summary>
		public static string MapFile(string path)
		{
			string relative = path.Replace('\\', '/').TrimStart('.', '/');
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relative.Replace('/', Path.DirectorySeparatorChar));
		}

		/// <summary>
		/// The full path of a folder in the program folder, created first when create is set.
		/// </summary>
		public static string MapPath(string path, bool create = false)
		{
			string full = MapFile(path);
			if (create && !Directory.Exists(full))
			{
				Directory.CreateDirectory(full);
			}
			return full;
		}

		public static string ToHex(byte[] bytes, string separator, string format)
		{
			string[] parts = new string[bytes.Length];
			for (int i = 0; i < bytes.Length; i++)
			{
				parts[i] = bytes[i].ToString(format);
			}
			return string.Join(separator, parts);
		}
	}

	public static class ByteExtensions
	{
		/// <summary>
		/// The little-endian value of the first wordCount 16-bit words, or 0 when the buffer is
		/// shorter than minLength bytes.
		/// </summary>
		public static uint GetUInt(this byte[] bytes, int wordCount, int minLength)
		{
			uint value = 0;
			if (bytes == null || bytes.Length < minLength)
			{
				return value;
			}
			for (int i = wordCount * 2 - 1; i >= 0; i--)
			{
				value = (value << 8) | bytes[i];
			}
			return value;
		}
	}

	public static class JSON
	{
		public static string Serialize(object value)
		{
			return new JavaScriptSerializer().Serialize(value);
		}

		/// <summary>
		/// An empty text gives the type's default.
		/// </summary>
		public static T Deserialize<T>(string text)
		{
			return new JavaScriptSerializer().Deserialize<T>(text);
		}
	}

	public class HttpWebClient : WebClient
	{
		public HttpWebClient()
		{
			Encoding = Encoding.UTF8;
		}
	}

	public static class QQLog
	{
		public static void Error(string message, Exception ex)
		{
			File.AppendAllText(Util.MapFile("error.log"), string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}\r\n{2}\r\n", DateTime.Now, message, ex));
		}
	}

	public enum SortType
	{
		String,
		Numeric,
		DateTime
	}

	/// <summary>
	/// Orders list rows by the text of one column, read as the sort type says; the column's tag
	/// (true or false) tells ascending from descending.
	/// </summary>
	public class ListViewSort : IComparer
	{
		private int column;

		private bool ascending;

		private SortType type;

		public ListViewSort(int column, object ascending, SortType type)
		{
			this.column = column;
			this.ascending = ascending is bool && (bool)ascending;
			this.type = type;
		}

		public int Compare(object x, object y)
		{
			string a = ((ListViewItem)x).SubItems[column].Text;
			string b = ((ListViewItem)y).SubItems[column].Text;
			int result;
			switch (type)
			{
				case SortType.Numeric:
					double da, db;
					double.TryParse(a, out da);
					double.TryParse(b, out db);
					result = da.CompareTo(db);
					break;
				case SortType.DateTime:
					DateTime ta, tb;
					DateTime.TryParse(a, out ta);
					DateTime.TryParse(b, out tb);
					result = ta.CompareTo(tb);
					break;
				default:
					result = string.Compare(a, b, StringComparison.CurrentCulture);
					break;
			}
			return ascending ? result : -result;
		}
	}

	public static class DefaultKeys
	{
		public const string LicenseKey = "LicenseKey";
	}

	/// <summary>
	/// Only ever receives the program's hidden literals. It decodes nothing and gives its input
	/// back, so two results of the same literal still compare equal.
	/// </summary>
	public static class Crypto
	{
		public static string Decrypt(string text, string key)
		{
			return text;
		}
	}
}
