namespace RTXDataSyncService {
  partial class SyncForm {
    /// <summary>
    /// 必需的设计器变量。
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// 清理所有正在使用的资源。
    /// </summary>
    /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows 窗体设计器生成的代码

    /// <summary>
    /// 设计器支持所需的方法 - 不要修改
    /// 使用代码编辑器修改此方法的内容。
    /// </summary>
    private void InitializeComponent() {
        this.btnSync = new System.Windows.Forms.Button();
        this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
        this.progressBar1 = new System.Windows.Forms.ProgressBar();
        this.richTextBox1 = new System.Windows.Forms.RichTextBox();
        this.btnClose = new System.Windows.Forms.Button();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.label2 = new System.Windows.Forms.Label();
        this.label1 = new System.Windows.Forms.Label();
        this.groupBox1.SuspendLayout();
        this.SuspendLayout();
        // 
        // btnSync
        // 
        this.btnSync.Location = new System.Drawing.Point(60, 86);
        this.btnSync.Name = "btnSync";
        this.btnSync.Size = new System.Drawing.Size(75, 23);
        this.btnSync.TabIndex = 0;
        this.btnSync.Text = "同  步";
        this.btnSync.UseVisualStyleBackColor = true;
        this.btnSync.Click += new System.EventHandler(this.btnSync_Click);
        // 
        // backgroundWorker1
        // 
        this.backgroundWorker1.WorkerReportsProgress = true;
        this.backgroundWorker1.WorkerSupportsCancellation = true;
        this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
        this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
        this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
        // 
        // progressBar1
        // 
        this.progressBar1.Enabled = false;
        this.progressBar1.Location = new System.Drawing.Point(14, 115);
        this.progressBar1.Name = "progressBar1";
        this.progressBar1.Size = new System.Drawing.Size(283, 16);
        this.progressBar1.TabIndex = 1;
        // 
        // richTextBox1
        // 
        this.richTextBox1.Location = new System.Drawing.Point(14, 137);
        this.richTextBox1.Name = "richTextBox1";
        this.richTextBox1.Size = new System.Drawing.Size(283, 133);
        this.richTextBox1.TabIndex = 2;
        this.richTextBox1.Text = "";
        // 
        // btnClose
        // 
        this.btnClose.Location = new System.Drawing.Point(180, 86);
        this.btnClose.Name = "btnClose";
        this.btnClose.Size = new System.Drawing.Size(75, 23);
        this.btnClose.TabIndex = 3;
        this.btnClose.Text = "关闭";
        this.btnClose.UseVisualStyleBackColor = true;
        this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
        // 
        // groupBox1
        // 
        this.groupBox1.Controls.Add(this.label2);
        this.groupBox1.Controls.Add(this.label1);
        this.groupBox1.Location = new System.Drawing.Point(12, 12);
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.Size = new System.Drawing.Size(285, 68);
        this.groupBox1.TabIndex = 4;
        this.groupBox1.TabStop = false;
        this.groupBox1.Text = "说明";
        // 
        // label2
        // 
        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point(21, 37);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(119, 12);
        this.label2.TabIndex = 1;
        this.label2.Text = "同步最新数据到RTX。";
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(21, 21);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(215, 12);
        this.label1.TabIndex = 0;
        this.label1.Text = "同步数据将先删除掉RTX中冗余的数据，";
        // 
        // SyncForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(314, 291);
        this.Controls.Add(this.groupBox1);
        this.Controls.Add(this.btnClose);
        this.Controls.Add(this.richTextBox1);
        this.Controls.Add(this.progressBar1);
        this.Controls.Add(this.btnSync);
        this.MaximizeBox = false;
        this.Name = "SyncForm";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "同步";
        this.Load += new System.EventHandler(this.SyncForm_Load);
        this.groupBox1.ResumeLayout(false);
        this.groupBox1.PerformLayout();
        this.ResumeLayout(false);

    }

    #endregion

    private RTXSAPILib.RTXSAPIRootObj RootObj;
    private RTXSAPILib.RTXSAPIUserAuthObj UserAuthObj;
    private RTXSAPILib.RTXSAPIDeptManager DeptManagerObj;
    private RTXSAPILib.RTXSAPIUserManager UserManagerObj;
    private System.Windows.Forms.Button btnSync;
    private System.ComponentModel.BackgroundWorker backgroundWorker1;
    private System.Windows.Forms.ProgressBar progressBar1;
    private System.Windows.Forms.RichTextBox richTextBox1;
    private System.Windows.Forms.Button btnClose;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
  }
}
