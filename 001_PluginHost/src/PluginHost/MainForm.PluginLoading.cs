/*
 * Loads add-on assemblies for the robot, lists each one in pluginList and starts those named in
 * the configuration, and forwards new official notices to the administrator. LoadPlugins first
 * walks the configured names, then every .eqq and .dll file under Plugins. Each file goes through
 * LoadAssemblyFromFile, which unpacks, decrypts or reads it, and then FindPluginInAssembly, which
 * creates the first Plugin subclass it finds; a DLLPlugin wrapper is used when no assembly comes
 * back. IsPluginListed compares against the Tag of each list row, so a file is never listed twice
 * and configured files take precedence over discovered ones. ForwardNewMessages keeps its position
 * in lastCheckTicks between calls.
 */
using Dapper;
using ValdaRio.Framework.SDK;
using ValdaRio.Framework.Utils;
using ValdaRio.Framework;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using ValdaRio.Forms;
using System.Text;
using Ionic.Zip;
using System.Security.Cryptography;

namespace PluginHost
{
	/// <summary>
	/// 机器人管理界面
	/// </summary>
	sealed partial class MainForm : FormBase
	{
		#region 检查官方消息通知

		/// <summary>
		/// 检查官方消息通知并转发给管理员
		/// </summary>
		private void ForwardNewMessages()
		{
			try
			{
				// On the first call the position is seeded from the newest stored message id; if
				// none is stored it stays 0.
				if (lastCheckTicks == 0)
				{
					var latest = ValdaRioDb.GetValdaRioMessage();

					lastCheckTicks = latest == null ? lastCheckTicks : latest.Id;
				}

				// Asks the service for notices with an id above lastCheckTicks and reads the reply
				// as UTF-8 text.
				var result = Encoding.UTF8.GetString(new HttpWebClient().DownloadData(client.Config.ServiceUrl($"https://services.robot-host.example/message/GetNotice?minid={lastCheckTicks}")));

				var au = JSON.Deserialize<List<Dapper.ValdaRioMessage>>(result);

				if (au != null)
				{
					if (au.Count > 0)
					{
						var sb = new StringBuilder();

						// Every notice's ToString is concatenated with no separator, so one
						// message and one e-mail carry them all.
						au.ForEach(_ => sb.Append(_));

						var msg = sb.ToString();

						client.SendAdminQQMessage(msg);

						au.ForEach(_ => lastCheckTicks = Math.Max(lastCheckTicks, _.Id));

						// The e-mail target is the sixth '|'-separated field of the combined text;
						// with fewer fields this throws after the message was already sent, and
						// the catch below logs it.
						var infos = msg.Split('|');

						client.SendAdminEmail(infos[5], msg);

						Log("获取到官方新通知:{0}", msg);
					}
				}
			}
			catch (Exception e)
			{
				Log("检查机器人官方消息通知异常:{0}", e.Message);
			}
		}

		#endregion

		#region 插件是否已在列表中

		/// <summary>
		/// 判断插件是否已在列表中
		/// </summary>
		/// <param name="c">插件文件名</param>
		/// <returns>是否阻拦加载插件，True：阻拦；False：不阻拦</returns>
		private bool IsPluginListed(string fileName)
		{
			// Matching is by exact, case-sensitive bare file name, so a configured name with a
			// subfolder matches the same file found by discovery; rows whose Tag is not a Plugin
			// are ignored.
			for (Int32 i = 0; i < pluginList.Items.Count; i++)
			{
				var p = pluginList.Items[i].Tag as ValdaRio.Framework.SDK.Plugin;

				if (p != null)
				{
					if (Path.GetFileName(p.FileName).Equals(Path.GetFileName(fileName)))
					{
						return true;
					}
				}
			}

			return false;
		}

		#endregion

		#region 加载插件

