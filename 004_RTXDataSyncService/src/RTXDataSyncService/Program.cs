/*
 * Entry point: ConfigXml.initConfig runs before the main form is created, so the settings path is
 * set before any form reads settings.
 */
using System;
using System.Windows.Forms;

namespace RTXDataSyncService
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            ConfigXml.initConfig();
            ForbiddenUserClass.initUserConfig();
            Application.Run(new MainForm());
        }
    }
}
