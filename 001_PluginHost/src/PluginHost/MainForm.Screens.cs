/*
 * The main window's menu items that open the other screens: the details of the selected group,
 * the about box, the plugin market and the plugin update check.
 */
using System;
using ValdaRio.Forms;
using ValdaRio.Framework.Entities;

namespace PluginHost
{
	internal sealed partial class MainForm : FormBase
	{
		private void OpenClusterDetails(object sender, EventArgs e)
		{
			if (clusterList.SelectedItems.Count == 0)
			{
				return;
			}
			new ClusterInfoForm(client, ((Cluster)clusterList.SelectedItems[0].Tag).ExternalId).Show();
		}

		private void OpenAboutForm(object sender, EventArgs e)
		{
			new AboutForms.AboutForm().ShowDialog();
		}

		private void OpenPluginMarket(object sender, EventArgs e)
		{
			new FormPlugins().Show();
		}

		private void OnUpdateClick(object sender, EventArgs e)
		{
			CheckPluginUpdates();
		}
	}
}
