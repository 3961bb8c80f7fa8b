/*
 * Builds the form's layout: a tab control with three pages for the member list, message composing
 * and group profile, plus the member list's context menu and its event wiring.
 */
namespace App.ClusterMembers
{
    using System;
    using System.Windows.Forms;
    internal partial class ClusterForm : ValdaRio.Forms.FormBase
    {
        /// <summary>
        /// Owns menuMembers, which is created with this container, so Dispose also releases the
        /// menu.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TabControl tabControl;

        private System.Windows.Forms.TabPage tabMembers;

        private System.Windows.Forms.ListView listMembers;

        private System.Windows.Forms.ColumnHeader colQQ;

        private System.Windows.Forms.ColumnHeader colNick;

        private System.Windows.Forms.ColumnHeader colCard;

        private System.Windows.Forms.ColumnHeader colLastSpeak;

        private System.Windows.Forms.ColumnHeader colRole;

        private System.Windows.Forms.TabPage tabMessage;

        private System.Windows.Forms.TabPage tabInfo;

        private System.Windows.Forms.RichTextBox richInfo;

        private System.Windows.Forms.ContextMenuStrip menuMembers;

        private System.Windows.Forms.ToolStripMenuItem menuRemove;

        private System.Windows.Forms.ToolStripMenuItem menuAtSelected;

        private System.Windows.Forms.Button buttonSend;

        private System.Windows.Forms.TextBox textMessage;

        private System.Windows.Forms.Label labelTip;

        private System.Windows.Forms.ColumnHeader colIndex;

        private System.Windows.Forms.ColumnHeader colJoinTime;

        private System.Windows.Forms.ColumnHeader colBlack;

        private System.Windows.Forms.ColumnHeader colLevel;

        private System.Windows.Forms.ToolStripMenuItem menuAtAll;
        private System.Windows.Forms.ColumnHeader colPoints;
        private System.Windows.Forms.ColumnHeader colGender;
        private System.Windows.Forms.ColumnHeader colAge;

