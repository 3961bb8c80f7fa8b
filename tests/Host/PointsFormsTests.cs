using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Dapper;
using Microsoft.Data.Sqlite;
using ValdaRio.Framework;
using Xunit;

namespace PluginHost.Tests
{
	/// <summary>
	/// The points admin screen and the two paged points viewers, on a new points database with
	/// records in the account's group 20001, in another group 30001 and outside any group.
	/// </summary>
	public class PointsFormsTests
	{
		private static void AddRecords()
		{
			ValdaRioDb.GetExtcreditsCount();
			using (SqliteConnection connection = new SqliteConnection("Data Source=" + ValdaRioDb.DataSource))
			{
				connection.Execute("INSERT INTO Extcredits (ExternalId, QQ, Extcredits3, Extcredits4) VALUES (20001, 10002, 5, 7), (20001, 10003, 6, 8), (30001, 10004, 9, 9), (0, 10005, 1, 1)");
			}
		}

		private static List<Extcredits> Records()
		{
			return ValdaRioDb.GetExtcreditsPage("Id", "asc", 1, 100);
		}

		[Fact]
		public void PointsAdminClearsAColumnAndCopiesOneIntoAnother()
		{
			Host.OnNewDatabase(() =>
			{
				AddRecords();
				using (ExtCreditsForm admin = new ExtCreditsForm(QQClientTests.SignedIn()))
				{
					admin.Show();
					ComboBox source = Host.Field<ComboBox>(admin, "sourceComboBox");
					ComboBox target = Host.Field<ComboBox>(admin, "targetComboBox");
					Assert.False(source.Bounds.IntersectsWith(target.Bounds));
					Assert.True(Host.Field<GroupBox>(admin, "copyGroupBox").ClientRectangle.Contains(source.Bounds));
					Host.Field<ComboBox>(admin, "clearComboBox").SelectedIndex = 4;
					source.SelectedIndex = 3;
					target.SelectedIndex = 5;
					Host.AnsweringMessageBoxes(DialogResult.Yes, () =>
					{
						Host.Field<Button>(admin, "clearButton").PerformClick();
						Host.Field<Button>(admin, "copyButton").PerformClick();
					});
				}
				Assert.Equal(new[] { "5:0:5", "6:0:6", "9:0:9", "1:0:1" }, Records().Select(r => r.Extcredits3 + ":" + r.Extcredits4 + ":" + r.Extcredits5));
			});
		}

		[Fact]
		public void HostViewerPurgesTheRecordsOutsideTheAccountsGroups()
		{
			Host.OnNewDatabase(() =>
			{
				AddRecords();
				using (ExtcreditsForm viewer = new ExtcreditsForm(QQClientTests.SignedIn()))
				{
					viewer.Show();
					Assert.Contains("2", Host.AnsweringMessageBoxes(DialogResult.OK, () => Host.Field<Button>(viewer, "_deleteButton").PerformClick())[0]);
				}
				Assert.Equal(new long[] { 20001, 20001 }, Records().Select(r => r.ExternalId));
			});
		}

		[Fact]
		public void ViewerPurgesTheRecordsOfTheAccountsGroups()
		{
			Host.OnNewDatabase(() =>
			{
				AddRecords();
				using (ExtcreditsViewer.ExtcreditsForm viewer = new ExtcreditsViewer.ExtcreditsForm(QQClientTests.SignedIn()))
				{
					viewer.Show();
					Host.AnsweringMessageBoxes(DialogResult.OK, () => Host.Field<Button>(viewer, "button1").PerformClick());
				}
				Assert.Equal(new long[] { 30001, 0 }, Records().Select(r => r.ExternalId));
			});
		}
	}
}
