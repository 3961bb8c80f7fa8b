/*
 * Stand-in for the program maker's three web services, which cannot be reached here: the notice
 * service (message/GetNotice?minid=), the plugin update service (plugin/GetVersion.aspx?pluginid=
 * for the release record, plugin/DownloadVersion.aspx?pluginid= for the release file) and the
 * plugin market (plugins, api/downloadFileById/{id}, ReleaseFiles/Plugins/{id}). Everything it
 * answers is read from the data folder beside the exe; a folder in place of a file is sent zipped.
 * Usage: WebServices.exe [prefix], the prefix defaulting to http://127.0.0.1:8765/.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace WebServices
{
	internal static class Program
	{
		private static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

		private static readonly JavaScriptSerializer Json = new JavaScriptSerializer();

		private static void Main(string[] args)
		{
			var listener = new HttpListener();
			listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://127.0.0.1:8765/");
			listener.Start();
			Console.WriteLine("Listening on {0}", string.Join(" ", listener.Prefixes));
			while (true)
			{
				var context = listener.GetContext();
				try
				{
					Answer(context);
				}
				catch (Exception e)
				{
					Console.WriteLine(e);
					context.Response.StatusCode = 500;
				}
				Console.WriteLine("{0} {1} {2}", context.Request.HttpMethod, context.Request.Url.PathAndQuery, context.Response.StatusCode);
				context.Response.Close();
			}
		}

		private static void Answer(HttpListenerContext context)
		{
			var request = context.Request;
			var response = context.Response;
			var path = request.Url.AbsolutePath;
			var segments = path.Trim('/').Split('/');

			if (path.Equals("/message/GetNotice", StringComparison.OrdinalIgnoreCase))
			{
				// Notices with an Id above minid, in the order of notices.json.
				var minid = long.Parse(request.QueryString["minid"] ?? "0");
				var notices = Records("notices.json").Where(n => Convert.ToInt64(n["Id"]) > minid).ToList();
				SendJson(response, notices);
			}
			else if (path.Equals("/plugin/GetVersion.aspx", StringComparison.OrdinalIgnoreCase))
			{
				// The release record of a plugin, or an empty body when releases.json has none.
				SendJson(response, Find("releases.json", request.QueryString["pluginid"]));
			}
			else if (path.Equals("/plugin/DownloadVersion.aspx", StringComparison.OrdinalIgnoreCase))
			{
				// The release file of a plugin: the folder releases/{pluginid} zipped.
				SendFile(response, Path.Combine(DataDir, "releases", request.QueryString["pluginid"] ?? ""));
			}
			else if (path.Equals("/plugins", StringComparison.OrdinalIgnoreCase))
			{
				Send(response, "text/html; charset=utf-8", File.ReadAllBytes(Path.Combine(DataDir, "plugins.html")));
			}
			else if (segments.Length == 3 && segments[0] == "api" && segments[1] == "downloadFileById")
			{
				// The market file record with that Id, or an empty body when market.json has none.
				SendJson(response, Find("market.json", segments[2]));
			}
			else if (segments.Length == 3 && segments[0] == "ReleaseFiles" && segments[1] == "Plugins")
			{
				// The market file named by the File field of the record with that Id.
				var file = Find("market.json", segments[2]);
				if (file == null)
				{
					response.StatusCode = 404;
					return;
				}
				SendFile(response, Path.Combine(DataDir, "market", (string)file["File"]));
			}
			else
			{
				response.StatusCode = 404;
			}
		}

		private static IEnumerable<Dictionary<string, object>> Records(string name)
		{
			var list = (object[])Json.DeserializeObject(File.ReadAllText(Path.Combine(DataDir, name), Encoding.UTF8));
			return list.Cast<Dictionary<string, object>>();
		}

		private static Dictionary<string, object> Find(string name, string id)
		{
			return Records(name).FirstOrDefault(r => Convert.ToString(r["Id"]) == id);
		}

		private static void SendJson(HttpListenerResponse response, object value)
		{
			// An empty body, not "null", for no record: Mono's JavaScriptSerializer rejects "null"
			// but turns an empty string into null, as the .NET Framework one does.
			var text = value == null ? "" : Json.Serialize(value);
			Send(response, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(text));
		}

		private static void SendFile(HttpListenerResponse response, string path)
		{
			if (File.Exists(path))
			{
				Send(response, "application/octet-stream", File.ReadAllBytes(path));
			}
			else if (Directory.Exists(path))
			{
				var stream = new MemoryStream();
				using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
				{
					foreach (var file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
					{
						zip.CreateEntryFromFile(file, file.Substring(path.Length + 1).Replace('\\', '/'));
					}
				}
				Send(response, "application/zip", stream.ToArray());
			}
			else
			{
				response.StatusCode = 404;
			}
		}

		private static void Send(HttpListenerResponse response, string contentType, byte[] body)
		{
			response.ContentType = contentType;
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
		}
	}
}
