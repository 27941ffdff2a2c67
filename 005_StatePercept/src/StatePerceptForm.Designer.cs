namespace StatePercept
{
    partial class StatePerceptForm
    {
        /// <summary>
        /// 设计器所需的变量。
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
            this.components = new System.ComponentModel.Container();
            this.btnStart = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtSigns = new System.Windows.Forms.TextBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtRTXSIP = new System.Windows.Forms.TextBox();
            this.txtRTXSPort = new System.Windows.Forms.TextBox();
            this.labelTip = new System.Windows.Forms.Label();
            this.registLink = new System.Windows.Forms.LinkLabel();
            this.licCheck = new System.Windows.Forms.Timer(this.components);
            this.label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(177, 136);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(75, 23);
            this.btnStart.TabIndex = 0;
            this.btnStart.Text = "启动";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // btnStop
            // 
            this.btnStop.Location = new System.Drawing.Point(274, 136);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(75, 23);
            this.btnStop.TabIndex = 1;
            this.btnStop.Text = "停止";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(25, 91);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(89, 12);
            this.label1.TabIndex = 2;
            this.label1.Text = "分词匹配规则：";
            // 
            // txtSigns
            // 
            this.txtSigns.Location = new System.Drawing.Point(125, 85);
            this.txtSigns.Name = "txtSigns";
            this.txtSigns.Size = new System.Drawing.Size(265, 21);
            this.txtSigns.TabIndex = 3;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(78, 136);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 4;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(32, 27);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(83, 12);
            this.label2.TabIndex = 5;
            this.label2.Text = "RTX服务器IP：";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(38, 58);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(77, 12);
            this.label3.TabIndex = 6;
            this.label3.Text = "服务器端口：";
            // 
            // txtRTXSIP
            // 
            this.txtRTXSIP.Location = new System.Drawing.Point(126, 24);
            this.txtRTXSIP.Name = "txtRTXSIP";
            this.txtRTXSIP.Size = new System.Drawing.Size(100, 21);
            this.txtRTXSIP.TabIndex = 7;
            // 
            // txtRTXSPort
            // 
            this.txtRTXSPort.Location = new System.Drawing.Point(126, 55);
            this.txtRTXSPort.Name = "txtRTXSPort";
            this.txtRTXSPort.Size = new System.Drawing.Size(100, 21);
            this.txtRTXSPort.TabIndex = 8;
            // 
            // labelTip
            // 
            this.labelTip.AutoSize = true;
            this.labelTip.Location = new System.Drawing.Point(286, 173);
            this.labelTip.Name = "labelTip";
            this.labelTip.Size = new System.Drawing.Size(41, 12);
            this.labelTip.TabIndex = 9;
            this.labelTip.Text = "试用版";
            // 
            // registLink
            // 
            this.registLink.AutoSize = true;
            this.registLink.Location = new System.Drawing.Point(381, 141);
            this.registLink.Name = "registLink";
            this.registLink.Size = new System.Drawing.Size(29, 12);
            this.registLink.TabIndex = 10;
            this.registLink.TabStop = true;
            this.registLink.Text = "注册";
            this.registLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.registLink_LinkClicked);
            // 
            // licCheck
            // 
            this.licCheck.Enabled = true;
            this.licCheck.Interval = 60000;
            this.licCheck.Tick += new System.EventHandler(this.licCheck_Tick);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(26, 117);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(299, 12);
            this.label4.TabIndex = 11;
            this.label4.Text = "注意：鼠标获取在字符将按照配置的规则分词感知RTX．";
            // 
            // StatePerceptForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(447, 197);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.registLink);
            this.Controls.Add(this.labelTip);
            this.Controls.Add(this.txtRTXSPort);
            this.Controls.Add(this.txtRTXSIP);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.txtSigns);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.btnStart);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "StatePerceptForm";
            this.Text = "状态感知";
            this.Load += new System.EventHandler(this.StatePerceptForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtSigns;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtRTXSIP;
        private System.Windows.Forms.TextBox txtRTXSPort;
        private System.Windows.Forms.Label labelTip;
        private System.Windows.Forms.LinkLabel registLink;
        private System.Windows.Forms.Timer licCheck;
        private System.Windows.Forms.Label label4;
    }
}
