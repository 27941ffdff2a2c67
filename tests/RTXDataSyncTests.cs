/*
 * Drives the RTX data-sync tool's WinForms screens and data classes against a test source. Source
 * holds the source database and a saved RTX server state. Ui runs forms on a UI thread, invokes
 * their click handlers by name, records message boxes and answers them with Ui.Answer. Each test
 * starts from Source.Reset, seeds RTX or config values, runs a form action, then compares the RTX
 * state, the config or the database. Sync jobs finish in the background, so tests wait on the log
 * box or the message count before asserting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using RTXDataSyncConfig;
using RTXDataSyncService;
using Xunit;

namespace Backend.Tests
{
    public class RTXDataSyncTests
    {
        public RTXDataSyncTests()
        {
            // xUnit builds a new instance for every test, so each one starts from the reset source
            // and RTX state.
            Source.Reset();
        }

        /// <summary>RTX as an earlier sync may have left it: u1 with old details, a removed department with its user.</summary>
        static void EarlierRtx()
        {
            // One department also exists in the source and one does not. Account u1 carries
            // details the sync must partly overwrite, and old must be deleted together with its
            // department.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<RTXServer><Department Name=\"总部\"><User Name=\"u1\"/></Department><Department Name=\"旧部门\"><User Name=\"old\"/></Department>"
                + "<Account Name=\"u1\" AuthType=\"1\" EMail=\"old@a.cn\" QQ=\"10001\"/><Account Name=\"old\" AuthType=\"1\"/></RTXServer>");
            Source.SaveRtx(doc);
        }

        static void Sync(SyncForm form)
        {
            form.Show();
            Ui.Call(form, "btnSync_Click");
            // The sync runs in the background, and the log box gains the completion text only when
            // it is done.
            Ui.WaitFor(() => Ui.Get<RichTextBox>(form, "richTextBox1").Text.Contains("当前同步已经完成"));
        }

        [Fact]
        public void SyncFormMakesRtxMatchTheSourceLeavingTickedUsersOut()
        {
            EarlierRtx();
            // Ticks one source user out of the sync. INITPWD becomes the password of newly added
            // accounts, and PHONE is set to 0 before the run.
            ForbiddenUserClass.saveConfig("王五");
            ConfigXml.save("INITPWD", "123456");
            ConfigXml.save("PHONE", "0");
            Ui.Run(() =>
            {
                SyncForm form = new SyncForm();
                Sync(form);
                // The first box is the confirmation prompt shown before anything changes.
                Assert.Equal("您确定要同步数据？", Ui.Messages[0]);
                // The counts compare the earlier RTX state with the source: the sales department
                // is added and the old one removed, u2 is added, u1 updated and old deleted.
                Assert.Contains("同步完成,新增部门1,删除部门1,新增1个用户,更新1个用户，删除1个用户", Ui.Get<RichTextBox>(form, "richTextBox1").Text);
            });
            // The format is department path, a colon, comma-separated users and a semicolon, with
            // nested departments joined by a backslash. u3 appears when the main form syncs
            // without exclusions, so its absence here comes from the tick.
            Assert.Equal("总部:u1;总部\\销售:u2;", Source.Organisation());
            Assert.Null(Source.Account("old", "Name"));
            Assert.Null(Source.Account("u3", "Name"));
            // E-mail is taken from the source, while QQ keeps the earlier RTX value.
            Assert.Equal("u1@a.cn", Source.Account("u1", "EMail"));
            Assert.Equal("10001", Source.Account("u1", "QQ"));
            Assert.Equal("上海", Source.Account("u2", "Address"));
            // The new account receives the INITPWD value saved above.
            Assert.Equal("123456", Source.Account("u2", "Password"));
        }

        [Fact]
        public void WithoutServerAddressSyncFormMessagesAndDeleteReportNoServerAndChangeNothing()
        {
            EarlierRtx();
            // Snapshot of the RTX state, compared at the end to show that nothing was written.
            string before = Source.Rtx().OuterXml;
            // With an empty server address, every job stops before touching RTX.
            ConfigXml.save(ConfigXml.RTX_SERVER_IP, "");
            Ui.Run(() =>
            {
                SyncForm form = new SyncForm();
                Sync(form);
                Assert.Contains("未安装RTX服务器.", Ui.Get<RichTextBox>(form, "richTextBox1").Text);
                Assert.Contains("检测到您未启动RTX服务或未安装RTXServerSDK", Ui.Messages);

                MainForm main = new MainForm();
                main.Show();
                // Tabs 2 and 3 report the same missing-service box before the completion box.
                RunTab(main, 2, "检测到您未启动RTX服务或未安装RTXServerSDK");
                RunTab(main, 3, "检测到您未启动RTX服务或未安装RTXServerSDK");
            });
            Assert.Equal(before, Source.Rtx().OuterXml);
        }

        /// <summary>Runs a tab's job; the boxes it shows are the reports, then "执行完成".</summary>
        static void RunTab(MainForm form, int tab, params string[] reports)
        {
            Ui.Get<TabControl>(form, "tabControl1").SelectedIndex = tab;
            // Counts the boxes already shown, so only this job's boxes are compared.
            int seen = Ui.Messages.Count;
            Ui.Call(form, "btnSyncData_Click");
            // Waits for the expected reports plus the final completion box.
            Ui.WaitFor(() => Ui.Messages.Count > seen + reports.Length);
            Assert.Equal(new List<string>(reports) { "执行完成" }, Ui.Messages.GetRange(seen, reports.Length + 1));
            Assert.Equal("完成", Ui.Get<Label>(form, "lblFinish").Text);
        }

        [Fact]
        public void MainFormTabsSyncOrganisationCardsPhotosMessagesAndDeleteAll()
        {
            Directory.CreateDirectory(Source.Base + "photo");
            // Three bytes as u1's photo; the card sync stores them Base64-encoded, which gives
            // AQID.
            File.WriteAllBytes(Source.Base + "photo/u1.jpg", new byte[] { 1, 2, 3 });
            Ui.Run(() =>
            {
                MainForm form = new MainForm();
                form.Show();
                // Tab 0 syncs the organisation with nobody ticked out, so u3 is included.
                RunTab(form, 0);
                Assert.Equal("总部:u1;总部\\销售:u2,u3;", Source.Organisation());

                // Changing source fields and setting QQ directly on the RTX card shows which
                // fields tab 1 overwrites and which it keeps.
                Source.Sql("UPDATE user SET email = 'new@a.cn', add_home = '天津' WHERE user_accounts = 'u1'");
                XmlDocument card = Source.Rtx();
                ((XmlElement)card.SelectSingleNode("//Account[@Name='u1']")).SetAttribute("QQ", "10001");
                Source.SaveRtx(card);
                RunTab(form, 1);
                // QQ keeps the RTX value, while mobile, position, e-mail and address come from the
                // source.
                Assert.Equal("10001", Source.Account("u1", "QQ"));
                Assert.Equal("139", Source.Account("u1", "Mobile"));
                Assert.Equal("经理", Source.Account("u1", "Position"));
                Assert.Equal("new@a.cn", Source.Account("u1", "EMail"));
                Assert.Equal("天津", Source.Account("u1", "Address"));
                Assert.Equal("AQID", Source.Account("u1", "Photo"));
                // Without a photo file, the field is empty.
                Assert.Equal("", Source.Account("u2", "Photo"));

                XmlDocument rtx = Source.Rtx();
                XmlElement message = rtx.CreateElement("Message");
                // Builds one stored message for tab 2 to copy into the message table.
                foreach (string[] pair in new[] { new[] { "Id", "1" }, new[] { "Title", "周会" }, new[] { "Type", "0" }, new[] { "Sender", "u1" },
                    new[] { "Receivers", "u2" }, new[] { "Content", "下午开会" }, new[] { "Time", "2026-12-14 10:00:00" } })
                    message.SetAttribute(pair[0], pair[1]);
                rtx.DocumentElement.AppendChild(message);
                Source.SaveRtx(rtx);
                RunTab(form, 2);
                // Running the message job twice must not duplicate the row.
                RunTab(form, 2);
                // The message table is named after the current year.
                string table = "IM_LOG_" + DateTime.Now.Year;
                Assert.Equal(1L, Source.Value("SELECT COUNT(*) FROM " + table));
                Assert.Equal("下午开会", Source.Value("SELECT CONTENT FROM " + table + " WHERE SENDER = 'u1' AND TITLE = '周会'"));

                // Tab 3 removes every department and account from RTX.
                RunTab(form, 3);
                Assert.Equal("", Source.Organisation());
                Assert.Null(Source.Rtx().SelectSingleNode("//Account"));
            });
        }

        [Fact]
        public void MainFormOpensTheSettingsWizardAndTheSyncWindow()
        {
            Ui.Run(() =>
            {
                MainForm form = new MainForm();
                form.Show();
                Ui.Call(form, "btnConfig_Click");
                Ui.Call(form, "btnSyncForm_Click");
                // Ui.Open finds an open form of the given type, or returns null.
                Assert.NotNull(Ui.Open<ThirdAuth>());
                Assert.NotNull(Ui.Open<SyncForm>());
            });
        }

        [Fact]
        public void ThirdAuthLoadsAndSavesEachAuthTypeAndRefusesAnEmptyAddress()
        {
            // Seeds the values the wizard should show. Answering No keeps the form open after each
            // save prompt.
            ConfigXml.save("THIRD_AUTH_SQL", "select password from user where user_accounts = @username");
            ConfigXml.save("START_APP", "0");
            ConfigXml.save(ConfigXml.THREADS, "5");
            ConfigXml.save("INITPWD", "abc");
            Ui.Answer = DialogResult.No;
            Ui.Run(() =>
            {
                ThirdAuth form = new ThirdAuth();
                form.Show();
                ComboBox type = Ui.Get<ComboBox>(form, "comboBoxAuthType");
                TextBox address = Ui.Get<TextBox>(form, "textThirdAuthAddress");
                Assert.Equal("WEBSERVICE认证", type.Text);
                // The default type loads its address from THIRD_AUTH_WEBSERVICE.
                Assert.Equal(ConfigXml.loadConfig("THIRD_AUTH_WEBSERVICE"), address.Text);
                Assert.Equal("UserLogin", Ui.Get<TextBox>(form, "txtmethod").Text);
                Assert.False(Ui.Get<CheckBox>(form, "checkBoxStartApp").Checked);
                Assert.Equal("5", Ui.Get<TextBox>(form, "txtThreads").Text);
                Assert.Equal("abc", Ui.Get<TextBox>(form, "textDefaultPwd").Text);

                // Changing the type reloads the address box from that type's own setting.
                type.SelectedItem = "HTTP认证";
                Assert.Equal(ConfigXml.loadConfig("THIRD_AUTH_ADDRESS_HTTP"), address.Text);
                address.Text = "http://127.0.0.1/login";
                Ui.Get<ComboBox>(form, "comboBoxHttpMethod").Text = "POST";
                Ui.Call(form, "btnSave_Click");
                Assert.Equal("http://127.0.0.1/login", ConfigXml.loadConfig("THIRD_AUTH_ADDRESS_HTTP"));
                Assert.Equal("POST", ConfigXml.loadConfig("HTTPMETHOD"));
                Assert.Equal("HTTP认证", ConfigXml.loadConfig("AUTH_TYPE"));
                // Saving also writes the other fields back unchanged.
                Assert.Equal(new[] { "0", "5", "abc" }, new[] { ConfigXml.loadConfig("START_APP"), ConfigXml.loadConfig(ConfigXml.THREADS), ConfigXml.loadConfig("INITPWD") });

                type.SelectedItem = "WEBSERVICE认证";
                Ui.Get<TextBox>(form, "txtmethod").Text = "Login";
                Ui.Call(form, "btnSave_Click");
                Assert.Equal("Login", ConfigXml.loadConfig("WEBSERVICE_METHOD"));

                // The SQL type loads THIRD_AUTH_SQL into the address box.
                type.SelectedItem = "SQL认证";
                Assert.Equal("select password from user where user_accounts = @username", address.Text);
                address.Text = "";
                Ui.Call(form, "btnSave_Click");
                // Saving with an empty address is refused, so the last saved type stays.
                Assert.Equal("WEBSERVICE认证", ConfigXml.loadConfig("AUTH_TYPE"));
                address.Text = "select pwd from users where name = @username";
                // Next saves without a prompt and opens the database step, which is why only three
                // boxes were shown in all.
                Ui.Call(form, "btnNext_Click");
                Assert.Equal("select pwd from users where name = @username", ConfigXml.loadConfig("THIRD_AUTH_SQL"));
                Assert.Equal(new[] { "保存成功!是否关闭窗口?", "保存成功!是否关闭窗口?", "第三方认证地址不能为空！" }, Ui.Messages.ToArray());
                Assert.NotNull(Ui.Open<DatabaseConfigForm>());

                // A new instance reads the saved type and address back.
                ThirdAuth again = new ThirdAuth();
                again.Show();
                Assert.Equal("SQL认证", Ui.Get<ComboBox>(again, "comboBoxAuthType").Text);
                Assert.Equal("select pwd from users where name = @username", Ui.Get<TextBox>(again, "textThirdAuthAddress").Text);
            });
        }

        [Fact]
        public void DatabaseConfigFormTestsSavesAndRefusesAnEmptyConnection()
        {
            Ui.Answer = DialogResult.No;
            Ui.Run(() =>
            {
                DatabaseConfigForm form = new DatabaseConfigForm();
                form.Show();
                TextBox conn = Ui.Get<TextBox>(form, "txtDbconn");
                // The box is filled from the saved connection string.
                Assert.Equal(Source.Connection, conn.Text);
                Ui.Call(form, "btnTest_Click");
                conn.Text = Source.Connection.Replace("Password=rtx", "Password=wrong");
                Ui.Call(form, "btnTest_Click");
                conn.Text = "";
                // An empty connection is refused, and the stored value is kept.
                Ui.Call(form, "btnSave_Click");
                Assert.Equal(Source.Connection, ConfigXml.loadConfig(ConfigXml.DB_URL_CONN_MYSQL));
                conn.Text = Source.Connection + ";Pooling=false";
                Ui.Call(form, "btnSave_Click");
                Assert.Equal(Source.Connection + ";Pooling=false", ConfigXml.loadConfig(ConfigXml.DB_URL_CONN_MYSQL));
                // Saving also records the database type.
                Assert.Equal("mysql", ConfigXml.loadConfig(ConfigXml.DB_TYPE));

                Assert.Equal("MySql数据库连接成功！", Ui.Messages[0]);
                Assert.StartsWith("连接出错；错误信息：", Ui.Messages[1]);
                Assert.Equal(new[] { "数据库连接不能为空！", "保存成功!是否关闭窗口?" }, Ui.Messages.GetRange(2, 2));
                conn.Text = Source.Connection.Replace("Password=rtx", "Password=wrong");
                // Next tests the connection first; on failure it shows a box and opens nothing.
                Ui.Call(form, "btnNext_Click");
                Assert.Equal("MySql数据库连接失败！", Ui.Messages[4]);
                Assert.Null(Ui.Open<DataConfigForm>());
                conn.Text = Source.Connection;
                Ui.Call(form, "btnNext_Click");
                Assert.NotNull(Ui.Open<DataConfigForm>());
            });
        }

        [Fact]
        public void DataAndTimeSettingsLoadAndSave()
        {
            // Yes answers the save prompt, so the data form closes after saving.
            Ui.Answer = DialogResult.Yes;
            Ui.Run(() =>
            {
                DataConfigForm data = new DataConfigForm();
                data.Show();
                Assert.Equal(ConfigXml.loadConfig(ConfigXml.QUERY_DB_USER_INIT), Ui.Get<TextBox>(data, "txtUserSql").Text);
                Ui.Get<TextBox>(data, "txtCompany").Text = "2;";
                Ui.Get<TextBox>(data, "txtDepartSql").Text = "select 1";
                Ui.Call(data, "btnSave_Click");
                Assert.Equal("2;", ConfigXml.loadConfig(ConfigXml.SELECT_COMPANY));
                Assert.Equal("select 1", ConfigXml.loadConfig(ConfigXml.QUERY_DB_DEPART_INIT));
                Ui.WaitFor(() => Ui.Open<DataConfigForm>() == null);

                TimeConfigForm time = new TimeConfigForm();
                time.Show();
                // Defaults shown before any time has been saved.
                Assert.Equal("00", Ui.Get<TextBox>(time, "txtHour").Text);
                Assert.Equal("0", Ui.Get<TextBox>(time, "txtIntervalTime").Text);
                Ui.Get<TextBox>(time, "txtHour").Text = "23";
                Ui.Get<TextBox>(time, "txtTimeBucket").Text = "60";
                Ui.Call(time, "btnSave_Click");
                Assert.Equal("23", ConfigXml.loadConfig(ConfigXml.RTX_SERVER_TIMEH));
                Assert.Equal("60", ConfigXml.loadConfig(ConfigXml.RTX_SERVER_TIMEBUCKET));
            });
        }

        [Fact]
        public void UserSelectFormSavesTickedUsersAndDropsUnticked()
        {
            // An earlier excluded user, which saving the tree must discard.
            ForbiddenUserClass.saveConfig("赵六");
            Ui.Answer = DialogResult.No;
            Ui.Run(() =>
            {
                UserSelectForm form = new UserSelectForm();
                form.Show();
                TreeNode root = form.getUserOrgTree().Nodes[0];
                Assert.Equal("组织架构", root.Text);
                // A node text starting with dep= stands for a department. Only ticked user nodes
                // are saved, never the department node or the unticked user.
                TreeNode dept = root.Nodes.Add("dep=销售");
                dept.Checked = true;
                dept.Nodes.Add("张三").Checked = true;
                dept.Nodes.Add("李四");
                root.Nodes.Add("王五").Checked = true;
                Ui.Call(form, "btnSave_Click");
                Ui.Call(form, "btnNext_Click");
                Assert.NotNull(Ui.Open<TimeConfigForm>());
            });
            // Reloads the list from the saved config to check what was written.
            ForbiddenUserClass.initConfig();
            Assert.Equal(new[] { "张三", "王五" }, ForbiddenUserClass.list.ToArray());
        }

        [Fact]
        public void SqlClassWalksSelectedCompaniesAndParentPaths()
        {
            // Company 2 is selected, and @pid and @subcompanyid1 are filled in for each query.
            ConfigXml.save(ConfigXml.SELECT_COMPANY, "2;");
            ConfigXml.save(ConfigXml.QUERY_DB_SUBCOM_INIT, "select supsubcomid, subcompanyname as companyname from HrmSubCompany where id = '@pid'");
            ConfigXml.save(ConfigXml.QUERY_DB_DEPART_INIT, ConfigXml.loadConfig(ConfigXml.QUERY_DB_DEPART_INIT).Replace("from department", "from department where subcompanyid1 = '@subcompanyid1'"));
            ForbiddenUserClass.saveConfig("李四");
            Dictionary<string, string> departments = new Dictionary<string, string>();
            Dictionary<string, UserInfo> users = new Dictionary<string, UserInfo>();
            SqlClass sql = new SqlClass();
            sql.querySubCompany(departments, users);
            // Department keys are full paths, built by walking up the parent sub-companies from
            // the selected one.
            Assert.Equal(new[] { "集团\\分公司", "集团\\分公司\\总部", "集团\\分公司\\总部\\销售" }, new List<string>(departments.Keys).ToArray());
            // User keys take the form account@department path; the account ticked out is absent.
            Assert.Equal(new[] { "u1@集团\\分公司\\总部", "u3@集团\\分公司\\总部\\销售" }, new List<string>(users.Keys).ToArray());
            Assert.Equal("张三", users["u1@集团\\分公司\\总部"].bstrName);
            Assert.Equal("集团", sql.queryParentSubCompany("1"));
            // Id 0 gives an empty path.
            Assert.Equal("", sql.queryParenDepartPath("0"));
        }

        [Fact]
        public void DBMySqlControlStoresAndFindsMessagesAndSecurityLogs()
        {
            // Logging is started before the control is created and initialised.
            RTXLogInfo.startLog();
            DBMySqlControl db = new DBMySqlControl();
            db.init();
            db.ImMsg2Db(new IMBean { title = "周会", msgType = "0", sender = "zhang", receivers = "li", content = "下午开会", sendtime = "2026-12-14 10:00:00" });
            db.ImMsg2Db(new IMBean { title = "通知", msgType = "4", sender = "wang", content = "放假", sendtime = "2026-12-15 10:00:00" });
            // The filters are sender text, type label, content text and a date range. A partial
            // sender matches, and only the first message fits all of them.
            List<IMBean> found = db.queryImData(db.getTodayTable(), "zh", "会话消息", "开会", "2026-12-14", "2026-12-15");
            Assert.Single(found);
            Assert.Equal("li", found[0].receivers);
            // No stored message has both this type label and this content.
            Assert.Empty(db.queryImData(db.getTodayTable(), "", "广播", "开会", "", ""));
            // Null filters with the third type label return every message in today's table.
            Assert.Equal(2, db.queryImData(db.getTodayTable(), null, "全部", null, null, null).Count);

            db.SecurityLog2DB(new SecurityLogBean { uin = "1", userName = "zhang", loginIp = "127.0.0.1", loginAction = "login", loginResult = "ok", loginTime = "2026-12-14 09:00:00", mode = "pc" });
            db.SecurityLog2DB(new SecurityLogBean { uin = "1", userName = "zhang", loginAction = "logout", loginTime = "2026-12-14 18:00:00" });
            // This action label matches only the login entry, which keeps its mode.
            List<SecurityLogBean> logins = db.querySLogData("zh", "登录", "2026-12-14", "");
            Assert.Single(logins);
            Assert.Equal("pc", logins[0].mode);
            Assert.Equal("logout", db.querySLogData("", "注销", "", "")[0].loginAction);

            // Drops this year's table, moves the private beforeYear back one year and fires
            // TimeEvent, so the year change is handled and the table exists again.
            Source.Sql("DROP TABLE " + db.getTodayTable());
            typeof(DBMySqlControl).GetField("beforeYear", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(db, DateTime.Now.AddYears(-1));
            typeof(DBMySqlControl).GetMethod("TimeEvent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(db, new object[] { null, null });
            Assert.True(db.checkExistSqlServerDb("IM_LOG_" + DateTime.Now.Year));
        }
    }
}
