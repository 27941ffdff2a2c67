/*
 * Loads the application's XML settings file once when the class is first used and keeps the parsed
 * document in a static field for the lookup methods. The file's directory is found by walking up
 * from the program's base directory until Configure.xml appears, falling back to the parent of the
 * system directory. A file watcher reloads the document whenever the file is written, so later
 * lookups see edited values without a restart. Every lookup first picks the active GsConfigure
 * section and then reads an element below it, returning its inner text.
 */
using System;
using System.IO;
using System.Xml;

namespace Eltemex.Public
{
    /// <summary>
    /// 读取配置文件中的配置项
    /// </summary>
    public class Config
    {
        /// <summary>
        /// Replaced as a whole by RefreshConfigure only after a successful parse, so readers never
        /// see a half-loaded document; stays null if the very first load fails.
        /// </summary>
        static XmlDocument cfgXmlDoc;
        public static readonly string ConfigureFile = "Configure.xml";

        // AppDomain.CurrentDomain.BaseDirectory 指向的是可执行程序路径
        //  从该目录开始逐级向上搜索配置文件,如果都没有结果,则采用系统目录的上一级目录
        public static string ConfigPath = "";

        /// <summary>
        /// Held in a static field so the watcher lives as long as the class and keeps raising
        /// change events.
        /// </summary>
        static FileSystemWatcher Watcher;

        static Config()
        {
            Boolean fileExist = true;

            ConfigPath = System.AppDomain.CurrentDomain.BaseDirectory.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

            // Each pass drops the last directory: the search starts at Length-2 to skip the
            // trailing separator, so "C:\app\bin\" becomes "C:\app\". When no earlier separator
            // remains, lastSlash is -1 and the search stops.
            while (!File.Exists(ConfigPath + ConfigureFile))
            {
                int lastSlash = ConfigPath.LastIndexOf(Path.DirectorySeparatorChar, ConfigPath.Length - 2);
	
                if (lastSlash < 0)
                {
                    fileExist = false;
                    break;
                }

                ConfigPath = ConfigPath.Substring(0, lastSlash + 1);
            }

            if (!fileExist)
            {
                // 采用系统目录的上一级目录
                string winPath = System.Environment.SystemDirectory;
                // For a system directory of "C:\Windows\System32" this yields "C:\Windows", and
                // the backslash is added back below.
                string cPath = winPath.Substring(0, winPath.LastIndexOf("\\"));

                ConfigPath = cPath + "\\";
            }

            Watcher = new FileSystemWatcher(ConfigPath, ConfigureFile);
            // Only writes to the file trigger a reload; renames, deletions and attribute changes
            // do not.
            Watcher.NotifyFilter = NotifyFilters.LastWrite;
            Watcher.Changed += new FileSystemEventHandler(Watcher_Changed);
            Watcher.EnableRaisingEvents = true;

            RefreshConfigure();
        }

        static void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            RefreshConfigure();
        }

        static void RefreshConfigure()
        {
            XmlDocument doc = new XmlDocument();
            // External DTDs and entities referenced by the file are not fetched while parsing.
            doc.XmlResolver = null;

            try
            {
                StreamReader sr = File.OpenText(ConfigPath + Path.DirectorySeparatorChar + ConfigureFile);
                string xmlString = sr.ReadToEnd();
                sr.Close();
                doc.LoadXml(xmlString);
                // A parse or read error skips this assignment, so the previously loaded settings
                // stay in effect and the error is only logged.
                cfgXmlDoc = doc;

            }
            catch (Exception ex)
            {
                ErrorLog.SysWrite("Eltemex.Public.Configure.Configure", ex.Message, "");
            }

        }

        /// <summary>
        /// Protected so the class cannot be instantiated from outside, while derived classes can
        /// still be created.
        /// </summary>
        protected Config() { }

        /// <summary>
        /// 使有效的配置源为主动的配置源
        /// </summary>
        /// <returns></returns>
        public static string GetActiveConfigure()
        {
            // A GsConfigure child of the root with IsActive='true' wins; without one, the first
            // child of the root is used, whatever its name.
            XmlElement isActiveNode = (XmlElement)cfgXmlDoc.DocumentElement.SelectSingleNode("GsConfigure[@IsActive='true']");
            if (isActiveNode == null)
            {
                isActiveNode = (XmlElement)cfgXmlDoc.DocumentElement.ChildNodes[0];
            }

            return isActiveNode.GetAttribute("Key");
        }


        /// <summary>
        /// 列出配置文件中指定的参数
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="itemName"></param>
        /// <returns></returns>
        public static string Get(string appName, string itemName)
        {
            string configKey = GetActiveConfigure();

            // The key is pasted into the XPath, so a key containing a single quote would not form
            // a valid query.
            XmlElement conSrc = (XmlElement)cfgXmlDoc.DocumentElement.SelectSingleNode("GsConfigure[@Key='" + configKey + "']");
            // Looks for Application[@Key=appName]/itemName inside the active section; a missing
            // application or item returns null instead of throwing.
            XmlNode item = conSrc.SelectSingleNode("Application[@Key='" + appName + "']/" + itemName);
            if (item != null)
                return item.InnerText;

            return null;
        }

        public static string Get(string itemName)
        {
            string configKey = GetActiveConfigure();
            XmlElement conSrc = (XmlElement)cfgXmlDoc.DocumentElement.SelectSingleNode("GsConfigure[@Key='" + configKey + "']");
            // Unlike the two-argument overload, the item is looked up directly under the active
            // GsConfigure, not inside an Application element.
            XmlNode item = conSrc.SelectSingleNode(itemName);
            if (item != null)
                return item.InnerText;

            return null;
        }
    }
}
