/*
 * Keeps a list of blocked user names in config/forbiddenUsers.xml under the application directory,
 * plus an in-memory copy for lookups. initUserConfig creates the file with an empty ForbiddenUsers
 * root and sets the path that saveConfig and delConfig need, so it must run before them.
 * initConfig reloads the static list from the file. saveConfig and delConfig change only the file,
 * so exist sees their changes only after the next initConfig.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using RTXDataSyncConfig;
namespace RTXDataSyncService
{
    /// <summary>
    /// 屏蔽用户
    /// </summary>
    public class ForbiddenUserClass
    {
        private static String configUserFileName;
        /// <summary>
        /// Public and static, so all callers share it; only initConfig fills it.
        /// </summary>
        public static List<string> list = new List<string>();

        /// <summary>
        /// 初始化用户配置
        /// </summary>
        public static void initUserConfig()
        {
            String configpath = AppDomain.CurrentDomain.BaseDirectory + "/config/";
            configUserFileName = configpath + "forbiddenUsers.xml";
            if (!Directory.Exists(configpath))
            {
                Directory.CreateDirectory(configpath);
            }
            FileInfo configFile = new FileInfo(configUserFileName);
            if (!configFile.Exists)
            {
                FileStream fs = configFile.Create();
                fs.Close();
                XmlDocument confdoc = new XmlDocument();
                XmlNode rootnode = confdoc.CreateElement("ForbiddenUsers");
                confdoc.AppendChild(rootnode);
                confdoc.Save(configUserFileName);
            }
        }

        /// <summary>
        /// 保存配置文件方法
        /// </summary>
        /// <param name="userName"></param>
        public static void saveConfig(string userName)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(configUserFileName);

            XmlNode xNode = xDoc.DocumentElement;

            // This lookup result is replaced on the next line, so each call appends a new element
            // and the same name can be stored more than once.
            XmlElement xXmlElement = (XmlElement)xNode.SelectSingleNode("ForbiddenUser");
            xXmlElement = xDoc.CreateElement("ForbiddenUser");
            xXmlElement.SetAttribute("name", userName);
            xNode.AppendChild(xXmlElement);

            xDoc.Save(configUserFileName);
        }

        /// <summary>
        /// 清空配置文件方法
        /// </summary>
        public static void delConfig()
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(configUserFileName);

            XmlNode xNode = xDoc.DocumentElement;
            // RemoveAll drops every child and attribute of the root, leaving an empty
            // ForbiddenUsers element.
            xNode.RemoveAll();

            xDoc.Save(configUserFileName);
        }

        /// <summary>
        /// 初始化设置
        /// </summary>
        public static void initConfig()
        {
            // The list is cleared first, so a failed load leaves it empty rather than holding old
            // names.
            list.Clear();
            string filePath = AppDomain.CurrentDomain.BaseDirectory + "/config/forbiddenUsers.xml";
            XmlDocument xDoc = new XmlDocument();
            try
            {
                xDoc.Load(filePath);
                XmlNodeList xNodeList = xDoc.GetElementsByTagName("ForbiddenUser");

                for (int i = 0; i < xNodeList.Count; i++)
                {
                    XmlElement xe = (XmlElement)xNodeList.Item(i);
                    string userName = xe.GetAttribute("name");
                    list.Add(userName);
                }
            }
            catch (Exception ex)
            {
                // Any load or parse error leads here. The file is created only if it is absent, so
                // an existing malformed file stays as it is, and the error is then logged.
                initUserConfig();
                RTXLogInfo.log("没有找到相关配置,错误：" + ex.Message);
            }
        }
        /// <summary>
        /// 存在判断
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public static bool exist(string username)
        {
            // An exact, case-sensitive match against the names loaded by the last initConfig.
            return list.Contains(username);
        }

    }
}
