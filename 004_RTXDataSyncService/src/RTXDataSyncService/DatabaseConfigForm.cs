/*
 * Lets the user pick SQL Server or MySQL, enter a connection string and store both through
 * ConfigXml. The constructor and Load both read the stored DB type, and Load also restores the
 * matching connection string. Save and Next both call validation(), which writes the settings as a
 * side effect. Next then checks the link through DBControl or DBMySqlControl and, on success,
 * opens DataConfigForm and closes this form. Test only checks the link and reports the result,
 * saving nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RTXDataSyncConfig;
using RTXDataSyncConfig.db;

namespace RTXDataSyncService
{
    public class DatabaseConfigForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private GroupBox groupBox1;
        private TextBox txtDbconn;
        private Label label4;
        private RadioButton rdoMySql;
        private RadioButton rdoSqlserver;
        private Label label3;
        private Button btnTest;
        private Button btnSave;
        private Button btnNext;

        /// <summary>
        /// Caption for the message boxes raised by validation and by Save.
        /// </summary>
        static string title = "数据同步";
        public DatabaseConfigForm()
        {
            InitializeComponent();
            // Compared case-insensitively here, while Load uses a case-sensitive Equals. rdoMySql
            // is already checked by InitializeComponent, so choosing MySQL raises no change event.
            // Checking rdoSqlserver fires rdoSqlserver_CheckedChanged, which loads its stored
            // connection string.
            string dbtype = ConfigXml.loadConfig(ConfigXml.DB_TYPE);
            if (dbtype.ToLower() == "mysql")
            {
                rdoMySql.Checked = true;
            }
            else if (dbtype.ToLower() == "sqlserver")
            {
                rdoSqlserver.Checked = true;
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // The success message relies on validation having already saved the type and
            // connection string. No link test runs on this path.
            if (validation())
            {
                if (MessageBox.Show("保存成功!是否关闭窗口?", title, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    this.Close();
                }
            }
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            if (validation())
            {
                // The link test uses the implementation for the selected radio button. Anything
                // other than SQL Server falls to MySQL.
                DBInterface db;
                if (rdoSqlserver.Checked)
                {
                    db = new DBControl();
                }
                else
                {
                    db = new DBMySqlControl();
                }
                // checkLink throws on a failed link; that counts as a failed link here.
                bool linked;
                try
                {
                    linked = db.checkLink(txtDbconn.Text);
                }
                catch (Exception)
                {
                    linked = false;
                }
                // On failure the form stays open, but validation has already stored the entered
                // settings.
                if (!linked)
                {
                    if (rdoSqlserver.Checked)
                    {
                        MessageBox.Show("SqlServer数据库连接失败！", "数据同步");
                    }
                    else
                    {
                        MessageBox.Show("MySql数据库连接失败！", "数据同步");
                    }
                    return;
                }
                // The next wizard step is shown before this form closes.
                DataConfigForm dataconfig = new DataConfigForm();
                dataconfig.Show();
                this.Close();
            }
        }

        /// <summary>
        /// 提交检查
        /// </summary>
        private bool validation()
        {
            // Fails if no type is selected or if the text is exactly empty; whitespace-only text
            // passes. On success it persists the values, so callers get saving and checking in one
            // call.
            if (!rdoSqlserver.Checked && !rdoMySql.Checked)
            {
                MessageBox.Show("请选择数据库类型！", title);
                rdoSqlserver.Focus();
                return false;
            }
            if (txtDbconn.Text == "")
            {
                MessageBox.Show("数据库连接不能为空！", title);
                txtDbconn.Focus();
                return false;
            }
            // Only the connection key for the chosen type is overwritten. The other type's stored
            // string is kept for when the user switches back.
            if (rdoSqlserver.Checked)
            {
                ConfigXml.save(ConfigXml.DB_TYPE, "sqlserver");
                ConfigXml.save(ConfigXml.DB_URL_CONN_SQLSERVER, txtDbconn.Text);
            }
            else
            {
                ConfigXml.save(ConfigXml.DB_TYPE, "mysql");
                ConfigXml.save(ConfigXml.DB_URL_CONN_MYSQL, txtDbconn.Text);
            }
            return true;
        }

        /// <summary>
        /// Runs without validation and saves nothing. A false result from checkLink shows no
        /// message; only a thrown exception is reported, with its text.
        /// </summary>
        private void btnTest_Click(object sender, EventArgs e)
        {
            try
            {
                DBInterface db;
                if (rdoSqlserver.Checked)
                {
                    db = new DBControl();
                }
                else
                {
                    db = new DBMySqlControl();
                }
                bool linked = db.checkLink(txtDbconn.Text);
                if (linked)
                {
                    if (rdoSqlserver.Checked)
                    {
                        MessageBox.Show("SqlServer数据库连接成功！", "数据同步");
                    }
                    else
                    {
                        MessageBox.Show("MySql数据库连接成功！", "数据同步");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("连接出错；错误信息：" + ex.Message, "数据同步");
            }
        }

        /// <summary>
        /// Runs after the constructor, so the radio state is usually already set and reassigning
        /// Checked raises no event. The text is therefore filled explicitly here. Stored types
        /// other than the exact lowercase values leave the form unchanged.
        /// </summary>
        private void DatabaseConfigForm_Load(object sender, EventArgs e)
        {
            string dbtype = ConfigXml.loadConfig(ConfigXml.DB_TYPE);
            if (dbtype.Equals("sqlserver"))
            {
                txtDbconn.Text = ConfigXml.loadConfig(ConfigXml.DB_URL_CONN_SQLSERVER);
                rdoSqlserver.Checked = true;
            }
            else if (dbtype.Equals("mysql"))
            {
                txtDbconn.Text = ConfigXml.loadConfig(ConfigXml.DB_URL_CONN_MYSQL);
                rdoMySql.Checked = true;
            }
        }

        /// <summary>
        /// CheckedChanged fires on both check and uncheck, hence the guard. Selecting MySQL also
        /// clears SELECT_COMPANY, the list of sub-company ids UserSelectForm reads, which resets
        /// the company selection.
        /// </summary>
        private void rdoMySql_CheckedChanged(object sender, EventArgs e)
        {
            if (rdoMySql.Checked)
            {
                txtDbconn.Text = ConfigXml.loadConfig(ConfigXml.DB_URL_CONN_MYSQL);
                ConfigXml.save(ConfigXml.SELECT_COMPANY, "");
            }
        }

        /// <summary>
        /// Only reloads the stored SQL Server string. Unlike the MySQL handler, it leaves
        /// SELECT_COMPANY untouched.
        /// </summary>
        private void rdoSqlserver_CheckedChanged(object sender, EventArgs e)
        {
            if (rdoSqlserver.Checked)
            {
                txtDbconn.Text = ConfigXml.loadConfig(ConfigXml.DB_URL_CONN_SQLSERVER);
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

        /// <summary>
        /// rdoMySql is made the default before its CheckedChanged handler is attached, so this
        /// default does not trigger the handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtDbconn = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.rdoMySql = new System.Windows.Forms.RadioButton();
            this.rdoSqlserver = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.btnTest = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtDbconn);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.rdoMySql);
            this.groupBox1.Controls.Add(this.rdoSqlserver);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(404, 147);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "数据库配置";
            // 
            // txtDbconn
            // 
            this.txtDbconn.Location = new System.Drawing.Point(80, 57);
            this.txtDbconn.Multiline = true;
            this.txtDbconn.Name = "txtDbconn";
            this.txtDbconn.Size = new System.Drawing.Size(305, 76);
            this.txtDbconn.TabIndex = 14;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(7, 86);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(77, 12);
            this.label4.TabIndex = 13;
            this.label4.Text = "数据库连接：";
            // 
            // rdoMySql
            // 
            this.rdoMySql.AutoSize = true;
            this.rdoMySql.Checked = true;
            this.rdoMySql.Location = new System.Drawing.Point(209, 26);
            this.rdoMySql.Name = "rdoMySql";
            this.rdoMySql.Size = new System.Drawing.Size(53, 16);
            this.rdoMySql.TabIndex = 12;
            this.rdoMySql.TabStop = true;
            this.rdoMySql.Text = "mySql";
            this.rdoMySql.UseVisualStyleBackColor = true;
            this.rdoMySql.CheckedChanged += new System.EventHandler(this.rdoMySql_CheckedChanged);
            // 
            // rdoSqlserver
            // 
            this.rdoSqlserver.AutoSize = true;
            this.rdoSqlserver.Location = new System.Drawing.Point(102, 26);
            this.rdoSqlserver.Name = "rdoSqlserver";
            this.rdoSqlserver.Size = new System.Drawing.Size(77, 16);
            this.rdoSqlserver.TabIndex = 11;
            this.rdoSqlserver.Text = "sqlServer";
            this.rdoSqlserver.UseVisualStyleBackColor = true;
            this.rdoSqlserver.CheckedChanged += new System.EventHandler(this.rdoSqlserver_CheckedChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 30);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(77, 12);
            this.label3.TabIndex = 10;
            this.label3.Text = "数据库类型：";
            // 
            // btnTest
            // 
            this.btnTest.Location = new System.Drawing.Point(339, 165);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(72, 23);
            this.btnTest.TabIndex = 15;
            this.btnTest.Text = "测试";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(258, 165);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 16;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(177, 165);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 23);
            this.btnNext.TabIndex = 17;
            this.btnNext.Text = "下一步";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // DatabaseConfigForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(423, 195);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.Name = "DatabaseConfigForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "数据库配置";
            this.Load += new System.EventHandler(this.DatabaseConfigForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
