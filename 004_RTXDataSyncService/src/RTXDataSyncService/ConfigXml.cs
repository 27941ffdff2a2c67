/*
 * Keeps the service's settings in one XML file, config/config.xml under the application's base
 * directory, with one child element of the root <config> per setting. initConfig must run first:
 * it sets the shared static path that every other method checks, and on first run it writes the
 * file with default values. save and loadConfig write and read an element's text by name, while
 * addAttr and loadAttr do the same for one attribute on a named element. Each call opens and
 * parses the whole file, and each write rewrites all of it, so no document is cached between
 * calls.
 */
using System;
using System.Xml;
using System.IO;

namespace RTXDataSyncService
{

    public class ConfigXml
    {
        /// <summary>
        /// Each constant's string, not its field name, is the element name in the file, and several
        /// differ: RTX_INTERVAL_TIME reads the element RTX_INERVIEW_TIME and THIRD_AUTH_HTTP reads
        /// THIRD_AUTH_ADDRESS_HTTP. The fields are not readonly, so assigning one changes which
        /// element every later lookup uses.
        /// </summary>
        public static string RTX_SERVER_IP = "RTX_SERVER_IP";
        public static string RTX_SERVER_PORT = "RTX_SERVER_PORT";

        /// <summary>
        /// Not every key here gets a default in initConfig (this one, START_WITH_SYSTEM,
        /// LOGIN_OK_SEND and REMOTE_USED are among those absent), so loadConfig returns an empty
        /// string for them until save creates the element.
        /// </summary>
        public static string RTX_TITLE = "APP_TITLE";

        //是否自动启动
        public static string START_WITH_SYSTEM = "START_WITH_SYSTEM";

        //是否用户登陆后主动发送一条消息
        public static string LOGIN_OK_SEND = "LOGIN_OK_SEND";

        //是否启用远程连接
        public static string REMOTE_WAN_USED = "REMOTE_USED";

        public static string WAN_HTTP_IP = "WAN_HTTP_IP";

        public static string WAN_HTTP_PORT = "WAN_HTTP_PORT";

        public static string E_OFFICE_IP = "E_OFFICE_IP";

        public static string E_OFFICE_PORT = "E_OFFICE_PORT";



        public static string RTX_SERVER_WAN_IP = "RTX_SERVER_WAN_IP";

        public static string RTX_SERVER_TIMEBUCKET = "RTX_SERVER_TIMEBUCKET";

        public static string RTX_SERVER_TIMEH = "RTX_SERVER_TIMEH";

        public static string RTX_SERVER_TIMEMIN = "RTX_SERVER_TIMEMIN";

        public static string AD_LDAP_URL = "AD_LDAP_URL";



        public static string THIRD_AUTH_GUID = "THIRD_AUTH_GUID";

        public static string THIRD_AUTH_APP_NAME = "THIRD_AUTH_APP_NAME";

        public static string DB_URL_CONN_SQLSERVER = "DB_URL_CONN_SQLSERVER";

        public static string DB_URL_CONN_MYSQL = "DB_URL_CONN_MYSQL";

        public static string DB_TYPE = "DB_TYPE";

        public static string RTX_INTERVAL_TIME = "RTX_INERVIEW_TIME";

        public static string SYNC_ADDRESS = "SYNC_ADDRESS";

        public static string QUERY_DB_COMPANY = "QUERY_DB_COMPANY";

        public static string QUERY_DB_SUBCOM_INIT = "QUERY_SUBCOM_INIT";

        public static string QUERY_DB_USER_INIT = "QUERY_DB_USER_INIT";

        public static string QUERY_DB_DEPART_INIT = "QUERY_DB_DEPART_INIT";


        public static string QUERY_DB_PARENTDEPART_INIT = "QUERY_DB_PARENTDEPART_INIT";

        public static string SELECT_COMPANY = "SELECT_COMPANY_ID";

        public static string CHECK_START_SERVER = "CHECK_START_SERVER";

        public static string THIRD_AUTH_HTTP = "THIRD_AUTH_ADDRESS_HTTP";

        public static string THIRD_AUTH_SQL = "THIRD_AUTH_SQL";

        public static string THIRD_AUTH_WEBSERVICE = "THIRD_AUTH_WEBSERVICE";

        public static string THREADS = "THREADS";
        

        /// <summary>
        /// Null until initConfig runs; save, loadConfig, addAttr and loadAttr treat null or empty
        /// as not initialized and call initConfig instead of touching the file.
        /// </summary>
        private static string configFileName;

