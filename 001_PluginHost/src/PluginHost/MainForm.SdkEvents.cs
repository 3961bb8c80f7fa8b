/*
 * Relays client events to the loaded add-ins. Verify-image events are dispatched on the raising
 * thread, while notice, group and login events are moved onto the form's thread with Invoke first.
 * Each loop calls the add-ins in list order, then the add-in's sdk object if it is set, and stops
 * at the first add-in that leaves the event cancelled.
 */
using System;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using Ionic.Zip;

using ValdaRio.Forms;
using ValdaRio.Properties;
using ValdaRio.Framework.SDK;

namespace PluginHost
{
	partial class MainForm : FormBase
	{
		#region OnSDK_VerifyImageQQEvent

		private void OnSDK_VerifyImageQQEvent(object sender, VerifyImageQQEventArgs e)
		{
			List<IPlugin> plugins = client.Plugins;
			for (int i = 0; i < plugins.Count; ++i)
			{
				try
				{
					// The add-in itself is passed as sender here, while its sdk object receives
					// the original sender.
					plugins[i].OnVerifyImage(plugins[i], e);
					if (plugins[i].sdk != null)
						plugins[i].sdk.OnVerifyImage(sender, e);
					// Cancel is checked only after both calls, so a cancel set by the add-in or
					// its sdk ends the loop and later add-ins never see the event.
					if (e.Cancel)
					{
						Log(Resources.PLUGIN_EVENT_CANCEL, plugins[i].PluginName);
						return;
					}
				}
				catch (Exception ex)
				{
					// A throwing add-in is logged and the loop goes on; a cancel it set before
					// throwing is only noticed after the next add-in runs.
					Log(Resources.PLUGIN_EVENT_ERROR, plugins[i], ex.Message, ex.StackTrace);
				}
			}
		}

		#endregion

		#region OnSDK_ClusterNoticeChangedEvent

		private void OnSDK_ClusterNoticeChangedEvent(object sender, ClusterNoticeChangedEventArgs e)
		{
			// Invoke runs the dispatch synchronously on the form's thread, so the client's raising
			// thread waits until every add-in has returned.
			Invoke(new Action(() => OnClusterNoticeChanged(sender, e)));
		}

		private void OnClusterNoticeChanged(object sender, ClusterNoticeChangedEventArgs e)
		{
			// This reads loadedPlugins, whereas the verify-image handler reads client.Plugins.
			for (int i = 0; i < loadedPlugins.Count; ++i)
			{
				try
				{
					loadedPlugins[i].OnClusterNoticeChanged(loadedPlugins[i], e);
					if (loadedPlugins[i].sdk != null)
						loadedPlugins[i].sdk.OnClusterNoticeChanged(sender, e);
					if (e.Cancel)
					{
						Log(Resources.PLUGIN_EVENT_CANCEL, loadedPlugins[i].PluginName);
						return;
					}
				}
				catch (Exception ex)
				{
					Log(Resources.PLUGIN_EVENT_ERROR, loadedPlugins[i], ex.Message, ex.StackTrace);
				}
			}
		}

		#endregion

		#region OnSDK_ClusterEvent

		private void OnSDK_ClusterEvent(object sender, ClusterEventArgs e)
		{
			Invoke(new Action(() => OnClusterEvent(sender, e)));
		}

		private void OnClusterEvent(object sender, ClusterEventArgs e)
		{
			for (int i = 0; i < loadedPlugins.Count; ++i)
			{
				try
				{
					loadedPlugins[i].OnClusterEvent(loadedPlugins[i], e);
					if (loadedPlugins[i].sdk != null)
						loadedPlugins[i].sdk.OnClusterEvent(sender, e);
					if (e.Cancel)
					{
						Log(Resources.PLUGIN_EVENT_CANCEL, loadedPlugins[i].PluginName);
						return;
					}
				}
				catch (Exception ex)
				{
					Log(Resources.PLUGIN_EVENT_ERROR, loadedPlugins[i] + "()", ex.Message, ex.StackTrace);
				}
			}
		}

		#endregion
	
		#region OnSDK_LoginSuccessedEvent

		private void OnSDK_LoginSuccessedEvent(object sender, LoginSuccessedQQEventArgs e)
		{
			Invoke(new Action(() => OnLoginSucceeded(sender, e)));
		}

		#endregion

		#region OnSDK_LoginStatusChangedEvent

		private void OnSDK_LoginStatusChangedEvent(object sender, LoginStatusChangedQQEventArgs e)
		{
			Invoke(new Action(() => OnLoginStatusChanged(sender, e)));
		}

		#endregion
	}
}
