/*
 * Appends timestamped lines to a daily text file named log plus the date under a logs folder in
 * the application base directory. startLog fixes the file name from the date at the moment it is
 * called, so it must run before log, and entries written after midnight go to the earlier day's
 * file until startLog runs again. log opens, appends to and closes the file on every call, sharing
 * it with FileShare.ReadWrite.
 */
using System;
using System.IO;


namespace ValreMex
{
    /// <summary>
    /// 日志记录
    /// </summary>
    public class LogInfo
    {
        /// <summary>
        /// The name is empty until startLog runs, so log called before then has no valid path and
        /// FileStream throws.
        /// </summary>
        private static string logFileName = "";
        /// <summary>
        /// 启动日志
        /// </summary>
        public static void startLog()
        {
            string path = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "/logs/";
            string timeStr = DateTime.Now.ToString("yyyy-MM-dd");
            logFileName = path + "log" + timeStr + ".txt";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            FileInfo logFile = new FileInfo(logFileName);
            if (!logFile.Exists)
            {
                FileStream fs = logFile.Create();
                fs.Close();
            }
        }

        private static StreamWriter write;
        /// <summary>
        /// 写入到日志
        /// </summary>
        /// <param name="logInfo">日志信息</param>
        public static void log(string logInfo)
        {
            // Append mode creates the file if it is absent, and the stream is closed at the end of
            // each call, so nothing stays open between calls.
            FileStream fs = new FileStream(logFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            StreamWriter write = new StreamWriter(fs);
            // The local-time stamp includes milliseconds, which orders entries written within the
            // same second.
            string timeStr = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
          
            write.WriteLine(timeStr + " " + logInfo);
            //使缓冲区的数据释放，将数据转存到文件中
            write.Flush();
            if (write != null)
            { 
                write.Close();
            }
            if (fs != null)
            {
                fs.Close();
            }
        }

        /// <summary>
        /// 关闭日志
        /// </summary>
        public static void close()
        {
            if (write != null)
            {
                write.Close();
            }
        }
    }
}
