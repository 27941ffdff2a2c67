/*
 * Runs each sync job against one RTX root object held in static fields. initServer builds that
 * object from the configured IP and port and caches its department and user managers, which the
 * card, photo, message and delete jobs then use. Organisation sync hands the whole job to
 * SyncForm's RetrieveData. Card and photo sync walk the source users from SqlClass, keyed by login
 * name, and push them one user at a time, logging each failure and moving on. Message sync and
 * deleteAll make their first server call through readServer, which turns a failed call into a log
 * line, a message box and an early return.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using RTXSAPILib;
using RTXDataSyncConfig;
using RTXDataSyncConfig.db;

namespace RTXDataSyncService
{
    /// <summary>
    /// The syncs MainForm runs: organisation, cards, photos, messages, and removing everything,
    /// against the RTX server named in the config. initServer runs first.
    /// </summary>
    public static class RtxServerFactory
    {
        /// <summary>
        /// Set only by initServer and shared by every job but syncOrg, so they stay null until it
        /// has run.
        /// </summary>
        private static RTXSAPIRootObj RootObj;
        private static RTXSAPIDeptManager DeptManagerObj;
        private static RTXSAPIUserManager UserManagerObj;

        /// <summary>
        /// Starts the log before the first log line, then points a new root object at the
        /// configured server and caches its two managers; calling it again re-reads the config and
        /// replaces all three fields.
        /// </summary>
        public static void initServer()
        {
            RTXLogInfo.startLog();
            RootObj = new RTXSAPIRootObjClass();
            RootObj.ServerIP = ConfigXml.loadConfig(ConfigXml.RTX_SERVER_IP);
            // The port text must parse as a 16-bit signed number: "8000" gives 8000, text above
            // 32767 throws OverflowException and non-digits throw FormatException, both out of
            // initServer.
            RootObj.ServerPort = Convert.ToInt16(ConfigXml.loadConfig(ConfigXml.RTX_SERVER_PORT));
            DeptManagerObj = RootObj.DeptManager;
            UserManagerObj = RootObj.UserManager;
            RTXLogInfo.log("RTX服务器：" + RootObj.ServerIP + ":" + RootObj.ServerPort);
        }

        /// <summary>
        /// 组织同步：departments and users from the source database into RTX, as SyncForm does.
        /// </summary>
        public static void syncOrg()
        {
            RTXLogInfo.log("开始组织同步");
            using (SyncForm form = new SyncForm())
            {
                // The worker is never started, so RetrieveData runs right here on the calling
                // thread. WorkerReportsProgress is set because BackgroundWorker.ReportProgress
                // throws InvalidOperationException when it is false. The form only hosts that code
                // and is disposed without being shown.
                form.RetrieveData(new BackgroundWorker { WorkerReportsProgress = true }, null);
            }
            RTXLogInfo.log("组织同步完成");
        }

        /// <summary>
        /// The source users, one each by login name.
        /// </summary>
        private static Dictionary<String, UserInfo> sourceUsers()
        {
            Dictionary<String, UserInfo> users = new Dictionary<String, UserInfo>();
            Dictionary<String, UserInfo> memberships = new Dictionary<String, UserInfo>();
            new SqlClass().querySubCompany(new Dictionary<String, String>(), memberships);
            foreach (UserInfo user in memberships.Values)
            {
                // Re-keying by login name collapses repeats: if u1 comes back under two keys, the
                // later assignment wins and u1 is synced once.
                users[user.bstrUserName] = user;
            }
            return users;
        }

        /// <summary>
        /// 名片同步：each source user that RTX has gets its card, as SyncForm writes it.
        /// </summary>
        public static void syncCard()
        {
            using (SyncForm form = new SyncForm())
            {
                // Users are read fresh from the database on each call; one SyncForm serves the
                // whole loop and is disposed after it.
                foreach (UserInfo user in sourceUsers().Values)
                {
                    // The try is per user, so one failing card is logged and the remaining users
                    // still sync.
                    try
                    {
                        // Users that RTX does not have are skipped without a log line.
                        if (UserManagerObj.IsUserExist(user.bstrUserName))
                        {
                            form.setUserMessageInfo(user);
                            RTXLogInfo.log("名片同步：" + user.bstrUserName);
                        }
                    }
                    catch (Exception ex)
                    {
                        RTXLogInfo.log("名片同步出错：" + user.bstrUserName + "，错误：" + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// 头像同步：photo/&lt;login&gt;.jpg beside the program for each source user; a user with no
        /// file is logged and skipped.
        /// </summary>
        public static void syncPhoto()
        {
            foreach (UserInfo user in sourceUsers().Values)
            {
                string photo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "photo", user.bstrUserName + ".jpg");
                try
                {
                    if (!File.Exists(photo))
                    {
                        RTXLogInfo.log("没有头像：" + photo);
                        continue;
                    }
                    // Unlike syncCard there is no IsUserExist check here; whatever SetUserPhoto
                    // throws for a user lands in the catch below and is logged.
                    UserManagerObj.SetUserPhoto(user.bstrUserName, photo);
                    RTXLogInfo.log("头像同步：" + user.bstrUserName);
                }
                catch (Exception ex)
                {
                    RTXLogInfo.log("头像同步出错：" + user.bstrUserName + "，错误：" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 消息：the server's new messages into this year's IM_LOG_yyyy table.
        /// </summary>
        public static void syncMessage()
        {
            // A null answer means readServer has already logged and shown its message box, so the
            // job stops before any database connection is opened.
            XmlDocument doc = readServer(() => RootObj.GetNewMessages());
            if (doc == null) return;
            DBInterface db;
            // Only the exact, case-sensitive value sqlserver selects DBControl; any other value,
            // SQLServer included, falls to DBMySqlControl.
            if (ConfigXml.loadConfig(ConfigXml.DB_TYPE).Equals("sqlserver"))
            {
                db = new DBControl();
            }
            else
            {
                db = new DBMySqlControl();
            }
            // init comes before the first ImMsg2Db and close after the last write.
            db.init();
            foreach (XmlElement message in doc.DocumentElement.ChildNodes)
            {
                IMBean bean = new IMBean();
                // GetAttribute gives an empty string for a missing attribute; every other field is
                // stored as that text, but Id must hold digits or Convert.ToInt32 throws
                // FormatException.
                bean.msgId = Convert.ToInt32(message.GetAttribute("Id"));
                bean.title = message.GetAttribute("Title");
                bean.msgType = message.GetAttribute("Type");
                bean.sender = message.GetAttribute("Sender");
                bean.receivers = message.GetAttribute("Receivers");
                bean.content = message.GetAttribute("Content");
                bean.sendtime = message.GetAttribute("Time");
                db.ImMsg2Db(bean);
            }
            db.close();
        }

        /// <summary>
        /// 删除：every user and department removed from RTX.
        /// </summary>
        public static void deleteAll()
        {
            XmlDocument doc = readServer(() => DeptManagerObj.GetChildDepts(""));
            if (doc == null) return;
            foreach (XmlElement dept in doc.DocumentElement.ChildNodes)
            {
                string name = dept.GetAttribute("Name");
                // Users go first, while the department paths still resolve, since deleteUsers
                // finds them by walking those paths; DelDept with true then takes the department
                // and its subdepartments.
                deleteUsers(name);
                DeptManagerObj.DelDept(name, true);
                RTXLogInfo.log("删除部门：" + name);
            }
        }

        /// <summary>
        /// The answer to a first call to the server; a failed call is reported as SyncForm
        /// reports a missing server, and gives null.
        /// </summary>
        private static XmlDocument readServer(Func<string> call)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                // The call runs inside the try through the delegate, so a throwing server call and
                // an answer that is not XML end in the same catch and the same message.
                doc.LoadXml(call());
            }
            catch (Exception e)
            {
                RTXLogInfo.log("未安装RTX服务器：" + e.Message);
                // MessageBox.Show is modal, so the calling thread waits here until the box is
                // closed.
                MessageBox.Show("检测到您未启动RTX服务或未安装RTXServerSDK", "数据同步");
                return null;
            }
            return doc;
        }

        /// <summary>
        /// Depth first: the users listed directly in deptPath, then each child department by
        /// recursion, so nesting depth sets recursion depth. Nothing here is caught, so an
        /// exception ends deleteAll.
        /// </summary>
        private static void deleteUsers(string deptPath)
        {
            XmlDocument users = new XmlDocument();
            users.LoadXml(DeptManagerObj.GetDeptUsers(deptPath));
            foreach (XmlElement user in users.DocumentElement.ChildNodes)
            {
                // The check passes over names that have no account, such as a user already deleted
                // under an earlier department: u1 listed in Head and Head\Sales is deleted under
                // Head and skipped under Head\Sales.
                if (UserManagerObj.IsUserExist(user.GetAttribute("Name")))
                {
                    UserManagerObj.DeleteUser(user.GetAttribute("Name"));
                    RTXLogInfo.log("删除用户：" + user.GetAttribute("Name"));
                }
            }
            XmlDocument depts = new XmlDocument();
            depts.LoadXml(DeptManagerObj.GetChildDepts(deptPath));
            foreach (XmlElement dept in depts.DocumentElement.ChildNodes)
            {
                // Child paths are joined with a backslash, so Head and its child Sales give
                // Head\Sales.
                deleteUsers(deptPath + "\\" + dept.GetAttribute("Name"));
            }
        }
    }
}
