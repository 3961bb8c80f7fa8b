/*
 * Shows point records in a paged ListView and can delete the records of the user's own groups.
 * LoadPage is the only path that fills the table: it builds the page list and the summary only
 * when cboPage is empty, then fetches one 30-row page from ValdaRioDb using the current sort column
 * and direction. The fields strsort and sortup keep that sort state between calls. The page combo,
 * header clicks and the delete button all reload through LoadPage with it. Emptying cboPage before
 * calling LoadPage is what forces the page count to be recomputed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dapper;
using ValdaRio.Framework;
using ValdaRio.Forms;

namespace ExtcreditsViewer
{
    /// <summary>
    /// 积分排行框
    /// </summary>
    internal class ExtcreditsForm : FormBase
    {
        public ExtcreditsForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the client whose groups button1_Click reads; the parameterless constructor leaves
        /// it unset.
        /// </summary>
        public ExtcreditsForm(QQClient client)
            : this()
        {
            qqClient = client;
        }

        private QQClient qqClient;
        /// <summary>
        /// Current sort key and direction; sortup only ever holds "ASC" or "DESC", and the pair
        /// starts as Id descending.
        /// </summary>
        string strsort = "Id";
        string sortup = "DESC";

        /// <summary>
        /// 窗体加载时
        /// </summary>
        private void frmExtcredits_Load(object sender, EventArgs e)
        {
            LoadPage(strsort, sortup, 1);
        }

        private void LoadPage(string sort, string order, int page)
        {
            // The page list is rebuilt only when it is empty, so callers clear cboPage to force a
            // recount.
            if (cboPage.Items.Count == 0)
            {
                long count = ValdaRioDb.GetExtcreditsCount();
                int pages = 1;
                if (count == 0)
                {
                    cboPage.Items.Add("无");
                }
                else
                {
                    // Rounds up so a partial last page counts, e.g. 61 records gives 61/30 = 2.03,
                    // so 3 pages.
                    pages = (int)Math.Ceiling(count / 30d);
                    for (int i = 0; i < pages; i++)
                    {
                        cboPage.Items.Add(i + 1);
                    }
                }
                // Setting the index raises SelectedIndexChanged, which calls LoadPage for page 1;
                // that nested call skips this block because the items now exist.
                cboPage.SelectedIndex = 0;
                lblInfo.Text = string.Format("共 {0} 条记录，{1} 页", count, pages);
            }
            lvwTable.Items.Clear();
            List<Extcredits> extcreditsList = ValdaRioDb.GetExtcreditsPage(sort, order, page, 30);
            extcreditsList.ForEach(t =>
            {
                lvwTable.Items.Add(
                    new ListViewItem(new string[] 
                {
                  
                        t.Id.ToString(), t.ExternalId.ToString(), t.QQ.ToString(),
						t.Extcredits0.ToString(), t.Extcredits1.ToString(), t.Extcredits2.ToString(), 
						t.Extcredits3.ToString(), t.Extcredits4.ToString(), t.Extcredits5.ToString(), 
						t.Extcredits6.ToString(), t.Extcredits7.ToString(), t.Extcredits8.ToString(), 
						t.Extcredits9.ToString()
                }));
            });
        }

        private void cboPage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 maps to page 1; with the single "无" entry this still requests page 1.
            LoadPage(strsort, sortup, cboPage.SelectedIndex + 1);
        }

        private void lvwTable_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            string[] sorts = new string[] {
                "Id",
                "ExternalId",
                "QQ",
                "E0",
                "E1",
                "E2",
                "E3",
                "E4",
                "E5",
                "E6",
                "E7",
                "E8",
                "E9"
            };
            // The sorts array must list keys in the same order as the ListView columns, e.g.
            // clicking column 5 (积分2) gives "E2".
            string col = sorts[e.Column];
            if (strsort == col)  //  click on the column that is already sorted
            {
                if (sortup == "ASC")
                {
                    sortup = "DESC";
                }
                else
                {
                    sortup = "ASC";
                }
            }
            else
            {
                // A new column keeps the current direction, so after Id DESC the first click on QQ
                // sorts QQ descending.
                strsort = col;
            }
            // Stays on the selected page rather than returning to page 1.
            LoadPage(strsort, sortup, cboPage.SelectedIndex + 1);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            List<long> eids = new List<long>();
            // Collects the ExternalId of every group the user belongs to; both the count and the
            // delete are limited to these.
            qqClient.User.Clusters.ForEach(t => eids.Add((long)t.ExternalId));
            long count = ValdaRioDb.GetExtcreditsCount(eids);
            if (count == 0)
            {
                MessageBox.Show("当前群没有任何积分记录，无需删除");
                // Returns before the page list is cleared, so the table is left unchanged.
                return;
            }
            if (MessageBox.Show(string.Format("你确定要清除当前群中的 {0} 条积分记录吗？", count), "确定删除", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                count = ValdaRioDb.DeleteExtcredits(eids);
                MessageBox.Show(string.Format("成功删除{0}条积分信息！", count));
            }
            // Runs after either OK or Cancel; clearing cboPage makes LoadPage recount and rebuild
            // the pages, starting from page 1.
            cboPage.Items.Clear();
            LoadPage(strsort, sortup, 1);
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and wires the Load, SelectedIndexChanged, ColumnClick and Click
        /// handlers; the column order set here is what the sorts array indexes into.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblInfo = new System.Windows.Forms.Label();
            this.cboPage = new System.Windows.Forms.ComboBox();
            this.lvwTable = new System.Windows.Forms.ListView();
            this.colId = new System.Windows.Forms.ColumnHeader();
            this.colExternalId = new System.Windows.Forms.ColumnHeader();
            this.colQQ = new System.Windows.Forms.ColumnHeader();
            this.colE0 = new System.Windows.Forms.ColumnHeader();
            this.colE1 = new System.Windows.Forms.ColumnHeader();
            this.colE2 = new System.Windows.Forms.ColumnHeader();
            this.colE3 = new System.Windows.Forms.ColumnHeader();
            this.colE4 = new System.Windows.Forms.ColumnHeader();
            this.colE5 = new System.Windows.Forms.ColumnHeader();
            this.colE6 = new System.Windows.Forms.ColumnHeader();
            this.colE7 = new System.Windows.Forms.ColumnHeader();
            this.colE8 = new System.Windows.Forms.ColumnHeader();
            this.colE9 = new System.Windows.Forms.ColumnHeader();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Location = new System.Drawing.Point(13, 415);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(53, 12);
            this.lblInfo.TabIndex = 0;
            this.lblInfo.Text = "label1";
            // 
            // cboPage
            // 
            this.cboPage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboPage.FormattingEnabled = true;
            this.cboPage.Location = new System.Drawing.Point(264, 412);
            this.cboPage.Name = "cboPage";
            this.cboPage.Size = new System.Drawing.Size(86, 20);
            this.cboPage.TabIndex = 1;
            this.cboPage.SelectedIndexChanged += new System.EventHandler(this.cboPage_SelectedIndexChanged);
            // 
            // lvwTable
            // 
            this.lvwTable.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colId,
            this.colExternalId,
            this.colQQ,
            this.colE0,
            this.colE1,
            this.colE2,
            this.colE3,
            this.colE4,
            this.colE5,
            this.colE6,
            this.colE7,
            this.colE8,
            this.colE9});
            this.lvwTable.FullRowSelect = true;
            this.lvwTable.GridLines = true;
            this.lvwTable.Location = new System.Drawing.Point(3, 3);
            this.lvwTable.Name = "lvwTable";
            this.lvwTable.Size = new System.Drawing.Size(654, 403);
            this.lvwTable.TabIndex = 2;
            this.lvwTable.UseCompatibleStateImageBehavior = false;
            this.lvwTable.View = System.Windows.Forms.View.Details;
            this.lvwTable.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvwTable_ColumnClick);
            // 
            // colId
            // 
            this.colId.Text = "Id";
            this.colId.Width = 45;
            // 
            // colExternalId
            // 
            this.colExternalId.Text = "群号";
            this.colExternalId.Width = 86;
            // 
            // colQQ
            // 
            this.colQQ.Text = "QQ";
            this.colQQ.Width = 80;
            // 
            // colE0
            // 
            this.colE0.Text = "积分0";
            this.colE0.Width = 42;
            // 
            // colE1
            // 
            this.colE1.Text = "积分1";
            this.colE1.Width = 42;
            // 
            // colE2
            // 
            this.colE2.Text = "积分2";
            this.colE2.Width = 42;
            // 
            // colE3
            // 
            this.colE3.Text = "积分3";
            this.colE3.Width = 42;
            // 
            // colE4
            // 
            this.colE4.Text = "积分4";
            this.colE4.Width = 42;
            // 
            // colE5
            // 
            this.colE5.Text = "积分5";
            this.colE5.Width = 42;
            // 
            // colE6
            // 
            this.colE6.Text = "积分6";
            this.colE6.Width = 42;
            // 
            // colE7
            // 
            this.colE7.Text = "积分7";
            this.colE7.Width = 42;
            // 
            // colE8
            // 
            this.colE8.Text = "积分8";
            this.colE8.Width = 42;
            // 
            // colE9
            // 
            this.colE9.Text = "积分9";
            this.colE9.Width = 42;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(367, 410);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(145, 23);
            this.button1.TabIndex = 3;
            this.button1.Text = "清除我的群积分记录";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // frmExtcredits
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(657, 439);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.lvwTable);
            this.Controls.Add(this.cboPage);
            this.Controls.Add(this.lblInfo);
            this.Name = "frmExtcredits";
            this.Text = "积分排行";
            this.Load += new System.EventHandler(this.frmExtcredits_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.ComboBox cboPage;
        private System.Windows.Forms.ListView lvwTable;
        private System.Windows.Forms.ColumnHeader colId;
        private System.Windows.Forms.ColumnHeader colExternalId;
        private System.Windows.Forms.ColumnHeader colQQ;
        private System.Windows.Forms.ColumnHeader colE0;
        private System.Windows.Forms.ColumnHeader colE1;
        private System.Windows.Forms.ColumnHeader colE2;
        private System.Windows.Forms.ColumnHeader colE3;
        private System.Windows.Forms.ColumnHeader colE4;
        private System.Windows.Forms.ColumnHeader colE5;
        private System.Windows.Forms.ColumnHeader colE6;
        private System.Windows.Forms.ColumnHeader colE7;
        private System.Windows.Forms.ColumnHeader colE8;
        private System.Windows.Forms.ColumnHeader colE9;
        private System.Windows.Forms.Button button1;
    }
}
