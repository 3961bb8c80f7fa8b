/*
 * Shows fixed about text in a read-only, scrollable text box that fills the window, then on load
 * retitles the window from SoftOEM's product name.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValdaRio.Forms;
using ValdaRio.Framework.SDK;

namespace AboutForms
{
    internal class AboutForm : FormBase
    {
        private IContainer components;
        private TextBox textBoxAbout;

        public AboutForm()
        {
            InitializeComponent();
        }

        private void AboutForm_Load(object sender, EventArgs e)
        {
            // Replaces the caption set in InitializeComponent.
            Text = string.Format("作者：{0}", SoftOEM.Instance.SoftName);
            // A zero-length selection at the start means no text shows highlighted.
            textBoxAbout.Select(0, 0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(
                typeof(AboutForm));
            textBoxAbout = new System.Windows.Forms.TextBox();
            SuspendLayout();
            //textBoxAbout
            textBoxAbout.Dock = System.Windows.Forms.DockStyle.Fill;
            textBoxAbout.Font = new System.Drawing.Font("微软雅黑", 9F,
                System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            textBoxAbout.Location = new System.Drawing.Point(0, 0);
            textBoxAbout.Multiline = true;
            textBoxAbout.Name = "textBoxAbout";
            textBoxAbout.ReadOnly = true;
            textBoxAbout.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            textBoxAbout.Size = new System.Drawing.Size(632, 247);
            textBoxAbout.TabIndex = 0;
            textBoxAbout.Text = resources.GetString("textBoxAbout.Text");
            //AboutForm
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(632, 247);
            Controls.Add(textBoxAbout);
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            Name = "AboutForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "作者：王小明";
            Load += AboutForm_Load;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
