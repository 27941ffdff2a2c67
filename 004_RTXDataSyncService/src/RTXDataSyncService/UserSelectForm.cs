/*
 * Builds a checkbox tree of the organization from SQL templates stored in ConfigXml: a root,
 * sub-company nodes prefixed "com=", department nodes prefixed "dep=", and user nodes labelled by
 * lastname. On load, RetrieveUserData calls ForbiddenUserClass.initConfig and then querySubCompany
 * for each stored company id, which calls queryDepart, which calls queryDepartUserInfo. Each query
 * opens its own DbAccess on the connection string chosen in the constructor. Users already in
 * ForbiddenUserClass come up checked, and a checked box means the user is not synchronized. Save
 * and Next rewrite that list from the checked nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using RTXDataSyncConfig;
using Eltemex.Data;
namespace RTXDataSyncService
{
    public class UserSelectForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button btnSave;
        private Button btnNext;
        private Label label1;
        private TreeView treeView1;

        /// <summary>
        /// Resolves the parent company path and the parent department path for each row.
        /// </summary>
        RTXDataSyncConfig.SqlClass sqlclass;
        public TreeView getUserOrgTree()
        {
            return treeView1;
        }

        /// <summary>
        /// Read once when the form is built: sub-company ids separated by ';', as parsed in
        /// querySubCompany.
        /// </summary>
        private string company = ConfigXml.loadConfig(ConfigXml.SELECT_COMPANY);

        /**
         * 组织机构SQL语句
         */
        private string strSql = ConfigXml.loadConfig(ConfigXml.QUERY_DB_DEPART_INIT);

        private string strParentSql = ConfigXml.loadConfig(ConfigXml.QUERY_DB_PARENTDEPART_INIT);

        /**
        * 用户信息查询SQL语
        */
        private string strUserSql = ConfigXml.loadConfig(ConfigXml.QUERY_DB_USER_INIT);
        /// <summary>
        /// Set in the constructor; any DB_TYPE other than exactly "sqlserver" uses the MySQL
        /// string.
        /// </summary>
        private string connString = "";

        private string subCompanysql=ConfigXml.loadConfig(ConfigXml.QUERY_DB_SUBCOM_INIT);
        
        /// <summary>
        /// Collects checked nodes for saveUsers and is replaced with a new list on each save.
        /// </summary>
        private List<TreeNode> listNode = new List<TreeNode>();
        public UserSelectForm()
        {
            InitializeComponent();
            this.sqlclass = new SqlClass();
            string dbtype = ConfigXml.loadConfig(ConfigXml.DB_TYPE);
            if (dbtype.Equals("sqlserver"))
            {
                connString = ConfigXml.loadConfig(ConfigXml.DB_URL_CONN_SQLSERVER);
            }
            else
            {
                connString = ConfigXml.loadConfig(ConfigXml.DB_URL_CONN_MYSQL);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // The confirmation appears whenever saveUsers returns; it does not check whether
            // anything was stored.
            saveUsers();
            if (MessageBox.Show("保存成功!是否关闭窗口?", "数据同步", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                this.Close();
            }
        }
        
        /**
         * 保存用户
         */
        private void saveUsers()
        {
            // Clears the stored list first, so afterwards it holds exactly the currently checked
            // nodes.
            ForbiddenUserClass.delConfig();
            listNode = new List<TreeNode>();
            getNodes(treeView1.Nodes);
            if (listNode.Count > 0)
            {
                for (int i = 0; i < listNode.Count; i++)
                {
                    // Company and department nodes have '=' at position 3 and are skipped. User
                    // names and the root "组织架构" contain no '=', so IndexOf gives -1 and their text
                    // is saved.
                    int equalsPos=listNode[i].Text.IndexOf("=");
                    if (equalsPos <= 0)
                    {
                        ForbiddenUserClass.saveConfig(listNode[i].Text);
                    }
                }
            }
        }

        /**
         * 查询组织架构
         */
        public void querySubCompany(TreeView view, Dictionary<String, String> departName, Dictionary<String, UserInfo> userList)
        {
            // Every company is hung under view.Nodes[0], so the root node must already exist. The
            // loop stops before the last piece, so "3;7;" queries ids 3 and 7 and skips the empty
            // tail, while "3;7" queries only 3.
            string[] strs = (company).Split(';');
            if (strs.Length > 0)
            {
                for (int k = 0; k < (strs.Length) - 1; k++)
                {
                    querySubCompany(view.Nodes[0], departName, userList, strs[k]);
                }
            }
        }

        /**
         * 查询组织架构
         */
        public string querySubCompany(TreeNode parentNode, Dictionary<String, String> departName, Dictionary<String, UserInfo> userList,string subid)
        {
            DbAccess dbprovider = new DbAccess(connString);
            DataTable dt = new DataTable();
            TreeNode node = null;

            dbprovider.QueryMaxRecordCount = 0;
            //如果dbaccess为空时退出
            if (dbprovider == null)
            {
                RTXLogInfo.log("数据库连接出错");
                return null;
            }
            string path = "";
            // Only the first row of the result is used.
            dt = dbprovider.QueryDataTable(subCompanysql.Replace("@pid", subid));
            if (dt.Rows.Count > 0)
            {
                // An empty parent path means a top-level company; otherwise the path becomes
                // parent + "\\" + name.
                string parentCompanypath = sqlclass.queryParentSubCompany(dt.Rows[0]["supsubcomid"].ToString());
                
                if (parentCompanypath=="")
                {
                    path= dt.Rows[0]["companyname"].ToString();
                }
                else
                {
                    path = parentCompanypath + "\\" + dt.Rows[0]["companyname"].ToString();
                }
                 
                // Dictionary.Add throws on a duplicate key, so two companies resolving to the same
                // path stop the load.
                departName.Add(path, path);
                // Searches only the direct children of the root for a node whose text is "com="
                // plus the full parent path. Node texts hold only a company name, so this matches
                // only when the parent path is a single name already added, meaning that parent
                // must come earlier in SELECT_COMPANY. With no match the node goes under the
                // passed node, the root.
                if (dt.Rows[0]["supsubcomid"].ToString() != "0")
                {
                    foreach (TreeNode rootnode in treeView1.Nodes[0].Nodes)
                    {
                        if (("com=" + parentCompanypath).Equals(rootnode.Text))
                        {
                            parentNode = rootnode;
                        }

                    }
                }
                TreeNode treenode = new TreeNode("com=" + dt.Rows[0]["companyname"].ToString());
                parentNode.Nodes.Add(treenode);
                node = treenode;

                // Departments of this company are added beneath the new company node, and their
                // paths start with this company's path.
                queryDepart(node, departName, userList, path, subid);
            }
            // Returns "" on the normal path; the earlier return gives null.
            return "";
            
        }

        /**
         * 查询组织架构
         */
        public void queryDepart(TreeNode parentNode, Dictionary<String, String> departName, Dictionary<String, UserInfo> userList, string subpath, string subId)
        {
            DbAccess dbprovider = new DbAccess(connString);
            DataTable dt = new DataTable();
            dbprovider.QueryMaxRecordCount = 0;
            //如果dbaccess为空时退出
            if (dbprovider == null)
            {
                RTXLogInfo.log("数据库连接出错");
                return;
            }
            string sql = "";
            // @subcompanyid1 in the template is replaced by the sub-company id.
            sql = strSql.Replace("@subcompanyid1", subId);
            dt = dbprovider.QueryDataTable(sql);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Builds the department path, for example subpath "HQ" with parent "Sales" and
                    // name "East" gives "HQ\Sales\East". With no parent it gives "HQ\East".
                    string parentDepart = sqlclass.queryParenDepartPath(dt.Rows[i]["supdepid"].ToString());
                    string path = "";
                    if (subpath != "")
                    {
                        path = subpath + "\\";
                    }
                    else
                    {
                        path = "";
                    }
                    if (parentDepart == "")
                    {
                        path += dt.Rows[i]["departmentname"].ToString();
                    }
                    else
                    {
                        path = path + parentDepart + "\\" + dt.Rows[i]["departmentname"].ToString();
                    }
                    // Same as for companies: a duplicate path makes Add throw.
                    departName.Add(path, path);
                    // Every department node sits directly under its company node. The nesting
                    // appears only in the path, not in the tree.
                    TreeNode treenode = new TreeNode("dep=" + dt.Rows[i]["departmentname"].ToString());
                    parentNode.Nodes.Add(treenode);
                    queryDepartUserInfo(treenode, userList, path, dt.Rows[i]["departId"].ToString());

                }
            }
        }

        /**
         * 查询部门用户数据
         */
        public void queryDepartUserInfo(TreeNode parentnode,Dictionary<String, UserInfo> userList, string deptpath,string departid)
        {
            DbAccess dbprovider = new DbAccess(connString);
            DataTable dt = new DataTable();
            dbprovider.QueryMaxRecordCount = 0;
            //如果dbaccess为空时退出
            if (dbprovider == null)
            {
                RTXLogInfo.log("数据库连接出错");
                return;
            }
            string sql = "";
            // @departmentid in the template is replaced by the department id.
            sql = strUserSql.Replace("@departmentid", departid);
            dt = dbprovider.QueryDataTable(sql);
            if (dt.Rows.Count > 0)
            {
                UserInfo info = null;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    info = new UserInfo();
                    info.bstrUserName = dt.Rows[i]["username"].ToString();//登录账号
                    info.bstrName = dt.Rows[i]["truename"].ToString();//用户姓名
                    info.bstrPwd = dt.Rows[i]["password"].ToString();//密码
                    info.bstrPhone = dt.Rows[i]["telephone"].ToString();//工作电话
                    info.bstrMobile= dt.Rows[i]["mobile"].ToString();//手机
                    info.lGender = Convert.ToInt32(dt.Rows[i]["sex"].ToString());//性别
                    info.bstrEMail = dt.Rows[i]["email"].ToString();
                    info.jobactivity = dt.Rows[i]["position"].ToString();//职位（岗位）
                    info.depart = deptpath;//部门
                    info.bstrFax = dt.Rows[i]["fax"].ToString();//传真
                    info.bstrAddress = dt.Rows[i]["homeaddress"].ToString();//地址
                    info.bstrPostCode = dt.Rows[i]["postcode"].ToString();//邮遍
                    // Keyed as username@deptpath, so the same user in two departments gives two
                    // entries. A repeat within one department makes Add throw.
                    if (info.bstrUserName != "" && info.bstrUserName != null)
                    {
                      userList.Add(info.bstrUserName + "@" + info.depart, info);
                    }
                    // The node text is lastname, the same string checked against
                    // ForbiddenUserClass here and saved by saveUsers, so the checked state
                    // survives a save and reload.
                    TreeNode treenode = new TreeNode(dt.Rows[i]["lastname"].ToString());
                    parentnode.Nodes.Add(treenode);
                    if (ForbiddenUserClass.exist(dt.Rows[i]["lastname"].ToString()))
                    {
                        treenode.Checked = true;
                    }
                }
            }
        }
        private void btnNext_Click(object sender, EventArgs e)
        {
            // Saves the checked users before moving on to the schedule form; no confirmation is
            // shown.
            saveUsers();
            TimeConfigForm config = new TimeConfigForm();
            config.Show();
            this.Close();
        }

        private void UserSelectForm_Load(object sender, EventArgs e)
        {

            // The root must be added before RetrieveUserData, because querySubCompany attaches
            // every company to Nodes[0].
            getUserOrgTree().Nodes.Add("组织架构");
            //加载根节点
            RetrieveUserData(getUserOrgTree());
            treeView1.ExpandAll();


        }

        /// <summary>
        /// 加载组织结构树
        /// </summary>
        /// <param name="view">树控件</param>
        public void RetrieveUserData(TreeView view)
        {
            Dictionary<String, UserInfo> userList = new Dictionary<string, UserInfo>();
            Dictionary<String, String> departName = new Dictionary<string, string>();
            // Loads the stored excluded list before the queries, which call
            // ForbiddenUserClass.exist while building user nodes.
            ForbiddenUserClass.initConfig();
            querySubCompany(view, departName, userList);
        }

        /// <summary>
        /// 获取选中节点
        /// </summary>
        public void getNodes(TreeNodeCollection tnc)
        {
            // Walks depth-first into both checked and unchecked nodes. A checked user under an
            // unchecked department is still collected, and checking a parent does not pull in its
            // children.
            foreach (TreeNode tn in tnc)
            {
                if (tn.Checked)
                {
                    listNode.Add(tn);
                    getNodes(tn.Nodes);
                }
                else
                {
                    getNodes(tn.Nodes);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// CheckBoxes is enabled on treeView1, which gives every node the check box that saveUsers
        /// reads.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnSave = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(205, 353);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 7;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(105, 353);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 23);
            this.btnNext.TabIndex = 6;
            this.btnNext.Text = "下一步";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(113, 12);
            this.label1.TabIndex = 5;
            this.label1.Text = "注：勾选表示不同步";
            // 
            // treeView1
            // 
            this.treeView1.CheckBoxes = true;
            this.treeView1.Location = new System.Drawing.Point(12, 29);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(272, 318);
            this.treeView1.TabIndex = 4;
            // 
            // UserSelectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 389);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.treeView1);
            this.Name = "UserSelectForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "用户选择";
            this.Load += new System.EventHandler(this.UserSelectForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
