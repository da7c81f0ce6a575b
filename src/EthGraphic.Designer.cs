using System;
using System.ComponentModel;
using System.Drawing;
namespace Setup
{
    partial class EthGraphic
    {
        private IContainer components;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label labelCaption;
        private System.Windows.Forms.Label labelSetupPath;
        private System.Windows.Forms.TextBox textBoxSetupPath;
        private System.Windows.Forms.Button buttonSelectSetupPath;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialogSetup;
        private System.Windows.Forms.ProgressBar progressBarSetup;
        private System.Windows.Forms.Label labelShowTitle;
        private System.Windows.Forms.CheckBox checkBoxAutoStart;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.labelCaption = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.labelSetupPath = new System.Windows.Forms.Label();
            this.textBoxSetupPath = new System.Windows.Forms.TextBox();
            this.buttonSelectSetupPath = new System.Windows.Forms.Button();
            this.folderBrowserDialogSetup = new System.Windows.Forms.FolderBrowserDialog();
            this.progressBarSetup = new System.Windows.Forms.ProgressBar();
            this.labelShowTitle = new System.Windows.Forms.Label();
            this.checkBoxAutoStart = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // labelCaption
            // 
            this.labelCaption.AutoSize = true;
            this.labelCaption.Font = new System.Drawing.Font("宋体", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelCaption.ForeColor = System.Drawing.Color.SteelBlue;
            this.labelCaption.Location = new System.Drawing.Point(214, 26);
            this.labelCaption.Name = "labelCaption";
            this.labelCaption.Size = new System.Drawing.Size(351, 19);
            this.labelCaption.TabIndex = 4;
            this.labelCaption.Text = "设置程序的安装路径与文件的存储位置。";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::Inst.Properties.Resources.setup;
            this.pictureBox1.Location = new System.Drawing.Point(39, 77);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(168, 157);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // labelSetupPath
            // 
            this.labelSetupPath.AutoSize = true;
            this.labelSetupPath.Location = new System.Drawing.Point(218, 143);
            this.labelSetupPath.Name = "labelSetupPath";
            this.labelSetupPath.Size = new System.Drawing.Size(65, 12);
            this.labelSetupPath.TabIndex = 5;
            this.labelSetupPath.Text = "安装路径：";
            // 
            // textBoxSetupPath
            // 
            this.textBoxSetupPath.Location = new System.Drawing.Point(290, 140);
            this.textBoxSetupPath.Name = "textBoxSetupPath";
            this.textBoxSetupPath.Size = new System.Drawing.Size(228, 21);
            this.textBoxSetupPath.TabIndex = 6;
            // 
            // buttonSelectSetupPath
            // 
            this.buttonSelectSetupPath.BackColor = System.Drawing.Color.SkyBlue;
            this.buttonSelectSetupPath.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonSelectSetupPath.FlatAppearance.BorderSize = 0;
            this.buttonSelectSetupPath.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightSkyBlue;
            this.buttonSelectSetupPath.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Highlight;
            this.buttonSelectSetupPath.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonSelectSetupPath.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonSelectSetupPath.ForeColor = System.Drawing.Color.White;
            this.buttonSelectSetupPath.Location = new System.Drawing.Point(524, 140);
            this.buttonSelectSetupPath.Name = "buttonSelectSetupPath";
            this.buttonSelectSetupPath.Size = new System.Drawing.Size(70, 22);
            this.buttonSelectSetupPath.TabIndex = 7;
            this.buttonSelectSetupPath.Text = "选择路径";
            this.buttonSelectSetupPath.UseVisualStyleBackColor = false;
            this.buttonSelectSetupPath.Click += new System.EventHandler(this.buttonSelectSetupPath_Click);
            // 
            // folderBrowserDialogSetup
            // 
            this.folderBrowserDialogSetup.Description = "选择安装的路径";
            // 
            // progressBarSetup
            // 
            this.progressBarSetup.BackColor = System.Drawing.Color.LightSkyBlue;
            this.progressBarSetup.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBarSetup.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.progressBarSetup.Location = new System.Drawing.Point(0, 353);
            this.progressBarSetup.MarqueeAnimationSpeed = 500;
            this.progressBarSetup.Name = "progressBarSetup";
            this.progressBarSetup.Size = new System.Drawing.Size(672, 5);
            this.progressBarSetup.Step = 1;
            this.progressBarSetup.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBarSetup.TabIndex = 0;
            // 
            // labelShowTitle
            // 
            this.labelShowTitle.AutoSize = true;
            this.labelShowTitle.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.labelShowTitle.Location = new System.Drawing.Point(0, 338);
            this.labelShowTitle.Name = "labelShowTitle";
            this.labelShowTitle.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.labelShowTitle.Size = new System.Drawing.Size(41, 15);
            this.labelShowTitle.TabIndex = 12;
            this.labelShowTitle.Text = "当前：";
            // 
            // checkBoxAutoStart
            // 
            this.checkBoxAutoStart.AutoSize = true;
            this.checkBoxAutoStart.Location = new System.Drawing.Point(291, 187);
            this.checkBoxAutoStart.Name = "checkBoxAutoStart";
            this.checkBoxAutoStart.Size = new System.Drawing.Size(96, 16);
            this.checkBoxAutoStart.TabIndex = 13;
            this.checkBoxAutoStart.Text = "是否开机启动";
            this.checkBoxAutoStart.UseVisualStyleBackColor = true;
            this.checkBoxAutoStart.Visible = false;
            this.checkBoxAutoStart.CheckedChanged += new System.EventHandler(this.checkBoxAutoStart_CheckedChanged);
            // 
            // EthGraphic
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.checkBoxAutoStart);
            this.Controls.Add(this.labelShowTitle);
            this.Controls.Add(this.progressBarSetup);
            this.Controls.Add(this.buttonSelectSetupPath);
            this.Controls.Add(this.textBoxSetupPath);
            this.Controls.Add(this.labelSetupPath);
            this.Controls.Add(this.labelCaption);
            this.Controls.Add(this.pictureBox1);
            this.Name = "EthGraphic";
            this.Size = new System.Drawing.Size(672, 358);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
