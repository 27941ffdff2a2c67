/*
 * Gives a WinForms front end for a Windows service and its settings, plus a licence check. Load
 * fills the IP, port and rule fields from ConfigXml, builds an RTX API root object from them, and
 * reads the service state to set the Start and Stop buttons. Save writes the fields back through
 * ConfigXml. The licence is checked in the constructor and again on every licCheck tick (every 60
 * seconds). A failed trial check stops the service and disables Start. The registration link
 * imports a .lic file through ValreMex.License.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.ServiceProcess;
using ValreMex;
using System.Xml;

namespace StatePercept
{
    public partial class StatePerceptForm : Form
    {
        /// <summary>
        /// Name of the Windows service that every ServiceController in this form opens.
        /// </summary>
        public static string RTXStatePerceptService = "RTX_StatePerceptService";
        /// <summary>
        /// Plugin name given to each License built by checkLic, so startCheck looks up this
        /// plugin's licence.
        /// </summary>
        public static string pluginName = "RTXStatePercept";
        /// <summary>
        /// Set by checkLic from startCheck and set to true after a successful import. The import
        /// uses it to choose between the "changed" and "registered" messages.
        /// </summary>
        private bool isReg = false;
        /// <summary>
        /// Latch. Once a trial check fails it stays true, and every later checkLic returns at once
        /// until the form is recreated.
        /// </summary>
        private bool isOverUsed = false;
        /// <summary>
        /// Set only in Load. It gates startService, stopService and stopServiceBack, so until Load
        /// has run they do nothing.
        /// </summary>
        private bool bolServiceInstalled=false;
        private RTXSAPILib.RTXSAPIRootObj RootObj;
        string strTitle = "RTX状态感知";

        /// <summary>
        /// checkLic runs here, before Load. If it fails at this point, stopServiceBack returns
        /// early because bolServiceInstalled is still false, so only the Start button gets
        /// disabled.
        /// </summary>
        public StatePerceptForm()
        {
            InitializeComponent();
            ConfigXml.initConfig();
            checkLic();
        }

        private void StatePerceptForm_Load(object sender, EventArgs e)
        {
            this.txtRTXSIP.Text = ConfigXml.loadConfig(ConfigXml.RTX_SERVER_IP);
            this.txtRTXSPort.Text = ConfigXml.loadConfig(ConfigXml.RTX_SERVER_PORT);
            this.txtSigns.Text = ConfigXml.loadConfig(ConfigXml.RTX_SIGNS);

            // Server IP and port for the RTX API object come from the loaded config text, not from
            // later edits to the fields.
            RootObj = new RTXSAPILib.RTXSAPIRootObjClass();
            RootObj.ServerIP = this.txtRTXSIP.Text;
            // A port that is not a number up to 32767 is set as 0, so Load goes on and the saved
            // text stays in its field to be corrected.
            short port;
            short.TryParse(this.txtRTXSPort.Text, out port);
            RootObj.ServerPort = port;


            try
            {
                // Reading Status throws if no service has this name. The catch below then marks
                // the service as not installed.
                ServiceController sc = new ServiceController(RTXStatePerceptService);

                ServiceControllerStatus status = sc.Status;

                // Only Running and Stopped change a button. Pending states leave both Start and
                // Stop enabled.
                if ("Running".Equals(status.ToString()))
                {
                    btnStart.Enabled = false;

                }
                else if ("Stopped".Equals(status.ToString()))
                {
                    btnStop.Enabled = false;

                }
                bolServiceInstalled = true;
            }
            catch (Exception eex)
            {
                MessageBox.Show(this, "服务尚未安装:" + eex.Message, "系统错误");
                bolServiceInstalled = false;
            }
        }

        /// <summary>
        /// Start, Stop and Save hand straight off to the helpers below.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            startService();

        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            stopService();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Only empty text is rejected here. The port is saved unparsed, and the next Load
            // reads it with short.TryParse.
            if (this.txtRTXSIP.Text == String.Empty)
            {
                MessageBox.Show("RTX服务器IP不能为空!", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (this.txtRTXSPort.Text == String.Empty)
            {
                MessageBox.Show("RTX服务器端口不能为空!", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            ConfigXml.save(ConfigXml.RTX_SERVER_IP, this.txtRTXSIP.Text);
            ConfigXml.save(ConfigXml.RTX_SERVER_PORT, this.txtRTXSPort.Text);
            ConfigXml.save(ConfigXml.RTX_SIGNS, this.txtSigns.Text);
            MessageBox.Show("保存成功!", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void startService()
        {
            // Does nothing when Load found no service, so the user sees no message.
            if (!bolServiceInstalled)
            {
                return;
            }
            try
            {
                using (ServiceController sc = new ServiceController(RTXStatePerceptService))
                {

                    // An already running service only brings the buttons into line with it; Start
                    // is not called again.
                    if (sc.Status == ServiceControllerStatus.Running)
                    {
                        MessageBox.Show("服务已经启动!", "提示");
                        btnStart.Enabled = false;
                        btnStop.Enabled = true;
                        return;
                    }

                    // A service that is still stopping is not started now; the user is asked to
                    // wait.
                    if (sc.Status == ServiceControllerStatus.StopPending)
                    {
                        MessageBox.Show("服务正在停止，请稍后。。。", "提示");
                        return;
                    }

                    // Start only asks the service to start and does not wait for Running. The
                    // success message and button swap follow at once.
                    sc.Start();
                    MessageBox.Show("启动服务成功!", "提示");
                    btnStop.Enabled = true;
                    btnStart.Enabled = false;
                }


            }
            catch (System.Exception ex)
            {
                // Any failure, for example a lack of rights, goes to LogInfo, and the message box
                // just points the user at the log.
                LogInfo.log("启动服务异常:" + ex.Message);
                MessageBox.Show("启动服务异常!\n请查看日志...");
            }
        }
        private void stopService()
        {
            if (!bolServiceInstalled)
            {
                return;
            }
            try
            {
                using (ServiceController sc = new ServiceController(RTXStatePerceptService))
                {

                    // Only Stopped is refused; other states, pending ones included, go on to Stop.
                    if (sc.Status == ServiceControllerStatus.Stopped)
                    {
                        MessageBox.Show("服务已经停止!", "提示");
                        return;
                    }
                    sc.Stop();
                    MessageBox.Show("停止服务成功!", "提示");
                    btnStop.Enabled = false;
                    btnStart.Enabled = true;
                }



            }
            catch (System.Exception ex)
            {
                LogInfo.log("停止服务异常:" + ex.Message);
                MessageBox.Show("停止服务异常!\n请查看日志...");
            }
        }
        private void registLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Log output is set up before any licence work can fail.
            LogInfo.startLog();
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = Application.StartupPath;
            dialog.Filter = "授权文件|*.lic";
            dialog.FilterIndex = 2;
            dialog.RestoreDirectory = true;
            dialog.FileName = "licence";
            if (dialog.ShowDialog() == DialogResult.OK)
            {

                string strFile = dialog.FileName;
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, the loader does not fetch external DTDs or entities named in
                // the chosen file.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(strFile);

                XmlNode licNode = xmlDoc.DocumentElement;
                XmlNode contactNode = licNode.SelectSingleNode("contact");
                XmlAttributeCollection conAttr = contactNode.Attributes;
                ValreMex.License lics = new ValreMex.License();
                // Attribute names are lowercased before comparison, so "Company" and "COMPANY"
                // both fill Company. Attributes that match no name are ignored.
                foreach (XmlAttribute item in conAttr)
                {
                    if (item.Name.ToLower() == "address")
                    {
                        lics.Address = item.InnerText;
                    }
                    else if (item.Name.ToLower() == "company")
                    {
                        lics.Company = item.InnerText;
                    }
                    else if (item.Name.ToLower() == "email")
                    {
                        lics.Email = item.InnerText;
                    }
                    else if (item.Name.ToLower() == "man")
                    {
                        lics.Man = item.InnerText;
                    }
                    else if (item.Name.ToLower() == "tel")
                    {
                        lics.Tel = item.InnerText;
                    }
                    else if (item.Name.ToLower() == "postcode")
                    {
                        lics.Postcode = item.InnerText;
                    }
                    else if (item.Name.ToLower() == "plugin")
                    {
                        lics.pluginName = item.InnerText;
                    }
                    else if (item.Name.ToLower() == "rtxgroupusers")
                    {
                        lics.users = item.InnerText;
                    }

                }
                XmlNode startNode = licNode.SelectSingleNode("start");
                XmlAttributeCollection startAttr = startNode.Attributes;
                bool isEvalVersion = false;
                // Only the presence of a timestart attribute matters, not its value; it routes the
                // file to the trial path.
                foreach (XmlAttribute item in startAttr)
                {
                    if (item.Name.ToLower() == "certificate")
                    {
                        lics.Certificate = item.InnerText;

                    }
                    else if (item.Name.ToLower() == "date")
                    {
                        lics.time = item.InnerText;
                    }
                    else if (item.Name.ToLower() == "timestart")
                    {
                        isEvalVersion = true;
                    }
                }
                // Trial and full licences use different check and import pairs. A failed check
                // returns before the link and tip labels change, so the earlier state shows.
                if (isEvalVersion)
                {
                    if (!lics.checkPBLics(false))
                    {
                        MessageBox.Show("试用版注册失败！", strTitle);
                        return;
                    }
                    lics.importPBLics();
                    labelTip.Text = "试用版";
                }
                else
                {
                    if (!lics.checkLics())
                    {
                        MessageBox.Show("注册失败！", strTitle);
                        return;
                    }
                    lics.importLics();
                    labelTip.Text = "正式版";
                }
                this.registLink.Text = "更改授权";
                // isReg still holds its value from before this import, so a licence that was
                // already registered gets the "changed" message.
                if (isReg)
                {
                    MessageBox.Show("更改授权成功！", strTitle);

                }
                else
                {
                    MessageBox.Show("注册成功！", strTitle);

                }
                isReg = true;

            }
        }

        /// <summary>
        /// Runs once a minute while the timer is enabled; the latch in checkLic makes later ticks
        /// do nothing after a trial has failed.
        /// </summary>
        private void licCheck_Tick(object sender, EventArgs e)
        {
            checkLic();
        }
        private void checkLic()
        {
            if (isOverUsed)
            {
                return;
            }
            ValreMex.License lics = new ValreMex.License();
            lics.pluginName = pluginName;
            isReg = lics.startCheck();
            // A registered licence whose status equals ZS_OK counts as full, and no dates are
            // checked. Any other result is treated as a trial, dated from lics.time.
            if (isReg && lics.status == lics.ZS_OK)
            {
                this.registLink.Text = "更改授权";
                labelTip.Text = "正式版";
                return;
            }
            this.registLink.Text = "注册";
            DateTime nowTime = DateTime.Now;
            DateTime regTime = DateTime.Parse(lics.time);
            // A current time earlier than the start date means the clock was set back. That is
            // handled like an expired trial.
            if (nowTime < regTime)
            {
                labelTip.Text = "系统时间异常！";
                if (!isOverUsed)
                {
                    stopServiceBack();
                    this.btnStart.Enabled = false;
                }
                isOverUsed = true;

                return;

            }
            else if (nowTime.AddDays(-30) > regTime)
            {
                labelTip.Text = "试用版已经到期";
                if (!isOverUsed)
                {
                    stopServiceBack();
                    this.btnStart.Enabled = false;
                }
                isOverUsed = true;
            }
        }
        /// <summary>
        /// Stops the service silently, with no message box, when a trial check fails. It also
        /// disables both buttons when the service was not already stopped.
        /// </summary>
        private void stopServiceBack()
        {
            if (!bolServiceInstalled)
            {
                return;
            }
            try
            {
                using (ServiceController sc = new ServiceController(RTXStatePerceptService))
                {

                    if (sc.Status != ServiceControllerStatus.Stopped)
                    {
                        sc.Stop();
                        btnStart.Enabled = false;
                        btnStop.Enabled = false;
                    }
                }



            }
            catch (System.Exception ex)
            {
                // Failures are only logged here, since this runs from the timer with no user
                // action to report back to.
                LogInfo.log("服务尚未安装:" + ex.Message);
            }
        }
    }
}
