#pragma warning disable 1591

namespace PluginHost
{
    partial class SubmitForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox titleTextBox;
        private System.Windows.Forms.TextBox moduleTextBox;
        private System.Windows.Forms.TextBox qqNumberTextBox;
        private System.Windows.Forms.TextBox detailTextBox;
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.Label moduleLabel;
        private System.Windows.Forms.Label qqNumberLabel;
        private System.Windows.Forms.Label detailLabel;
        private System.Windows.Forms.Button submitButton;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.submitButton = new System.Windows.Forms.Button();
            this.titleLabel = new System.Windows.Forms.Label();
            this.moduleLabel = new System.Windows.Forms.Label();
            this.qqNumberLabel = new System.Windows.Forms.Label();
            this.detailLabel = new System.Windows.Forms.Label();
            this.titleTextBox = new System.Windows.Forms.TextBox();
            this.moduleTextBox = new System.Windows.Forms.TextBox();
            this.qqNumberTextBox = new System.Windows.Forms.TextBox();
            this.detailTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // submitButton
            // 
            this.submitButton.Location = new System.Drawing.Point(123, 258);
            this.submitButton.Name = "submitButton";
            this.submitButton.Size = new System.Drawing.Size(187, 30);
            this.submitButton.TabIndex = 11;
            this.submitButton.Text = "Submit";
            this.submitButton.UseVisualStyleBackColor = true;
            this.submitButton.Click += new System.EventHandler(this.SubmitButton_Click);
            // 
            // label1
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Location = new System.Drawing.Point(20, 19);
            this.titleLabel.Name = "label1";
            this.titleLabel.Size = new System.Drawing.Size(35, 12);
            this.titleLabel.TabIndex = 12;
            this.titleLabel.Text = "Title：";
            // 
            // label2
            // 
            this.moduleLabel.AutoSize = true;
            this.moduleLabel.Location = new System.Drawing.Point(20, 59);
            this.moduleLabel.Name = "label2";
            this.moduleLabel.Size = new System.Drawing.Size(53, 12);
            this.moduleLabel.TabIndex = 13;
            this.moduleLabel.Text = "Module：";
            // 
            // label3
            // 
            this.qqNumberLabel.AutoSize = true;
            this.qqNumberLabel.Location = new System.Drawing.Point(20, 99);
            this.qqNumberLabel.Name = "label3";
            this.qqNumberLabel.Size = new System.Drawing.Size(59, 12);
            this.qqNumberLabel.TabIndex = 14;
            this.qqNumberLabel.Text = "QQNumber：";
            // 
            // label4
            // 
            this.detailLabel.AutoSize = true;
            this.detailLabel.Location = new System.Drawing.Point(20, 139);
            this.detailLabel.Name = "label4";
            this.detailLabel.Size = new System.Drawing.Size(89, 12);
            this.detailLabel.TabIndex = 15;
            this.detailLabel.Text = "Detail Informaion：";
            // 
            // titleTextBox
            // 
            this.titleTextBox.Location = new System.Drawing.Point(123, 16);
            this.titleTextBox.Name = "titleTextBox";
            this.titleTextBox.Size = new System.Drawing.Size(187, 21);
            this.titleTextBox.TabIndex = 66;
            // 
            // moduleTextBox
            // 
            this.moduleTextBox.Location = new System.Drawing.Point(123, 56);
            this.moduleTextBox.Name = "moduleTextBox";
            this.moduleTextBox.Size = new System.Drawing.Size(187, 21);
            this.moduleTextBox.TabIndex = 67;
            // 
            // qqNumberTextBox
            // 
            this.qqNumberTextBox.Location = new System.Drawing.Point(123, 96);
            this.qqNumberTextBox.Name = "qqNumberTextBox";
            this.qqNumberTextBox.Size = new System.Drawing.Size(187, 21);
            this.qqNumberTextBox.TabIndex = 68;
            // 
            // detailTextBox
            // 
            this.detailTextBox.Location = new System.Drawing.Point(123, 136);
            this.detailTextBox.Multiline = true;
            this.detailTextBox.Name = "detailTextBox";
            this.detailTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.detailTextBox.Size = new System.Drawing.Size(187, 105);
            this.detailTextBox.TabIndex = 69;
            // 
            // SubmitForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(370, 294);
            this.Controls.Add(this.detailTextBox);
            this.Controls.Add(this.qqNumberTextBox);
            this.Controls.Add(this.moduleTextBox);
            this.Controls.Add(this.titleTextBox);
            this.Controls.Add(this.detailLabel);
            this.Controls.Add(this.qqNumberLabel);
            this.Controls.Add(this.moduleLabel);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.submitButton);
            this.Name = "SubmitForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Bug Submit";
            this.Load += new System.EventHandler(this.SubmitForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
