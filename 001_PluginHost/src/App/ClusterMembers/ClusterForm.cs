/*
 * Shows one group's members in a sortable list, its profile in a styled rich-text pane, and a
 * message box for posting to the group. The constructor finds the group among the signed-in user's
 * clusters and decides whether the user may remove members. Load requests the member search, fills
 * the list from the group's members and writes the profile. The list's context menu either adds
 * mentions to the message box or removes members through the client, and the send button posts the
 * box's text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ValdaRio.Framework;
using ValdaRio.Framework.Entities;
using ValdaRio.Framework.Utils;
using ValdaRio.Forms;

namespace App.ClusterMembers
{
    internal partial class ClusterForm : FormBase
    {
        private QQClient client;
        private uint ExternalId;
        /// <summary>
        /// Group whose ExternalId matches the constructor argument, or null when the user has no
        /// such cluster; every handler below reads it directly.
        /// </summary>
        private Cluster cni;
        /// <summary>
        /// True when the user created the group or is a member whose IsAdmin() holds; it is read
        /// only when deciding whether the remove item is shown.
        /// </summary>
        private bool isGroupAdmin;

        public ClusterForm(QQClient client, uint ExternalId)
        {
            this.client = client;
            this.ExternalId = ExternalId;
            this.cni = client.User.Clusters.FirstOrDefault(t => t.ExternalId == ExternalId);

            // With no matching group the constructor stops here, so neither the admin check nor
            // InitializeComponent runs.
            if (cni == null) return;
            if (cni.Creator == client.User.QQ)
                isGroupAdmin = true;
            else
            {
                // Checked only when the user is not the creator, so a creator skips this search
                // through the members.
                ClusterMember cm = cni.members.FirstOrDefault(t => t.QQ == client.User.QQ);
                if (cm != null && cm.IsAdmin()) { isGroupAdmin = true; }
            }

            this.InitializeComponent();
        }

        private void ClusterForm_Load(object sender, EventArgs e)
        {
            // Asks the client to search this group's members; the list below is then filled from
            // cni.members.
            this.client.SearchGroupMembers(this.ExternalId);

            this.Text = string.Format("讨厌鬼群资料 - “{0}”（{1}）人数 {2} 创建日期 {3}", cni.Name, cni.ExternalId, cni.gMemNum, cni.gCrtTime.ToShortDateString());

            // Running row number for the # column, starting at 1; the lambda increments it once
            // per member.
            int i = 1;
            cni.members.ForEach(cm =>
            {
                // Subitems follow the designer's column order, and SubItems[1] holds the QQ number
                // that removal and mentions read back. Optional values show an empty string or "-"
                // when they have no value.
                this.listMembers.Items.Add(new ListViewItem(new string[] {
                        (i++).ToString(), cm.QQ.ToString(), cm.Nick, cm.Card,
                        cm.LastTime.HasValue ? cm.LastTime.Value.ToShortDateString() : "",
                        cm.QQ == cni.Creator ? "主人" : (cm.IsAdmin()?"管理员":"普通成员")  ,
                        cm.JoinTime.HasValue ? cm.JoinTime.ToString() :"",
                        cm.Black.HasValue ? cm.Black.ToString() : "", cm.Level.HasValue ? cm.Level.ToString() : "-",
                        cm.Points.HasValue ? cm.Points.ToString() : "-", cm.Gender.ToString(), cm.QAge.ToString()}));
            });

            // Each admin name is followed by 、, so a list of two admins ends with a trailing
            // separator.
            StringBuilder sbAdmin = new StringBuilder();

            cni.members.ForEach(cm =>
            {
                if (cm.IsAdmin())
                {
                    sbAdmin.AppendFormat("{0}、", cm.ToString());
                }
            });

            // The creator's member entry; if the creator is not among the members this is null and
            // formats as an empty owner field.
            ClusterMember cmo = cni.members.FirstOrDefault(cm => cm.QQ == cni.Creator);
            AppendStyledText(new Font("微软雅黑", 12, System.Drawing.FontStyle.Regular), Color.Green, "成员姓名（{0}）\r\n" +
                "群号 {1}   创建日期 {2}\r\n" +
                "人数 {3}   最大成员数 {4}\r\n" +
                "群主 {5} \r\n" +
                "群管理员 {6} \r\n" +
                "群简介 {7} \r\n" +
                "群公告 {8}",
                cni.Name, cni.ExternalId, cni.gCrtTime.ToShortDateString(), cni.gMemNum, cni.gMaxMem, cmo, sbAdmin, cni.Description, cni.Notice);
        }

        private void listMembers_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // The column's Tag stores the sort-direction flag: a null Tag is seeded true and then
            // flipped, so the first click passes false and every later click alternates.
            if (this.listMembers.Columns[e.Column].Tag == null)
                this.listMembers.Columns[e.Column].Tag = true;
            Boolean flag = (Boolean)this.listMembers.Columns[e.Column].Tag;
            if (flag)
                this.listMembers.Columns[e.Column].Tag = false;
            else
                this.listMembers.Columns[e.Column].Tag = true;

            // Cases are column indices from the designer's order: 0 #, 1 QQ, 8 level, 9 points and
            // 11 age compare as Int32, 4 last speak and 6 join date compare as DateTime, and all
            // other columns compare as strings.
            switch (e.Column)
            {
                case 0:
                case 1:
                case 8:
                case 9:
                case 11:
                    this.listMembers.ListViewItemSorter = new ListViewSort(e.Column, this.listMembers.Columns[e.Column].Tag, SortType.Numeric); break;
                case 4:
                case 6:
                    this.listMembers.ListViewItemSorter = new ListViewSort(e.Column, this.listMembers.Columns[e.Column].Tag, SortType.DateTime); break;
                default:
                    this.listMembers.ListViewItemSorter = new ListViewSort(e.Column, this.listMembers.Columns[e.Column].Tag, SortType.String); break;
            }
            this.listMembers.Sort();
        }

        /// <summary>
        /// Formats the text and inserts it at the end of the current selection. It then selects
        /// just the inserted span and applies the font and colour to it. Example: in an empty box
        /// the position is 0, the text is inserted and becomes the selection, and the styling
        /// covers only that text.
        /// </summary>
        private void AppendStyledText(Font font, Color color, string format, params object[] args)
        {
            format = string.Format(format, args);
            int position = richInfo.SelectionStart + richInfo.SelectionLength;
            richInfo.SelectedText = richInfo.SelectedText.Insert(richInfo.SelectionLength, format);
            richInfo.Select(position, format.Length);
            richInfo.SelectionFont = font;
            richInfo.SelectionColor = color;
        }

        #region 右键菜单
        private void buttonSend_Click(object sender, EventArgs e)
        {
            // Text that is empty or only whitespace is not sent; text that is sent stays in the
            // box.
            if (!string.IsNullOrWhiteSpace(textMessage.Text))
            {
                this.client.SendClusterMessage(this.cni.ExternalId, this.textMessage.Text, null);
                MessageBox.Show("消息已发送");
            }
            else
            {
                MessageBox.Show("请输入要发送的消息");
            }
        }
        private void menuMembers_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The remove item appears only for an owner or admin with at least one row selected.
            this.menuRemove.Visible = (this.isGroupAdmin && this.listMembers.SelectedItems.Count > 0);
        }
        private void menuRemove_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(string.Format("您确定要把所选的{0}个成员移出本群？", this.listMembers.SelectedItems.Count), "提示", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                // Each pass takes the last selected row, removes the member through the client and
                // deletes the row, so the selection shrinks by one per pass until none is left.
                while (this.listMembers.SelectedItems.Count > 0)
                {
                    ListViewItem l = this.listMembers.SelectedItems[this.listMembers.SelectedItems.Count - 1];
                    this.client.RemoveMember(this.cni.ExternalId, uint.Parse(l.SubItems[1].Text));
                    l.Remove();
                }
            }
        }

        private void menuAtSelected_Click(object sender, EventArgs e)
        {
            // At most the first 20 selected rows are mentioned. With three rows selected, three
            // "@QQ " tokens are appended.
            for (int i = 0; i < this.listMembers.SelectedItems.Count && i < 20; i++)
            {
                ListViewItem lvi = this.listMembers.SelectedItems[i];
                this.textMessage.AppendText(string.Format("@{0} ", lvi.SubItems[1].Text));
            }
            // Index 1 is the message tab, so the user sees the text that was just appended.
            this.tabControl.SelectedIndex = 1;
        }

        private void menuAtAll_Click(object sender, EventArgs e)
        {
            this.textMessage.AppendText("@全体成员 ");
            this.tabControl.SelectedIndex = 1;
        }
        #endregion

    }
}
