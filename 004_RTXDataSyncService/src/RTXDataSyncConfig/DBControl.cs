/*
 * Writes chat messages and login-security records into SQL Server tables and reads them back as
 * bean lists or as rows keyed by column name. init picks this year's IM_LOG_ table name, opens
 * dbAccess from the XML config, and creates LOGIN_SECURITY_LOG and the year table when sysobjects
 * lacks them. After startCreateTable, a timer checks about once a second and builds the next
 * year's table once the year changes. Every insert, query, create and close goes through the one
 * dbAccess field, which checkExistSqlServerDb replaces on each call. BackupDB and checkLink open
 * their own connections.
 */
namespace RTXDataSyncConfig
{
    using Eltemex.Data;
    using RTXDataSyncConfig.db;
    using RTXDataSyncService;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using System.Threading;
    using System.Timers;

    internal class DBControl : DBInterface
    {
        /// <summary>
        /// Shared by every insert, query, table creation and close; reassigned by initConn and by
        /// each checkExistSqlServerDb call.
        /// </summary>
        private Eltemex.Data.DbAccess dbAccess;
        /// <summary>
        /// Starts one day before construction time, so a service started on the first day of a year
        /// holds the previous year here. Its first tick then runs buildDatabase, which does nothing
        /// once the table exists.
        /// </summary>
        private DateTime beforeYear = DateTime.Now.AddDays(-1.0);
        /// <summary>
        /// Name of the table ImMsg2Db writes to: IM_LOG_ plus the four-digit year, set by init and
        /// by the timer.
        /// </summary>
        private string todayTable;
        private System.Timers.Timer aTimer;

        public void startCreateTable()
        {
            // Elapsed runs on a thread-pool thread about every 1000 ms, and AutoReset keeps it
            // repeating.
            this.aTimer = new System.Timers.Timer();
            this.aTimer.Elapsed += new ElapsedEventHandler(this.TimeEvent);
            this.aTimer.Interval = 1000.0;
            this.aTimer.AutoReset = true;
            this.aTimer.Enabled = true;
        }

        private void TimeEvent(object source, ElapsedEventArgs e)
        {
            // Only the year is compared, so every tick within the same calendar year as beforeYear
            // does nothing.
            int year = this.beforeYear.Year;
            DateTime now = DateTime.Now;
            int currentYear = now.Year;
            // Fires on the first tick in a year later than beforeYear, so a late or skipped tick
            // still creates the new table.
            if (currentYear > year)
            {
                now = DateTime.Now;
                string yearText = now.ToString("yyyy");
                // At the rollover from year Y to Y+1, the name gains Y+1, and later ImMsg2Db calls
                // write to the new table.
                this.todayTable = "IM_LOG_" + yearText;
                this.buildDatabase();
                // Resetting beforeYear to now keeps the year check false for the rest of the new
                // year, so the table is built once per rollover.
                this.beforeYear = DateTime.Now;
            }
        }

        public void init()
        {
            // todayTable must be set before buildDatabase reads it. createSecurityTable runs first
            // and, through checkExistSqlServerDb, rebuilds dbAccess anyway.
            string yearText = DateTime.Now.ToString("yyyy");
            this.todayTable = "IM_LOG_" + yearText;
            this.initConn();
            this.createSecurityTable();
            this.buildDatabase();
        }

        public void initConn()
        {
            string dbUrl = "";
            // Only the exact, case-sensitive value "sqlserver" picks the SQL Server string; any
            // other value selects the MySQL string.
            string dbType = ConfigXml.loadConfig(ConfigXml.DB_TYPE);
            if (dbType.Equals("sqlserver"))
            {
                dbUrl = ConfigXml.loadConfig(ConfigXml.DB_URL_CONN_SQLSERVER);
            }
            else
            {
                dbUrl = ConfigXml.loadConfig(ConfigXml.DB_URL_CONN_MYSQL);
            }
            this.dbAccess = new Eltemex.Data.DbAccess(dbUrl);
            this.dbAccess.QueryMaxRecordCount = 0;
        }

