/*
 * Edits four scheduling values in the shared config. On load, each text box is filled from its
 * ConfigXml key; the save button writes each box back under the same key and then offers to close.
 */
using System;
using System.Windows.Forms;

namespace RTXDataSyncService
{
    /// <summary>
    /// Last wizard step: when the sync runs (hour, minute, interval) and the pause between server
    /// calls in milliseconds.
    /// </summary>
    public class TimeConfigForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private TextBox txtHour;
        private Label label2;
        private TextBox txtMinute;
        private Label label3;
        private TextBox txtTimeBucket;
        private Label label4;
        private TextBox txtIntervalTime;
        private Button btnSave;

        /// <summary>
        /// Caption of the save confirmation box.
        /// </summary>
        static string title = "数据同步";
        public TimeConfigForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Wired to Load in InitializeComponent, so the boxes hold the stored values before the
        /// user can type.
        /// </summary>
        private void TimeConfigForm_Load(object sender, EventArgs e)
        {
            txtHour.Text = ConfigXml.loadConfig(ConfigXml.RTX_SERVER_TIMEH);
            txtMinute.Text = ConfigXml.loadConfig(ConfigXml.RTX_SERVER_TIMEMIN);
            txtTimeBucket.Text = ConfigXml.loadConfig(ConfigXml.RTX_SERVER_TIMEBUCKET);
            txtIntervalTime.Text = ConfigXml.loadConfig(ConfigXml.RTX_INTERVAL_TIME);
        }

        /// <summary>
        /// Text is saved exactly as typed, with no numeric check, and an empty box stores an empty
        /// value. Answering No keeps the form open for further edits.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            ConfigXml.save(ConfigXml.RTX_SERVER_TIMEH, txtHour.Text);
            ConfigXml.save(ConfigXml.RTX_SERVER_TIMEMIN, txtMinute.Text);
            ConfigXml.save(ConfigXml.RTX_SERVER_TIMEBUCKET, txtTimeBucket.Text);
            ConfigXml.save(ConfigXml.RTX_INTERVAL_TIME, txtIntervalTime.Text);
            if (MessageBox.Show("保存成功!是否关闭窗口?", title, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                this.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.txtHour = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtMinute = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtTimeBucket = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtIntervalTime = new System.Windows.Forms.TextBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.AutoSize = true;
            this.label1.Text = "同步时间（时）：";
            // 
            // txtHour
            // 
            this.txtHour.Location = new System.Drawing.Point(140, 12);
            this.txtHour.Name = "txtHour";
            this.txtHour.Size = new System.Drawing.Size(100, 21);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(12, 45);
            this.label2.AutoSize = true;
            this.label2.Text = "同步时间（分）：";
            // 
            // txtMinute
            // 
            this.txtMinute.Location = new System.Drawing.Point(140, 42);
            this.txtMinute.Name = "txtMinute";
            this.txtMinute.Size = new System.Drawing.Size(100, 21);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(12, 75);
            this.label3.AutoSize = true;
            this.label3.Text = "同步间隔：";
            // 
            // txtTimeBucket
            // 
            this.txtTimeBucket.Location = new System.Drawing.Point(140, 72);
            this.txtTimeBucket.Name = "txtTimeBucket";
            this.txtTimeBucket.Size = new System.Drawing.Size(100, 21);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(12, 105);
            this.label4.AutoSize = true;
            this.label4.Text = "操作间隔（毫秒）：";
            // 
            // txtIntervalTime
            // 
            this.txtIntervalTime.Location = new System.Drawing.Point(140, 102);
            this.txtIntervalTime.Name = "txtIntervalTime";
            this.txtIntervalTime.Size = new System.Drawing.Size(100, 21);
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(165, 135);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.Text = "保存";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // TimeConfigForm
            // 
            this.ClientSize = new System.Drawing.Size(260, 170);
            this.Controls.AddRange(new Control[] { this.label1, this.txtHour, this.label2, this.txtMinute, this.label3, this.txtTimeBucket,
                this.label4, this.txtIntervalTime, this.btnSave });
            this.MaximizeBox = false;
            this.Name = "TimeConfigForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "时间配置";
            this.Load += new System.EventHandler(this.TimeConfigForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
