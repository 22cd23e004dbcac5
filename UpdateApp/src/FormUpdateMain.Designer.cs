namespace DALMEVIA.VALMENO.UpdateApp
{
    partial class FormUpdateMain
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormUpdateMain));
            this.progressBarUpdate = new System.Windows.Forms.ProgressBar();
            this.lblTip = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.labelNewVer = new System.Windows.Forms.Label();
            this.labelDes = new System.Windows.Forms.Label();
            this.labelUpdateContent = new System.Windows.Forms.Label();
            this.labelWorkTitle = new System.Windows.Forms.Label();
            this.pictureBoxPrgLogo = new System.Windows.Forms.PictureBox();
            this.labelPrgTip = new System.Windows.Forms.Label();
            this.panelUpdateWork = new System.Windows.Forms.Panel();
            this.labelUpdateTopTip = new System.Windows.Forms.Label();
            this.panelDes = new System.Windows.Forms.Panel();
            this.panelGetUpdate = new System.Windows.Forms.Panel();
            this.pictureBoxGetUpdateLogo = new System.Windows.Forms.PictureBox();
            this.panelShowUpdateinfoAll = new System.Windows.Forms.Panel();
            this.labelUpdateDescCaption = new System.Windows.Forms.Label();
            this.labelInfoTitle = new System.Windows.Forms.Label();
            this.labelNewVerInfo = new System.Windows.Forms.Label();
            this.panelUpdateList = new System.Windows.Forms.Panel();
            this.labelUpdateDesc = new System.Windows.Forms.Label();
            this.labelCurVer = new System.Windows.Forms.Label();
            this.pictureBoxInfoLogo = new System.Windows.Forms.PictureBox();
            this.panelButton = new ControlCenterPanel();
            this.buttonUpdate = new System.Windows.Forms.Button();
            this.buttonExit = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPrgLogo)).BeginInit();
            this.panelUpdateWork.SuspendLayout();
            this.panelDes.SuspendLayout();
            this.panelGetUpdate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGetUpdateLogo)).BeginInit();
            this.panelShowUpdateinfoAll.SuspendLayout();
            this.panelUpdateList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInfoLogo)).BeginInit();
            this.panelButton.SuspendLayout();
            this.SuspendLayout();
            // 
            // progressBarUpdate
            // 
            this.progressBarUpdate.Location = new System.Drawing.Point(17, 208);
            this.progressBarUpdate.Name = "progressBarUpdate";
            this.progressBarUpdate.Size = new System.Drawing.Size(429, 15);
            this.progressBarUpdate.TabIndex = 0;
            // 
            // lblTip
            // 
            this.lblTip.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblTip.Location = new System.Drawing.Point(22, 174);
            this.lblTip.Name = "lblTip";
            this.lblTip.Size = new System.Drawing.Size(429, 23);
            this.lblTip.TabIndex = 3;
            this.lblTip.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(586, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(15, 23);
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Visible = false;
            // 
            // labelNewVer
            // 
            this.labelNewVer.Font = new System.Drawing.Font("宋体", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelNewVer.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(23)))), ((int)(((byte)(176)))), ((int)(((byte)(254)))));
            this.labelNewVer.Location = new System.Drawing.Point(35, 177);
            this.labelNewVer.Name = "labelNewVer";
            this.labelNewVer.Size = new System.Drawing.Size(83, 23);
            this.labelNewVer.TabIndex = 5;
            this.labelNewVer.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelDes
            // 
            this.labelDes.AutoSize = true;
            this.labelDes.Location = new System.Drawing.Point(7, 9);
            this.labelDes.MaximumSize = new System.Drawing.Size(230, 0);
            this.labelDes.Name = "labelDes";
            this.labelDes.Size = new System.Drawing.Size(0, 12);
            this.labelDes.TabIndex = 6;
            // 
            // labelUpdateContent
            // 
            this.labelUpdateContent.AutoSize = true;
            this.labelUpdateContent.Font = new System.Drawing.Font("宋体", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelUpdateContent.Location = new System.Drawing.Point(498, 10);
            this.labelUpdateContent.Name = "labelUpdateContent";
            this.labelUpdateContent.Size = new System.Drawing.Size(71, 15);
            this.labelUpdateContent.TabIndex = 7;
            this.labelUpdateContent.Text = "升级内容";
            this.labelUpdateContent.Visible = false;
            // 
            // labelWorkTitle
            // 
            this.labelWorkTitle.AutoSize = true;
            this.labelWorkTitle.Font = new System.Drawing.Font("微软雅黑", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelWorkTitle.Location = new System.Drawing.Point(12, 9);
            this.labelWorkTitle.Name = "labelWorkTitle";
            this.labelWorkTitle.Size = new System.Drawing.Size(69, 20);
            this.labelWorkTitle.TabIndex = 7;
            this.labelWorkTitle.Text = "升级提示";
            // 
            // pictureBoxPrgLogo
            // 
            this.pictureBoxPrgLogo.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxPrgLogo.Image")));
            this.pictureBoxPrgLogo.Location = new System.Drawing.Point(194, 50);
            this.pictureBoxPrgLogo.Name = "pictureBoxPrgLogo";
            this.pictureBoxPrgLogo.Size = new System.Drawing.Size(80, 80);
            this.pictureBoxPrgLogo.TabIndex = 4;
            this.pictureBoxPrgLogo.TabStop = false;
            // 
            // labelPrgTip
            // 
            this.labelPrgTip.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelPrgTip.Location = new System.Drawing.Point(3, 150);
            this.labelPrgTip.Name = "labelPrgTip";
            this.labelPrgTip.Size = new System.Drawing.Size(447, 23);
            this.labelPrgTip.TabIndex = 8;
            this.labelPrgTip.Text = "连接服务器，获取升级信息...";
            this.labelPrgTip.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panelUpdateWork
            // 
            this.panelUpdateWork.Controls.Add(this.labelUpdateTopTip);
            this.panelUpdateWork.Controls.Add(this.labelWorkTitle);
            this.panelUpdateWork.Controls.Add(this.progressBarUpdate);
            this.panelUpdateWork.Controls.Add(this.lblTip);
            this.panelUpdateWork.Controls.Add(this.labelNewVer);
            this.panelUpdateWork.Controls.Add(this.pictureBoxPrgLogo);
            this.panelUpdateWork.Location = new System.Drawing.Point(0, 0);
            this.panelUpdateWork.Name = "panelUpdateWork";
            this.panelUpdateWork.Size = new System.Drawing.Size(463, 276);
            this.panelUpdateWork.TabIndex = 9;
            this.panelUpdateWork.Visible = false;
            // 
            // labelUpdateTopTip
            // 
            this.labelUpdateTopTip.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelUpdateTopTip.Location = new System.Drawing.Point(17, 144);
            this.labelUpdateTopTip.Name = "labelUpdateTopTip";
            this.labelUpdateTopTip.Size = new System.Drawing.Size(429, 23);
            this.labelUpdateTopTip.TabIndex = 8;
            this.labelUpdateTopTip.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panelDes
            // 
            this.panelDes.AutoScroll = true;
            this.panelDes.Controls.Add(this.labelDes);
            this.panelDes.Location = new System.Drawing.Point(619, 15);
            this.panelDes.Name = "panelDes";
            this.panelDes.Size = new System.Drawing.Size(30, 20);
            this.panelDes.TabIndex = 9;
            // 
            // panelGetUpdate
            // 
            this.panelGetUpdate.Controls.Add(this.pictureBoxGetUpdateLogo);
            this.panelGetUpdate.Controls.Add(this.labelPrgTip);
            this.panelGetUpdate.Location = new System.Drawing.Point(0, 0);
            this.panelGetUpdate.Name = "panelGetUpdate";
            this.panelGetUpdate.Size = new System.Drawing.Size(463, 276);
            this.panelGetUpdate.TabIndex = 10;
            // 
            // pictureBoxGetUpdateLogo
            // 
            this.pictureBoxGetUpdateLogo.Image = global::DALMEVIA.VALMENO.UpdateApp.Properties.Resources.Logo;
            this.pictureBoxGetUpdateLogo.Location = new System.Drawing.Point(150, 58);
            this.pictureBoxGetUpdateLogo.Name = "pictureBoxGetUpdateLogo";
            this.pictureBoxGetUpdateLogo.Size = new System.Drawing.Size(154, 55);
            this.pictureBoxGetUpdateLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxGetUpdateLogo.TabIndex = 9;
            this.pictureBoxGetUpdateLogo.TabStop = false;
            // 
            // panelShowUpdateinfoAll
            // 
            this.panelShowUpdateinfoAll.Controls.Add(this.labelUpdateDescCaption);
            this.panelShowUpdateinfoAll.Controls.Add(this.labelInfoTitle);
            this.panelShowUpdateinfoAll.Controls.Add(this.labelNewVerInfo);
            this.panelShowUpdateinfoAll.Controls.Add(this.panelUpdateList);
            this.panelShowUpdateinfoAll.Controls.Add(this.labelCurVer);
            this.panelShowUpdateinfoAll.Controls.Add(this.pictureBoxInfoLogo);
            this.panelShowUpdateinfoAll.Location = new System.Drawing.Point(0, 0);
            this.panelShowUpdateinfoAll.Name = "panelShowUpdateinfoAll";
            this.panelShowUpdateinfoAll.Size = new System.Drawing.Size(463, 276);
            this.panelShowUpdateinfoAll.TabIndex = 11;
            this.panelShowUpdateinfoAll.Visible = false;
            // 
            // labelUpdateDescCaption
            // 
            this.labelUpdateDescCaption.AutoSize = true;
            this.labelUpdateDescCaption.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.labelUpdateDescCaption.Location = new System.Drawing.Point(63, 171);
            this.labelUpdateDescCaption.Name = "labelUpdateDescCaption";
            this.labelUpdateDescCaption.Size = new System.Drawing.Size(79, 20);
            this.labelUpdateDescCaption.TabIndex = 5;
            this.labelUpdateDescCaption.Text = "更新内容：";
            // 
            // labelInfoTitle
            // 
            this.labelInfoTitle.AutoSize = true;
            this.labelInfoTitle.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.labelInfoTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(17)))), ((int)(((byte)(17)))));
            this.labelInfoTitle.Location = new System.Drawing.Point(15, 16);
            this.labelInfoTitle.Name = "labelInfoTitle";
            this.labelInfoTitle.Size = new System.Drawing.Size(74, 21);
            this.labelInfoTitle.TabIndex = 4;
            this.labelInfoTitle.Text = "升级提示";
            // 
            // labelNewVerInfo
            // 
            this.labelNewVerInfo.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.labelNewVerInfo.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(68)))), ((int)(((byte)(68)))), ((int)(((byte)(68)))));
            this.labelNewVerInfo.Location = new System.Drawing.Point(63, 144);
            this.labelNewVerInfo.Name = "labelNewVerInfo";
            this.labelNewVerInfo.Size = new System.Drawing.Size(342, 23);
            this.labelNewVerInfo.TabIndex = 3;
            // 
            // panelUpdateList
            // 
            this.panelUpdateList.AutoScroll = true;
            this.panelUpdateList.Controls.Add(this.labelUpdateDesc);
            this.panelUpdateList.Font = new System.Drawing.Font("微软雅黑", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.panelUpdateList.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(68)))), ((int)(((byte)(68)))), ((int)(((byte)(68)))));
            this.panelUpdateList.Location = new System.Drawing.Point(135, 163);
            this.panelUpdateList.Name = "panelUpdateList";
            this.panelUpdateList.Size = new System.Drawing.Size(244, 108);
            this.panelUpdateList.TabIndex = 2;
            // 
            // labelUpdateDesc
            // 
            this.labelUpdateDesc.AutoSize = true;
            this.labelUpdateDesc.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.labelUpdateDesc.Location = new System.Drawing.Point(7, 9);
            this.labelUpdateDesc.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.labelUpdateDesc.MaximumSize = new System.Drawing.Size(240, 0);
            this.labelUpdateDesc.Name = "labelUpdateDesc";
            this.labelUpdateDesc.Size = new System.Drawing.Size(0, 20);
            this.labelUpdateDesc.TabIndex = 0;
            // 
            // labelCurVer
            // 
            this.labelCurVer.AutoSize = true;
            this.labelCurVer.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.labelCurVer.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(102)))), ((int)(((byte)(102)))));
            this.labelCurVer.Location = new System.Drawing.Point(180, 120);
            this.labelCurVer.Name = "labelCurVer";
            this.labelCurVer.Size = new System.Drawing.Size(109, 20);
            this.labelCurVer.TabIndex = 1;
            this.labelCurVer.Text = "当前版本： v1.0";
            // 
            // pictureBoxInfoLogo
            // 
            this.pictureBoxInfoLogo.Image = global::DALMEVIA.VALMENO.UpdateApp.Properties.Resources.Logo;
            this.pictureBoxInfoLogo.Location = new System.Drawing.Point(150, 58);
            this.pictureBoxInfoLogo.Name = "pictureBoxInfoLogo";
            this.pictureBoxInfoLogo.Size = new System.Drawing.Size(154, 55);
            this.pictureBoxInfoLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxInfoLogo.TabIndex = 0;
            this.pictureBoxInfoLogo.TabStop = false;
            // 
            // panelButton
            // 
            this.panelButton.Controls.Add(this.buttonUpdate);
            this.panelButton.Controls.Add(this.buttonExit);
            this.panelButton.Location = new System.Drawing.Point(80, 278);
            this.panelButton.Name = "panelButton";
            this.panelButton.Size = new System.Drawing.Size(303, 45);
            this.panelButton.TabIndex = 12;
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(23)))), ((int)(((byte)(176)))), ((int)(((byte)(254)))));
            this.buttonUpdate.Enabled = false;
            this.buttonUpdate.FlatAppearance.BorderSize = 0;
            this.buttonUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonUpdate.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonUpdate.ForeColor = System.Drawing.Color.White;
            this.buttonUpdate.Location = new System.Drawing.Point(46, 3);
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.Size = new System.Drawing.Size(85, 30);
            this.buttonUpdate.TabIndex = 1;
            this.buttonUpdate.Text = "确认升级";
            this.buttonUpdate.UseVisualStyleBackColor = false;
            this.buttonUpdate.Visible = false;
            this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
            // 
            // buttonExit
            // 
            this.buttonExit.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(23)))), ((int)(((byte)(176)))), ((int)(((byte)(254)))));
            this.buttonExit.Enabled = false;
            this.buttonExit.FlatAppearance.BorderSize = 0;
            this.buttonExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonExit.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonExit.ForeColor = System.Drawing.Color.White;
            this.buttonExit.Location = new System.Drawing.Point(213, 3);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(85, 30);
            this.buttonExit.TabIndex = 2;
            this.buttonExit.Text = "退出";
            this.buttonExit.UseVisualStyleBackColor = false;
            this.buttonExit.Visible = false;
            this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
            // 
            // FormUpdateMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(463, 326);
            this.ControlBox = false;
            this.Controls.Add(this.panelButton);
            this.Controls.Add(this.panelShowUpdateinfoAll);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.panelGetUpdate);
            this.Controls.Add(this.labelUpdateContent);
            this.Controls.Add(this.panelUpdateWork);
            this.Controls.Add(this.panelDes);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormUpdateMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "升级";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPrgLogo)).EndInit();
            this.panelUpdateWork.ResumeLayout(false);
            this.panelUpdateWork.PerformLayout();
            this.panelDes.ResumeLayout(false);
            this.panelDes.PerformLayout();
            this.panelGetUpdate.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGetUpdateLogo)).EndInit();
            this.panelShowUpdateinfoAll.ResumeLayout(false);
            this.panelShowUpdateinfoAll.PerformLayout();
            this.panelUpdateList.ResumeLayout(false);
            this.panelUpdateList.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInfoLogo)).EndInit();
            this.panelButton.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.ProgressBar progressBarUpdate;
        private System.Windows.Forms.Button buttonUpdate;
        private System.Windows.Forms.Button buttonExit;
        private System.Windows.Forms.Label lblTip;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label labelNewVer;
        private System.Windows.Forms.Label labelDes;
        private System.Windows.Forms.Label labelUpdateContent;
        private System.Windows.Forms.Label labelWorkTitle;
        private System.Windows.Forms.PictureBox pictureBoxPrgLogo;
        private System.Windows.Forms.Label labelPrgTip;
        private System.Windows.Forms.Panel panelUpdateWork;
        private System.Windows.Forms.Panel panelDes;
        private System.Windows.Forms.Panel panelGetUpdate;
        private System.Windows.Forms.Panel panelShowUpdateinfoAll;
        private System.Windows.Forms.Panel panelUpdateList;
        private System.Windows.Forms.Label labelCurVer;
        private System.Windows.Forms.PictureBox pictureBoxInfoLogo;
        private System.Windows.Forms.Label labelUpdateDesc;
        private System.Windows.Forms.Label labelUpdateTopTip;
        private System.Windows.Forms.Label labelNewVerInfo;
        private System.Windows.Forms.Label labelInfoTitle;
        private System.Windows.Forms.Label labelUpdateDescCaption;
        private System.Windows.Forms.PictureBox pictureBoxGetUpdateLogo;
        private ControlCenterPanel panelButton;
    }
}
