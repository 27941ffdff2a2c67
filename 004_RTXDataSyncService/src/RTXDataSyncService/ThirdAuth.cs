/*
 * A Windows Forms dialog that loads authentication settings from ConfigXml into its controls on
 * Load, keeps the controls consistent as the user changes them, and writes the settings back
 * through ConfigXml.save. The three authentication types (HTTP, SQL, WebService) share one address
 * box and one parameter box, but each type has its own config keys, so changing the type reloads
 * that type's stored values. Two pairs of check boxes act as exclusive choices through their
 * CheckedChanged handlers: third-party versus local auth, and plain versus MD5 passwords. Save and
 * Next both call validation() before writing the same key set; Next then opens DatabaseConfigForm
 * and closes this form, while Save asks whether to close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace RTXDataSyncService {
    /// <summary>
    /// 第三方认证
    /// </summary>
    public class ThirdAuth : Form {
        private IContainer components;
        private ComboBox comboBoxAuthType;
        private CheckBox checkBoxMd5;
        private CheckBox checkBoxPlain;
        private CheckBox checkBoxThirdAuth;
        /// <summary>
        /// Shared input: it holds the HTTP address, the SQL statement or the WebService address,
        /// depending on the selected type, and is saved under that type's key.
        /// </summary>
        private TextBox textThirdAuthAddress;
        private Label label6;
        private GroupBox groupBox1;
        private Label label2;
        private Label lbladd;
        private Button btnSave;
        private Button btnNext;
        private TextBox textDefaultPwd;
        private Label label3;
        private CheckBox checkBoxLocalAuth;
        /// <summary>
        /// Shared caption: it reads "方法类型" above comboBoxHttpMethod for HTTP and "方法名称" above
        /// txtmethod for WebService, and is hidden for SQL.
        /// </summary>
        private Label label1;
        private ComboBox comboBoxHttpMethod;
        private TextBox txtmethod;
        private TextBox txtThreads;
        private Label label5;
        private TextBox txtParam;
        private Label label4;
        private Label label7;
        private GroupBox groupBox2;
        private CheckBox checkBoxStartApp;
        private Label label8;
        /// <summary>
        /// Used as the caption of every message box this form shows.
        /// </summary>
        string title = "数据同步";
        public ThirdAuth() {
            InitializeComponent();
        }

        private void ThirdAuth_Load(object sender, EventArgs e) {
            // Any stored type other than the HTTP or SQL strings falls through to the WebService
            // branch below.
            string authType = ConfigXml.loadConfig("AUTH_TYPE");
            string startApp = ConfigXml.loadConfig("START_APP");
            // Only the exact string "1" checks the box; any other stored value unchecks it and
            // overrides the designer default of checked.
            checkBoxStartApp.Checked = startApp == "1";
            txtThreads.Text = ConfigXml.loadConfig(ConfigXml.THREADS);
            textDefaultPwd.Text = ConfigXml.loadConfig("INITPWD");
            comboBoxAuthType.Text = authType;
            // USE_THIRD_AUTH wins; USE_LOCAL_AUTH is read only when it is not "1". If neither is
            // "1", both boxes keep their designer state of unchecked.
            if (ConfigXml.loadConfig("USE_THIRD_AUTH") == "1") {
                //是第三方认证接口
                if (authType.Equals("HTTP认证")) {
                    textThirdAuthAddress.Text = ConfigXml.loadConfig("THIRD_AUTH_ADDRESS_HTTP");
                    label1.Visible = true;
                    label1.Text = "方法类型：";
                    comboBoxHttpMethod.Visible = true;
                    comboBoxHttpMethod.Text = ConfigXml.loadConfig("HTTPMETHOD");
                    txtParam.Text = ConfigXml.loadConfig("HTTP_INTERFACE_PARAM");
                } else if (authType.Equals("SQL认证")) {
                    txtParam.Enabled = false;
                    textThirdAuthAddress.Text = ConfigXml.loadConfig("THIRD_AUTH_SQL");
                } else {
                    label1.Visible = true;
                    label1.Text = "方法名称：";
                    txtmethod.Visible = true;
                    textThirdAuthAddress.Text = ConfigXml.loadConfig("THIRD_AUTH_WEBSERVICE");
                    txtmethod.Text = ConfigXml.loadConfig("WEBSERVICE_METHOD");
                    txtParam.Text = ConfigXml.loadConfig("WEB_INTERFACE_PARAM");
                }
                // Changing this from the designer's unchecked state fires
                // checkBoxTirdAuth_CheckedChanged, which enables the third-party inputs and clears
                // local auth.
                checkBoxThirdAuth.Checked = true;
                textThirdAuthAddress.Enabled = true;
                label6.Enabled = true;
                comboBoxAuthType.Enabled = true;
            } else if (ConfigXml.loadConfig("USE_LOCAL_AUTH") == "1") {
                //采用本地验证，即RTX自己的验证方式
                checkBoxThirdAuth.Checked = false;
                textThirdAuthAddress.Enabled = false;
                label6.Enabled = false;
                comboBoxAuthType.Enabled = false;
                // Fires checkBoxLocalAuth_CheckedChanged, which disables the third-party inputs.
                checkBoxLocalAuth.Checked = true;
            }
            // Any value other than "plain", including the "otherpwdtype" that the save code can
            // write, loads as MD5.
            if (ConfigXml.loadConfig("PWD_TYPE") == "plain") {
                //明文
                checkBoxPlain.Checked = true;
                checkBoxMd5.Checked = false;
            } else {
                //md5
                checkBoxPlain.Checked = false;
                checkBoxMd5.Checked = true;
            }
        }

        /// <summary>
        /// Together with checkBoxMd5_CheckedChanged this makes the pair act like radio buttons when
        /// checking, but unchecking one leaves both clear. validation() and the save code handle
        /// that state.
        /// </summary>
        private void checkBoxPlain_CheckedChanged(object sender, EventArgs e) {
            if (checkBoxPlain.Checked) {
                checkBoxMd5.Checked = false;
            }
        }

        private void checkBoxMd5_CheckedChanged(object sender, EventArgs e) {
            if (checkBoxMd5.Checked) {
                checkBoxPlain.Checked = false;
            }
        }

        /// <summary>
        /// Reloads the stored address and parameter for the chosen type, so anything typed but not
        /// saved in the shared boxes is replaced. The SQL branch leaves txtParam's text as it was
        /// and only disables it.
        /// </summary>
        private void comboBoxAuthType_SelectedIndexChanged(object sender, EventArgs e) {
            if (comboBoxAuthType.Text == "HTTP认证") {
                textThirdAuthAddress.Text = ConfigXml.loadConfig("THIRD_AUTH_ADDRESS_HTTP");
                txtParam.Text = ConfigXml.loadConfig("HTTP_INTERFACE_PARAM");
                lbladd.Text = "HTTP认证地址：";
                label1.Visible = true;
                label1.Text = "方法类型：";
                comboBoxHttpMethod.Visible = true;
                comboBoxHttpMethod.Enabled = true;
                txtmethod.Visible = false;
                txtParam.Enabled = true;
            } else if (comboBoxAuthType.Text == "SQL认证") {
                textThirdAuthAddress.Text = ConfigXml.loadConfig("THIRD_AUTH_SQL");
                lbladd.Text = "SQL认证语句：";
                label1.Visible = false;
                txtmethod.Visible = false;
                comboBoxHttpMethod.Visible = false;
                txtParam.Enabled = false;
            } else {
                textThirdAuthAddress.Text = ConfigXml.loadConfig("THIRD_AUTH_WEBSERVICE");
                txtParam.Text = ConfigXml.loadConfig("WEB_INTERFACE_PARAM");
                txtmethod.Text = ConfigXml.loadConfig("WEBSERVICE_METHOD");
                lbladd.Text = "WebService地址：";
                label1.Visible = true;
                label1.Text = "方法名称：";
                txtmethod.Visible = true;
                comboBoxHttpMethod.Visible = false;
                txtParam.Enabled = true;
            }
        }

        /// <summary>
        /// Acts only when the box becomes checked; unchecking it directly changes no Enabled
        /// states. Clearing local auth fires that box's handler, which does nothing on uncheck.
        /// </summary>
        private void checkBoxTirdAuth_CheckedChanged(object sender, EventArgs e) {
            if (checkBoxThirdAuth.Checked) {
                checkBoxLocalAuth.Checked = false;
                label6.Enabled = true;
                textThirdAuthAddress.Enabled = true;
                comboBoxAuthType.Enabled = true;
                lbladd.Enabled = true;
                checkBoxMd5.Enabled = true;
                checkBoxPlain.Enabled = true;
                txtmethod.Enabled = true;
                comboBoxHttpMethod.Enabled = true;
                label1.Enabled = true;
                txtThreads.Enabled = true;
                // SQL authentication takes no interface parameter, so the box stays disabled for
                // that type.
                if (comboBoxAuthType.Text == "SQL认证") {
                    txtParam.Enabled = false;
                } else {
                    txtParam.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Saves the same keys as btnSave_Click, then opens the database step. Keep both save
        /// sequences in step when adding a key.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e) {
            if (validation()) {
                // Any exception from the saves or from opening the next form is shown and logged;
                // saves that already ran are not undone here.
                try {
                    ConfigXml.save("AUTH_TYPE", comboBoxAuthType.Text);
                    // Only the selected type's keys are written; the other types keep their stored
                    // values, which comboBoxAuthType_SelectedIndexChanged reloads later.
                    if (checkBoxThirdAuth.Checked) {
                        if (comboBoxAuthType.Text == "HTTP认证") {
                            ConfigXml.save("THIRD_AUTH_ADDRESS_HTTP", textThirdAuthAddress.Text);
                            ConfigXml.save("HTTPMETHOD", comboBoxHttpMethod.Text);
                            ConfigXml.save("HTTP_INTERFACE_PARAM", txtParam.Text);
                        } else if (comboBoxAuthType.Text == "SQL认证") {
                            ConfigXml.save("THIRD_AUTH_SQL", textThirdAuthAddress.Text);
                        } else {
                            ConfigXml.save("THIRD_AUTH_WEBSERVICE", textThirdAuthAddress.Text);
                            ConfigXml.save("WEBSERVICE_METHOD", txtmethod.Text);
                            ConfigXml.save("WEB_INTERFACE_PARAM", txtParam.Text);
                        }
                        ConfigXml.save("USE_THIRD_AUTH", "1");
                        ConfigXml.save("USE_LOCAL_AUTH", "0");
                    } else {
                        //采用本地验证
                        ConfigXml.save("USE_THIRD_AUTH", "0");
                        ConfigXml.save("USE_LOCAL_AUTH", "1");
                    }
                    if (checkBoxPlain.Checked) {
                        //密码类型为明文
                        ConfigXml.save("PWD_TYPE", "plain");
                    } else if (checkBoxMd5.Checked) {
                        //md5
                        ConfigXml.save("PWD_TYPE", "md5");
                    } else {
                        // Reached when both password boxes are clear. validation() rejects that
                        // only under third-party auth, so with local auth and both boxes cleared
                        // this value is stored.
                        ConfigXml.save("PWD_TYPE", "otherpwdtype");
                    }
                    if (checkBoxStartApp.Checked) {
                        ConfigXml.save("START_APP", "1");
                    } else {
                        ConfigXml.save("START_APP", "0");
                    }
                    ConfigXml.save("INITPWD", textDefaultPwd.Text);
                    // The thread count is saved as typed; nothing here checks that it is a number.
                    ConfigXml.save(ConfigXml.THREADS, txtThreads.Text);
                    DatabaseConfigForm dbcf = new DatabaseConfigForm();
                    // The database form is shown before this form closes.
                    dbcf.Show();
                    this.Close();
                } catch (Exception er) {
                    MessageBox.Show("配置错误或者是RTX服务未启动", title);
                    RTXDataSyncConfig.RTXLogInfo.log("配置错误或者是RTX服务未启动，错误信息：" + er.Message);
                }
            }
        }

        /// <summary>
        /// Same write sequence as btnNext_Click but without a try/catch, so an exception from a
        /// save leaves this handler unhandled.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e) {
            if (validation()) {
                ConfigXml.save("AUTH_TYPE", comboBoxAuthType.Text);
                if (checkBoxThirdAuth.Checked) {
                    //调用第三方认证接口
                    if (comboBoxAuthType.Text == "HTTP认证") {
                        ConfigXml.save("THIRD_AUTH_ADDRESS_HTTP", textThirdAuthAddress.Text);
                        ConfigXml.save("HTTPMETHOD", comboBoxHttpMethod.Text);
                        ConfigXml.save("HTTP_INTERFACE_PARAM", txtParam.Text);
                    } else if (comboBoxAuthType.Text == "SQL认证") {
                        ConfigXml.save("THIRD_AUTH_SQL", textThirdAuthAddress.Text);
                    } else {
                        ConfigXml.save("THIRD_AUTH_WEBSERVICE", textThirdAuthAddress.Text);
                        ConfigXml.save("WEBSERVICE_METHOD", txtmethod.Text);
                        ConfigXml.save("WEB_INTERFACE_PARAM", txtParam.Text);
                    }
                    ConfigXml.save("USE_THIRD_AUTH", "1");
                    ConfigXml.save("USE_LOCAL_AUTH", "0");
                } else {
                    //采用本地验证
                    ConfigXml.save("USE_THIRD_AUTH", "0");
                    ConfigXml.save("USE_LOCAL_AUTH", "1");
                }
                if (checkBoxPlain.Checked) {
                    //密码类型为明文
                    ConfigXml.save("PWD_TYPE", "plain");
                } else if (checkBoxMd5.Checked) {
                    //md5
                    ConfigXml.save("PWD_TYPE", "md5");
                } else {
                    ConfigXml.save("PWD_TYPE", "otherpwdtype");
                }
                if (checkBoxStartApp.Checked) {
                    ConfigXml.save("START_APP", "1");
                } else {
                    ConfigXml.save("START_APP", "0");
                }
                ConfigXml.save("INITPWD", textDefaultPwd.Text);
                ConfigXml.save(ConfigXml.THREADS, txtThreads.Text);
                // Answering No keeps the form open; the settings are already saved.
                if (MessageBox.Show("保存成功!是否关闭窗口?", title, MessageBoxButtons.YesNo) == DialogResult.Yes) {
                    this.Close();
                }
            }
        }
        /// <summary>
        /// 验证输入配置的合法性
        /// </summary>
        /// <returns></returns>
        private bool validation() {
            // Checks run only in third-party mode; under local auth every input passes. The first
            // failing check shows its message, focuses the control and returns false. For example,
            // HTTP type with an address but both password boxes clear stops at the password check,
            // and the parameter is not examined.
            if (checkBoxThirdAuth.Checked) {
                if (checkBoxThirdAuth.Checked && textThirdAuthAddress.Text == "") {
                    MessageBox.Show("第三方认证地址不能为空！", title);
                    textThirdAuthAddress.Focus();
                    return false;
                } else if (!checkBoxPlain.Checked && !checkBoxMd5.Checked) {
                    MessageBox.Show("请选择密码类型！", title);
                    checkBoxPlain.Focus();
                    return false;
                } else if (comboBoxAuthType.Text == "") {
                    MessageBox.Show("请选择认证类型！", title);
                    comboBoxAuthType.Focus();
                    return false;
                } else if (comboBoxAuthType.Text != "SQL认证" && txtParam.Text == "") {
                    MessageBox.Show("请填写接口参数!", title);
                    txtParam.Focus();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Clearing third-party auth fires its handler, which does nothing on uncheck. The password
        /// boxes are disabled with their checked state unchanged, so the stored password type
        /// follows whatever they hold.
        /// </summary>
        private void checkBoxLocalAuth_CheckedChanged(object sender, EventArgs e) {
            if (checkBoxLocalAuth.Checked) {
                checkBoxThirdAuth.Checked = false;
                comboBoxAuthType.Enabled = false;
                textThirdAuthAddress.Enabled = false;
                checkBoxMd5.Enabled = false;
                checkBoxPlain.Enabled = false;
                txtmethod.Enabled = false;
                comboBoxHttpMethod.Enabled = false;
                label1.Enabled = false;
                txtThreads.Enabled = false;
                txtParam.Enabled = false;
            }
        }

        private void checkBoxStartApp_CheckedChanged(object sender, EventArgs e) {
            if (checkBoxStartApp.Checked) {
                ConfigXml.save("START_APP", "1");
            } else {
                ConfigXml.save("START_APP", "0");
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The three type item strings must match the literals compared in the
        /// handlers, and DropDownList stops other text from being typed. comboBoxHttpMethod is not
        /// a drop-down list, so free text can be saved as HTTPMETHOD. The designer values for
        /// password type, start option, thread count and initial password are defaults that Load
        /// overwrites from config.
        /// </summary>
        private void InitializeComponent() {
            this.comboBoxAuthType = new ComboBox();
            this.checkBoxMd5 = new CheckBox();
            this.checkBoxPlain = new CheckBox();
            this.checkBoxThirdAuth = new CheckBox();
            this.textThirdAuthAddress = new TextBox();
            this.label6 = new Label();
            this.groupBox1 = new GroupBox();
            this.label7 = new Label();
            this.txtParam = new TextBox();
            this.label4 = new Label();
            this.txtThreads = new TextBox();
            this.label5 = new Label();
            this.txtmethod = new TextBox();
            this.label1 = new Label();
            this.comboBoxHttpMethod = new ComboBox();
            this.textDefaultPwd = new TextBox();
            this.label3 = new Label();
            this.label2 = new Label();
            this.lbladd = new Label();
            this.btnSave = new Button();
            this.btnNext = new Button();
            this.checkBoxLocalAuth = new CheckBox();
            this.groupBox2 = new GroupBox();
            this.label8 = new Label();
            this.checkBoxStartApp = new CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxAuthType
            // 
            this.comboBoxAuthType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxAuthType.FormattingEnabled = true;
            this.comboBoxAuthType.Items.AddRange(new object[] {
            "HTTP认证",
            "SQL认证",
            "WEBSERVICE认证"});
            this.comboBoxAuthType.Location = new Point(114, 23);
            this.comboBoxAuthType.Name = "comboBoxAuthType";
            this.comboBoxAuthType.Size = new Size(117, 20);
            this.comboBoxAuthType.TabIndex = 1;
            this.comboBoxAuthType.SelectedIndexChanged += new EventHandler(this.comboBoxAuthType_SelectedIndexChanged);
            // 
            // checkBoxMd5
            // 
            this.checkBoxMd5.AutoSize = true;
            this.checkBoxMd5.Location = new Point(114, 233);
            this.checkBoxMd5.Name = "checkBoxMd5";
            this.checkBoxMd5.Size = new Size(66, 16);
            this.checkBoxMd5.TabIndex = 6;
            this.checkBoxMd5.Text = "MD5加密";
            this.checkBoxMd5.UseVisualStyleBackColor = true;
            this.checkBoxMd5.CheckedChanged += new EventHandler(this.checkBoxMd5_CheckedChanged);
            // 
            // checkBoxPlain
            // 
            this.checkBoxPlain.AutoSize = true;
            this.checkBoxPlain.Checked = true;
            this.checkBoxPlain.CheckState = CheckState.Checked;
            this.checkBoxPlain.Location = new Point(186, 233);
            this.checkBoxPlain.Name = "checkBoxPlain";
            this.checkBoxPlain.Size = new Size(72, 16);
            this.checkBoxPlain.TabIndex = 5;
            this.checkBoxPlain.Text = "明文密码";
            this.checkBoxPlain.UseVisualStyleBackColor = true;
            this.checkBoxPlain.CheckedChanged += new EventHandler(this.checkBoxPlain_CheckedChanged);
            // 
            // checkBoxThirdAuth
            // 
            this.checkBoxThirdAuth.AutoSize = true;
            this.checkBoxThirdAuth.Location = new Point(94, 17);
            this.checkBoxThirdAuth.Name = "checkBoxThirdAuth";
            this.checkBoxThirdAuth.Size = new Size(84, 16);
            this.checkBoxThirdAuth.TabIndex = 2;
            this.checkBoxThirdAuth.Text = "第三方认证";
            this.checkBoxThirdAuth.UseVisualStyleBackColor = true;
            this.checkBoxThirdAuth.CheckedChanged += new EventHandler(this.checkBoxTirdAuth_CheckedChanged);
            // 
            // textThirdAuthAddress
            // 
            this.textThirdAuthAddress.Location = new Point(114, 58);
            this.textThirdAuthAddress.Multiline = true;
            this.textThirdAuthAddress.Name = "textThirdAuthAddress";
            this.textThirdAuthAddress.Size = new Size(309, 48);
            this.textThirdAuthAddress.TabIndex = 3;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(29, 26);
            this.label6.Name = "label6";
            this.label6.Size = new Size(65, 12);
            this.label6.TabIndex = 18;
            this.label6.Text = "认证方式：";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.txtParam);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.txtThreads);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.txtmethod);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.comboBoxHttpMethod);
            this.groupBox1.Controls.Add(this.textDefaultPwd);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.lbladd);
            this.groupBox1.Controls.Add(this.comboBoxAuthType);
            this.groupBox1.Controls.Add(this.checkBoxMd5);
            this.groupBox1.Controls.Add(this.checkBoxPlain);
            this.groupBox1.Controls.Add(this.textThirdAuthAddress);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Location = new Point(3, 65);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(439, 296);
            this.groupBox1.TabIndex = 24;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "认证配置";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.ForeColor = Color.Red;
            this.label7.Location = new Point(114, 172);
            this.label7.Name = "label7";
            this.label7.Size = new Size(221, 12);
            this.label7.TabIndex = 34;
            this.label7.Text = "注：请勿随意改动@username和@password";
            // 
            // txtParam
            // 
            this.txtParam.Location = new Point(114, 124);
            this.txtParam.Multiline = true;
            this.txtParam.Name = "txtParam";
            this.txtParam.Size = new Size(309, 41);
            this.txtParam.TabIndex = 33;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(29, 142);
            this.label4.Name = "label4";
            this.label4.Size = new Size(65, 12);
            this.label4.TabIndex = 32;
            this.label4.Text = "接口参数：";
            // 
            // txtThreads
            // 
            this.txtThreads.Location = new Point(114, 199);
            this.txtThreads.Name = "txtThreads";
            this.txtThreads.Size = new Size(85, 21);
            this.txtThreads.TabIndex = 31;
            this.txtThreads.Text = "10";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(17, 202);
            this.label5.Name = "label5";
            this.label5.Size = new Size(77, 12);
            this.label5.TabIndex = 30;
            this.label5.Text = "认证线程数：";
            // 
            // txtmethod
            // 
            this.txtmethod.Location = new Point(247, 21);
            this.txtmethod.Name = "txtmethod";
            this.txtmethod.Size = new Size(101, 21);
            this.txtmethod.TabIndex = 29;
            this.txtmethod.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(29, 26);
            this.label1.Name = "label1";
            this.label1.Size = new Size(65, 12);
            this.label1.TabIndex = 28;
            this.label1.Text = "方法类型：";
            this.label1.Visible = false;
            // 
            // comboBoxHttpMethod
            // 
            this.comboBoxHttpMethod.FormattingEnabled = true;
            this.comboBoxHttpMethod.Items.AddRange(new object[] {
            "POST",
            "GET"});
            this.comboBoxHttpMethod.Location = new Point(250, 21);
            this.comboBoxHttpMethod.Name = "comboBoxHttpMethod";
            this.comboBoxHttpMethod.Size = new Size(55, 20);
            this.comboBoxHttpMethod.TabIndex = 27;
            this.comboBoxHttpMethod.Text = "POST";
            this.comboBoxHttpMethod.Visible = false;
            // 
            // textDefaultPwd
            // 
            this.textDefaultPwd.Location = new Point(114, 265);
            this.textDefaultPwd.Name = "textDefaultPwd";
            this.textDefaultPwd.Size = new Size(120, 21);
            this.textDefaultPwd.TabIndex = 4;
            this.textDefaultPwd.Text = "888888";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(29, 234);
            this.label3.Name = "label3";
            this.label3.Size = new Size(65, 12);
            this.label3.TabIndex = 26;
            this.label3.Text = "加密方式：";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(29, 268);
            this.label2.Name = "label2";
            this.label2.Size = new Size(65, 12);
            this.label2.TabIndex = 25;
            this.label2.Text = "初始密码：";
            // 
            // lbladd
            // 
            this.lbladd.AutoSize = true;
            this.lbladd.Location = new Point(5, 77);
            this.lbladd.Name = "lbladd";
            this.lbladd.Size = new Size(89, 12);
            this.lbladd.TabIndex = 24;
            this.lbladd.Text = "    认证地址：";
            // 
            // btnSave
            // 
            this.btnSave.Location = new Point(381, 385);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(75, 23);
            this.btnSave.TabIndex = 8;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // btnNext
            // 
            this.btnNext.Location = new Point(284, 385);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new Size(75, 23);
            this.btnNext.TabIndex = 7;
            this.btnNext.Text = "下一步";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
            // 
            // checkBoxLocalAuth
            // 
            this.checkBoxLocalAuth.AutoSize = true;
            this.checkBoxLocalAuth.Location = new Point(229, 17);
            this.checkBoxLocalAuth.Name = "checkBoxLocalAuth";
            this.checkBoxLocalAuth.Size = new Size(72, 16);
            this.checkBoxLocalAuth.TabIndex = 26;
            this.checkBoxLocalAuth.Text = "本地认证";
            this.checkBoxLocalAuth.UseVisualStyleBackColor = true;
            this.checkBoxLocalAuth.CheckedChanged += new EventHandler(this.checkBoxLocalAuth_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.groupBox1);
            this.groupBox2.Controls.Add(this.checkBoxStartApp);
            this.groupBox2.Controls.Add(this.checkBoxLocalAuth);
            this.groupBox2.Controls.Add(this.checkBoxThirdAuth);
            this.groupBox2.Location = new Point(9, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(447, 367);
            this.groupBox2.TabIndex = 27;
            this.groupBox2.TabStop = false;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new Point(92, 42);
            this.label8.Name = "label8";
            this.label8.Size = new Size(203, 12);
            this.label8.TabIndex = 27;
            this.label8.Text = "注意:该配置影响用户同步的认证方式";
            // 
            // checkBoxStartApp
            // 
            this.checkBoxStartApp.AutoSize = true;
            this.checkBoxStartApp.Checked = true;
            this.checkBoxStartApp.CheckState = CheckState.Checked;
            this.checkBoxStartApp.Location = new Point(0, 0);
            this.checkBoxStartApp.Name = "checkBoxStartApp";
            this.checkBoxStartApp.Size = new Size(72, 16);
            this.checkBoxStartApp.TabIndex = 0;
            this.checkBoxStartApp.Text = "启动认证";
            this.checkBoxStartApp.UseVisualStyleBackColor = true;
            this.checkBoxStartApp.CheckedChanged += new EventHandler(this.checkBoxStartApp_CheckedChanged);
            // 
            // ThirdAuth
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(463, 418);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnNext);
            this.MaximizeBox = false;
            this.Name = "ThirdAuth";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "认证方式";
            this.Load += new EventHandler(this.ThirdAuth_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
