/*
 * The contract every database back end fulfils for this program. Callers pick an implementation
 * and must call initConn before QueryDataTable, as SqlClass does. Each result row comes back as a
 * Hashtable keyed by column name, which SqlClass reads with keys such as "departmentname".
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RTXDataSyncConfig.db
{
    /// <summary>
    /// The message and security log store, and the source database's queries: DBControl for
    /// SQL Server, DBMySqlControl for MySQL.
    /// </summary>
    internal interface DBInterface
    {
        void startCreateTable();
        void init();
        void initConn();
        void ImMsg2Db(IMBean bean);
        void buildDatabase();
        bool checkExistSqlServerDb(string tableName);
        List<IMBean> queryImData(string tableName, string userName, string msgType, string keyWord, string startTime, string endTime);
        List<IMBean> queryImAllData(string tableName);
        string getTodayTable();
        void createSecurityTable();
        void SecurityLog2DB(SecurityLogBean slBean);
        List<SecurityLogBean> querySLogData(string userName, string action, string startTime, string endTime);
        void close();
        List<string> getTables(DateTime startTime, DateTime endTime);
        void BackupDB(string baseName, string backupFile);
        bool checkLink(string dburl);
        /// <summary>
        /// Returns one Hashtable per row; SqlClass treats an empty list as "no such record" when
        /// walking parent links.
        /// </summary>
        List<Hashtable> QueryDataTable(string sql);
    }
}
