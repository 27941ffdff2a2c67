/*
 * Keeps application settings in config/config.xml under the application base directory, one child
 * element per key under a config root element. initConfig must run first: it sets the static file
 * path that save and loadConfig use, and writes a default document if the file does not exist.
 * save and loadConfig each reload the whole file on every call, so nothing is cached and every
 * save rewrites the file. Keys are element names that are also used as XPath expressions relative
 * to the root.
 */
using System;
using System.IO;
using System.Xml;

namespace ValreMex
{
    /// <summary>
    /// 配置文件操作对象
    /// </summary>
    public class ConfigXml
    {
        /// <summary>
        /// These values are the element names on disk and the XPath passed to SelectSingleNode, so
        /// they must stay valid XML names; renaming one leaves the value already stored under the
        /// old name unreachable.
        /// </summary>
        public static string RTX_SERVER_IP = "rtx_server_ip";
        public static string RTX_SERVER_PORT = "rtx_server_port";
        public static string DB_URL_CONN = "db_url_conn";
        public static string DB_TYPE = "db_type";
        public static string SECURITY_PATH = "security_log_path";
        public static string SYC_EXE_LOG = "syc_exe_log";
        /// <summary>
        /// RTX_SIGNS is not written into the default file, so loadConfig returns "" for it until
        /// save adds the element.
        /// </summary>
        public static string RTX_SIGNS = "rtx_signs";






        // 闹钟TIME_HOUR
        public static string TIME_HOUR = "TIME_HOUR";

        // 闹钟TIME_MINUTE
        public static string TIME_MINUTE = "TIME_MINUTE";

        //开机启动
        public static string START_WITH_SYSTEM = "START_WITH_SYSTEM";

        // 文件切换
        public static string TIME_MIN = "TIME_MIN";
        // 文件切换
        public static string COUNT_LINE = "COUNT_LINE";

        //  热键切换文件
        public static string KEY_MIN = "KEY_MIN";

        //配置文件名
        private static string configFileName;

        /// <summary>
        /// 配置文件初始化
        /// </summary>
        public static void initConfig()
        {
            string path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "/config/";
           
            // configFileName stays null until this runs, so save or loadConfig called before
            // initConfig fail on Load.
            configFileName = path + "config.xml";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // An existing file is left untouched even if it lacks some keys; those keys then read
            // as "" through loadConfig.
            FileInfo configFile = new FileInfo(configFileName);
            if (!configFile.Exists)
            {
                // The empty file is created and its handle released before Save, which then
                // overwrites it with the full document.
                FileStream fs = configFile.Create();
                fs.Close();
                XmlDocument xc = new XmlDocument();
                XmlNode conf = xc.CreateElement("config");
                XmlNode ip = xc.CreateElement(RTX_SERVER_IP);
                // Every value is stored as element text, so numbers and flags such as "8006" or
                // "True" come back as strings that callers must parse.
                ip.InnerText = "127.0.0.1";
                XmlNode port = xc.CreateElement(RTX_SERVER_PORT);
                port.InnerText = "8006";
                XmlNode dbUrl = xc.CreateElement(DB_URL_CONN);
                 dbUrl.InnerText = "Data Source=203.0.113.10;User ID=RTXUSER;PWD=<password>;Initial Catalog=RTX;Persist Security Info=False;Pooling=true;Min Pool Size=5;Max Pool Size=50;";

                 XmlNode dbType = xc.CreateElement(DB_TYPE);
                 dbType.InnerText = "sqlserver";
                 XmlNode securityPath = xc.CreateElement(SECURITY_PATH);
                 securityPath.InnerText = "D:/Program Files/Tencent/RTXServer/Logs/Security/";
                 XmlNode sycExeLog = xc.CreateElement(SYC_EXE_LOG);
                 sycExeLog.InnerText = "True";


                 XmlNode timeHour = xc.CreateElement(TIME_HOUR);
                 timeHour.InnerText = "0";
                 XmlNode timeMinute = xc.CreateElement(TIME_MINUTE);
                 timeMinute.InnerText = "0";

                 XmlNode timeMin = xc.CreateElement(TIME_MIN);
                 timeMin.InnerText = "0";

                 XmlNode startWithSystem = xc.CreateElement(START_WITH_SYSTEM);
                 startWithSystem.InnerText = "0";

                 XmlNode countLine = xc.CreateElement(COUNT_LINE);
                 countLine.InnerText = "0";

                 XmlNode keyMin = xc.CreateElement(KEY_MIN);
                 keyMin.InnerText = "0";


                // The root must be attached to the document before Save; child order only affects
                // the file layout, since lookups go by name.
                xc.AppendChild(conf);
                conf.AppendChild(ip);
                conf.AppendChild(port);
                conf.AppendChild(sycExeLog);
                conf.AppendChild(dbUrl);
                conf.AppendChild(dbType);
                conf.AppendChild(securityPath);
                conf.AppendChild(timeHour);
                conf.AppendChild(timeMinute);
                conf.AppendChild(timeMin);
                conf.AppendChild(startWithSystem);
                conf.AppendChild(countLine);
                conf.AppendChild(keyMin);
                xc.Save(configFileName);
            }
        }

        public static void save(string key, string value)
        {
            XmlDocument xc = new XmlDocument();
            // Load throws if the file is missing or is not well-formed XML, and the exception
            // reaches the caller.
            xc.Load(configFileName);
            XmlNode nd = xc.DocumentElement;
            // A plain name such as "rtx_server_port" matches the first direct child of the root
            // with that name.
            XmlNode kNode = nd.SelectSingleNode(key);
            // Unknown keys are added as new elements, so save can also create settings that
            // initConfig never wrote; CreateElement throws if the key is not a valid XML name.
            if (kNode == null)
            {
                kNode = xc.CreateElement(key);
                nd.AppendChild(kNode);
            }
            kNode.InnerText = value;
            xc.Save(configFileName);
        }

        public static string loadConfig(string key)
        {
            XmlDocument xc = new XmlDocument();
            xc.Load(configFileName);
            XmlNode nd = xc.DocumentElement;
            XmlNode kNode = nd.SelectSingleNode(key);
            // A missing key yields "" rather than null, so callers cannot tell an absent key from
            // an empty value.
            if (kNode == null)
            {
                return "";
            }
            return kNode.InnerText;
        }
    }
}
