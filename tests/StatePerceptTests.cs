/*
 * Drives StatePerceptForm through its event handlers and checks what it shows, what it saves
 * through ValreMex.ConfigXml and what it writes under the licence key in HKEY_LOCAL_MACHINE. The
 * constructor deletes the saved config and that key, so each test starts as a first run. Open
 * shows a form; the tests rely on that load to fill the fields and write the trial licence.
 * Licence and SetLicence then read and alter that licence.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using StatePercept;
using Xunit;
using ConfigXml = ValreMex.ConfigXml;

namespace Backend.Tests
{
    public class StatePerceptTests
    {
        /// <summary>
        /// The key the constructor removes whole, the key Licence reads and the key SetLicence
        /// writes.
        /// </summary>
        const string LicenceKey = @"Software\\Tencent\\RTXC\\RTXStatePercept\";

        /// <summary>
        /// xUnit builds a new instance for every test, so this cleanup runs before each one.
        /// </summary>
        public StatePerceptTests()
        {
            // A first run: no settings file and no licence in the registry.
            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "/config/config.xml");
            // The false argument makes a missing key no error, so the cleanup also passes on a
            // clean machine.
            Registry.LocalMachine.DeleteSubKeyTree(LicenceKey, false);
        }

        static StatePerceptForm Open()
        {
            // Calling Show, not only constructing the form, raises its Load event.
            StatePerceptForm form = new StatePerceptForm();
            form.Show();
            return form;
        }

        static string Licence(string key)
        {
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(LicenceKey))
            {
                return rk.GetValue(key).ToString();
            }
        }

        /// <summary>
        /// Opens the key writable. The constructor removed the key, so callers open a form first,
        /// as the timer test does, before writing.
        /// </summary>
        static void SetLicence(string key, object value)
        {
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(LicenceKey, true))
            {
                rk.SetValue(key, value);
            }
        }

        [Fact]
        public void StartFillsTheSavedSettingsAndRunsAsTrial()
        {
            // Re-creates the deleted file before the saves write the values the form should then
            // show.
            ConfigXml.initConfig();
            ConfigXml.save(ConfigXml.RTX_SERVER_IP, "127.0.0.1");
            ConfigXml.save(ConfigXml.RTX_SERVER_PORT, "8006");
            ConfigXml.save(ConfigXml.RTX_SIGNS, "[,]");
            Ui.Run(() =>
            {
                StatePerceptForm form = Open();
                Assert.Equal("127.0.0.1", Ui.Get<TextBox>(form, "txtRTXSIP").Text);
                Assert.Equal("8006", Ui.Get<TextBox>(form, "txtRTXSPort").Text);
                Assert.Equal("[,]", Ui.Get<TextBox>(form, "txtSigns").Text);
                Assert.Equal("试用版", Ui.Get<Label>(form, "labelTip").Text);
                Assert.Equal("注册", Ui.Get<LinkLabel>(form, "registLink").Text);
            });
            // Checked after the form work, to show the trial state reached the registry as well as
            // the label.
            Assert.Equal("试用版", Licence("Company"));
        }

        [Fact]
        public void SaveRefusesEmptyFieldsAndWritesGoodValues()
        {
            Ui.Run(() =>
            {
                StatePerceptForm form = Open();
                Ui.Get<TextBox>(form, "txtRTXSIP").Text = "";
                Ui.Call(form, "btnSave_Click");
                Ui.Get<TextBox>(form, "txtRTXSIP").Text = "127.0.0.2";
                Ui.Get<TextBox>(form, "txtRTXSPort").Text = "";
                Ui.Call(form, "btnSave_Click");
                Assert.Equal("127.0.0.1", ConfigXml.loadConfig(ConfigXml.RTX_SERVER_IP));

                Ui.Get<TextBox>(form, "txtRTXSPort").Text = "8010";
                Ui.Get<TextBox>(form, "txtSigns").Text = "@";
                Ui.Call(form, "btnSave_Click");
                // Entry 0 is skipped; entries 1 to 3 are the two refusals and the success, in the
                // order the saves were made.
                Assert.Equal(new[] { "RTX服务器IP不能为空!", "RTX服务器端口不能为空!", "保存成功!" }, Ui.Messages.GetRange(1, 3));

                // A second form must read back what the good save wrote.
                StatePerceptForm again = Open();
                Assert.Equal("127.0.0.2", Ui.Get<TextBox>(again, "txtRTXSIP").Text);
                Assert.Equal("8010", Ui.Get<TextBox>(again, "txtRTXSPort").Text);
                Assert.Equal("@", Ui.Get<TextBox>(again, "txtSigns").Text);

                // A port above 65535 is still saved and loaded back unchanged.
                Ui.Get<TextBox>(again, "txtRTXSPort").Text = "80000";
                Ui.Call(again, "btnSave_Click");
                // Built without Show, so the Load handler is called directly.
                StatePerceptForm badPort = new StatePerceptForm();
                Ui.Call(badPort, "StatePerceptForm_Load");
                Assert.Equal("80000", Ui.Get<TextBox>(badPort, "txtRTXSPort").Text);
            });
        }

        [Fact]
        public void WithoutServiceManagerTheServiceIsReportedNotInstalled()
        {
            Ui.Run(() =>
            {
                StatePerceptForm form = Open();
                // Start and then Stop without an installed service: the asserts below expect
                // exactly one message, with Start still enabled.
                Ui.Call(form, "btnStart_Click");
                Ui.Call(form, "btnStop_Click");
                Assert.Single(Ui.Messages);
                Assert.StartsWith("服务尚未安装", Ui.Messages[0]);
                Assert.True(Ui.Get<Button>(form, "btnStart").Enabled);
            });
        }

        [Fact]
        public void RegisterRefusesALicenceWhoseCertificateDoesNotMatch()
        {
            // A full licence file and a trial licence file, both in temp files. Per the test's
            // name, the form must reject the certificate they carry.
            string full = Path.GetTempFileName();
            File.WriteAllText(full, "<licence><contact company=\"ACME\" man=\"Li\" tel=\"1\" address=\"A\" email=\"e\" postcode=\"1|12\" plugin=\"RTXStatePercept\" rtxgroupusers=\"50\"/><start certificate=\"00000000-0000-0000-0000-000000000000\" date=\"2026-01-01\"/></licence>");
            string trial = Path.GetTempFileName();
            File.WriteAllText(trial, "<licence><contact company=\"ACME\" tel=\"1\"/><start certificate=\"00000000-0000-0000-0000-000000000000\" date=\"2026-01-01\" timestart=\"1\"/></licence>");
            Ui.Run(() =>
            {
                StatePerceptForm form = Open();
                // Kept so the end of the test can show that the failed registrations left the
                // trial start time unchanged.
                string time = Licence("time");
                Ui.FileToOpen = full;
                Ui.Call(form, "registLink_LinkClicked", new LinkLabelLinkClickedEventArgs(null));
                Ui.FileToOpen = trial;
                Ui.Call(form, "registLink_LinkClicked", new LinkLabelLinkClickedEventArgs(null));
                // The full file fails first and the trial file second, each with its own message,
                // and the form stays in trial.
                Assert.Equal(new[] { "注册失败！", "试用版注册失败！" }, Ui.Messages.GetRange(1, 2));
                Assert.Equal("试用版", Ui.Get<Label>(form, "labelTip").Text);
                Assert.Equal("试用版", Licence("Company"));
                Assert.Equal(time, Licence("time"));
            });
        }

        [Fact]
        public void LicenceTimerEndsAnExpiredTrialAndADateBeforeRegistration()
        {
            Ui.Run(() =>
            {
                StatePerceptForm form = Open();
                // A trial start 31 days back counts as expired once the timer ticks: the label
                // changes and Start is disabled.
                SetLicence("time", DateTime.Now.AddDays(-31).ToString("yyyy-MM-dd HH:mm:ss"));
                Ui.Call(form, "licCheck_Tick");
                Assert.Equal("试用版已经到期", Ui.Get<Label>(form, "labelTip").Text);
                Assert.False(Ui.Get<Button>(form, "btnStart").Enabled);

                // A start time one day ahead of now is reported as an abnormal system time when a
                // new form loads, and Start is disabled.
                SetLicence("time", DateTime.Now.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss"));
                StatePerceptForm later = Open();
                Assert.Equal("系统时间异常！", Ui.Get<Label>(later, "labelTip").Text);
                Assert.False(Ui.Get<Button>(later, "btnStart").Enabled);
            });
        }
    }
}
