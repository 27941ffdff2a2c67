/*
 * Stores and queries chat message logs and login security logs in MySQL through one shared
 * connection, which most methods close, reopen and close again around their own work. init must
 * run first. It fixes the yearly message table name, builds the connection from the configured
 * string, and creates the yearly IM_LOG_ table and the LOGIN_SECURITY_LOG table when they are
 * absent. Messages go to one table per year, and startCreateTable's timer switches the target name
 * and creates the new table once the calendar year changes. Query methods append optional filters
 * to a WHERE clause and map rows into beans by column position, while a separate path backs up a
 * database over a SqlClient connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using RTXDataSyncService;
using MySql.Data.MySqlClient;
using RTXDataSyncConfig.db;
using System.Timers;
using System.Data;
using System.Data.SqlClient;

namespace RTXDataSyncConfig
{
    /// <summary>
    /// Holds the connection and the current message table name as instance state, so the timer
    /// callback and the insert and query methods all act on the same values.
    /// </summary>
    internal class DBMySqlControl : DBInterface
    {

        /// <summary>
        /// Null until initConn runs, so every member that uses it needs initConn first, including
        /// the timer path through buildDatabase.
        /// </summary>
        private MySqlConnection dbAccess = null;
        /// <summary>
        /// Starts at yesterday so that the current year is later than beforeY only when a year
        /// has turned since the last table was made.
        /// </summary>
        private DateTime beforeYear = DateTime.Now.AddDays(-1);
        /// <summary>
        /// Name of the yearly message table that ImMsg2Db writes to and buildDatabase creates. Only
        /// init and TimeEvent set it; getTodayTable does not.
        /// </summary>
        private string todayTable;
        private System.Timers.Timer aTimer;

        /// <summary>
        /// 开启创建表定时器，并开启定时器
        /// </summary>
        public void startCreateTable()
        {
            // Call this after init, because each year change reaches buildDatabase, which uses the
            // connection that initConn builds.
            aTimer = new System.Timers.Timer();
            aTimer.Elapsed += new ElapsedEventHandler(TimeEvent);
            // Ticks every second; the first tick of a new year creates its table.
            aTimer.Interval = 1000;
            aTimer.AutoReset = true;
            aTimer.Enabled = true;
        }

        /// <summary>
        /// Timer事件处理函数
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void TimeEvent(object source, ElapsedEventArgs e)
        {
            // Only the years are compared, so month and day changes never trigger this. If the
            // service starts on the first day of a year, beforeYear holds the prior year and the
            // first tick rebuilds; buildDatabase then does nothing because init already created
            // that table.
            int beforeY = beforeYear.Year;

            int year = DateTime.Now.Year;
            if (year > beforeY) //判断是否已到新的一年
            {
                // The name is reset here before buildDatabase reads todayTable, so the CREATE and
                // all later inserts target the new year's table.
                string ystr = DateTime.Now.ToString("yyyy");
                todayTable = "IM_LOG_" + ystr;
                buildDatabase();
                // Now, so the check stays false for the rest of this year and the table is built
                // once per rollover.
                beforeYear = DateTime.Now;
            }
        }

        /// <summary>
        /// 初始化数据库
        /// </summary>
        public void init()
        {
            // todayTable must be set before buildDatabase, which puts it into the existence check
            // and the CREATE statement.
            string ystr = DateTime.Now.ToString("yyyy");
            todayTable = "IM_LOG_" + ystr;

            // initConn comes first because buildDatabase and createSecurityTable both open
            // dbAccess.
            initConn();
            buildDatabase();
            createSecurityTable();
        }

        /// <summary>
        /// 初始化数据库连接
        /// </summary>
        public void initConn()
        {
            String connUrl = "";
            // Whichever string is chosen is passed to MySqlConnection below; DB_TYPE only decides
            // which configuration key is read.
            String dbtype = ConfigXml.loadConfig(ConfigXml.DB_TYPE);
            if (dbtype.Equals("sqlserver"))
            {
                connUrl = ConfigXml.loadConfig(ConfigXml.DB_URL_CONN_SQLSERVER);
            }
            else
            {
                connUrl = ConfigXml.loadConfig(ConfigXml.DB_URL_CONN_MYSQL);
            }
            // The connection is created here but not opened; each operation opens it itself.
            dbAccess = new MySqlConnection(connUrl);

        }

        /// <summary>
        /// 消息入库
        /// </summary>
        /// <param name="bean"></param>
        public void ImMsg2Db(IMBean bean)
        {
            // Closing first lets the call start from a closed state even if an earlier call left
            // the connection open. Closing an ADO.NET connection that is already closed has no
            // effect.
            dbAccess.Close();
            dbAccess.Open();

            // Rows go to the year table chosen at init or at the last rollover, not to a table
            // picked from the row's own send time.
            string cmdText = " insert into " + todayTable;
            cmdText += "(TITLE ,MESSAGE_TYPE,SENDER ,RECEIVERS ,CONTENT ,DATE_TIME) values";
            cmdText += "(@title,@msgType,@sender,@receivers,@content,@sendtime)";

            MySqlCommand myCmd = new MySqlCommand(cmdText, dbAccess);
            // Null bean fields become empty strings, so rows written here hold no NULL in these
            // columns. The positional GetString reads in queryImData and queryImAllData rely on
            // that.
            myCmd.Parameters.AddWithValue("@title", bean.title ?? "");
            myCmd.Parameters.AddWithValue("@msgType", bean.msgType ?? "");
            myCmd.Parameters.AddWithValue("@sender", bean.sender ?? "");
            myCmd.Parameters.AddWithValue("@receivers", bean.receivers ?? "");
            myCmd.Parameters.AddWithValue("@content", bean.content ?? "");
            myCmd.Parameters.AddWithValue("@sendtime", bean.sendtime ?? "");
            // ExecuteNonQuery returns the number of affected rows, so a successful single-row
            // insert gives 1. The else branch logs when no row was added; database errors arrive
            // as exceptions instead.
            int value = myCmd.ExecuteNonQuery();
            if (value > 0)
            {
                RTXLogInfo.log("入库成功！监听到" + bean.sender + "发送的消息，标题为：" + bean.title);
            }
            else
            {
                RTXLogInfo.log("入库失败！");
            }
            dbAccess.Close();
        }

        /// <summary>
        /// 创建数据库及日志表
        /// </summary>
        public void buildDatabase()
        {
            // checkExistSqlServerDb closes and reopens this connection itself, and the Close at
            // the end leaves it closed again.
            dbAccess.Open();
            if (!checkExistSqlServerDb(todayTable))
            {
                // startLog must run before RTXLogInfo.log, because it sets the file name that log
                // appends to.
                RTXLogInfo.startLog();
                string createHistory = " CREATE TABLE " + todayTable + "( ";
                // The column order here fixes the ordinals 0 to 6 that queryImData and
                // queryImAllData read.
                createHistory += " MESSAGE_ID int not null AUTO_INCREMENT primary   key,";
                createHistory += " TITLE VARCHAR(5000),";
                createHistory += " MESSAGE_TYPE varchar(10) ,";
                createHistory += " SENDER varchar(50),";
                createHistory += " RECEIVERS varchar(500) ,";
                createHistory += " CONTENT varchar(2000) ,";
                // DATE_TIME is text, so the range filters in queryImData compare strings. Those
                // sort in time order only when stored values share one fixed-width format.
                createHistory += " DATE_TIME varchar(20) )";
                MySqlCommand myCmd = new MySqlCommand(createHistory, dbAccess);
                myCmd.ExecuteNonQuery();
                RTXLogInfo.log("创建表" + createHistory + "成功！");
            }
            dbAccess.Close();
        }


        /// <summary>
        /// 检查表是否已创建
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public bool checkExistSqlServerDb(string tableName)
        {
            dbAccess.Close();
            dbAccess.Open();
            // dbAccess.Database limits the search to the connection's current database, so a table
            // with the same name in another schema is not counted.
            string sqlque = "select TABLE_NAME from INFORMATION_SCHEMA.TABLES where TABLE_SCHEMA=@schema and TABLE_NAME = @tableName ";
            MySqlCommand datacom = new MySqlCommand(sqlque, dbAccess);
            datacom.Parameters.AddWithValue("@schema", dbAccess.Database ?? "");
            datacom.Parameters.AddWithValue("@tableName", tableName ?? "");
            MySqlDataReader dataread = null;
            try
            {
                dataread = datacom.ExecuteReader();
            }
            catch (Exception e)
            {
                throw e;
            }


            // A successful first Read means at least one row matched, which already implies
            // HasRows, so this branch returns true; no row returns false. The reader is closed on
            // every return so the connection can run its next command.
            if (dataread.Read())
            {
                if (dataread.HasRows)
                {
                    dataread.Close();
                    return true;
                }
                dataread.Close();
                return false;
            }
            else
            {
                dataread.Close();
                return false;
            }
        }

        /// <summary>
        /// 查询指定表，指定条件的数据
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="userName">用户名</param>
        /// <param name="msgType">消息类型</param>
        /// <param name="keyWord">关键字，查询消息内容里是否含有关键字</param>
        /// <param name="startTime">开始时间</param>
        /// <param name="endTime">结束时间</param>
        /// <returns></returns>
        public List<IMBean> queryImData(string tableName, string userName, string msgType, string keyWord, string startTime, string endTime)
        {

            dbAccess.Close();
            dbAccess.Open();
            List<IMBean> list = new List<IMBean>();
            MySqlCommand myCmd = new MySqlCommand("", dbAccess);

            // The always-true 1 =1 lets each optional filter below be appended with a leading and.
            // tableName is inserted as given.
            string cmdText = "select   *   from   " + tableName + " where 1 =1";
            // Empty or whitespace-only filters are skipped. userName matches as a prefix, e.g. ab
            // becomes the pattern ab%.
            if (userName != null && userName.Trim() != "")
            {
                cmdText = cmdText + " and SENDER like @userName ";
                myCmd.Parameters.AddWithValue("@userName", userName + "%");
            }
            // 全部 means no type filter. 会话消息 maps to stored type 0, and any other non-empty value
            // maps to 4.
            if (msgType != null && msgType.Trim() != "" && msgType != "全部")
            {
                string msgTypeId="";
                if (msgType == "会话消息")
                {
                    msgTypeId = "0";
                }
                else
                {
                    msgTypeId = "4";
                }
                cmdText = cmdText + " and MESSAGE_TYPE='" + msgTypeId + "' ";
            }
            if (keyWord != null && keyWord.Trim() != "")
            {
                cmdText = cmdText + " and CONTENT like @keyWord ";
                // The keyword matches anywhere in CONTENT, e.g. abc becomes %abc%.
                myCmd.Parameters.AddWithValue("@keyWord", "%" + keyWord + "%");
            }
            // Both bounds are inclusive and compared as text against DATE_TIME.
            if (startTime != null && startTime.Trim() != "")
            {
                cmdText = cmdText + " and DATE_TIME >= @startTime ";
                myCmd.Parameters.AddWithValue("@startTime", startTime);
            }
            if (endTime != null && endTime.Trim() != "")
            {
                cmdText = cmdText + " and DATE_TIME <= @endTime ";
                myCmd.Parameters.AddWithValue("@endTime", endTime);
            }
            myCmd.CommandText = cmdText;
            MySqlDataReader dataread = myCmd.ExecuteReader();

            while (dataread.Read())
            {
                if (dataread.HasRows)
                {
                    IMBean bean = new IMBean();
                    // Fields are read by position, so this mapping assumes the column order set in
                    // buildDatabase. A NULL in any of these columns makes GetString throw.
                    bean.msgId = dataread.GetInt32(0);
                    bean.title = dataread.GetString(1);
                    bean.msgType = dataread.GetString(2);
                    bean.sender = dataread.GetString(3);
                    bean.receivers = dataread.GetString(4);
                    bean.content = dataread.GetString(5);
                    bean.sendtime = dataread.GetString(6);
                    list.Add(bean);
                }


            }
            dbAccess.Close();
            return list;
        }

        /// <summary>
        /// 获取今日表名
        /// </summary>
        /// <returns></returns>
        public string getTodayTable()
        {
            // Computed from the clock on every call, independent of todayTable, which only init
            // and TimeEvent update.
            string ystr = DateTime.Now.ToString("yyyy");
            return "IM_LOG_" + ystr;
        }

        /// <summary>
        /// 创建安全日志表
        /// </summary>
        public void createSecurityTable()
        {
            // Follows the same open, check, create, close pattern as buildDatabase; the existence
            // check reopens the connection itself.
            dbAccess.Open();

            string tableName = "LOGIN_SECURITY_LOG";
            if (!checkExistSqlServerDb(tableName))
            {
                RTXLogInfo.startLog();
                string createSecurity = " CREATE TABLE " + tableName + " ( ";
                // The column order fixes the ordinals 0 to 7 that querySLogData reads.
                createSecurity += " LOG_ID bigint  not null AUTO_INCREMENT   primary   key,";
                createSecurity += " UIN varchar(10) ,";
                createSecurity += " USERNAME varchar(50),";
                createSecurity += " LOGIN_IP varchar(50) ,";
                createSecurity += " LOGIN_ACTION varchar(20) ,";
                createSecurity += " LOGIN_RESULT varchar(20) ,";
                createSecurity += " LOGIN_TIME varchar(20) ,";
                createSecurity += " MODE varchar(10)  )";
                MySqlCommand myCmd = new MySqlCommand(createSecurity, dbAccess);
                myCmd.ExecuteNonQuery();
                RTXLogInfo.log("创建表" + tableName + "成功！");
            }
            dbAccess.Close();
        }

        /// <summary>
        /// 安全日志入库
        /// </summary>
        /// <param name="slBean"></param>
        public void SecurityLog2DB(SecurityLogBean slBean)
        {
            // Same close-then-open start as ImMsg2Db, so the insert runs on a freshly opened
            // connection.
            dbAccess.Close();
            dbAccess.Open();

            string cmdText = " insert into LOGIN_SECURITY_LOG ";
            cmdText += "(UIN ,USERNAME,LOGIN_IP ,LOGIN_ACTION ,LOGIN_RESULT ,LOGIN_TIME,MODE ) values";
            cmdText += "(@uin,@userName,@loginIp,@loginAction,@loginResult,@loginTime,@mode)";

            MySqlCommand myCmd = new MySqlCommand(cmdText, dbAccess);
            // Null fields are stored as empty strings, as in ImMsg2Db.
            myCmd.Parameters.AddWithValue("@uin", slBean.uin ?? "");
            myCmd.Parameters.AddWithValue("@userName", slBean.userName ?? "");
            myCmd.Parameters.AddWithValue("@loginIp", slBean.loginIp ?? "");
            myCmd.Parameters.AddWithValue("@loginAction", slBean.loginAction ?? "");
            myCmd.Parameters.AddWithValue("@loginResult", slBean.loginResult ?? "");
            myCmd.Parameters.AddWithValue("@loginTime", slBean.loginTime ?? "");
            myCmd.Parameters.AddWithValue("@mode", slBean.mode ?? "");
            int value = myCmd.ExecuteNonQuery();
            if (value > 0)
            {
                RTXLogInfo.log(slBean.userName + "安全日志同步成功！");
            }
            else
            {
                RTXLogInfo.log(slBean.userName + "安全日志同步失败！");
            }
            dbAccess.Close();
        }


        /// <summary>
        /// 查询指定表，指定条件的数据
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="action">动作</param>
        /// <param name="startTime">开始时间</param>
        /// <param name="endTime">结束时间</param>
        /// <returns></returns>
        public List<SecurityLogBean> querySLogData(string userName, string action, string startTime, string endTime)
        {

            dbAccess.Close();
            dbAccess.Open();
            List<SecurityLogBean> list = new List<SecurityLogBean>();
            MySqlCommand myCmd = new MySqlCommand("", dbAccess);
            string cmdText = "select   *   from   LOGIN_SECURITY_LOG  where 1 =1";
            if (userName != null && userName.Trim() != "")
            {
                cmdText = cmdText + " and USERNAME like @userName ";
                myCmd.Parameters.AddWithValue("@userName", userName + "%");
            }
            // Unlike the other filters, action is not trimmed, so a whitespace-only value passes
            // this test. 登录 maps to login, and any other value, whitespace included, maps to
            // logout.
            if (action != null && action != "" && action != "全部")
            {
                string actionStr = "";
                if (action == "登录")
                {
                    actionStr = "login";
                }
                else
                {
                    actionStr = "logout";
                }
                cmdText = cmdText + " and LOGIN_ACTION='" + actionStr + "' ";
            }

            if (startTime != null && startTime.Trim() != "")
            {
                cmdText = cmdText + " and LOGIN_TIME >= @startTime ";
                myCmd.Parameters.AddWithValue("@startTime", startTime);
            }
            if (endTime != null && endTime.Trim() != "")
            {
                cmdText = cmdText + " and LOGIN_TIME <= @endTime ";
                myCmd.Parameters.AddWithValue("@endTime", endTime);
            }
            myCmd.CommandText = cmdText;
            MySqlDataReader dataread = myCmd.ExecuteReader();

            while (dataread.Read())
            {
                if (dataread.HasRows)
                {
                    SecurityLogBean sbean = new SecurityLogBean();
                    // Reads by position over the eight LOGIN_SECURITY_LOG columns in their
                    // creation order.
                    sbean.logId = dataread.GetInt32(0);
                    sbean.uin = dataread.GetString(1);
                    sbean.userName = dataread.GetString(2);
                    sbean.loginIp = dataread.GetString(3);
                    sbean.loginAction = dataread.GetString(4);
                    sbean.loginResult = dataread.GetString(5);
                    sbean.loginTime = dataread.GetString(6);
                    sbean.mode = dataread.GetString(7);
                    list.Add(sbean);
                }


            }
            dbAccess.Close();
            return list;
        }

        /// <summary>
        /// 关闭数据库连接
        /// </summary>
        public void close()
        {
            // Only closes the connection; the object stays usable and later calls reopen it.
            dbAccess.Close();
        }

        /// <summary>
        /// 获取开始时间和结束时间之间的数据存储表
        /// </summary>
        /// <param name="startTime">查询开始时间</param>
        /// <param name="endTime">查询结束时间</param>
        /// <returns></returns>
        public List<string> getTables(DateTime startTime, DateTime endTime)
        {
            // Returns one IM_LOG_ name per calendar year, from the start year through the end year
            // inclusive. A range spanning three calendar years gives three names, and an end year
            // before the start year gives an empty list. The names are not checked against
            // existing tables.
            int years = startTime.Year; //开始年
            int yeare = endTime.Year; //结束年
            List<string> tableList=new List<string>();
            for (int i = years; i < (yeare + 1); i++)
            {
                //拼数据表名
                string tname = "IM_LOG_" + i;
                tableList.Add(tname);
            }
            return tableList;
        }

        /// <summary>
        /// 备份数据库
        /// </summary>
        /// <param name="baseName">数据库名</param>
        /// <param name="backupFile">备份文件路径</param>
        public void BackupDB(string baseName, string backupFile)
        {
            String connUrl = "";
            String dbtype = ConfigXml.loadConfig(ConfigXml.DB_TYPE);
            if (dbtype.Equals("sqlserver"))
            {
                connUrl = ConfigXml.loadConfig(ConfigXml.DB_URL_CONN_SQLSERVER);
            }
            else
            {
                connUrl = ConfigXml.loadConfig(ConfigXml.DB_URL_CONN_MYSQL);
            }
            // The backup runs on its own SqlClient connection built from the same configured
            // string, separate from dbAccess.
            SqlConnection sqlConn = new SqlConnection(connUrl);
            SqlCommand sqlComm = new SqlCommand();
            sqlComm.CommandType = CommandType.Text;
            sqlComm.Connection = sqlConn;
            // WITH INIT overwrites any backup sets already in the target file.
            sqlComm.CommandText = "backup database @baseName to disk=@backupFile with init";
            sqlComm.Parameters.AddWithValue("@baseName", baseName ?? "");
            sqlComm.Parameters.AddWithValue("@backupFile", backupFile ?? "");
            try
            {
                sqlConn.Open();
                sqlComm.ExecuteNonQuery();
                RTXLogInfo.log("备份数据库“" + baseName + "”成功!");
            }
            catch (Exception err)
            {
                // Failures are logged and rethrown to the caller.
                RTXLogInfo.log("备份失败，错误信息：" + err.Message);
                throw;
            }
            finally
            {
                // The connection is closed and disposed whether the backup succeeded or threw.
                sqlConn.Close();
                sqlConn.Dispose();
            }

        }

        /// <summary>
        /// 查询指定表的全部数据
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns></returns>
        public List<IMBean> queryImAllData(string tableName)
        {
            // Unlike the other queries, this one does not open dbAccess, so the caller must
            // already have it open. It closes neither the reader nor the connection.
            List<IMBean> list = new List<IMBean>();
            string cmdText = "select   *   from   " + tableName;
            MySqlCommand myCmd = new MySqlCommand(cmdText, dbAccess);
            MySqlDataReader dataread = myCmd.ExecuteReader();

            while (dataread.Read())
            {
                if (dataread.HasRows)
                {
                    IMBean bean = new IMBean();
                    bean.msgId = dataread.GetInt32(0);
                    bean.title = dataread.GetString(1);
                    bean.msgType = dataread.GetString(2);
                    bean.sender = dataread.GetString(3);
                    bean.receivers = dataread.GetString(4);
                    bean.content = dataread.GetString(5);
                    bean.sendtime = dataread.GetString(6);
                    list.Add(bean);
                }


            }
            return list;
        }




        /// <summary>
        /// 测试数据库连接
        /// </summary>
        /// <param name="dburl"></param>
        /// <returns></returns>
        public bool checkLink(string dburl)
        {
            try
            {
                // Uses its own connection from the given string and leaves dbAccess untouched.
                // Success returns true, and any failure to open propagates as an exception, so
                // false is never returned.
                MySqlConnection checkConn = new MySqlConnection(dburl);
                checkConn.Open();
                checkConn.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
            return true;
        }

        /// <summary>
        /// 查询表数据
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public List<Hashtable> QueryDataTable(string sql)
        {
            dbAccess.Close();
            dbAccess.Open();
            List<Hashtable> list = new List<Hashtable>();
            // Runs the caller's SQL text exactly as given.
            MySqlCommand myCmd = new MySqlCommand(sql, dbAccess);
            MySqlDataReader dataread = myCmd.ExecuteReader();

            while (dataread.Read())
            {
                if (dataread.HasRows)
                {
                    // Each row becomes a table keyed by column name, with each value turned into a
                    // string; DBNull becomes an empty string. If two result columns share a name,
                    // Add throws.
                    Hashtable baseHashtable = new Hashtable();
                    int count1 = dataread.FieldCount;
                    for (int i = 0; i < count1; i++)
                    {
                        object obj = dataread.GetValue(i);
                        baseHashtable.Add(dataread.GetName(i), obj.ToString());
                    }
                    list.Add(baseHashtable);
                }


            }
            dataread.Close();
            dbAccess.Close();
            return list;
        }
    }
}