        private static string escapeSql(string value)
        {
            // Doubles each single quote so a value stays inside its '...' literal, e.g. O'Neil
            // becomes O''Neil. Null stays null, and concatenating null gives an empty literal ''.
            return (value == null) ? null : value.Replace("'", "''");
        }

        private static string quoteName(string name)
        {
            // Wraps a name in brackets and doubles each closing bracket, so a]b becomes [a]]b] and
            // null becomes []; the result reads as one identifier.
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        public void ImMsg2Db(IMBean bean)
        {
            // todayTable must already be set by init or the timer. MESSAGE_ID is left out so its
            // identity numbers the row.
            string sql = " insert into " + this.todayTable;
            sql = (sql + "(TITLE ,MESSAGE_TYPE,SENDER ,RECEIVERS ,CONTENT ,DATE_TIME) values") + "('" + escapeSql(bean.title) + "','" + escapeSql(bean.msgType) + "','" + escapeSql(bean.sender) + "','" + escapeSql(bean.receivers) + "','" + escapeSql(bean.content) + "','" + escapeSql(bean.sendtime) + "')";
            // Success is judged only by the affected-row count being above zero.
            int result = this.dbAccess.ExecSql(sql);
            if (result > 0)
            {
                RTXLogInfo.log("入库成功！监听到" + bean.sender + "发送的消息，标题为：" + bean.title);
            }
            else
            {
                RTXLogInfo.log("入库失败！");
            }
        }

        public void buildDatabase()
        {
            // Creates the table only when no user table of that name exists, so repeated calls
            // from init and the timer are harmless.
            if (!this.checkExistSqlServerDb(this.todayTable))
            {
                RTXLogInfo.startLog();
                string sql = " CREATE TABLE " + this.todayTable + "( ";
                // This column order fixes positions 0 to 6 that queryImData and queryImAllData
                // read. DATE_TIME is varchar, so time filters compare text.
                sql = (((sql + " MESSAGE_ID int IDENTITY(1,1) NOT NULL," + " TITLE VARCHAR(500),") + " MESSAGE_TYPE varchar(10) ," + " SENDER varchar(50),") + " RECEIVERS varchar(500) ," + " CONTENT text ,") + " DATE_TIME varchar(20) )";
                this.dbAccess.ExecSql(sql);
                RTXLogInfo.log("创建表" + sql + "成功！");
            }
        }

        public void buildDatabaseOfAccess()
        {
        }

        /// <summary>
        /// Returns true when the OLE DB schema lists at least one table named exactly
        /// MyChooseStock. The restriction array sets only the table type, TABLE, leaving catalog,
        /// schema and name open.
        /// </summary>
        public bool GetTables(OleDbConnection conn)
        {
            int matchCount = 0;
            DataTable oleDbSchemaTable = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
            if (oleDbSchemaTable != null)
            {
                for (int i = 0; i < oleDbSchemaTable.Rows.Count; i++)
                {
                    string tableName = oleDbSchemaTable.Rows[i]["TABLE_NAME"].ToString();
                    if (tableName == "MyChooseStock")
                    {
                        matchCount++;
                    }
                }
            }
            return (matchCount != 0);
        }

        public bool checkExistSqlServerDb(string tableName)
        {
            DataTable table = new DataTable();
            // sysobjects.type is two characters wide, hence the padded 'U ' for user tables. The
            // method returns true when at least one row matches.
            string sql = "select   *   from   sysobjects   where   name= '" + escapeSql(tableName) + "'   and   type= 'U '";
            string dbUrl = "";
            string dbType = ConfigXml.loadConfig(ConfigXml.DB_TYPE);
            if (dbType.Equals("sqlserver"))
            {
                dbUrl = ConfigXml.loadConfig(ConfigXml.DB_URL_CONN_SQLSERVER);
            }
            else
            {
                dbUrl = ConfigXml.loadConfig(ConfigXml.DB_URL_CONN_MYSQL);
            }
            // Replaces the shared dbAccess with a new instance each time it is called, so any
            // prior query connection is no longer the one used by close; the record cap of
            // initConn is set again.
            this.dbAccess = new Eltemex.Data.DbAccess(dbUrl);
            this.dbAccess.QueryMaxRecordCount = 0;
            try
            {
                table = this.dbAccess.QueryDataTable(sql);
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return (table.Rows.Count > 0);
        }

        public List<IMBean> queryImData(string tableName, string userName, string msgType, string keyWord, string startTime, string endTime)
        {
            List<IMBean> list = new List<IMBean>();
            DataTable table = new DataTable();
            // "where 1 =1" lets each optional filter below be appended as "and ..." without
            // tracking whether it is the first.
            string sql = "select   *   from   " + quoteName(tableName) + " where 1 =1";
            if ((userName != null) && (userName.Trim() != ""))
            {
                // Prefix match on sender. Only quotes are escaped, so a % or _ in userName still
                // acts as a LIKE wildcard.
                sql = sql + " and SENDER like '" + escapeSql(userName) + "%' ";
            }
            // Blank or "全部" adds no type filter. "会话消息" maps to stored type 0, and any other label
            // maps to 4.
            if ((((msgType != null) && (msgType.Trim() != "")) && (msgType != "全部")) && (msgType != ""))
            {
                string typeValue = "";
                if (msgType == "会话消息")
                {
                    typeValue = "0";
                }
                else
                {
                    typeValue = "4";
                }
                sql = sql + " and MESSAGE_TYPE='" + typeValue + "' ";
            }
            if ((keyWord != null) && (keyWord.Trim() != ""))
            {
                sql = sql + " and CONTENT like '%" + escapeSql(keyWord) + "%' ";
            }
            if ((startTime != null) && (startTime.Trim() != ""))
            {
                // Both bounds are inclusive text comparisons on a varchar column, so they order
                // correctly only when stored values and inputs share one zero-padded format.
                sql = sql + " and DATE_TIME >= '" + escapeSql(startTime) + "' ";
            }
            if ((endTime != null) && (endTime.Trim() != ""))
            {
                sql = sql + " and DATE_TIME <='" + escapeSql(endTime) + "' ";
            }
            table = this.dbAccess.QueryDataTable(sql);
            if (table.Rows.Count > 0)
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    IMBean item = new IMBean();
                    // Columns are read by position in CREATE TABLE order. A NULL in any column
                    // comes back as DBNull, and these casts then throw InvalidCastException.
                    item.msgId = (int) table.Rows[i][0];
                    item.title = (string) table.Rows[i][1];
                    item.msgType = (string) table.Rows[i][2];
                    item.sender = (string) table.Rows[i][3];
                    item.receivers = (string) table.Rows[i][4];
                    item.content = (string) table.Rows[i][5];
                    item.sendtime = (string) table.Rows[i][6];
                    list.Add(item);
                }
            }
            return list;
        }

