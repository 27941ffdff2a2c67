/*
 * Sets up a fresh sync environment and gives the tests helpers to reach it. Reset deletes the
 * saved config, the forbidden-user list, rtxserver.xml and the photo folder, re-creates the
 * defaults through ConfigXml and ForbiddenUserClass, and points the MySQL connection setting at
 * Connection. It then rebuilds the source tables with fixed rows. Sql and Value run statements
 * against that same database, each on its own connection. Rtx and SaveRtx read and write
 * rtxserver.xml under Base, and Organisation and Account turn that XML into strings the tests
 * compare.
 */
using System;
using System.IO;
using System.Xml;
using MySql.Data.MySqlClient;
using RTXDataSyncService;

namespace Backend.Tests
{
    /// <summary>
    /// A fresh RTXDataSyncService setup: default settings pointed at the test MariaDB that
    /// .ci/run starts and at the RTX stand-in, an empty RTX server, and a source organisation
    /// in the tables the default queries read.
    /// </summary>
    public static class Source
    {
        /// <summary>
        /// The same database, user and password that Reset creates the tables in; utf8mb4 carries
        /// the Chinese names in the seed rows.
        /// </summary>
        public const string Connection = "Server=127.0.0.1;Port=3306;Database=rtxsync;User Id=rtx;Password=rtx;CharSet=utf8mb4;SslMode=None";
        /// <summary>
        /// The directory of the running test assembly; every file the helpers touch is under it.
        /// </summary>
        public static readonly string Base = AppDomain.CurrentDomain.BaseDirectory + "/";

        public static void Reset()
        {
            // File.Delete does nothing when the file is missing, so Reset also works on a first
            // run.
            File.Delete(Base + "/config/config.xml");
            File.Delete(Base + "/config/forbiddenUsers.xml");
            File.Delete(Base + "rtxserver.xml");
            // Directory.Delete throws on a missing folder, hence the Exists check; the recursive
            // flag removes saved photos with it.
            if (Directory.Exists(Base + "photo")) Directory.Delete(Base + "photo", true);
            // Runs after the deletes, so these calls find no saved files; the two saves below then
            // set only the connection and the interval.
            ConfigXml.initConfig();
            ForbiddenUserClass.initUserConfig();
            ConfigXml.save(ConfigXml.DB_URL_CONN_MYSQL, Connection);
            ConfigXml.save(ConfigXml.RTX_INTERVAL_TIME, "0");
            // The IM log table name carries the current year, so only this year's table is
            // dropped. Seed shape: department 2 sits under 1, and both belong to subcompany 2,
            // which sits under 1. u1 is in department 1 with status '0', u2 is in department 2
            // with status '1', and u3 is in department 2 with empty contact fields.
            Sql("DROP TABLE IF EXISTS department, user, user_priv, HrmSubCompany, LOGIN_SECURITY_LOG, IM_LOG_" + DateTime.Now.Year,
                "CREATE TABLE department (dept_id int, dept_parent int, dept_name varchar(50), subcompanyid1 int)",
                "CREATE TABLE user_priv (user_priv int, priv_name varchar(50))",
                "CREATE TABLE user (user_id int, user_accounts varchar(50), password varchar(50), user_name varchar(50), sex varchar(2), tel_no_dept varchar(20), mobil_no varchar(20), email varchar(50), fax_no_dept varchar(20), add_home varchar(50), post_no_home varchar(10), user_priv int, dept_id int, user_status char(1))",
                "CREATE TABLE HrmSubCompany (id int, supsubcomid int, subcompanyname varchar(50))",
                "INSERT INTO department VALUES (1, 0, '总部', 2), (2, 1, '销售', 2)",
                "INSERT INTO user_priv VALUES (1, '经理')",
                "INSERT INTO user VALUES (1, 'u1', 'p1', '张三', '1', '010-1', '139', 'u1@a.cn', '', '北京', '100000', 1, 1, '0'),"
                    + " (2, 'u2', 'p2', '李四', '0', '010-2', '138', 'u2@a.cn', '', '上海', '200000', 1, 2, '1'),"
                    + " (3, 'u3', 'p3', '王五', '0', '', '', '', '', '', '', 1, 2, '0')",
                "INSERT INTO HrmSubCompany VALUES (1, 0, '集团'), (2, 1, '分公司')");
        }

        /// <summary>
        /// Opens one connection for all statements and runs them in order. A failing statement
        /// throws and the rest are not run, while earlier ones stay applied because no transaction
        /// wraps them.
        /// </summary>
        public static void Sql(params string[] statements)
        {
            using (MySqlConnection conn = new MySqlConnection(Connection))
            {
                conn.Open();
                foreach (string sql in statements)
                {
                    new MySqlCommand(sql, conn).ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// ExecuteScalar returns the first column of the first row, null when no row comes back,
        /// and DBNull for a SQL NULL.
        /// </summary>
        public static object Value(string sql)
        {
            using (MySqlConnection conn = new MySqlConnection(Connection))
            {
                conn.Open();
                return new MySqlCommand(sql, conn).ExecuteScalar();
            }
        }

        /// <summary>The RTX stand-in's data, as it stands now.</summary>
        public static XmlDocument Rtx()
        {
            // A missing file reads as an empty RTXServer root, so tests can inspect the RTX side
            // before anything has been written.
            XmlDocument doc = new XmlDocument();
            if (File.Exists(Base + "rtxserver.xml")) doc.Load(Base + "rtxserver.xml");
            else doc.LoadXml("<RTXServer/>");
            return doc;
        }

        public static void SaveRtx(XmlDocument doc)
        {
            // Overwrites the whole file; later Rtx calls load this content back.
            doc.Save(Base + "rtxserver.xml");
        }

        /// <summary>Department paths and their users' names, e.g. "总部:u1;总部\销售:u2;".</summary>
        public static string Organisation()
        {
            string text = "";
            // Visits every Department at any depth, in document order. Each one adds a segment, so
            // a department with no users still appears as "path:;".
            foreach (XmlElement dept in Rtx().SelectNodes("//Department"))
            {
                string path = dept.GetAttribute("Name");
                // Climbs the parents while they are Department elements and prefixes each name
                // with a backslash, e.g. 销售 under 总部 becomes 总部\销售; the climb stops at the root
                // element.
                for (XmlElement up = (XmlElement)dept.ParentNode; up.Name == "Department"; up = (XmlElement)up.ParentNode)
                    path = up.GetAttribute("Name") + "\\" + path;
                text += path + ":";
                // Only direct User children count, so the users of a sub-department are listed
                // under that sub-department's own path.
                foreach (XmlElement user in dept.SelectNodes("User")) text += user.GetAttribute("Name") + ",";
                // Removes the comma after the last user name, then closes the segment.
                text = text.TrimEnd(',') + ";";
            }
            return text;
        }

        public static string Account(string name, string attribute)
        {
            // Takes the first Account anywhere in the file with that Name. The result is null when
            // none matches, and empty when it matches but lacks the attribute.
            XmlElement account = (XmlElement)Rtx().SelectSingleNode("//Account[@Name='" + name + "']");
            return account == null ? null : account.GetAttribute(attribute);
        }
    }
}