        /// <summary>
        /// Sets the path and writes defaults only when the file does not exist yet. An existing
        /// file is left as is, so edited values survive restarts, and defaults added here later
        /// never reach a file that already exists.
        /// </summary>
        public static void initConfig()
        {
            // Built from the application's base directory rather than the working directory, so
            // the file sits beside the executable however the process is started.
            String folder = AppDomain.CurrentDomain.BaseDirectory + "/config/";

            configFileName = folder + "config.xml";

            // The folder has to exist before FileInfo.Create, which does not create missing
            // directories.
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            FileInfo fi = new FileInfo(configFileName);
            if (!fi.Exists)
            {
                // The empty file is created and its handle closed at once, so nothing holds the
                // path when xmlDoc.Save rewrites it below.
                FileStream fs = fi.Create();

                fs.Close();

                XmlDocument xmlDoc = new XmlDocument();

                XmlNode rootNode = xmlDoc.CreateElement("config");

                XmlNode node1 = xmlDoc.CreateElement(RTX_SERVER_IP);
                node1.InnerText = "127.0.0.1";

                XmlNode node2 = xmlDoc.CreateElement(RTX_SERVER_PORT);
                node2.InnerText = "8006";

                XmlNode node31 = xmlDoc.CreateElement(E_OFFICE_IP);
                node31.InnerText = "127.0.0.1";

                XmlNode node32 = xmlDoc.CreateElement(E_OFFICE_PORT);
                node32.InnerText = "8082";

                XmlNode node4 = xmlDoc.CreateElement(RTX_SERVER_TIMEH);
                node4.InnerText = "00";

                XmlNode node5 = xmlDoc.CreateElement(RTX_SERVER_TIMEMIN);
                node5.InnerText = "00";

                XmlNode node6 = xmlDoc.CreateElement(RTX_SERVER_TIMEBUCKET);
                // Written empty, so loadConfig returns the same empty string for this key as for a
                // missing one.
                node6.InnerText = "";

                // These element names are literals rather than constants of this class, so code
                // reading them must pass the same spelling, GRIL included.
                XmlNode node7 = xmlDoc.CreateElement("BOY");
                node7.InnerText = "1";

                XmlNode node8 = xmlDoc.CreateElement("GRIL");
                node8.InnerText = "0";

                XmlNode node9 = xmlDoc.CreateElement("JOBTITLENAME");
                node9.InnerText = "1";

                XmlNode node10 = xmlDoc.CreateElement("POSTCODE");
                node10.InnerText = "1";


                XmlNode node11 = xmlDoc.CreateElement("OFFICETEL");
                node11.InnerText = "1";


                XmlNode node12 = xmlDoc.CreateElement("EMAIL");
                node12.InnerText = "1";


                XmlNode node13 = xmlDoc.CreateElement("PHONE");
                node13.InnerText = "1";


                XmlNode node14 = xmlDoc.CreateElement(SYNC_ADDRESS);
                node14.InnerText = "1";


                XmlNode node15 = xmlDoc.CreateElement(CHECK_START_SERVER);
                node15.InnerText = "1";

                //第三方认证部分 guid
                XmlNode node16 = xmlDoc.CreateElement(THIRD_AUTH_GUID);
                node16.InnerText = "{00000000-0000-0000-0000-000000000000}";

                XmlNode node17 = xmlDoc.CreateElement(THIRD_AUTH_APP_NAME);
                node17.InnerText = "AppTest";


                XmlNode node18 = xmlDoc.CreateElement("USE_THIRD_AUTH");   //启动第三方验证
                node18.InnerText = "1";


                XmlNode node19 = xmlDoc.CreateElement(DB_URL_CONN_SQLSERVER);
                node19.InnerText = "Data Source=192.168.1.82;User ID=sa;PWD=<PASSWORD>;Initial Catalog=ecology;Persist Security Info=False;Pooling=true;Min Pool Size=5;Max Pool Size=50;";


                XmlNode node20 = xmlDoc.CreateElement(DB_URL_CONN_MYSQL);
                node20.InnerText = "Database=eoffice;Data Source=192.168.1.82;User Id=root;Password=<PASSWORD>;pooling=false;CharSet=gbk;port=3306;Allow Zero Datetime=True";

                XmlNode node21 = xmlDoc.CreateElement(DB_TYPE);
                node21.InnerText = "mysql";


                XmlNode node22 = xmlDoc.CreateElement(RTX_INTERVAL_TIME);
                node22.InnerText = "30";


                XmlNode node23 = xmlDoc.CreateElement(QUERY_DB_COMPANY);
                // The queries are stored as plain text. Markers such as '@pid', '@subcompanyid1' and
                // '@departmentid' stay inside the string as written, and whatever runs the query has
                // to fill them in.
                node23.InnerText = "select id as id,supsubcomid as pid,subcompanyname as companyname from HrmSubCompany " ;


                XmlNode node24 = xmlDoc.CreateElement(QUERY_DB_SUBCOM_INIT);
                node24.InnerText = "select id as id,supsubcomid as supsubcomid,subcompanyname as companyname from HrmSubCompany where id ='@pid'";

                XmlNode node25 = xmlDoc.CreateElement(QUERY_DB_USER_INIT);
                node25.InnerText = " select  a.user_id   as id, a.user_accounts as username, a.password   as password,  a.user_name   as truename, a.sex   as sex,  a.tel_no_dept   as telephone, a.mobil_no as mobile, a.email   as email,  a.fax_no_dept   as fax, a.add_home   as homeaddress, a.post_no_home   as postcode, b.priv_name   as position , c.dept_name  as departname, a.user_name as lastname from user a,user_priv b ,department c where (a.user_status ='0'  or a.user_status ='1' or a.user_status ='2' or a.user_status='3') and a.user_priv= b.user_priv  and a.dept_id= c.dept_id and  a.dept_id = '@departmentid'";

                XmlNode node26 = xmlDoc.CreateElement(QUERY_DB_DEPART_INIT);
                node26.InnerText = "select DEPT_ID as departId, dept_parent as supdepid,dept_name as departmentname from department order by supdepid";


                XmlNode node27 = xmlDoc.CreateElement(QUERY_DB_PARENTDEPART_INIT);
                node27.InnerText = "select dept_id as departId,dept_parent as supdepid, dept_name as departmentname from department where   DEPT_ID = '@pid'  order by supdepid";

                // Unlike the other defaults, this setting lives in attributes read with loadAttr,
                // so loadAttr("DEPART_COLUMNS", "departId") returns dept_id; loadConfig on it
                // returns an empty string because the element has no text.
                XmlElement ele = xmlDoc.CreateElement("DEPART_COLUMNS");
                ele.SetAttribute("departTable", "department");
                ele.SetAttribute("departId", "dept_id");
                ele.SetAttribute("departName", "dept_name");
                ele.SetAttribute("subDeptId", "dept_parent");

                //第三方认证配置
                XmlNode node28 = xmlDoc.CreateElement(THIRD_AUTH_HTTP);
                node28.InnerText = "http://192.168.1.82/userlogin.shtml";
                XmlNode node29 = xmlDoc.CreateElement("HTTP_INTERFACE_PARAM");
                node29.InnerText = "UserName=@username&Password=@password&method=login";
                XmlNode node30 = xmlDoc.CreateElement(THIRD_AUTH_SQL);
                node30.InnerText = "select password from user where user_accounts =@username";
                XmlNode node33 = xmlDoc.CreateElement(THIRD_AUTH_WEBSERVICE);
                node33.InnerText = "http://192.168.1.82:8082/webservice/login/login.wsdl.php";
                XmlNode node34 = xmlDoc.CreateElement("WEB_INTERFACE_PARAM");
                node34.InnerText = "UserName=@username&Password=@password";
                XmlNode node36 = xmlDoc.CreateElement("AUTH_TYPE");
                node36.InnerText = "WEBSERVICE认证";
                XmlNode node37 = xmlDoc.CreateElement("WEBSERVICE_METHOD");
                node37.InnerText = "UserLogin";
                XmlNode node38 = xmlDoc.CreateElement(THREADS);
                node38.InnerText = "10";
                XmlNode node39 = xmlDoc.CreateElement("PWD_TYPE");
                node39.InnerText = "plain";   //明文传输 plain,md5

                //结点组合
                xmlDoc.AppendChild(rootNode);
                // Append order, not creation order, sets the element order in the saved file;
                // reads find elements by name, so reordering these lines changes only the file's
                // layout.
                rootNode.AppendChild(node1);
                rootNode.AppendChild(node2);
                rootNode.AppendChild(node16);
                rootNode.AppendChild(node17);
                rootNode.AppendChild(node18);
                rootNode.AppendChild(node19);

                rootNode.AppendChild(node6);
                rootNode.AppendChild(node5);
                rootNode.AppendChild(node4);
                rootNode.AppendChild(node7);
                rootNode.AppendChild(node8);
                rootNode.AppendChild(node9);
                rootNode.AppendChild(node10);
                rootNode.AppendChild(node11);
                rootNode.AppendChild(node12);
                rootNode.AppendChild(node13);
                rootNode.AppendChild(node14);
                rootNode.AppendChild(node20);
                rootNode.AppendChild(node21);
                rootNode.AppendChild(node22);

                rootNode.AppendChild(node23);
                rootNode.AppendChild(node24);
                rootNode.AppendChild(node25);
                rootNode.AppendChild(node26);
                rootNode.AppendChild(node27);

                rootNode.AppendChild(node15);

                rootNode.AppendChild(node28);

                rootNode.AppendChild(node29);
                rootNode.AppendChild(node30);
                rootNode.AppendChild(node33);
                rootNode.AppendChild(node34);
                rootNode.AppendChild(node36);
                rootNode.AppendChild(node37);
                rootNode.AppendChild(node38);
                rootNode.AppendChild(node39);
                rootNode.AppendChild(ele);

                rootNode.AppendChild(node31);
                rootNode.AppendChild(node32);

                // Writes the whole document over the empty file created above.
                xmlDoc.Save(configFileName);
            }

        }


