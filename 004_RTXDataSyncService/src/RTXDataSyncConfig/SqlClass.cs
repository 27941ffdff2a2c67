/*
 * Reads companies, departments and users from the source database into two dictionaries:
 * department paths keyed by themselves, and users keyed by "login@path". Every SQL statement is a
 * configured template whose placeholders (@pid, @subcompanyid1, @departmentid) are filled by plain
 * string replacement. Each path is built by walking parent links upward, one query per level. The
 * connection is opened in the constructor and reused by every later call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RTXDataSyncConfig.db;
using RTXDataSyncService;

namespace RTXDataSyncConfig
{
    /// <summary>
    /// Reads the organisation from the source database without a tree: the same settings, markers
    /// and column names as UserSelectForm, through DBInterface so that MySQL works. Users ticked
    /// in UserSelectForm (ForbiddenUserClass, by lastname) are left out.
    /// </summary>
    public class SqlClass
    {
        /// <summary>
        /// The connection shared by all queries, opened by initConn in the constructor.
        /// </summary>
        private DBInterface db;

        /// <summary>
        /// These initializers read the configuration when the object is created, so settings saved
        /// afterwards need a new SqlClass.
        /// </summary>
        private string company = ConfigXml.loadConfig(ConfigXml.SELECT_COMPANY);
        private string subCompanysql = ConfigXml.loadConfig(ConfigXml.QUERY_DB_SUBCOM_INIT);
        private string strSql = ConfigXml.loadConfig(ConfigXml.QUERY_DB_DEPART_INIT);
        private string strParentSql = ConfigXml.loadConfig(ConfigXml.QUERY_DB_PARENTDEPART_INIT);
        private string strUserSql = ConfigXml.loadConfig(ConfigXml.QUERY_DB_USER_INIT);

        public SqlClass()
        {
            // Any DB_TYPE other than "sqlserver" selects DBMySqlControl.
            if (ConfigXml.loadConfig(ConfigXml.DB_TYPE).Equals("sqlserver"))
            {
                db = new DBControl();
            }
            else
            {
                db = new DBMySqlControl();
            }
            db.initConn();
        }

        /// <summary>
        /// 查询组织架构：each selected company ("3;7;"), or with none selected the departments at
        /// the top level, into department paths and "login@path" users.
        /// </summary>
        public void querySubCompany(Dictionary<String, String> departName, Dictionary<String, UserInfo> userList)
        {
            // Loads the list of excluded users before queryDepartUserInfo checks any user row.
            ForbiddenUserClass.initConfig();
            // With no company selected, departments are queried with an empty @subcompanyid1 and
            // their paths get no company prefix.
            if (company == "")
            {
                queryDepart(departName, userList, "", "");
                return;
            }
            string[] strs = company.Split(';');
            // The loop bound always skips the last split entry, which relies on the trailing ';'.
            // For example "3;7;" gives 3 and 7, while "3;7" gives only 3.
            for (int k = 0; k < strs.Length - 1; k++)
            {
                List<Hashtable> rows = db.QueryDataTable(subCompanysql.Replace("@pid", strs[k]));
                if (rows.Count > 0)
                {
                    // queryParentSubCompany is given the parent id, so it returns only the
                    // ancestors, and the company's own name is appended after them. A parent path
                    // "A" and name "B" give "A\B".
                    string path = queryParentSubCompany(rows[0]["supsubcomid"].ToString());
                    path = (path == "" ? "" : path + "\\") + rows[0]["companyname"];
                    // Dictionary.Add throws ArgumentException on a duplicate key, so two companies
                    // or departments with the same full path stop the read.
                    departName.Add(path, path);
                    queryDepart(departName, userList, path, strs[k]);
                }
            }
        }

        private void queryDepart(Dictionary<String, String> departName, Dictionary<String, UserInfo> userList, string subpath, string subId)
        {
            foreach (Hashtable row in db.QueryDataTable(strSql.Replace("@subcompanyid1", subId)))
            {
                string parentDepart = queryParenDepartPath(row["supdepid"].ToString());
                // The path is the company path, then the department's ancestor path, then its own
                // name. Subpath "A\B", ancestors "D1" and name "D2" give "A\B\D1\D2".
                string path = subpath != "" ? subpath + "\\" : "";
                path += (parentDepart == "" ? "" : parentDepart + "\\") + row["departmentname"];
                departName.Add(path, path);
                queryDepartUserInfo(userList, path, row["departId"].ToString());
            }
        }

        private void queryDepartUserInfo(Dictionary<String, UserInfo> userList, string deptpath, string departid)
        {
            foreach (Hashtable row in db.QueryDataTable(strUserSql.Replace("@departmentid", departid)))
            {
                // Every column is read through ToString, and sex must be numeric text or
                // Convert.ToInt32 throws FormatException.
                UserInfo info = new UserInfo();
                info.bstrUserName = row["username"].ToString();
                info.bstrName = row["truename"].ToString();
                info.bstrPwd = row["password"].ToString();
                info.bstrPhone = row["telephone"].ToString();
                info.bstrMobile = row["mobile"].ToString();
                info.lGender = Convert.ToInt32(row["sex"].ToString());
                info.bstrEMail = row["email"].ToString();
                info.jobactivity = row["position"].ToString();
                info.depart = deptpath;
                info.bstrFax = row["fax"].ToString();
                info.bstrAddress = row["homeaddress"].ToString();
                info.bstrPostCode = row["postcode"].ToString();
                // Rows with an empty login are dropped, and the exclusion check matches on
                // lastname, not on the login.
                if (info.bstrUserName != "" && !ForbiddenUserClass.exist(row["lastname"].ToString()))
                {
                    // The key joins login and department path, so one login in two departments
                    // gives two entries, while the same pair twice throws.
                    userList.Add(info.bstrUserName + "@" + info.depart, info);
                }
            }
        }

        /// <summary>
        /// The backslash path of a company from the top down, "" for none.
        /// </summary>
        public string queryParentSubCompany(string id)
        {
            return queryPath(subCompanysql, id, "supsubcomid", "companyname");
        }

        /// <summary>
        /// The backslash path of a department from the top down, "" for none.
        /// </summary>
        public string queryParenDepartPath(string id)
        {
            return queryPath(strParentSql, id, "supdepid", "departmentname");
        }

        /// <summary>
        /// Each row's name is put in front of the path, then its parent id is queried, until a
        /// query returns no row. For example, id 9 named "Sales" with parent 4 named "East" gives
        /// "East\Sales". The parent chain must end at an id with no row, since the loop has no
        /// depth limit.
        /// </summary>
        private string queryPath(string sql, string id, string parentColumn, string nameColumn)
        {
            string path = "";
            List<Hashtable> rows = db.QueryDataTable(sql.Replace("@pid", id));
            while (rows.Count > 0)
            {
                path = rows[0][nameColumn] + (path == "" ? "" : "\\" + path);
                rows = db.QueryDataTable(sql.Replace("@pid", rows[0][parentColumn].ToString()));
            }
            return path;
        }
    }
}