		/// <summary>
		/// 加载插件
		/// </summary>
		private void LoadPlugins()
		{
			try
			{
				foreach (string item in client.Config.plugins)
				{
					try
					{
						if (IsPluginListed(item))
						{
							continue;
						}

						ValdaRio.Framework.SDK.Plugin plugin = default(ValdaRio.Framework.SDK.Plugin);

						// Configured names are relative to the Plugins folder. A null assembly
						// means the file is missing, failed to load or is neither .eqq nor .dll,
						// and it is then wrapped as a DLLPlugin by file name.
						Assembly assembly = LoadAssemblyFromFile(Util.MapFile(string.Format("Plugins/{0}", item)));

						if (assembly != null)
						{
							plugin = FindPluginInAssembly(assembly);
						}
						else
						{
							plugin = new DLLPlugin(client, Path.GetFileName(item));
						}

						// Null when the assembly holds no Plugin subclass or creating it failed.
						if (plugin == null)
						{
							continue;
						}

						// When less than one day separates login from startTime, only add-ons by
						// SoftOEM.Instance.Author or the sample author load; others are skipped
						// before listing, so the discovery pass below may list them unstarted.
						if ((startTime - client.User.LoginTime).TotalDays < 1)
						{
							if (!plugin.Author.Equals(SoftOEM.Instance.Author, StringComparison.CurrentCultureIgnoreCase))
							{
								if (!plugin.Author.Equals("官方示例作者", StringComparison.CurrentCultureIgnoreCase))
								{
									Log("机器人登录时间少于24小时,跳过加载插件->{0}", plugin);

									continue;
								}
							}
						}

						// Version comes from the wrapper for a DLLPlugin and otherwise from the
						// assembly; the last column is yes only for assembly-based add-ons.
						var il = new ListViewItem(new[]
							{
								plugin.PluginName,
								"启动",
								plugin.Description,
								plugin is DLLPlugin ? ((DLLPlugin)plugin).Version : assembly.GetName().Version.ToString(),
								plugin.Author,
								plugin is DLLPlugin ? "否" : "是"
							});

						il.Tag = plugin;

						ListViewItem item2 = pluginList.Items.Add(il);

						// Client and log handler are attached before Start so the add-on can use
						// them while starting; FileName keeps the configured name for later
						// IsPluginListed checks.
						plugin.InitQQClient(client);

						plugin.Log += OnPluginLog;

						plugin.FileName = item;

						if (plugin.Start())
						{
							item2.SubItems[1].Text = "运行";
							item2.SubItems[3].Text = Crypto.Decrypt("O/fdxsNK+EB9wKoOAkTX+C1Vx9LIbJ41Y8UEWDsaaYEkF9V+", DefaultKeys.LicenseKey);
							Log("插件[{0}]启动{1}", plugin, plugin.sdk != null ? "(SDK)" : "(非SDK)");
						}
						else
						{
							Log("插件[{0}]关闭", plugin);
						}
					}
					catch (Exception err)
					{
						Log("加载插件失败->{0}\nError:{1}\nStackTrace:{2}", item, err.Message, err.StackTrace);
					}
				}

				// Discovery pass: every not-yet-listed .eqq and then .dll file in Plugins and its
				// subfolders is listed with the second status but never started.
				var pluginsPath = Util.MapPath("./Plugins");
				var pluginFiles = Directory.GetFiles(pluginsPath, "*.eqq", SearchOption.AllDirectories);
				var pluginFilesDll = Directory.GetFiles(pluginsPath, "*.dll", SearchOption.AllDirectories);

				var pluginFilesEqq = new List<string>(pluginFiles);

				pluginFilesEqq.AddRange(pluginFilesDll);

				foreach (var item in pluginFilesEqq)
				{
					try
					{
						// Compared by bare file name, so equal names in different subfolders are
						// listed once.
						if (IsPluginListed(Path.GetFileName(item)))
						{
							continue;
						}

						ValdaRio.Framework.SDK.Plugin plugin = default(ValdaRio.Framework.SDK.Plugin);

						Assembly assembly = LoadAssemblyFromFile(item);

						if (assembly != null)
						{
							plugin = FindPluginInAssembly(assembly);
						}
						else
						{
							plugin = new DLLPlugin(client, Path.GetFileName(item));
						}

						if (plugin == null)
						{
							continue;
						}

						plugin.InitQQClient(client);

						plugin.Log += OnPluginLog;

						plugin.FileName = Path.GetFileName(item);

						var il = new ListViewItem(new[]
						{
							plugin.PluginName,
							"绿色",
							plugin.Description,
							plugin is DLLPlugin ? ((DLLPlugin)plugin).Version : assembly.GetName().Version.ToString(),
							plugin.Author,
							plugin is DLLPlugin ? "否" : "是"
						});

						il.Tag = plugin;

						ListViewItem item2 = pluginList.Items.Add(il);

						Log("插件[{0}]已永久关闭执行{1}", plugin, plugin.sdk != null ? "(SDK)" : "(非SDK)");
					}
					catch (Exception err)
					{
						Log("加载插件失败->{0}\nError:{1}\nStackTrace:{2}", item, err.Message, err.StackTrace);
					}
				}

				//保存插件列表
				SavePluginList();
			}
			catch (Exception e)
			{
				Log("加载插件异常:{0}->{1}", e.Message, e.StackTrace);
			}
		}