        /// <summary>
        /// Sets the text of the element named key, creating it at the end of &lt;config&gt; if
        /// missing, then rewrites the file. For example save("THREADS", "20") turns
        /// &lt;THREADS&gt;10&lt;/THREADS&gt; into &lt;THREADS&gt;20&lt;/THREADS&gt;, and
        /// save("NEW_KEY", "x") appends &lt;NEW_KEY&gt;x&lt;/NEW_KEY&gt;.
        /// </summary>
        public static void save(string key, string value)
        {
            XmlDocument xml = new XmlDocument();


            // When initConfig has not run, this call only initializes and returns, so value is not
            // written; the next call finds the path set.
            if ("".Equals(configFileName) || configFileName == null)
            {
                initConfig();
                return;
            }

            // FileMode.Open needs the file to exist, which initConfig ensures when it sets the
            // path.
            using (FileStream fs = new FileStream(configFileName, FileMode.Open, FileAccess.ReadWrite,
                        System.IO.FileShare.ReadWrite))
            {
                xml.Load(fs);

                XmlNode root = xml.DocumentElement;

                // key is evaluated as an XPath relative to the root, so a plain name matches a
                // direct child of <config>, and when several children share the name only the
                // first is changed.
                XmlNode node = root.SelectSingleNode(key);

                if (node == null)
                {
                    node = xml.CreateElement(key);
                    root.AppendChild(node);
                }

                node.InnerText = value;



                // The stream is closed before Save so the file is released when Save reopens the
                // same path to overwrite it; the using block's later dispose then has nothing left
                // to release.
                fs.Close();

                xml.Save(configFileName);
            }
        }

