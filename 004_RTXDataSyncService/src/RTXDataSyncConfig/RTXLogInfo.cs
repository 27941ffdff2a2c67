using System;
using System.IO;
namespace RTXDataSyncConfig
{
    /// <summary>
    /// All writes go to the file chosen by the last startLog call, so the date in the name is only
    /// updated when startLog runs again.
    /// </summary>
    public class RTXLogInfo
    {
        /// <summary>
        /// Empty until startLog runs, so log throws before then.
        /// </summary>
        private static String logFileName = "";
        private static object m_Lock = new Object();

        public static void startLog()
        {
            String logpath = AppDomain.CurrentDomain.BaseDirectory + "/logs/";
            string yToday = DateTime.Now.ToString("yyyy-MM-dd");
            logFileName = logpath + "log" + yToday + ".txt";
            if (!Directory.Exists(logpath))
            {
                Directory.CreateDirectory(logpath);
            }
            FileInfo file2 = new FileInfo(logFileName);
            if (!file2.Exists)
            {
                FileStream writer = file2.Create();
                writer.Close();
            }
        }

        public static void log(String logInfo)
        {
            // The lock serialises writers in this process; FileShare.ReadWrite lets the file be
            // read while open.
            lock (m_Lock)
            {
                // Append creates the file if it has been removed since startLog.
                FileStream indexFile = new FileStream(logFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                StreamWriter indexWriter = new StreamWriter(indexFile);
                string current = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                indexWriter.WriteLine(current + " " + logInfo);
                indexWriter.Flush();
                if (indexWriter != null)
                {
                    indexWriter.Close();
                }
                if (indexFile != null)
                {
                    indexFile.Close();
                }
            }
        }

    }
}
