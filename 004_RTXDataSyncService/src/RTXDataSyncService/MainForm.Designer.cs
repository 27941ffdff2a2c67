namespace RTXDataSyncService
{
    partial class MainForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabOrg = new System.Windows.Forms.TabPage();
            this.tabCard = new System.Windows.Forms.TabPage();
            this.tabMessage = new System.Windows.Forms.TabPage();
            this.tabDelete = new System.Windows.Forms.TabPage();
            this.btnSyncData = new System.Windows.Forms.Button();
            this.btnConfig = new System.Windows.Forms.Button();
            this.btnSyncForm = new System.Windows.Forms.Button();
            this.lblFinish = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.tabControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabOrg);
            this.tabControl1.Controls.Add(this.tabCard);
            this.tabControl1.Controls.Add(this.tabMessage);
            this.tabControl1.Controls.Add(this.tabDelete);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(360, 120);
            this.tabControl1.TabIndex = 0;
            // 
            // tabOrg
            // 
            this.tabOrg.Name = "tabOrg";
            this.tabOrg.Text = "组织同步";
            // 
            // tabCard
            // 
            this.tabCard.Name = "tabCard";
            this.tabCard.Text = "名片同步";
            // 
            // tabMessage
            // 
            this.tabMessage.Name = "tabMessage";
            this.tabMessage.Text = "消息";
            // 
            // tabDelete
            // 
            this.tabDelete.Name = "tabDelete";
            this.tabDelete.Text = "删除";
            // 
            // btnSyncData
            // 
            this.btnSyncData.Location = new System.Drawing.Point(12, 145);
            this.btnSyncData.Name = "btnSyncData";
            this.btnSyncData.Size = new System.Drawing.Size(75, 23);
            this.btnSyncData.TabIndex = 1;
            this.btnSyncData.Text = "执行";
            this.btnSyncData.UseVisualStyleBackColor = true;
            this.btnSyncData.Click += new System.EventHandler(this.btnSyncData_Click);
            // 
            // btnConfig
            // 
            this.btnConfig.Location = new System.Drawing.Point(100, 145);
            this.btnConfig.Name = "btnConfig";
            this.btnConfig.Size = new System.Drawing.Size(75, 23);
            this.btnConfig.TabIndex = 2;
            this.btnConfig.Text = "配置";
            this.btnConfig.UseVisualStyleBackColor = true;
            this.btnConfig.Click += new System.EventHandler(this.btnConfig_Click);
            // 
            // btnSyncForm
            // 
            this.btnSyncForm.Location = new System.Drawing.Point(188, 145);
            this.btnSyncForm.Name = "btnSyncForm";
            this.btnSyncForm.Size = new System.Drawing.Size(75, 23);
            this.btnSyncForm.TabIndex = 3;
            this.btnSyncForm.Text = "同步";
            this.btnSyncForm.UseVisualStyleBackColor = true;
            this.btnSyncForm.Click += new System.EventHandler(this.btnSyncForm_Click);
            // 
            // lblFinish
            // 
            this.lblFinish.AutoSize = true;
            this.lblFinish.Location = new System.Drawing.Point(280, 150);
            this.lblFinish.Name = "lblFinish";
            this.lblFinish.Size = new System.Drawing.Size(0, 12);
            this.lblFinish.TabIndex = 4;
            // 
            // timer1
            // 
            this.timer1.Interval = 100;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 180);
            this.Controls.Add(this.lblFinish);
            this.Controls.Add(this.btnSyncForm);
            this.Controls.Add(this.btnConfig);
            this.Controls.Add(this.btnSyncData);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RTX数据同步";
            this.tabControl1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabOrg;
        private System.Windows.Forms.TabPage tabCard;
        private System.Windows.Forms.TabPage tabMessage;
        private System.Windows.Forms.TabPage tabDelete;
        private System.Windows.Forms.Button btnSyncData;
        private System.Windows.Forms.Button btnConfig;
        private System.Windows.Forms.Button btnSyncForm;
        private System.Windows.Forms.Label lblFinish;
        private System.Windows.Forms.Timer timer1;
    }
}
