/*
 * Copies departments and users from a data source into an RTX server through the SDK objects built
 * in the constructor, which also reads the server address, delay, authentication mode and
 * per-field copy flags through ConfigXml. Confirming the sync button starts backgroundWorker1,
 * whose DoWork runs RetrieveData on a worker thread. RetrieveData loads the source through
 * SqlClass and the server tree through getChildDepts. It then adds missing departments, deletes
 * surplus users and departments, adds new users and updates matched ones. Its progress strings go
 * to ProgressChanged, which appends them to the log box; RunWorkerCompleted gives back the
 * controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using RTXSAPILib;
using MySql.Data.MySqlClient;
using RTXDataSyncConfig;

namespace RTXDataSyncService{
    public partial class SyncForm : Form{
      /// <summary>
      /// Title for the message boxes; RetrieveData declares a local msg that hides this field
      /// inside that method.
      /// </summary>
      private static string msg = "数据同步";

      /// <summary>
      /// Delay in milliseconds, parsed with Convert.ToInt32 before every sleep, so it must hold an
      /// integer; otherwise the parse throws inside RetrieveData and the run stops.
      /// </summary>
      private String intervalTime = "";
      private String textDbPath = "";
      private String isUseThirdAuth = "";
      private String isUseLocalAuth = "";
      /// <summary>
      /// Authentication mode passed to AddUser and SetUserBasicInfo: "0" for local, "1" for domain.
      /// </summary>
      private String auth = "0";

      /// <summary>
      /// Password given to users when pwdtype is not "md5".
      /// </summary>
      private String initpwd = "";
      private String pwdtype = "";
      /// <summary>
      /// Each flag copies its field from the source only when it holds "1". mobile is read from the
      /// OFFICETEL key, and position from JOBTITLENAME.
      /// </summary>
      private String syncAddress ="";
      private String position ="";
      private String postcode = "";
      private String phone="";
      private String email = "";
      private String mobile="";

      public SyncForm() { 
          InitializeComponent();
          RootObj = new RTXSAPIRootObjClass();
          // Convert.ToInt16 throws when the port text is not a number or is outside the short
          // range, such as "70000".
          RootObj.ServerIP = ConfigXml.loadConfig(ConfigXml.RTX_SERVER_IP);
          RootObj.ServerPort = Convert.ToInt16(ConfigXml.loadConfig(ConfigXml.RTX_SERVER_PORT));
          // The three manager objects come from RootObj after its address and port are set.
          UserAuthObj = RootObj.UserAuthObj;
          DeptManagerObj = RootObj.DeptManager;
          UserManagerObj = RootObj.UserManager;
          RTXLogInfo.startLog();
          intervalTime = ConfigXml.loadConfig(ConfigXml.RTX_INTERVAL_TIME);
          // Collapsed height hides the progress bar and log; btnSync_Click enlarges the form to
          // show them.
          this.Height = 150;
          //认证方式 isUseLocalAuth-本地认证 isUseThirdAuth-域认证
          isUseThirdAuth = ConfigXml.loadConfig("USE_THIRD_AUTH");
          // Both flags are compared with "1", so any other value, including empty, counts as off.
          isUseLocalAuth = ConfigXml.loadConfig("USE_LOCAL_AUTH");
          // Local authentication takes precedence when both flags are "1", and is kept when
          // neither is.
          if (isUseLocalAuth.Equals("1")) {
            //本地认证auth=0
            auth = "0";
          } else if (isUseThirdAuth.Equals("1")) {
            //域认证auth=1
            auth = "1";
          }

          //设置默认密码
          initpwd = ConfigXml.loadConfig("INITPWD");
          // Only the exact value "md5" selects the source hash; any other value uses initpwd.
          pwdtype = ConfigXml.loadConfig("PWD_TYPE");

          syncAddress = ConfigXml.loadConfig(ConfigXml.SYNC_ADDRESS);
          position = ConfigXml.loadConfig("JOBTITLENAME");
          postcode = ConfigXml.loadConfig("POSTCODE");
          phone = ConfigXml.loadConfig("PHONE");
          email = ConfigXml.loadConfig("EMAIL");
          mobile = ConfigXml.loadConfig("OFFICETEL");
      }

      private void btnSync_Click(object sender, EventArgs e) {
        // A local title; the sync runs only when the user presses OK.
        String sTitle = msg;
        //创建MessageBox

        if (MessageBox.Show("您确定要同步数据？", sTitle, MessageBoxButtons.OKCancel) == DialogResult.OK) {
          progressBar1.Visible = true;
          // Both buttons and the control box stay disabled while the worker runs, so the form
          // can't be closed and RunWorkerAsync can't start a second time. RunWorkerCompleted turns
          // them back on.
          btnSync.Enabled = false;
          btnClose.Enabled = false;
          ControlBox = false; 
          backgroundWorker1.RunWorkerAsync();
          // Enlarges the form so the progress bar and log box, hidden by the 150-pixel height set
          // in the constructor, can be seen.
          this.Height = 317;
        }
      }

      private void SyncForm_Load(object sender, EventArgs e) {
        progressBar1.Visible = false;
      }

      /// <summary>
      /// Runs on the worker thread. Departments are keyed by backslash path and users by
      /// "name@deptpath", the form getChildDepts builds, so the comparisons below assume SqlClass
      /// fills its dictionaries the same way. Each stage reports a fixed percentage, from 8 to 100.
      /// </summary>
      public void RetrieveData(BackgroundWorker backgroundWorker1, DoWorkEventArgs eventargs) {
        backgroundWorker1.ReportProgress(8, "开始加载用户和部门信息！请稍等……");
        Dictionary<String, UserInfo> usedatasource = new Dictionary<String, UserInfo>();
        Dictionary<String, String> depdatasource = new Dictionary<string, string>();

        SqlClass sqlc = new SqlClass();
        sqlc.querySubCompany(depdatasource, usedatasource);

        Dictionary<String, UserInfo> userRTX = new System.Collections.Generic.Dictionary<String, UserInfo>();
        Dictionary<String, String> depRTX = new System.Collections.Generic.Dictionary<String, String>();
        backgroundWorker1.ReportProgress(10, "开始加载RTX的用户和部门信息");
        try{
          // An empty parent means the top level. Any exception from the top-level call ends the
          // run here after reporting 100.
          getChildDepts("", depRTX, userRTX);
        }catch (Exception e) {
          backgroundWorker1.ReportProgress(100, "未安装RTX服务器.");
          RTXLogInfo.log("未安装RTX服务器：" + e.Message);
          MessageBox.Show("检测到您未启动RTX服务或未安装RTXServerSDK", SyncForm.msg);
          return;
        }
        backgroundWorker1.ReportProgress(15, "rtx中部门有" + depRTX.Count + "个,用户" + userRTX.Count + "个");
        RTXLogInfo.log("rtx中部门有" + depRTX.Count + "个,用户" + userRTX.Count + "个");

        String msg = ConfigXml.loadConfig("RESERVELOCAL");
        //找到和比rtx中有的数据源，就可以知道哪些（用户和部门）需要添加，哪些需要删除。
        msg = "开始比较差异";
        backgroundWorker1.ReportProgress(15, "开始比较数据。");

        Dictionary<String, String> tempDepAdd = new Dictionary<string, string>();
        List<String> tempDepDel = new List<string>();
        // Departments in RTX but not in the source are queued for deletion, in the order they were
        // collected.
        foreach (KeyValuePair<String, String> tRTXDep in depRTX) {
          String sRTXDepName = tRTXDep.Key.ToString();
          if (!depdatasource.ContainsKey(sRTXDepName)) {
            tempDepDel.Add(sRTXDepName);
          }
        }
        // Departments in the source but not in RTX are queued for creation; the key and value are
        // both the path.
        foreach (KeyValuePair<String, String> tDataDep in depdatasource) {
          String sDataDepName = tDataDep.Key.ToString();
          if (!depRTX.ContainsKey(sDataDepName)) {
            tempDepAdd.Add(sDataDepName, sDataDepName);
          }
        }

        msg = "数据源中有" + tempDepAdd.Count + "个部门和RTX不一致，RTX有冗余的" + tempDepDel.Count + "个部门！";
        backgroundWorker1.ReportProgress(25, msg);
        //更新部门信息
        foreach (KeyValuePair<String, String> tDataDep in tempDepAdd) {
          // Splits at the last backslash. For "Sales\East", nLast is 5, the path is "Sales" and
          // the name is "East". For "Sales", nLast is -1, the path is empty and the name is
          // "Sales". A leading backslash, nLast 0, also gives an empty path.
          int nLast = tDataDep.Value.ToString().LastIndexOf("\\");
          string deptPath = "";
          if (nLast <= 0)
            deptPath = "";
          else
            deptPath = tDataDep.Value.ToString().Substring(0, nLast);
          string deptName = tDataDep.Value.ToString().Substring(nLast + 1);
          // A failed AddDept is only logged, so the loop goes on with the next department and
          // still logs it as added.
          try{
            DeptManagerObj.AddDept(deptName, deptPath);
          }catch (Exception ex) {
            RTXLogInfo.log("增加数据源中有，rtx中没有的部门到rtx中错误：" + ex.Message);
          }
          // Pauses for intervalTime milliseconds between server calls.
          System.Threading.Thread.Sleep(Convert.ToInt32(intervalTime));
          msg = "将数据源中的（" + tDataDep.Value.ToString() + ")部门增加到rtx";
          RTXLogInfo.log(msg);
          backgroundWorker1.ReportProgress(25, msg);
        }
        msg = "将数据源中的部门增加到rtx完成！";
        RTXLogInfo.log(msg);
        backgroundWorker1.ReportProgress(25, msg);

        //更新用户信息
        msg = "比较部门用户对应关系！";
        RTXLogInfo.log(msg);
        backgroundWorker1.ReportProgress(28, msg);
        Dictionary<String, UserInfo> tempUserAdd = new System.Collections.Generic.Dictionary<String, UserInfo>();
        Dictionary<String, UserInfo> tempUserDel = new System.Collections.Generic.Dictionary<String, UserInfo>();
        // Users match on the full "name@dept" key. Source {a@X, b@Y} against RTX {a@X, c@Z} gives
        // add b@Y, delete c@Z and update a@X. A user who moved department counts as one delete and
        // one add.
        foreach (KeyValuePair<String, UserInfo> tDataUser in usedatasource) {
          string tDataUserKey = tDataUser.Key;
          if (!userRTX.ContainsKey(tDataUserKey)) {
            tempUserAdd.Add(tDataUserKey, tDataUser.Value);
          }
        }
        foreach (KeyValuePair<String, UserInfo> tRTXUser in userRTX) {
          string RTXUserKey = tRTXUser.Key;
          if (!usedatasource.ContainsKey(RTXUserKey)) {
            tempUserDel.Add(RTXUserKey, tRTXUser.Value);
          }
        }
        // Removing the new keys leaves usedatasource with only the users found in both, which the
        // update loop uses below.
        foreach (KeyValuePair<String, UserInfo> titem in tempUserAdd) {
          String skey = titem.Key;
          usedatasource.Remove(skey);
        }
        msg = "比较完成，本次需要新增" + tempUserAdd.Count + ",更新" + usedatasource.Count + "，删除" + tempUserDel.Count;
        RTXLogInfo.log(msg);
        backgroundWorker1.ReportProgress(40, msg + " " + msg);

        //将RTX中的冗余的部门和用户删除 先删除人员 然后再删除部门（即使部门用户不为空，RTX也仍能删除部门用户）
        foreach (KeyValuePair<String, UserInfo> tempitem in tempUserDel) {
          String skey = tempitem.Key.ToString(); //key中包含了用户和部门名。
          // Splits at the first '@': "li@Sales\East" gives the name "li" and the department
          // "Sales\East". A key without '@' throws here, and the catch logs it and skips to the
          // next key.
          String kname = skey.Substring(0, skey.IndexOf("@"));
          String kdept = skey.Substring(skey.IndexOf("@") + 1);
          try{
            DeptManagerObj.DelUserFromDept(kname, kdept);
            String depts = DeptManagerObj.GetUserDepts(kname);
            System.Threading.Thread.Sleep(Convert.ToInt32(intervalTime));
            // The account is deleted only when GetUserDepts returns an empty Departments element,
            // meaning the user is now in no department.
            if (depts == "<Departments></Departments>"){
              UserManagerObj.DeleteUser(kname);
            }
          }catch (Exception ex) {
            msg = "删除冗余部门用户出错，删除" + skey + ",错误：" + ex.Message;
            RTXLogInfo.log(msg);
            continue;
          }
          msg = "删除冗余部门用户，删除" + skey;
          RTXLogInfo.log(msg);
          backgroundWorker1.ReportProgress(50, msg);
        }
        msg = "删除冗余用户，删除" + tempUserDel.Count;
        RTXLogInfo.log(msg);
        backgroundWorker1.ReportProgress(50, msg);
        // Walks tempDepDel from its last entry to its first, the reverse of the order
        // getChildDepts collected the departments in.
        int i = tempDepDel.Count - 1;
        for (; i >= 0; i--) {
          String dept = tempDepDel[i];
          try{
            DeptManagerObj.DelDept(dept, false);
          }catch (Exception ee) {
            msg = "删除冗余部门出错，错误信息： " + ee.Message;
            RTXLogInfo.log(msg);
            continue;
          }
          msg = "删除冗余部门，删除 " + dept;
          RTXLogInfo.log(msg);
          backgroundWorker1.ReportProgress(60, msg);
        }
        msg = "删除冗余部门，删除" + tempDepDel.Count;
        RTXLogInfo.log(msg);
        backgroundWorker1.ReportProgress(65, msg);
     
        // New user keys. The account is created only when the name doesn't exist yet, so a user
        // who moved or is in several departments is just added to the new department.
        foreach (KeyValuePair<String, UserInfo> tempitem in tempUserAdd) {
          UserInfo addUser = tempitem.Value;
          String skey = tempitem.Key.ToString();
          System.Threading.Thread.Sleep(Convert.ToInt32(intervalTime));
          try{
            if (!UserManagerObj.IsUserExist(addUser.bstrUserName)) {
              //1域认证 0本地认证, 1开启状态 0关闭状态,认证方式与同步方式保持一致不同闸首存储的通行证会出问题
              UserManagerObj.AddUser(addUser.bstrUserName, Convert.ToInt32(auth));
              // With "md5", the source hash is stored as is. Otherwise every new account gets
              // initpwd.
              if (pwdtype == "md5") {
                 UserManagerObj.SetUserMd5Pwd(addUser.bstrUserName, addUser.bstrPwd);
               }else{
                 UserManagerObj.SetUserPwd(addUser.bstrUserName, initpwd); 
               }
            }
            msg = "新增新用户，新增" + skey;
            RTXLogInfo.log(msg);
            backgroundWorker1.ReportProgress(70, msg);

            // AddUserToDept runs even when the account already existed; then the extra profile
            // fields are written from the source record.
            DeptManagerObj.AddUserToDept(addUser.bstrUserName, "", addUser.depart, false);
            System.Threading.Thread.Sleep(Convert.ToInt32(intervalTime));
            //设置用户额外信息
            setUserMessageInfo(addUser);
          }catch (Exception ex) {
            msg = "新增新用户出错，新增" + skey + ",错误：" + ex.Message;
            RTXLogInfo.log(msg);
            backgroundWorker1.ReportProgress(70, msg);
          }
        }
        msg = "新增新用户，新增" + tempUserAdd.Count;
        RTXLogInfo.log(msg);
        backgroundWorker1.ReportProgress(70, msg);
        // Each matched user gets the password set again on every run: the source hash, or initpwd
        // when pwdtype is not "md5". Its profile fields are written again too.
        foreach (KeyValuePair<String, UserInfo> tempitem in usedatasource){
          UserInfo updUser = tempitem.Value;
          String skey = tempitem.Key.ToString();
          System.Threading.Thread.Sleep(Convert.ToInt32(intervalTime));
          try{
            if (pwdtype == "md5") {
              UserManagerObj.SetUserMd5Pwd(updUser.bstrUserName, updUser.bstrPwd);
            } else {
              UserManagerObj.SetUserPwd(updUser.bstrUserName, initpwd);
            }
            setUserMessageInfo(updUser);
          }catch (Exception ex) {
            msg = "更新用户，更新" + skey + ",错误：" + ex.Message;
            RTXLogInfo.log(msg);
            backgroundWorker1.ReportProgress(78, msg);
            continue;
          }
          msg = "更新用户，更新" + skey;
          RTXLogInfo.log(msg);
          backgroundWorker1.ReportProgress(80, msg);
        }
        msg = "更新用户，更新" + usedatasource.Count;
        RTXLogInfo.log(msg);
        backgroundWorker1.ReportProgress(85, msg);
        msg = "同步完成,新增部门" + tempDepAdd.Count + ",删除部门" + tempDepDel.Count + ",新增" + tempUserAdd.Count
            + "个用户,更新" + usedatasource.Count + "个用户，删除" + tempUserDel.Count + "个用户";
        RTXLogInfo.log(msg);
        backgroundWorker1.ReportProgress(100, msg); //最后加这个是当真正删除时，用户成功写日志
      }

      /// <summary>
      /// Writes profile fields from the source record, each one only if its flag is "1"; a field
      /// that is off goes to the server as an empty string. The locals phone and email hide the
      /// fields of the same name, so the flags are read through this.
      /// </summary>
      internal void setUserMessageInfo(UserInfo user) {
        String mobilephone = "";
        String phone = "";
        String email = "";
        if (mobile == "1")
          mobilephone = user.bstrMobile;
        if (this.email == "1")
          email = user.bstrEMail;
        if (this.phone == "1")
          phone = user.bstrPhone;
        //更新基本信息
        UserManagerObj.SetUserBasicInfo(user.bstrUserName, user.bstrName, user.lGender, mobilephone, email, phone, Convert.ToInt32(auth));
        
        // Placeholders filled by GetUserDetailInfo below. Detail fields not taken from the source
        // are written back with the values the server already holds.
        int lGender = 0;
        short shBirthYear = 0;
        short shBirthDay = 0;
        String strQQ = "";
        String strHomePage = "";
        String strFax = "";
        String strAddress = "";
        String strPostalCode = "";
        String strCompanyTelephone = "";
        String strCompanyAddress = "";
        String strCompanyPostalCode = "";
        String strJobTitle = "";
        String strPosition = "";
        int lSalutation = 0;
        // Current detail values are read from the server, so fields not taken from the source
        // keep what the user has.
        //获取不用修改的信息
        UserManagerObj.GetUserDetailInfo(user.bstrUserName, out lGender, out shBirthYear, out shBirthDay, out strQQ, out strHomePage, out strFax,
                                        out strAddress, out strPostalCode, out strCompanyTelephone, out strCompanyAddress, out strCompanyPostalCode, out strJobTitle, out strPosition, out lSalutation);
        System.Threading.Thread.Sleep(Convert.ToInt32(intervalTime));

        //地址
        if (syncAddress == "1") {
          strAddress = user.bstrAddress;
        }
        //职位 ---> jobactivity
        if (position == "1") {
          strPosition = user.jobactivity;
        }
        //邮编
        if (postcode == "1") {
          strPostalCode = user.bstrPostCode;
        }
        // The fax always comes from the source record and the gender argument is always -1. The
        // address, postal code and position are from the source only when their flags are on.
        UserManagerObj.SetUserDetailInfo(user.bstrUserName, -1, shBirthYear, shBirthDay, strQQ, strHomePage, user.bstrFax, strAddress, strPostalCode,
                                           strCompanyTelephone, strCompanyAddress, strCompanyPostalCode, strJobTitle, strPosition, lSalutation);
      }
  //读取rtx中的部门用户信息。
  private String getChildDepts(String parentDept,Dictionary<String, String> listdep,Dictionary<String, UserInfo> listuse) {
    // Pre-order walk of the RTX department tree. Each department is recorded under its backslash
    // path before its children, and each member under "name@path". Errors in one department are
    // logged and its subtree is skipped. Errors from the first GetChildDepts or LoadXml call reach
    // the caller, which RetrieveData uses to notice that the server is not reachable.
    String deptInfo = DeptManagerObj.GetChildDepts(parentDept);
    XmlDocument doc = new XmlDocument();
    doc.LoadXml(deptInfo);
    XmlNodeList nodes = doc.GetElementsByTagName("Department");
    if (nodes == null || nodes.Count <= 0)
      return null;
    for (int i = 0; i < nodes.Count; i++){
      try{
        XmlElement deptElement = (XmlElement)nodes.Item(i);
        String itemName = deptElement.GetAttribute("Name");
        String itemPath = "";
        if (parentDept == "") { //第一层
          itemPath = itemName;
        } else {
          itemPath = parentDept + "\\" + itemName;
        }
        // Add throws on a path that is already there; the catch below logs it and skips that
        // department.
        listdep.Add(itemPath, itemPath);
        String usersInfo = DeptManagerObj.GetDeptUsers(itemPath);
        XmlDocument udoc = new XmlDocument();
        udoc.LoadXml(usersInfo);
        XmlNodeList unodes = udoc.GetElementsByTagName("User");
        if (unodes != null && unodes.Count > 0) {
          for (int j = 0; j < unodes.Count; j++) {
            System.Xml.XmlElement uitem = (XmlElement)unodes.Item(j);
            String name = uitem.GetAttribute("Name");
            UserInfo tUserInfo = new UserInfo();
            tUserInfo.depart = itemPath;
            tUserInfo.bstrUserName = name;
            listuse.Add(tUserInfo.bstrUserName + "@" + tUserInfo.depart, tUserInfo);
          } 
        }
        // The recursion ends where GetChildDepts lists no Department elements.
        if (getChildDepts(itemPath, listdep, listuse) == null)
          continue;
      }catch (Exception e){
        RTXLogInfo.log(e.Message);
      }
    }
    return null;
  }
  private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e) {
    try{
      // Exceptions from RetrieveData are shown here and not passed on, so the worker still
      // completes and RunWorkerCompleted runs.
      this.RetrieveData(backgroundWorker1, e);
    }catch (Exception ee) {
      MessageBox.Show(ee.Message, msg);
    }
  }
  private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e) {
    // Runs on the UI thread. UserState is always one of RetrieveData's message strings, and each
    // report adds one line and scrolls to it.
    richTextBox1.AppendText(e.UserState.ToString() + "\n");
    richTextBox1.ScrollToCaret();
    // Every percentage reported lies between 8 and 100, which fits the bar's default range.
    progressBar1.Value = e.ProgressPercentage;
  }
  private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
    // Runs after success, after the early return for a missing server, and after a caught
    // exception; it gives back the controls that btnSync_Click disabled.
    richTextBox1.AppendText("当前同步已经完成......\n");
    btnSync.Enabled = true;
    btnClose.Enabled = true;
    ControlBox = true;
  }
  private void btnClose_Click(object sender, EventArgs e) {
    Close();
  } 
  }
}
