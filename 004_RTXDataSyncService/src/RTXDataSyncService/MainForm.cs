/*
 * Runs one sync pass on demand: the sync button starts timer1, and the Tick handler stops it,
 * shows a progress form, initializes RtxServerFactory and runs the job for the selected tab before
 * reporting completion. All of this work runs on the UI thread inside the handler.
 */
using System;
using System.Windows.Forms;

namespace RTXDataSyncService
{
    public partial class MainForm : Form
    {

        private ProcessForm pfm;
        public MainForm()
        {
            InitializeComponent();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Stopping first means each Start gives one Tick and so one run.
            timer1.Stop();

         

            lblFinish.Text = "";

            Show();

            pfm = new ProcessForm("正在更正数据，请等待完成......", this);
            pfm.Show();

            // initServer runs before every job, whichever tab is selected.
            RtxServerFactory.initServer();

             

            // The tab index picks the job; an index beyond 3 runs nothing but still reports
            // completion.
            switch(tabControl1.SelectedIndex){
                case 0:   //组织同步
                    RtxServerFactory.syncOrg();
                    break;
                case 1:  //名片同步
                    RtxServerFactory.syncCard();
                    RtxServerFactory.syncPhoto();
                    break;
                case 2:   //消息
                    RtxServerFactory.syncMessage();
                    break;
                case 3:  //删除
                    RtxServerFactory.deleteAll();
                    break;
            }
          

            pfm.Close();
            lblFinish.Text = "完成";
            MessageBox.Show("执行完成", "");
        }

        private void btnSyncData_Click(object sender, EventArgs e)
        {
            
            timer1.Start();

            
        }

        private void btnConfig_Click(object sender, EventArgs e)
        {
            new ThirdAuth().Show();
        }

        private void btnSyncForm_Click(object sender, EventArgs e)
        {
            new SyncForm().Show();
        }






    }

}
