/*
 * Appends timestamped lines to a daily text file in the application's logs folder, with one static
 * file name and lock shared by every caller in the process.
 */
using System;
using System.IO;
namespace RTXDataSyncConfig
{
    public class RTXLogInfo
    {
        /// <summary>
        /// Empty until startLog runs. log writes to whichever file the last startLog call named, so
        /// entries after midnight stay in the earlier day's file until startLog runs again.
        /// </summary>
        private static String logFileName = "";
        private static object m_Lock = new Object();

        public static void startLog()
        {
            String logpath = AppDomain.CurrentDomain.BaseDirectory + "/logs/";
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            logFileName = logpath + "log" + today + ".txt";
            if (!Directory.Exists(logpath))
            {
                Directory.CreateDirectory(logpath);
            }
            FileInfo logFile = new FileInfo(logFileName);
            if (!logFile.Exists)
            {
                FileStream fs = logFile.Create();
                fs.Close();
            }
        }

        public static void log(String logInfo)
        {
            // The static lock stops concurrent writers in this process from interleaving lines.
            // Each call opens and closes the file, so other readers can see what it wrote.
            lock (m_Lock)
            {
                FileStream fs = new FileStream(logFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                StreamWriter writer = new StreamWriter(fs);
                string current = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                writer.WriteLine(current + " " + logInfo);
                writer.Flush();
                if (writer != null)
                {
                    writer.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

    }
}