        public List<IMBean> queryImAllData(string tableName)
        {
            List<IMBean> list = new List<IMBean>();
            DataTable table = new DataTable();
            // Same row mapping as queryImData without filters; the whole table is loaded into the
            // list.
            string sql = "select   *   from   " + quoteName(tableName);
            table = this.dbAccess.QueryDataTable(sql);
            if (table.Rows.Count > 0)
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    IMBean item = new IMBean();
                    item.msgId = (int) table.Rows[i][0];
                    item.title = (string) table.Rows[i][1];
                    item.msgType = (string) table.Rows[i][2];
                    item.sender = (string) table.Rows[i][3];
                    item.receivers = (string) table.Rows[i][4];
                    item.content = (string) table.Rows[i][5];
                    item.sendtime = (string) table.Rows[i][6];
                    list.Add(item);
                }
            }
            return list;
        }

        public string getTodayTable()
        {
            // Recomputed from the clock each call, so it can differ from todayTable until the
            // timer notices a rollover.
            string yearText = DateTime.Now.ToString("yyyy");
            return ("IM_LOG_" + yearText);
        }

        public void createSecurityTable()
        {
            string tableName = "LOGIN_SECURITY_LOG";
            if (!this.checkExistSqlServerDb(tableName))
            {
                RTXLogInfo.startLog();
                string sql = " CREATE TABLE " + tableName + "( ";
                // LOG_ID is bigint, which is why querySLogData converts it rather than casting.
                sql = ((((sql + " LOG_ID bigint  identity(1,1)   primary   key," + " UIN varchar(10) ,") + " USER_NAME varchar(50)," + " LOGIN_IP varchar(50) ,") + " LOGIN_ACTION varchar(20) ," + " LOGIN_RESULT varchar(20) ,") + " LOGIN_TIME varchar(20) ,") + " MODE varchar(10)  )";
                this.dbAccess.ExecSql(sql);
                RTXLogInfo.log("创建表" + tableName + "成功！");
            }
        }

        public void SecurityLog2DB(SecurityLogBean slBean)
        {
            string sql = " insert into LOGIN_SECURITY_LOG ";
            // LOG_ID is omitted so its identity supplies the value.
            sql = (sql + "(UIN ,USER_NAME,LOGIN_IP ,LOGIN_ACTION ,LOGIN_RESULT ,LOGIN_TIME,MODE ) values") + "('" + escapeSql(slBean.uin) + "','" + escapeSql(slBean.userName) + "','" + escapeSql(slBean.loginIp) + "','" + escapeSql(slBean.loginAction) + "','" + escapeSql(slBean.loginResult) + "','" + escapeSql(slBean.loginTime) + "','" + escapeSql(slBean.mode) + "')";
            int result = this.dbAccess.ExecSql(sql);
            if (result > 0)
            {
                RTXLogInfo.log(slBean.userName + "安全日志同步成功！");
            }
            else
            {
                RTXLogInfo.log(slBean.userName + "安全日志同步失败！");
            }
        }

        public List<SecurityLogBean> querySLogData(string userName, string action, string startTime, string endTime)
        {
            List<SecurityLogBean> list = new List<SecurityLogBean>();
            DataTable table = new DataTable();
            string sql = "select   *   from   LOGIN_SECURITY_LOG  where 1 =1";
            if ((userName != null) && (userName.Trim() != ""))
            {
                sql = sql + " and USER_NAME like '" + escapeSql(userName) + "%' ";
            }
            // action is not trimmed. Null, empty or "全部" skips the filter, "登录" maps to login, and
            // anything else, whitespace included, filters on logout.
            if (((action != null) && (action != "")) && (action != "全部"))
            {
                string actionValue = "";
                if (action == "登录")
                {
                    actionValue = "login";
                }
                else
                {
                    actionValue = "logout";
                }
                sql = sql + " and LOGIN_ACTION='" + actionValue + "' ";
            }
            if ((startTime != null) && (startTime.Trim() != ""))
            {
                sql = sql + " and LOGIN_TIME >= '" + escapeSql(startTime) + "' ";
            }
            if ((endTime != null) && (endTime.Trim() != ""))
            {
                sql = sql + " and LOGIN_TIME <='" + escapeSql(endTime) + "' ";
            }
            table = this.dbAccess.QueryDataTable(sql);
            if (table.Rows.Count > 0)
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    SecurityLogBean item = new SecurityLogBean();
                    // A bigint column arrives as a boxed long, so a direct int cast would throw.
                    // Convert.ToInt32 narrows it and throws OverflowException above
                    // Int32.MaxValue.
                    item.logId = Convert.ToInt32(table.Rows[i][0]);
                    item.uin = (string) table.Rows[i][1];
                    item.userName = (string) table.Rows[i][2];
                    item.loginIp = (string) table.Rows[i][3];
                    item.loginAction = (string) table.Rows[i][4];
                    item.loginResult = (string) table.Rows[i][5];
                    item.loginTime = (string) table.Rows[i][6];
                    item.mode = (string) table.Rows[i][7];
                    list.Add(item);
                }
            }
            return list;
        }

        public void close()
        {
            // Closes the query connection of whichever instance dbAccess holds at that moment.
            this.dbAccess.CloseQueryConn();
        }

        public List<string> getTables(DateTime startTime, DateTime endTime)
        {
            int startYear = startTime.Year;
            int endYear = endTime.Year;
            List<string> list = new List<string>();
            // Yields one name per calendar year from startTime's year through endTime's,
            // inclusive. Years Y to Y+2 give three names, and an end year before the start year
            // gives an empty list. Names are not checked for existence.
            for (int i = startYear; i < (endYear + 1); i++)
            {
                string item = "IM_LOG_" + i;
                list.Add(item);
            }
            return list;
        }

        public void BackupDB(string baseName, string backupFile)
        {
            string dbUrl = "";
            string dbType = ConfigXml.loadConfig(ConfigXml.DB_TYPE);
            if (dbType.Equals("sqlserver"))
            {
                dbUrl = ConfigXml.loadConfig(ConfigXml.DB_URL_CONN_SQLSERVER);
            }
            else
            {
                dbUrl = ConfigXml.loadConfig(ConfigXml.DB_URL_CONN_MYSQL);
            }
            // A SqlConnection is opened whichever connection string DB_TYPE selected.
            SqlConnection connection = new SqlConnection(dbUrl);
            SqlCommand command = new SqlCommand();
            command.CommandType = CommandType.Text;
            command.Connection = connection;
            // Database name and target file both go in as parameters, with null sent as empty
            // text. WITH INIT overwrites existing backup sets in the file.
            command.CommandText = "backup database @baseName to disk=@backupFile with init";
            command.Parameters.AddWithValue("@baseName", baseName ?? "");
            command.Parameters.AddWithValue("@backupFile", backupFile ?? "");
            try
            {
                connection.Open();
                command.ExecuteNonQuery();
                RTXLogInfo.log("备份数据库“" + baseName + "”成功!");
            }
            catch (Exception exception)
            {
                // Failures are logged and rethrown to the caller.
                RTXLogInfo.log("备份失败，错误信息：" + exception.Message);
                throw;
            }
            finally
            {
                // Runs on success and failure alike, so the connection is always closed and
                // disposed.
                connection.Close();
                connection.Dispose();
            }
        }

        public bool checkLink(string dburl)
        {
            try
            {
                // Succeeds only if a query connection opens and closes again, so the method
                // returns true or throws and never returns false.
                Eltemex.Data.DbAccess access = new Eltemex.Data.DbAccess(dburl);
                access.OpenQueryConn();
                access.CloseQueryConn();
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return true;
        }

        public List<Hashtable> QueryDataTable(string sql)
        {
            DataTable table = new DataTable();
            List<Hashtable> list = new List<Hashtable>();
            // The caller's SQL text runs exactly as given.
            table = this.dbAccess.QueryDataTable(sql);
            if (table.Rows.Count > 0)
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    Hashtable item = new Hashtable();
                    int columnCount = table.Columns.Count;
                    for (int j = 0; j < columnCount; j++)
                    {
                        object value = table.Rows[i][j];
                        // Each row becomes a Hashtable keyed by column name, with every value
                        // turned to text; DBNull.ToString() gives an empty string.
                        item.Add(table.Columns[j].ToString(), value.ToString());
                    }
                    list.Add(item);
                }
            }
            return list;
        }
    }
}
