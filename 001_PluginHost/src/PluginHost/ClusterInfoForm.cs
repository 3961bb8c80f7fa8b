/*
 * Shows one group from the client's user data in a three-tab window: a member list, a send box and
 * a read-only profile. The constructor finds the group by its external id and sets the manage
 * flag; the Load handler then fills the member rows and writes the profile into the rich text box.
 * The context menu reads the selected rows: a member's QQ number is taken from the second column,
 * either to put mentions into the send box or to remove that member. The send tab is always at tab
 * index 1, because the tab pages are added in the order members, send, profile.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ValdaRio.Forms;
using ValdaRio.Framework;
using ValdaRio.Framework.Entities;
using ValdaRio.Framework.Utils;

namespace PluginHost
{
    /// <summary>
    /// The form keeps the client and the group it shows, and uses both for every call it makes to
    /// the server.
    /// </summary>
    internal sealed class ClusterInfoForm : FormBase
    {
        private QQClient client;
        private uint clusterId;
        private Cluster cluster;
        /// <summary>
        /// This is true only when the current user is the group's creator or a member whose IsAdmin
        /// returns true. It decides whether the remove item shows in the menu.
        /// </summary>
        private bool canManage;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabMembers;
        private System.Windows.Forms.ListView listMembers;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.TabPage tabSend;
        private System.Windows.Forms.TabPage tabNotice;
        private System.Windows.Forms.ContextMenuStrip cmenuMembersList;
        private System.Windows.Forms.ToolStripMenuItem cmenuMembersRemove;
        private System.Windows.Forms.ToolStripMenuItem cmenuMembersSendMessage;
        private System.Windows.Forms.Button btnSendClusterMessage;
        private System.Windows.Forms.TextBox txtSendClusterMessage;
        private System.Windows.Forms.RichTextBox rtbNotice;
        private System.Windows.Forms.Label labelClusterName;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.ColumnHeader columnHeader10;
        private System.Windows.Forms.ToolStripMenuItem cmenuMembersAtMember;
        private System.Windows.Forms.ColumnHeader columnHeader11;
        private System.Windows.Forms.ColumnHeader columnHeader12;
        private System.Windows.Forms.ColumnHeader columnHeader13;

        public ClusterInfoForm(QQClient client, uint clusterId)
        {
            this.client = client;
            this.clusterId = clusterId;
            // The group is looked up by ExternalId, not by any internal id. The result is null
            // when the user's group list has no match.
            this.cluster = this.client.User.Clusters.FirstOrDefault(c => c.ExternalId == this.clusterId);
            if (cluster == null) return;
            if (cluster.Creator == this.client.User.QQ)
                canManage = true;
            else
            {
                // When the user is not the creator, the user's own member entry is searched for. A
                // user with no member entry cannot manage the group.
                ClusterMember self = cluster.members.FirstOrDefault(c => c.QQ == this.client.User.QQ);
                if (self != null)
                    if (self.IsAdmin()) canManage = true;
            }
            this.InitializeComponent();
        }

        private void ClusterInfoForm_Load(object sender, EventArgs e)
        {
            string s = client.SearchGroupMembers(clusterId);
            this.Text = string.Format("群名称：{0}\t群号：{1}\t最大成员数：{2}\t创建时间：{3}", cluster.Name, cluster.ExternalId, cluster.gMaxMem, cluster.gCrtTime.ToShortDateString());
            // Holds the row number. It is increased before use, so the first row shows 1.
            int q = 0;
            cluster.members.ForEach(delegate(ClusterMember c)
            {
                // The twelve cells follow the column order: number, QQ, nick, card, last speak
                // date, role, join time, blacklist, level, activity, gender, QQ age. The sort
                // rules in listMembers_ColumnClick depend on these positions.
                ListViewItem l = listMembers.Items.Add(new ListViewItem(new string[] {(++q).ToString(),c.QQ.ToString(),c.Nick,c.Card,(c.LastTime.HasValue?c.LastTime.Value.ToShortDateString():""),
            c.QQ == cluster.Creator?"群主":c.IsAdmin()?"管理员":"会员",c.JoinTime.HasValue?c.JoinTime.ToString():"",
            c.Black.HasValue?c.Black.ToString():"未知",c.Level.HasValue?c.Level.ToString():"未知",c.Points.HasValue?c.Points.ToString():"未知",c.Gender.ToString(),c.QAge.ToString()}));
            });
            StringBuilder sb = new StringBuilder();
            cluster.members.ForEach(delegate(ClusterMember c)
            {
                // Each admin is written with a comma in front, so two admins A and B give ",A,B"
                // with a leading comma.
                if (c.IsAdmin()) sb.AppendFormat(",{0}", c.ToString());
            });
            // This is null when no member matches the creator. string.Format then prints the owner
            // field as empty.
            ClusterMember creator = cluster.members.FirstOrDefault(IsCreator);
            Font f = new Font("Microsoft Sans Serif", 12, FontStyle.Bold);
            Color color = Color.Green;
            AppendFormattedText(f, color, "群名称：{0}\t群号：{1}\t创建时间：{2}\n群人数：{3}\t最大成员数{4}\n群主：{5}\n管理员：{6}\n群描述：{7}\n群公告：{8}\n", cluster.Name, cluster.ExternalId, cluster.gCrtTime.ToShortDateString(), cluster.gMemNum, cluster.gMaxMem, creator, sb.ToString(), cluster.Description, cluster.Notice);
        }

        private void listMembers_ColumnClick(object c, ColumnClickEventArgs d)
        {
            // A column that has never been clicked gets true first. The flag is then flipped
            // before use, so the first click passes false and each later click alternates.
            if (listMembers.Columns[d.Column].Tag == null)
                listMembers.Columns[d.Column].Tag = true;
            bool e = (bool)listMembers.Columns[d.Column].Tag;
            if (e)
                listMembers.Columns[d.Column].Tag = false;
            else
                listMembers.Columns[d.Column].Tag = true;
            switch (d.Column)
            {
                // Columns 0, 1, 8, 9 and 11 hold numbers: the row number, QQ, level, activity and
                // QQ age.
                case 0:
                case 1:
                case 8:
                case 9:
                case 11:
                    listMembers.ListViewItemSorter = new ListViewSort(d.Column, listMembers.Columns[d.Column].Tag, SortType.Numeric);
                    break;
                // Columns 4 and 6 hold the last speak date and the join time.
                case 4:
                case 6:
                    listMembers.ListViewItemSorter = new ListViewSort(d.Column, listMembers.Columns[d.Column].Tag, SortType.DateTime);
                    break;
                default:
                    listMembers.ListViewItemSorter = new ListViewSort(d.Column, listMembers.Columns[d.Column].Tag, SortType.String);
                    break;
            }
            listMembers.Sort();
        }

        private void AppendFormattedText(Font c, Color d, string e, params object[] f)
        {
            e = string.Format(e, f);
            // New text goes after the current selection. For an empty box, start is 0.
            int start = rtbNotice.SelectionStart + rtbNotice.SelectionLength;
            // The selected text is replaced by itself with the new text added at its end. This
            // keeps the old selection and puts the new text right after it.
            rtbNotice.SelectedText = rtbNotice.SelectedText.Insert(rtbNotice.SelectionLength, e);
            // Only the inserted range is selected and styled, so earlier blocks keep their own
            // font and color.
            rtbNotice.Select(start, e.Length);
            rtbNotice.SelectionFont = c;
            rtbNotice.SelectionColor = d;
        }

        private void btnSendClusterMessage_Click(object c, EventArgs d)
        {
            // Empty text, or text that is only whitespace, is not sent. A notice is shown instead.
            if (!string.IsNullOrWhiteSpace(txtSendClusterMessage.Text))
            {
                string s = client.SendClusterMessage(cluster.ExternalId, txtSendClusterMessage.Text);
                MessageBox.Show("发送成功");
            }
            else
            {
                MessageBox.Show("发送内容为空");
            }
        }

        private void cmenuMembersList_Opening(object c, CancelEventArgs d)
        {
            // The remove item shows only for managers, and only when at least one row is selected.
            cmenuMembersRemove.Visible = canManage && listMembers.SelectedItems.Count > 0;
        }

        private void cmenuMembersRemove_Click(object c, EventArgs d)
        {
            if (MessageBox.Show(string.Format("你确定要把这{0}和成员移出群么？", listMembers.SelectedItems.Count), "移出群", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                // The loop always takes the last selected item. Removing a row takes it out of
                // SelectedItems, so the count drops until the loop ends.
                while (listMembers.SelectedItems.Count > 0)
                {
                    ListViewItem l = listMembers.SelectedItems[listMembers.SelectedItems.Count - 1];
                    // The second cell holds the QQ number written in Load. It is parsed back to a
                    // uint for the remove call.
                    string ss = client.RemoveMember(cluster.ExternalId, uint.Parse(l.SubItems[1].Text));
                    l.Remove();
                }
            }
        }

        private void cmenuMembersSendMessage_Click(object c, EventArgs d)
        {
            // At most the first 15 selected members are added, each as "@QQ " with a trailing
            // space.
            for (int i = 0; i < listMembers.SelectedItems.Count && i < 15; i++)
            {
                ListViewItem q = listMembers.SelectedItems[i];
                txtSendClusterMessage.AppendText(string.Format("@{0} ", q.SubItems[1].Text));
            }
            // Index 1 is the send tab.
            tabControl.SelectedIndex = 1;
        }

        private void cmenuMembersAtMember_Click(object c, EventArgs d)
        {
            // The text is left as it is. The handler only switches to the send tab.
            txtSendClusterMessage.AppendText("");
            tabControl.SelectedIndex = 1;
        }
        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // components owns the context menu, so disposing it also frees the menu.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires the column click, menu opening, menu clicks, send button
        /// and Load handlers to the methods above.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager c = new System.ComponentModel.ComponentResourceManager(typeof(ClusterInfoForm));
            tabControl = new System.Windows.Forms.TabControl();
            tabMembers = new System.Windows.Forms.TabPage();
            listMembers = new System.Windows.Forms.ListView();
            columnHeader1 = new System.Windows.Forms.ColumnHeader();
            columnHeader2 = new System.Windows.Forms.ColumnHeader();
            columnHeader3 = new System.Windows.Forms.ColumnHeader();
            columnHeader4 = new System.Windows.Forms.ColumnHeader();
            columnHeader5 = new System.Windows.Forms.ColumnHeader();
            columnHeader6 = new System.Windows.Forms.ColumnHeader();
            columnHeader7 = new System.Windows.Forms.ColumnHeader();
            columnHeader8 = new System.Windows.Forms.ColumnHeader();
            columnHeader10 = new System.Windows.Forms.ColumnHeader();
            columnHeader11 = new System.Windows.Forms.ColumnHeader();
            columnHeader12 = new System.Windows.Forms.ColumnHeader();
            columnHeader13 = new System.Windows.Forms.ColumnHeader();
            cmenuMembersList = new System.Windows.Forms.ContextMenuStrip(components);
            cmenuMembersSendMessage = new System.Windows.Forms.ToolStripMenuItem();
            cmenuMembersAtMember = new System.Windows.Forms.ToolStripMenuItem();
            cmenuMembersRemove = new System.Windows.Forms.ToolStripMenuItem();
            tabSend = new System.Windows.Forms.TabPage();
            labelClusterName = new System.Windows.Forms.Label();
            btnSendClusterMessage = new System.Windows.Forms.Button();
            txtSendClusterMessage = new System.Windows.Forms.TextBox();
            tabNotice = new System.Windows.Forms.TabPage();
            rtbNotice = new System.Windows.Forms.RichTextBox();
            tabControl.SuspendLayout();
            tabMembers.SuspendLayout();
            cmenuMembersList.SuspendLayout();
            tabSend.SuspendLayout();
            tabNotice.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            tabControl.Controls.Add(tabMembers);
            tabControl.Controls.Add(tabSend);
            tabControl.Controls.Add(tabNotice);
            tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            tabControl.Location = new System.Drawing.Point(0, 0);
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.Size = new System.Drawing.Size(635, 583);
            tabControl.TabIndex = 1;
            // 
            // tabMemebers
            // 
            tabMembers.Controls.Add(listMembers);
            tabMembers.Location = new System.Drawing.Point(4, 26);
            tabMembers.Name = "tabMemebers";
            tabMembers.Padding = new System.Windows.Forms.Padding(3);
            tabMembers.Size = new System.Drawing.Size(627, 553);
            tabMembers.TabIndex = 0;
            tabMembers.Text = "群成员";
            tabMembers.UseVisualStyleBackColor = true;
            // 
            // listMembers
            // 
            listMembers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnHeader1,
            columnHeader2,
            columnHeader3,
            columnHeader4,
            columnHeader5,
            columnHeader6,
            columnHeader7,
            columnHeader8,
            columnHeader10,
            columnHeader11,
            columnHeader12,
            columnHeader13});
            listMembers.ContextMenuStrip = cmenuMembersList;
            listMembers.Dock = System.Windows.Forms.DockStyle.Fill;
            listMembers.FullRowSelect = true;
            listMembers.GridLines = true;
            listMembers.Location = new System.Drawing.Point(3, 3);
            listMembers.Name = "listMembers";
            listMembers.Size = new System.Drawing.Size(621, 547);
            listMembers.TabIndex = 0;
            listMembers.UseCompatibleStateImageBehavior = false;
            listMembers.View = System.Windows.Forms.View.Details;
            listMembers.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(listMembers_ColumnClick);
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "序号";
            columnHeader1.Width = 40;
            // 
            // columnHeader2
            // 
            columnHeader2.Text = "QQ号";
            columnHeader2.Width = 80;
            // 
            // columnHeader3
            // 
            columnHeader3.Text = "昵称";
            columnHeader3.Width = 80;
            // 
            // columnHeader4
            // 
            columnHeader4.Text = "群名片";
            columnHeader4.Width = 80;
            // 
            // columnHeader5
            // 
            columnHeader5.Text = "最后发言时间";
            columnHeader5.Width = 120;
            // 
            // columnHeader6
            // 
            columnHeader6.Text = "身份";
            columnHeader6.Width = 50;
            // 
            // columnHeader7
            // 
            columnHeader7.Text = "加群时间";
            columnHeader7.Width = 130;
            // 
            // columnHeader8
            // 
            columnHeader8.Text = "拉黑";
            columnHeader8.Width = 45;
            // 
            // columnHeader10
            // 
            columnHeader10.Text = "等级";
            columnHeader10.Width = 40;
            // 
            // columnHeader11
            // 
            columnHeader11.Text = "活跃度";
            // 
            // columnHeader12
            // 
            columnHeader12.Text = "性别";
            // 
            // columnHeader13
            // 
            columnHeader13.Text = "QQ年龄";
            // 
            // cmenu_membersList
            // 
            cmenuMembersList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            cmenuMembersSendMessage,
            cmenuMembersAtMember,
            cmenuMembersRemove});
            cmenuMembersList.Name = "cmenu_membersList";
            cmenuMembersList.Size = new System.Drawing.Size(135, 70);
            cmenuMembersList.Opening += new CancelEventHandler(cmenuMembersList_Opening);
            // 
            // cmenu_members_sendMessage
            // 
            cmenuMembersSendMessage.Name = "cmenu_members_sendMessage";
            cmenuMembersSendMessage.Size = new System.Drawing.Size(134, 22);
            cmenuMembersSendMessage.Text = "发消息";
            cmenuMembersSendMessage.Click += new System.EventHandler(cmenuMembersSendMessage_Click);
            // 
            // cmenu_members_atMemeber
            // 
            cmenuMembersAtMember.Name = "cmenu_members_atMemeber";
            cmenuMembersAtMember.Size = new System.Drawing.Size(134, 22);
            cmenuMembersAtMember.Text = "@Ta";
            cmenuMembersAtMember.Click += new System.EventHandler(cmenuMembersAtMember_Click);
            // 
            // cmenu_members_remove
            // 
            cmenuMembersRemove.Name = "cmenu_members_remove";
            cmenuMembersRemove.Size = new System.Drawing.Size(134, 22);
            cmenuMembersRemove.Text = "移除群成员";
            cmenuMembersRemove.Click += new System.EventHandler(cmenuMembersRemove_Click);
            // 
            // tabSend
            // 
            tabSend.Controls.Add(labelClusterName);
            tabSend.Controls.Add(btnSendClusterMessage);
            tabSend.Controls.Add(txtSendClusterMessage);
            tabSend.Location = new System.Drawing.Point(4, 26);
            tabSend.Name = "tabSend";
            tabSend.Padding = new System.Windows.Forms.Padding(3);
            tabSend.Size = new System.Drawing.Size(627, 553);
            tabSend.TabIndex = 2;
            tabSend.Text = "发送消息";
            tabSend.UseVisualStyleBackColor = true;
            // 
            // label_clusterName
            // 
            labelClusterName.Anchor = System.Windows.Forms.AnchorStyles.Top;
            labelClusterName.AutoSize = true;
            labelClusterName.Location = new System.Drawing.Point(307, 10);
            labelClusterName.Name = "label_clusterName";
            labelClusterName.Size = new System.Drawing.Size(29, 17);
            labelClusterName.TabIndex = 2;
            labelClusterName.Text = "XXX";
            // 
            // btn_sendClusterMessage
            // 
            btnSendClusterMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            btnSendClusterMessage.Location = new System.Drawing.Point(525, 522);
            btnSendClusterMessage.Name = "btn_sendClusterMessage";
            btnSendClusterMessage.Size = new System.Drawing.Size(96, 31);
            btnSendClusterMessage.TabIndex = 1;
            btnSendClusterMessage.Text = "发送";
            btnSendClusterMessage.UseVisualStyleBackColor = true;
            btnSendClusterMessage.Click += new System.EventHandler(btnSendClusterMessage_Click);
            // 
            // txt_sendClusterMessage
            // 
            txtSendClusterMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            txtSendClusterMessage.Location = new System.Drawing.Point(11, 34);
            txtSendClusterMessage.Multiline = true;
            txtSendClusterMessage.Name = "txt_sendClusterMessage";
            txtSendClusterMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            txtSendClusterMessage.Size = new System.Drawing.Size(606, 480);
            txtSendClusterMessage.TabIndex = 0;
            // 
            // tabNotice
            // 
            tabNotice.Controls.Add(rtbNotice);
            tabNotice.Location = new System.Drawing.Point(4, 26);
            tabNotice.Name = "tabNotice";
            tabNotice.Size = new System.Drawing.Size(627, 553);
            tabNotice.TabIndex = 3;
            tabNotice.Text = "群资料";
            tabNotice.UseVisualStyleBackColor = true;
            // 
            // rtb_notice
            // 
            rtbNotice.Dock = System.Windows.Forms.DockStyle.Fill;
            rtbNotice.Location = new System.Drawing.Point(0, 0);
            rtbNotice.Name = "rtb_notice";
            rtbNotice.ReadOnly = true;
            rtbNotice.Size = new System.Drawing.Size(627, 553);
            rtbNotice.TabIndex = 0;
            rtbNotice.Text = "";
            // 
            // ClusterInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(635, 583);
            this.Controls.Add(tabControl);
            this.Icon = ((System.Drawing.Icon)(c.GetObject("$this.Icon")));
            this.Name = "群资料";
            this.Text = "群资料";
            this.Load += new System.EventHandler(ClusterInfoForm_Load);
            tabControl.ResumeLayout(false);
            tabMembers.ResumeLayout(false);
            cmenuMembersList.ResumeLayout(false);
            tabSend.ResumeLayout(false);
            tabSend.PerformLayout();
            tabNotice.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Predicate used by FirstOrDefault in Load to find the owner's member entry.
        /// </summary>
        private bool IsCreator(ClusterMember c)
        {
            return c.QQ == cluster.Creator;
        }
    }
}