        protected override void Dispose(bool disposing)
        {
            if ((disposing && (this.components != null)))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order of the columns added to listMembers fixes the indices that the sort switch and
        /// SubItems[1] rely on. The order of the tabs (members 0, message 1, profile 2) fixes the
        /// index that the mention handlers select.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClusterForm));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabMembers = new System.Windows.Forms.TabPage();
            this.listMembers = new System.Windows.Forms.ListView();
            this.colIndex = new System.Windows.Forms.ColumnHeader();
            this.colQQ = new System.Windows.Forms.ColumnHeader();
            this.colNick = new System.Windows.Forms.ColumnHeader();
            this.colCard = new System.Windows.Forms.ColumnHeader();
            this.colLastSpeak = new System.Windows.Forms.ColumnHeader();
            this.colRole = new System.Windows.Forms.ColumnHeader();
            this.colJoinTime = new System.Windows.Forms.ColumnHeader();
            this.colBlack = new System.Windows.Forms.ColumnHeader();
            this.colLevel = new System.Windows.Forms.ColumnHeader();
            this.colPoints = new System.Windows.Forms.ColumnHeader();
            this.colGender = new System.Windows.Forms.ColumnHeader();
            this.colAge = new System.Windows.Forms.ColumnHeader();
            this.menuMembers = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuAtSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAtAll = new System.Windows.Forms.ToolStripMenuItem();
            this.menuRemove = new System.Windows.Forms.ToolStripMenuItem();
            this.tabMessage = new System.Windows.Forms.TabPage();
            this.labelTip = new System.Windows.Forms.Label();
            this.buttonSend = new System.Windows.Forms.Button();
            this.textMessage = new System.Windows.Forms.TextBox();
            this.tabInfo = new System.Windows.Forms.TabPage();
            this.richInfo = new System.Windows.Forms.RichTextBox();
            this.tabControl.SuspendLayout();
            this.tabMembers.SuspendLayout();
            this.menuMembers.SuspendLayout();
            this.tabMessage.SuspendLayout();
            this.tabInfo.SuspendLayout();
            base.SuspendLayout();
            this.tabControl.Controls.Add(this.tabMembers);
            this.tabControl.Controls.Add(this.tabMessage);
            this.tabControl.Controls.Add(this.tabInfo);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(1176, 439);
            this.tabControl.TabIndex = 0;
            this.tabMembers.Controls.Add(this.listMembers);
            this.tabMembers.Location = new System.Drawing.Point(4, 22);
            this.tabMembers.Name = "tabMembers";
            this.tabMembers.Padding = new System.Windows.Forms.Padding(3);
            this.tabMembers.Size = new System.Drawing.Size(1168, 413);
            this.tabMembers.TabIndex = 0;
            this.tabMembers.Text = "群列表";
            this.tabMembers.UseVisualStyleBackColor = true;
            this.listMembers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.colIndex,
                this.colQQ,
                this.colNick,
                this.colCard,
                this.colLastSpeak,
                this.colRole,
                this.colJoinTime,
                this.colBlack,
                this.colLevel,
                this.colPoints,
                this.colGender,
                this.colAge});
            this.listMembers.ContextMenuStrip = this.menuMembers;
            this.listMembers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listMembers.FullRowSelect = true;
            this.listMembers.GridLines = true;
            this.listMembers.Location = new System.Drawing.Point(3, 3);
            this.listMembers.Name = "listMembers";
            this.listMembers.Size = new System.Drawing.Size(1162, 407);
            this.listMembers.TabIndex = 0;
            this.listMembers.UseCompatibleStateImageBehavior = false;
            this.listMembers.View = System.Windows.Forms.View.Details;
            this.listMembers.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listMembers_ColumnClick);
            this.colIndex.Text = "#";
            this.colIndex.Width = 37;
            this.colQQ.Text = "QQ";
            this.colQQ.Width = 79;
            this.colNick.Text = "昵称";
            this.colNick.Width = 140;
            this.colCard.Text = "名片";
            this.colCard.Width = 146;
            this.colLastSpeak.Text = "最近发言";
            this.colLastSpeak.Width = 80;
            this.colRole.Text = "权限";
            this.colRole.Width = 50;
            this.colJoinTime.Text = "加入日期";
            this.colJoinTime.Width = 147;
            this.colBlack.Text = "屏蔽截止（0.10.23）";
            this.colBlack.Width = 145;
            this.colLevel.Text = "等级";
            this.colLevel.Width = 39;
            this.colPoints.Text = "积分";
            this.colGender.Text = "性别";
            this.colAge.Text = "年龄";
            this.menuMembers.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.menuAtSelected,
                this.menuAtAll,
                this.menuRemove});
            this.menuMembers.Name = "menuMembers";
            this.menuMembers.Size = new System.Drawing.Size(190, 92);
            this.menuMembers.Opening += new System.ComponentModel.CancelEventHandler(this.menuMembers_Opening);
            this.menuAtSelected.Name = "menuAtSelected";
            this.menuAtSelected.Size = new System.Drawing.Size(189, 22);
            this.menuAtSelected.Text = "@选定成员";
            this.menuAtSelected.Click += new System.EventHandler(this.menuAtSelected_Click);
            this.menuAtAll.Name = "menuAtAll";
            this.menuAtAll.Size = new System.Drawing.Size(189, 22);
            this.menuAtAll.Text = "@全体成员（上限20个选定）";
            this.menuAtAll.Click += new System.EventHandler(this.menuAtAll_Click);
            this.menuRemove.Name = "menuRemove";
            this.menuRemove.Size = new System.Drawing.Size(189, 22);
            this.menuRemove.Text = "踢出所选成员";
            this.menuRemove.Click += new System.EventHandler(this.menuRemove_Click);
            this.tabMessage.Controls.Add(this.labelTip);
            this.tabMessage.Controls.Add(this.buttonSend);
            this.tabMessage.Controls.Add(this.textMessage);
            this.tabMessage.Location = new System.Drawing.Point(4, 22);
            this.tabMessage.Name = "tabMessage";
            this.tabMessage.Padding = new System.Windows.Forms.Padding(3);
            this.tabMessage.Size = new System.Drawing.Size(1168, 413);
            this.tabMessage.TabIndex = 1;
            this.tabMessage.Text = "群发言";
            this.tabMessage.UseVisualStyleBackColor = true;
            this.labelTip.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.labelTip.AutoSize = true;
            this.labelTip.Location = new System.Drawing.Point(19, 304);
            this.labelTip.Name = "labelTip";
            this.labelTip.Size = new System.Drawing.Size(215, 72);
            this.labelTip.TabIndex = 2;
            this.labelTip.Text = "内存中管理 QQ 的几个机制：\r\n为了储存量大的社交网络状态\r\n为了方便决大多数用户操作 (Memory Management)";
            this.buttonSend.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonSend.Location = new System.Drawing.Point(243, 255);
            this.buttonSend.Name = "buttonSend";
            this.buttonSend.Size = new System.Drawing.Size(76, 23);
            this.buttonSend.TabIndex = 1;
            this.buttonSend.Text = "发送";
            this.buttonSend.UseVisualStyleBackColor = true;
            this.buttonSend.Click += new System.EventHandler(this.buttonSend_Click);
            this.textMessage.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.textMessage.Location = new System.Drawing.Point(3, 3);
            this.textMessage.Multiline = true;
            this.textMessage.Name = "textMessage";
            this.textMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textMessage.Size = new System.Drawing.Size(555, 233);
            this.textMessage.TabIndex = 0;
            this.tabInfo.Controls.Add(this.richInfo);
            this.tabInfo.Location = new System.Drawing.Point(4, 22);
            this.tabInfo.Name = "tabInfo";
            this.tabInfo.Size = new System.Drawing.Size(1168, 413);
            this.tabInfo.TabIndex = 2;
            this.tabInfo.Text = "讨厌讨厌讨厌";
            this.tabInfo.UseVisualStyleBackColor = true;
            this.richInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richInfo.Location = new System.Drawing.Point(0, 0);
            this.richInfo.Name = "richInfo";
            this.richInfo.ReadOnly = true;
            this.richInfo.Size = new System.Drawing.Size(1168, 413);
            this.richInfo.TabIndex = 0;
            this.richInfo.Text = "";
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(1176, 439);
            base.Controls.Add(this.tabControl);
            base.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            base.Name = "ClusterForm";
            this.Text = "ClusterForm";
            this.Load += new System.EventHandler(this.ClusterForm_Load);
            this.tabControl.ResumeLayout(false);
            this.tabMembers.ResumeLayout(false);
            this.menuMembers.ResumeLayout(false);
            this.tabMessage.ResumeLayout(false);
            this.tabMessage.PerformLayout();
            this.tabInfo.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }
}
