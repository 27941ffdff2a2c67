/*
 * Edits five configuration values, the company list and four SQL templates, and writes them back
 * through ConfigXml. Values are loaded on Load and saved together by saveConfig. After saving, the
 * form either closes when asked or opens UserSelectForm as the next step and closes itself.
 * SqlClass reads the same keys when it is constructed, so edits reach readers created after the
 * save.
 */
using System;
using System.Windows.Forms;

namespace RTXDataSyncService
{
    /// <summary>
    /// Wizard step after the database: the selected companies ("3;7;", empty for none) and the
    /// source queries that SqlClass and UserSelectForm run.
    /// </summary>
    public class DataConfigForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private TextBox txtCompany;
        private Label label2;
        private TextBox txtSubComSql;
        private Label label3;
        private TextBox txtDepartSql;
        private Label label4;
        private TextBox txtParentDepartSql;
        private Label label5;
        private TextBox txtUserSql;
        private Button btnSave;
        private Button btnNext;

        static string title = "数据同步";
        public DataConfigForm()
        {
            InitializeComponent();
        }

        private void DataConfigForm_Load(object sender, EventArgs e)
        {
            // The boxes show the stored values as they are, and no validation happens here or on
            // save.
            txtCompany.Text = ConfigXml.loadConfig(ConfigXml.SELECT_COMPANY);
            // Companies are read through Eltemex's DbAccess, so only SQL Server takes one.
            txtCompany.Enabled = ConfigXml.loadConfig(ConfigXml.DB_TYPE).Equals("sqlserver");
            txtSubComSql.Text = ConfigXml.loadConfig(ConfigXml.QUERY_DB_SUBCOM_INIT);
            txtDepartSql.Text = ConfigXml.loadConfig(ConfigXml.QUERY_DB_DEPART_INIT);
            txtParentDepartSql.Text = ConfigXml.loadConfig(ConfigXml.QUERY_DB_PARENTDEPART_INIT);
            txtUserSql.Text = ConfigXml.loadConfig(ConfigXml.QUERY_DB_USER_INIT);
        }

        private void saveConfig()
        {
            // All five keys are written every time, including the company list held in a disabled
            // box, which is then written back unchanged.
            ConfigXml.save(ConfigXml.SELECT_COMPANY, txtCompany.Text);
            ConfigXml.save(ConfigXml.QUERY_DB_SUBCOM_INIT, txtSubComSql.Text);
            ConfigXml.save(ConfigXml.QUERY_DB_DEPART_INIT, txtDepartSql.Text);
            ConfigXml.save(ConfigXml.QUERY_DB_PARENTDEPART_INIT, txtParentDepartSql.Text);
            ConfigXml.save(ConfigXml.QUERY_DB_USER_INIT, txtUserSql.Text);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            saveConfig();
            // Saving happens before the question, so answering No keeps the form open with the
            // values already written.
            if (MessageBox.Show("保存成功!是否关闭窗口?", title, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                this.Close();
            }
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            // Saving first means the next step reads the new values; the next form is shown
            // without blocking before this one closes.
            saveConfig();
            UserSelectForm userSelect = new UserSelectForm();
            userSelect.Show();
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the labels, text boxes and two buttons at fixed positions and wires the Load and
        /// Click handlers. The four SQL boxes are multiline.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.txtCompany = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtSubComSql = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtDepartSql = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtParentDepartSql = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtUserSql = new System.Windows.Forms.TextBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.AutoSize = true;
            this.label1.Text = "选择公司：";
            // 
            // txtCompany
            // 
            this.txtCompany.Location = new System.Drawing.Point(125, 12);
            this.txtCompany.Name = "txtCompany";
            this.txtCompany.Size = new System.Drawing.Size(400, 21);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(12, 45);
            this.label2.AutoSize = true;
            this.label2.Text = "公司查询：";
            // 
            // txtSubComSql
            // 
            this.txtSubComSql.Location = new System.Drawing.Point(125, 42);
            this.txtSubComSql.Multiline = true;
            this.txtSubComSql.Name = "txtSubComSql";
            this.txtSubComSql.Size = new System.Drawing.Size(400, 50);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(12, 105);
            this.label3.AutoSize = true;
            this.label3.Text = "部门查询：";
            // 
            // txtDepartSql
            // 
            this.txtDepartSql.Location = new System.Drawing.Point(125, 102);
            this.txtDepartSql.Multiline = true;
            this.txtDepartSql.Name = "txtDepartSql";
            this.txtDepartSql.Size = new System.Drawing.Size(400, 50);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(12, 165);
            this.label4.AutoSize = true;
            this.label4.Text = "上级部门查询：";
            // 
            // txtParentDepartSql
            // 
            this.txtParentDepartSql.Location = new System.Drawing.Point(125, 162);
            this.txtParentDepartSql.Multiline = true;
            this.txtParentDepartSql.Name = "txtParentDepartSql";
            this.txtParentDepartSql.Size = new System.Drawing.Size(400, 50);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(12, 225);
            this.label5.AutoSize = true;
            this.label5.Text = "用户查询：";
            // 
            // txtUserSql
            // 
            this.txtUserSql.Location = new System.Drawing.Point(125, 222);
            this.txtUserSql.Multiline = true;
            this.txtUserSql.Name = "txtUserSql";
            this.txtUserSql.Size = new System.Drawing.Size(400, 80);
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(369, 315);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.Text = "保存";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(450, 315);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 23);
            this.btnNext.Text = "下一步";
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // DataConfigForm
            // 
            this.ClientSize = new System.Drawing.Size(540, 350);
            this.Controls.AddRange(new Control[] { this.label1, this.txtCompany, this.label2, this.txtSubComSql, this.label3, this.txtDepartSql,
                this.label4, this.txtParentDepartSql, this.label5, this.txtUserSql, this.btnSave, this.btnNext });
            this.MaximizeBox = false;
            this.Name = "DataConfigForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "数据配置";
            this.Load += new System.EventHandler(this.DataConfigForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
