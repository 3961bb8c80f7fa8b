/*
 * Lets an administrator clear or copy a points column that is chosen by its position in a
 * drop-down list. Each button handler checks the selection and asks for a Yes/No confirmation. It
 * then passes the raw list index to the database helper and shows the returned record count.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValdaRio.Framework;

namespace PluginHost
{
	internal sealed class ExtCreditsForm : ValdaRio.Forms.FormBase
	{
		public ExtCreditsForm(ValdaRio.Framework.QQClient client)
		{
			this.client = client;
			this.InitializeComponent();
		}

		private void ExtCreditsForm_Load(object sender, EventArgs e)
		{
		}

		private void clearButton_Click(object sender, EventArgs e)
		{
			// Only entries from index 3 onward are accepted. With nothing selected, SelectedIndex
			// is -1 and also lands in the refusal branch. The index itself is the column number,
			// so the fifth entry sends 4.
			if (this.clearComboBox.SelectedIndex >= 3)
			{
				if (MessageBox.Show(string.Format(StringTable.Get(5169), this.clearComboBox.SelectedIndex), StringTable.Get(5224), MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					int count = Dapper.ValdaRioDb.ClearExtcredits(this.clearComboBox.SelectedIndex);
					MessageBox.Show(string.Format(StringTable.Get(5229), count));
				}
			}
			else
			{
				MessageBox.Show(StringTable.Get(5258));
			}
		}

		private void copyButton_Click(object sender, EventArgs e)
		{
			// Source and target are checked separately but show the same refusal text. Choosing
			// the same entry for both is not refused here.
			if (this.sourceComboBox.SelectedIndex >= 3)
			{
				if (this.targetComboBox.SelectedIndex >= 3)
				{
					if (MessageBox.Show(string.Format(StringTable.Get(5273), this.sourceComboBox.SelectedIndex, this.targetComboBox.SelectedIndex), StringTable.Get(5224), MessageBoxButtons.YesNo) == DialogResult.Yes)
					{
						// The source is passed as an int and the target is cast to long. The
						// returned count goes straight into the report message.
						int count = Dapper.ValdaRioDb.CopyExtcredits(this.sourceComboBox.SelectedIndex, this.targetComboBox.SelectedIndex);
						MessageBox.Show(string.Format(StringTable.Get(5382), count));
					}
				}
				else
				{
					MessageBox.Show(StringTable.Get(5258));
				}
			}
			else
			{
				MessageBox.Show(StringTable.Get(5258));
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// All three lists get the same ten entries, so one index names the same column in each.
		/// DropDownList stops typed text, leaving SelectedIndex as the only input.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(ExtCreditsForm));
			this.clearGroupBox = new GroupBox();
			this.clearButton = new Button();
			this.clearComboBox = new ComboBox();
			this.sourceComboBox = new ComboBox();
			this.copyButton = new Button();
			this.targetComboBox = new ComboBox();
			this.copyGroupBox = new GroupBox();
			this.clearGroupBox.SuspendLayout();
			this.copyGroupBox.SuspendLayout();
			base.SuspendLayout();
			this.clearGroupBox.Controls.Add(this.clearButton);
			this.clearGroupBox.Controls.Add(this.clearComboBox);
			this.clearGroupBox.Location = new System.Drawing.Point(12, 12);
			this.clearGroupBox.Name = StringTable.Get(5411);
			this.clearGroupBox.Size = new System.Drawing.Size(276, 56);
			this.clearGroupBox.TabIndex = 0;
			this.clearGroupBox.TabStop = false;
			this.clearGroupBox.Text = StringTable.Get(5430);
			this.clearButton.Location = new System.Drawing.Point(188, 21);
			this.clearButton.Name = StringTable.Get(5439);
			this.clearButton.Size = new System.Drawing.Size(80, 23);
			this.clearButton.TabIndex = 3;
			this.clearButton.Text = StringTable.Get(5454);
			this.clearButton.UseVisualStyleBackColor = true;
			this.clearButton.Click += new System.EventHandler(this.clearButton_Click);
			this.clearComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.clearComboBox.FormattingEnabled = true;
			this.clearComboBox.Items.AddRange(new object[]
			{
				StringTable.Get(5467),
				StringTable.Get(5474),
				StringTable.Get(5481),
				StringTable.Get(5488),
				StringTable.Get(5495),
				StringTable.Get(5502),
				StringTable.Get(5509),
				StringTable.Get(5516),
				StringTable.Get(5523),
				StringTable.Get(5530)
			});
			this.clearComboBox.Location = new System.Drawing.Point(12, 23);
			this.clearComboBox.Name = StringTable.Get(5537);
			this.clearComboBox.Size = new System.Drawing.Size(170, 20);
			this.clearComboBox.TabIndex = 0;
			this.sourceComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.sourceComboBox.FormattingEnabled = true;
			this.sourceComboBox.Items.AddRange(new object[]
			{
				StringTable.Get(5467),
				StringTable.Get(5474),
				StringTable.Get(5481),
				StringTable.Get(5488),
				StringTable.Get(5495),
				StringTable.Get(5502),
				StringTable.Get(5509),
				StringTable.Get(5516),
				StringTable.Get(5523),
				StringTable.Get(5530)
			});
			this.sourceComboBox.Location = new System.Drawing.Point(12, 23);
			this.sourceComboBox.Name = StringTable.Get(5546);
			this.sourceComboBox.Size = new System.Drawing.Size(125, 20);
			this.sourceComboBox.TabIndex = 0;
			this.copyButton.Location = new System.Drawing.Point(82, 52);
			this.copyButton.Name = StringTable.Get(5555);
			this.copyButton.Size = new System.Drawing.Size(100, 23);
			this.copyButton.TabIndex = 2;
			this.copyButton.Text = StringTable.Get(5570);
			this.copyButton.UseVisualStyleBackColor = true;
			this.copyButton.Click += new System.EventHandler(this.copyButton_Click);
			this.targetComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.targetComboBox.FormattingEnabled = true;
			this.targetComboBox.Items.AddRange(new object[]
			{
				StringTable.Get(5467),
				StringTable.Get(5474),
				StringTable.Get(5481),
				StringTable.Get(5488),
				StringTable.Get(5495),
				StringTable.Get(5502),
				StringTable.Get(5509),
				StringTable.Get(5516),
				StringTable.Get(5523),
				StringTable.Get(5530)
			});
			this.targetComboBox.Location = new System.Drawing.Point(143, 23);
			this.targetComboBox.Name = StringTable.Get(5579);
			this.targetComboBox.Size = new System.Drawing.Size(125, 20);
			this.targetComboBox.TabIndex = 0;
			this.copyGroupBox.Controls.Add(this.targetComboBox);
			this.copyGroupBox.Controls.Add(this.copyButton);
			this.copyGroupBox.Controls.Add(this.sourceComboBox);
			this.copyGroupBox.Location = new System.Drawing.Point(12, 80);
			this.copyGroupBox.Name = StringTable.Get(5588);
			this.copyGroupBox.Size = new System.Drawing.Size(276, 86);
			this.copyGroupBox.TabIndex = 1;
			this.copyGroupBox.TabStop = false;
			this.copyGroupBox.Text = StringTable.Get(5570);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(303, 181);
			base.Controls.Add(this.copyGroupBox);
			base.Controls.Add(this.clearGroupBox);
			base.Icon = (System.Drawing.Icon)componentResourceManager.GetObject(StringTable.Get(2683));
			base.Name = StringTable.Get(5607);
			this.Text = StringTable.Get(5636);
			base.Load += new System.EventHandler(this.ExtCreditsForm_Load);
			this.clearGroupBox.ResumeLayout(false);
			this.copyGroupBox.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		private ValdaRio.Framework.QQClient client;

		private System.ComponentModel.IContainer components;

		private GroupBox clearGroupBox;

		private Button clearButton;

		private ComboBox clearComboBox;

		private ComboBox sourceComboBox;

		private Button copyButton;

		private ComboBox targetComboBox;

		private GroupBox copyGroupBox;
	}
}