        /// <summary>
        /// Returns the text of the element named key, reading the file again on each call. A
        /// missing element and an element with empty text both give an empty string, and so does a
        /// call made before initConfig, which initializes and returns without reading.
        /// </summary>
        public static string loadConfig(string key)
        {

            if (configFileName == null || "".Equals(configFileName))
            {
                initConfig();
                return "";
            }

            using (FileStream fs = new FileStream(configFileName, FileMode.Open, FileAccess.Read, System.IO.FileShare.Read))
            {
                XmlDocument xml = new XmlDocument();
                xml.Load(fs);

                XmlNode root = xml.DocumentElement;

                XmlNode node = root.SelectSingleNode(key);

                if (node == null)
                {
                    return "";
                }

                return node.InnerText;
            }
        }


        /// <summary>
        /// Sets one attribute on the element named nodeName, creating the element at the end of
        /// &lt;config&gt; if missing; an existing attribute of that name is overwritten. As in
        /// save, nothing is written when initConfig has not run yet.
        /// </summary>
        public static void addAttr(string nodeName, string attr, string value)
        {
            XmlDocument xml = new XmlDocument();

            if ("".Equals(configFileName) || configFileName == null)
            {
                initConfig();
                return;
            }

            using (FileStream fs = new FileStream(configFileName, FileMode.Open, FileAccess.ReadWrite,
                       System.IO.FileShare.ReadWrite))
            {
                xml.Load(fs);

                XmlNode root = xml.DocumentElement;

                // The cast gives access to SetAttribute, which XmlNode does not offer.
                XmlElement node = (XmlElement)root.SelectSingleNode(nodeName);

                if (node == null)
                {
                    node = xml.CreateElement(nodeName);
                    root.AppendChild(node);
                }
                node.SetAttribute(attr, value);
                fs.Close();
                xml.Save(configFileName);
            }
        }

        /// <summary>
        /// Returns the attribute value, or an empty string when the element is missing, when the
        /// attribute is missing (XmlElement.GetAttribute returns empty then) or before initConfig
        /// has run. With the default file, loadAttr("DEPART_COLUMNS", "subDeptId") gives
        /// dept_parent.
        /// </summary>
        public static string loadAttr(string nodeName, string attr)
        {
            XmlDocument xml = new XmlDocument();

            if ("".Equals(configFileName) || configFileName == null)
            {
                initConfig();
                return "";
            }


            // Unlike loadConfig, this opens with FileShare.ReadWrite, so it can still open the
            // file while another handle has it open for writing.
            using (FileStream fs = new FileStream(configFileName, FileMode.Open, FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                xml.Load(fs);

                XmlNode root = xml.DocumentElement;

                XmlElement node = (XmlElement)root.SelectSingleNode(nodeName);

                if (node == null)
                {
                    return "";
                }

                String str = node.GetAttribute(attr);
                return str;
            }
        }


    }
}
