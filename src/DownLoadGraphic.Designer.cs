namespace Setup
{
    partial class DownLoadGraphic
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.labelCaption = new System.Windows.Forms.Label();
            this.labelMainProgram = new System.Windows.Forms.Label();
            this.labelMainProgramTip = new System.Windows.Forms.Label();
            this.labelMainProgrmPlat = new System.Windows.Forms.Label();
            this.labelMainProgrmPlatTip = new System.Windows.Forms.Label();
            this.labelWordPlat = new System.Windows.Forms.Label();
            this.labelWordPlatTip = new System.Windows.Forms.Label();
            this.labelErrorTip = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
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
            // labelCaption
            // 
            this.labelCaption.AutoSize = true;
            this.labelCaption.Font = new System.Drawing.Font("宋体", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelCaption.ForeColor = System.Drawing.Color.SteelBlue;
            this.labelCaption.Location = new System.Drawing.Point(214, 26);
            this.labelCaption.Name = "labelCaption";
            this.labelCaption.Size = new System.Drawing.Size(294, 19);
            this.labelCaption.TabIndex = 4;
            this.labelCaption.Text = "请稍后，正在下载所需的组件……";
            // 
            // labelMainProgram
            // 
            this.labelMainProgram.AutoSize = true;
            this.labelMainProgram.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelMainProgram.ForeColor = System.Drawing.Color.SeaGreen;
            this.labelMainProgram.Location = new System.Drawing.Point(531, 115);
            this.labelMainProgram.Name = "labelMainProgram";
            this.labelMainProgram.Size = new System.Drawing.Size(53, 12);
            this.labelMainProgram.TabIndex = 9;
            this.labelMainProgram.Text = "【    】";
            // 
            // labelMainProgramTip
            // 
            this.labelMainProgramTip.AutoSize = true;
            this.labelMainProgramTip.Location = new System.Drawing.Point(216, 115);
            this.labelMainProgramTip.Name = "labelMainProgramTip";
            this.labelMainProgramTip.Size = new System.Drawing.Size(125, 12);
            this.labelMainProgramTip.TabIndex = 8;
            this.labelMainProgramTip.Text = "下载主程序的所有文件";
            // 
            // labelMainProgrmPlat
            // 
            this.labelMainProgrmPlat.AutoSize = true;
            this.labelMainProgrmPlat.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelMainProgrmPlat.ForeColor = System.Drawing.Color.SeaGreen;
            this.labelMainProgrmPlat.Location = new System.Drawing.Point(531, 156);
            this.labelMainProgrmPlat.Name = "labelMainProgrmPlat";
            this.labelMainProgrmPlat.Size = new System.Drawing.Size(53, 12);
            this.labelMainProgrmPlat.TabIndex = 11;
            this.labelMainProgrmPlat.Text = "【    】";
            // 
            // labelMainProgrmPlatTip
            // 
            this.labelMainProgrmPlatTip.AutoSize = true;
            this.labelMainProgrmPlatTip.Location = new System.Drawing.Point(216, 156);
            this.labelMainProgrmPlatTip.Name = "labelMainProgrmPlatTip";
            this.labelMainProgrmPlatTip.Size = new System.Drawing.Size(251, 12);
            this.labelMainProgrmPlatTip.TabIndex = 10;
            this.labelMainProgrmPlatTip.Text = "下载主程序的运行环境（.net framework 4.0)";
            // 
            // labelWordPlat
            // 
            this.labelWordPlat.AutoSize = true;
            this.labelWordPlat.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelWordPlat.ForeColor = System.Drawing.Color.SeaGreen;
            this.labelWordPlat.Location = new System.Drawing.Point(531, 199);
            this.labelWordPlat.Name = "labelWordPlat";
            this.labelWordPlat.Size = new System.Drawing.Size(53, 12);
            this.labelWordPlat.TabIndex = 13;
            this.labelWordPlat.Text = "【    】";
            // 
            // labelWordPlatTip
            // 
            this.labelWordPlatTip.AutoSize = true;
            this.labelWordPlatTip.Location = new System.Drawing.Point(216, 199);
            this.labelWordPlatTip.Name = "labelWordPlatTip";
            this.labelWordPlatTip.Size = new System.Drawing.Size(173, 12);
            this.labelWordPlatTip.TabIndex = 12;
            this.labelWordPlatTip.Text = "下载Office Word与WPS插件支持";
            // 
            // labelErrorTip
            // 
            this.labelErrorTip.AutoSize = true;
            this.labelErrorTip.ForeColor = System.Drawing.Color.Red;
            this.labelErrorTip.Location = new System.Drawing.Point(218, 77);
            this.labelErrorTip.Name = "labelErrorTip";
            this.labelErrorTip.Size = new System.Drawing.Size(293, 12);
            this.labelErrorTip.TabIndex = 14;
            this.labelErrorTip.Text = "注意：如果在安装的过程中自动退出，重新安装即可！";
            // 
            // DownLoadGraphic
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.labelErrorTip);
            this.Controls.Add(this.labelWordPlat);
            this.Controls.Add(this.labelWordPlatTip);
            this.Controls.Add(this.labelMainProgrmPlat);
            this.Controls.Add(this.labelMainProgrmPlatTip);
            this.Controls.Add(this.labelMainProgram);
            this.Controls.Add(this.labelMainProgramTip);
            this.Controls.Add(this.labelCaption);
            this.Controls.Add(this.pictureBox1);
            this.Name = "DownLoadGraphic";
            this.Size = new System.Drawing.Size(672, 358);
            this.Load += new System.EventHandler(this.DownLoadGraphic_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label labelCaption;
        private System.Windows.Forms.Label labelMainProgram;
        private System.Windows.Forms.Label labelMainProgramTip;
        private System.Windows.Forms.Label labelMainProgrmPlat;
        private System.Windows.Forms.Label labelMainProgrmPlatTip;
        private System.Windows.Forms.Label labelWordPlat;
        private System.Windows.Forms.Label labelWordPlatTip;
        private System.Windows.Forms.Label labelErrorTip;
    }
}
