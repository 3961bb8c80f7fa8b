/*
 * Shows a paged, sortable table of member credit records from the local database, and can purge
 * records after the user confirms. The load handler, the page picker and the column headers all
 * route through ShowPage, which reads the shared sort fields and the selected page. ShowPage fills
 * the page picker only while it is empty, so the record count is fetched on the first display and
 * again after a purge clears the picker. The purge handler collects the current client's cluster
 * ids, asks for a count first, and deletes only after the user confirms.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValdaRio.Framework;

namespace PluginHost
{
	internal sealed class ExtcreditsForm: ValdaRio.Forms.FormBase
	{
		#region Fields
		/// <summary>
		/// Set only by the constructor that takes a client; the purge handler reads this client's
		/// user clusters from it.
		/// </summary>
		private QQClient _client;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label _pageInfoLabel;
		private System.Windows.Forms.ComboBox _pagesComboBox;
		private System.Windows.Forms.ListView _dataListView;
		private System.Windows.Forms.ColumnHeader column1;
		private System.Windows.Forms.ColumnHeader column2;
		private System.Windows.Forms.ColumnHeader column3;
		private System.Windows.Forms.ColumnHeader column4;
		private System.Windows.Forms.ColumnHeader column5;
		private System.Windows.Forms.ColumnHeader column6;
		private System.Windows.Forms.ColumnHeader column7;
		private System.Windows.Forms.ColumnHeader column8;
		private System.Windows.Forms.ColumnHeader column9;
		private System.Windows.Forms.ColumnHeader column10;
		private System.Windows.Forms.ColumnHeader column11;
		private System.Windows.Forms.ColumnHeader column12;
		private System.Windows.Forms.ColumnHeader column13;
		private System.Windows.Forms.Button _deleteButton;
		#endregion

		/// <summary>
		/// Sort state shared by the paging and column-click handlers and passed to every page
		/// query; it starts as Id descending.
		/// </summary>
		private string sortColumn = "Id";
		private string sortOrder = "desc";

		#region Constructor
		public ExtcreditsForm()
		{
			this.InitializeComponent();
		}
		
		
		public ExtcreditsForm(QQClient client)
			: this()
		{
			this._client = client;
		}

		#endregion
		
		#region Events

		#region ToolForm_Extcredits_Load
		void ToolForm_Extcredits_Load(object sender, EventArgs e)
		{
			// The picker is still empty here, so this first call also counts the records and
			// builds the page list.
			ShowPage(sortColumn, sortOrder, 1);
		}
		#endregion
		
		#region _pagesComboBox_SelectedIndexChanged
		void _pagesComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			ShowPage(sortColumn, sortOrder, _pagesComboBox.SelectedIndex + 1);
		}
		#endregion
		
		#region _dataListView_ColumnClick
		void _dataListView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			string[] columnNames = new string[]
			{
				"Id",
				"ExternalId",
				"QQ",
				"Extcredits0",
				"Extcredits1",
				"Extcredits2",
				"Extcredits3",
				"Extcredits4",
				"Extcredits5",
				"Extcredits6",
				"Extcredits7",
				"Extcredits8",
				"Extcredits9"
			};
			// e.Column is the index of the clicked header, so this array must follow the header
			// order in InitializeComponent.
			string columnName = columnNames[e.Column];
			
			// Clicking the sorted column flips the order, and clicking another column keeps the
			// current order: from Id desc, clicking Id gives Id asc, then clicking QQ gives QQ
			// asc.
			if (sortColumn == columnName)
			{
				if (sortOrder == "desc")
					sortOrder = "asc";
				else
					sortOrder = "desc";
			}
			else
				sortColumn = columnName;
			
			// Stays on the selected page rather than returning to the first.
			ShowPage(sortColumn, sortOrder, _pagesComboBox.SelectedIndex + 1);
		}
		#endregion

		#region _deleteButton_Click
		void _deleteButton_Click(object sender, EventArgs e)
		{
			List<long> idList = new List<long>();
			// These cluster ids are what the count and delete queries receive to decide which
			// records to keep.
			_client.User.Clusters.ForEach(x => idList.Add((long)x.ExternalId));
			
			long count = Dapper.ValdaRioDb.GetExtcreditsCount(idList, true);
			
			if (count == 0)
			{
				var result = MessageBox.Show("没有可以清理的记录！");
				return;
			}
			
			var yon = MessageBox.Show(string.Format("总共有 {0} 条记录可以清理，确定开始清理吗？", count), "提示", MessageBoxButtons.OKCancel);
			if (yon == DialogResult.OK)
			{
				count = Dapper.ValdaRioDb.DeleteExtcredits(idList, true);
				var result = MessageBox.Show(string.Format("共清理了 {0} 条记录。", count));
			}
			
			// Emptying the picker makes ShowPage recount and rebuild the page list; this runs even
			// when the user cancels.
			_pagesComboBox.Items.Clear();
			
			ShowPage(sortColumn, sortOrder, 1);
		}
		#endregion

		#endregion

		#region Methods

		#region ShowPage
		private void ShowPage(string sortColumn, string sortOrder, int page)
		{
			// The page list is built only when empty, so paging and sorting reuse the count from
			// the last rebuild.
			if (_pagesComboBox.Items.Count == 0)
			{
				long count = Dapper.ValdaRioDb.GetExtcreditsCount();
				int pageSize = 100;
				int totalPage = 0;
				
				if (count == 0)
				{
					// With no records there is still one entry, so SelectedIndex 0 below is valid;
					// the label then reports 0 pages.
					_pagesComboBox.Items.Add("第1页");
				}
				else
				{
					// Rounds partial pages up: 250 records over 100 per page gives 2.5, so 3
					// pages.
					totalPage = (int)Math.Ceiling((double)count / pageSize);
					
					for (int i = 0; i < totalPage; i+=1)
					{
						_pagesComboBox.Items.Add(i + 1);
					}
				}
				
				// Moving from no selection to index 0 raises SelectedIndexChanged, which calls
				// ShowPage for page 1 while the picker is already filled.
				_pagesComboBox.SelectedIndex = 0;
				_pageInfoLabel.Text = string.Format("{0} 条记录，{1} 页", count, totalPage);
			}
			
			_dataListView.Items.Clear();
			
			// The size of 100 must match pageSize above so that the picker's page numbers line up
			// with the rows returned.
			var items = Dapper.ValdaRioDb.GetExtcreditsPage(sortColumn, sortOrder, page, 100);
			items.ForEach(
				delegate(Dapper.Extcredits entity)
				{
					this._dataListView.Items.Add(new ListViewItem(new string[]
					                                              {
					                                              	entity.Id.ToString(),
					                                              	entity.ExternalId.ToString(),
					                                              	entity.QQ.ToString(),
					                                              	entity.Extcredits0.ToString(),
					                                              	entity.Extcredits1.ToString(),
					                                              	entity.Extcredits2.ToString(),
					                                              	entity.Extcredits3.ToString(),
					                                              	entity.Extcredits4.ToString(),
					                                              	entity.Extcredits5.ToString(),
					                                              	entity.Extcredits6.ToString(),
					                                              	entity.Extcredits7.ToString(),
					                                              	entity.Extcredits8.ToString(),
					                                              	entity.Extcredits9.ToString(),
					                                              }
					                                             ));
				}
			);
		}
		#endregion

		#endregion

		/// <summary>
		/// Disposes resources used by this form.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this._pageInfoLabel = new System.Windows.Forms.Label();
			this._pagesComboBox = new System.Windows.Forms.ComboBox();
			this._dataListView = new System.Windows.Forms.ListView();
			this.column1 = new System.Windows.Forms.ColumnHeader();
			this.column2 = new System.Windows.Forms.ColumnHeader();
			this.column3 = new System.Windows.Forms.ColumnHeader();
			this.column4 = new System.Windows.Forms.ColumnHeader();
			this.column5 = new System.Windows.Forms.ColumnHeader();
			this.column6 = new System.Windows.Forms.ColumnHeader();
			this.column7 = new System.Windows.Forms.ColumnHeader();
			this.column8 = new System.Windows.Forms.ColumnHeader();
			this.column9 = new System.Windows.Forms.ColumnHeader();
			this.column10 = new System.Windows.Forms.ColumnHeader();
			this.column11 = new System.Windows.Forms.ColumnHeader();
			this.column12 = new System.Windows.Forms.ColumnHeader();
			this.column13 = new System.Windows.Forms.ColumnHeader();
			this._deleteButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _pageInfoLabel
			// 
			this._pageInfoLabel.AutoSize = true;
			this._pageInfoLabel.Location = new System.Drawing.Point(19, 12);
			this._pageInfoLabel.Name = "_pageInfoLabel";
			this._pageInfoLabel.Size = new System.Drawing.Size(70, 12);
			this._pageInfoLabel.TabIndex = 1;
			this._pageInfoLabel.Text = "共 0 条记录";
			// 
			// _pagesComboBox
			// 
			this._pagesComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._pagesComboBox.FormattingEnabled = true;
			this._pagesComboBox.Location = new System.Drawing.Point(100, 7);
			this._pagesComboBox.Name = "_pagesComboBox";
			this._pagesComboBox.Size = new System.Drawing.Size(139, 20);
			this._pagesComboBox.TabIndex = 2;
			this._pagesComboBox.SelectedIndexChanged += new System.EventHandler(this._pagesComboBox_SelectedIndexChanged);
			// 
			// _dataListView
			// 
			this._dataListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
									this.column1,
									this.column2,
									this.column3,
									this.column4,
									this.column5,
									this.column6,
									this.column7,
									this.column8,
									this.column9,
									this.column10,
									this.column11,
									this.column12,
									this.column13});
			this._dataListView.FullRowSelect = true;
			this._dataListView.GridLines = true;
			this._dataListView.Location = new System.Drawing.Point(20, 31);
			this._dataListView.Name = "_dataListView";
			this._dataListView.Size = new System.Drawing.Size(652, 363);
			this._dataListView.TabIndex = 3;
			this._dataListView.UseCompatibleStateImageBehavior = false;
			this._dataListView.View = System.Windows.Forms.View.Details;
			this._dataListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this._dataListView_ColumnClick);
			// 
			// column1
			// 
			this.column1.Text = "Id";
			this.column1.Width = 50;
			// 
			// column2
			// 
			this.column2.Text = "ExternalId";
			this.column2.Width = 80;
			// 
			// column3
			// 
			this.column3.Text = "QQ";
			this.column3.Width = 91;
			// 
			// column4
			// 
			this.column4.Text = "Credits0";
			// 
			// column5
			// 
			this.column5.Text = "Credits1";
			// 
			// column6
			// 
			this.column6.Text = "Credits2";
			// 
			// column7
			// 
			this.column7.Text = "Credits3";
			// 
			// column8
			// 
			this.column8.Text = "Credits4";
			// 
			// column9
			// 
			this.column9.Text = "Credits5";
			// 
			// column10
			// 
			this.column10.Text = "Credits6";
			// 
			// column11
			// 
			this.column11.Text = "Credits7";
			// 
			// column12
			// 
			this.column12.Text = "Credits8";
			// 
			// column13
			// 
			this.column13.Text = "Credits9";
			// 
			// _deleteButton
			// 
			this._deleteButton.Location = new System.Drawing.Point(591, 6);
			this._deleteButton.Name = "_deleteButton";
			this._deleteButton.Size = new System.Drawing.Size(81, 22);
			this._deleteButton.TabIndex = 4;
			this._deleteButton.Text = "清理无关记录";
			this._deleteButton.UseVisualStyleBackColor = true;
			this._deleteButton.Click += new System.EventHandler(this._deleteButton_Click);
			// 
			// ExtcreditsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(694, 405);
			this.Controls.Add(this._deleteButton);
			this.Controls.Add(this._dataListView);
			this.Controls.Add(this._pagesComboBox);
			this.Controls.Add(this._pageInfoLabel);
			this.Name = "ToolForm_Extcredits";
			this.Text = "查看积分表";
			this.Load += new System.EventHandler(this.ToolForm_Extcredits_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