		#endregion

		#region 获取插件对应的类型信息

		/// <summary>
		/// 获取插件对应的类型信息
		/// </summary>
		/// <param name="assembly">Assembly对象</param>
		/// <returns></returns>
		private ValdaRio.Framework.SDK.Plugin FindPluginInAssembly(Assembly assembly)
		{
			try
			{
				if (assembly != null)
				{
					// If GetTypes throws on unloadable types, the catch logs and null is returned;
					// only the first subclass is used, and it needs a public parameterless
					// constructor.
					Type[] ta = assembly.GetTypes();
					foreach (Type item in ta)
					{
						if (item.IsSubclassOf(typeof(ValdaRio.Framework.SDK.Plugin)))
							return Activator.CreateInstance(item) as ValdaRio.Framework.SDK.Plugin;
					}
				}
			}
			catch (Exception e)
			{
				Log("插件加载出错:{0}->{1}", e.Message, e.StackTrace);
			}

			return null;
		}

		#endregion

		#region 加载程序集

		/// <summary>
		/// 加载程序集
		/// </summary>
		/// <param name="path">插件路径文件</param>
		/// <returns>Assembly:如果c不是程序集文件返回空</returns>
		private Assembly LoadAssemblyFromFile(string path)
		{
			var r = default(Assembly);

			try
			{
				if (!string.IsNullOrWhiteSpace(path))
				{
					if (File.Exists(path))
					{
						// An .eqq file is either a password-protected zip or an AES-encrypted
						// assembly, and the value read by GetUInt decides which.
						if (path.EndsWith(".eqq", StringComparison.OrdinalIgnoreCase))
						{
							var dllFile = path;
							var origDLLBuffer = File.ReadAllBytes(dllFile);
							var bufferOffset = origDLLBuffer.GetUInt(2, 0x3C);

							if (bufferOffset == 0x4034B50)
							{
								using (var zipFile = ZipFile.Read(dllFile, new ReadOptions { Encoding = Encoding.Default }))
								{
									zipFile.Password = "ZIP_PASSWORD_PLACEHOLDER";

									// Only the first entry is loaded; the loop breaks after it.
									foreach (ZipEntry item in zipFile.Entries)
									{
										using (var stream = new MemoryStream())
										{
											item.Extract(stream);

											r = Assembly.Load(stream.ToArray());
										}

										break;
									}
								}
							}
							else
							{
								// Decrypts the whole file with the fixed key and IV under the
								// default CBC mode and PKCS7 padding, then loads the result from
								// memory.
								using (var aes = Aes.Create())
								using (var decryptor = aes.CreateDecryptor(Encoding.ASCII.GetBytes("PLUGIN-AES-KEY-PLACEHOLDER-0000!"), Encoding.ASCII.GetBytes("PLUGIN-AES-IV-00")))
								{
									var bufferDLL = decryptor.TransformFinalBlock(origDLLBuffer, 0, origDLLBuffer.Length);
									r = Assembly.Load(bufferDLL);
								}
							}
						}
						else if (path.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
						{
							// Loading from a byte array means the file on disk is not kept open.
							r = Assembly.Load(File.ReadAllBytes(path));
						}
					}
				}
			}
			catch (Exception)
			{
			}

			// Any failure, such as a wrong password or bad padding, is swallowed and gives null,
			// which callers turn into a DLLPlugin.
			return r;
		}

		#endregion
	}
}
