// Stand-in for the RTX server's SDK (RTXSAPILib), a Windows COM library that talks to the RTX
// instant-messaging server; neither is to be had on these machines. It keeps the members the
// project calls, with the same names and types, and does their work on its own data: the
// server's departments, users (password, auth type, basic and detail info, photo) and messages,
// kept in one XML file beside the program (rtxserver.xml), so each run sees the last one's
// changes:
//   <RTXServer>
//     <Department Name="Head"><User Name="u1"/><Department Name="Sales"/></Department>
//     <Account Name="u1" AuthType="1" Password="..." .../>
//     <Message Id="1" Title="" Type="0" Sender="" Receivers="" Content="" Time="" Read="0"/>
//   </RTXServer>
// Every DeptManager and UserManager call fails while ServerIP is empty, as with no server there.
using System;
using System.IO;
using System.Xml;

namespace RTXSAPILib
{
    /// <summary>
    /// The SDK's root object: the server it talks to, and its managers.
    /// </summary>
    public interface RTXSAPIRootObj
    {
        string ServerIP { get; set; }
        short ServerPort { get; set; }
        RTXSAPIUserAuthObj UserAuthObj { get; }
        RTXSAPIDeptManager DeptManager { get; }
        RTXSAPIUserManager UserManager { get; }

        /// <summary>
        /// The messages not handed out before, as
        /// &lt;Messages&gt;&lt;Message Id Title Type Sender Receivers Content Time/&gt;&lt;/Messages&gt;.
        /// </summary>
        string GetNewMessages();
    }

    public interface RTXSAPIUserAuthObj
    {
    }

    public interface RTXSAPIDeptManager
    {
        /// <summary>&lt;Departments&gt;&lt;Department Name=""/&gt;...&lt;/Departments&gt;: the direct children; "" is the top level.</summary>
        string GetChildDepts(string bstrDeptName);
        /// <summary>&lt;Users&gt;&lt;User Name=""/&gt;...&lt;/Users&gt;</summary>
        string GetDeptUsers(string bstrDeptName);
        /// <summary>&lt;Departments&gt;&lt;Department Name="path"/&gt;...&lt;/Departments&gt;</summary>
        string GetUserDepts(string bstrUserName);
        void AddDept(string bstrDeptName, string bstrParentDept);
        void DelDept(string bstrDeptName, bool bDelSubDept);
        void AddUserToDept(string bstrUserName, string bstrSrcDeptName, string bstrDestDeptName, bool bIsCopy);
        void DelUserFromDept(string bstrUserName, string bstrDeptName);
    }

    public interface RTXSAPIUserManager
    {
        bool IsUserExist(string bstrUserName);
        void AddUser(string bstrUserName, int lAuthType);
        void DeleteUser(string bstrUserName);
        void SetUserPwd(string bstrUserName, string bstrPwd);
        void SetUserMd5Pwd(string bstrUserName, string bstrMd5Pwd);
        void SetUserBasicInfo(string bstrUserName, string bstrName, int lGender, string bstrMobile, string bstrEMail, string bstrPhone, int lAuthType);
        void GetUserDetailInfo(string bstrUserName, out int lGender, out short shBirthYear, out short shBirthDay, out string bstrQQ, out string bstrHomePage, out string bstrFax,
            out string bstrAddress, out string bstrPostalCode, out string bstrCompanyTel, out string bstrCompanyAddress, out string bstrCompanyPostalCode, out string bstrJobTitle, out string bstrPosition, out int lSalutation);
        void SetUserDetailInfo(string bstrUserName, int lGender, short shBirthYear, short shBirthDay, string bstrQQ, string bstrHomePage, string bstrFax,
            string bstrAddress, string bstrPostalCode, string bstrCompanyTel, string bstrCompanyAddress, string bstrCompanyPostalCode, string bstrJobTitle, string bstrPosition, int lSalutation);
        /// <summary>Sets the user's photo from an image file.</summary>
        void SetUserPhoto(string bstrUserName, string bstrPhotoFile);
    }

    public class RTXSAPIRootObjClass : RTXSAPIRootObj, RTXSAPIUserAuthObj
    {
        private readonly DeptManagerClass deptManager;
        private readonly UserManagerClass userManager;

        public RTXSAPIRootObjClass()
        {
            deptManager = new DeptManagerClass(this);
            userManager = new UserManagerClass(this);
        }

        public string ServerIP { get; set; }
        public short ServerPort { get; set; }
        public RTXSAPIUserAuthObj UserAuthObj { get { return this; } }
        public RTXSAPIDeptManager DeptManager { get { return deptManager; } }
        public RTXSAPIUserManager UserManager { get { return userManager; } }

        public string GetNewMessages()
        {
            return Server.Use(this, root =>
            {
                XmlElement answer = root.OwnerDocument.CreateElement("Messages");
                foreach (XmlElement message in root.SelectNodes("Message[not(@Read='1')]"))
                {
                    message.SetAttribute("Read", "1");
                    XmlElement copy = (XmlElement)message.CloneNode(false);
                    copy.RemoveAttribute("Read");
                    answer.AppendChild(copy);
                }
                return answer.OuterXml;
            });
        }
    }

    /// <summary>
    /// The server's data: one XML file beside the program, read and written under one lock.
    /// </summary>
    internal static class Server
    {
        private static readonly object sync = new object();

        public static string FileName
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rtxserver.xml"); }
        }

        public static T Use<T>(RTXSAPIRootObj server, Func<XmlElement, T> work)
        {
            if (string.IsNullOrEmpty(server.ServerIP))
            {
                throw new InvalidOperationException("RTX server not found");
            }
            lock (sync)
            {
                XmlDocument doc = new XmlDocument();
                if (File.Exists(FileName))
                    doc.Load(FileName);
                else
                    doc.AppendChild(doc.CreateElement("RTXServer"));
                T result = work(doc.DocumentElement);
                doc.Save(FileName);
                return result;
            }
        }

        public static void Use(RTXSAPIRootObj server, Action<XmlElement> work)
        {
            Use(server, root => { work(root); return 0; });
        }

        /// <summary>The child element of that kind and name, or null.</summary>
        public static XmlElement Child(XmlElement parent, string kind, string name)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (child != null && child.Name == kind && child.GetAttribute("Name") == name)
                    return child;
            }
            return null;
        }

        /// <summary>A new child element of that kind and name.</summary>
        public static XmlElement Add(XmlElement parent, string kind, string name)
        {
            XmlElement child = parent.OwnerDocument.CreateElement(kind);
            child.SetAttribute("Name", name);
            parent.AppendChild(child);
            return child;
        }

        /// <summary>The department at a backslash path; "" is the server itself.</summary>
        public static XmlElement Dept(XmlElement root, string path)
        {
            XmlElement dept = root;
            if (path == "")
                return dept;
            foreach (string name in path.Split('\\'))
            {
                dept = Child(dept, "Department", name);
                if (dept == null)
                    throw new ArgumentException("department not found: " + path);
            }
            return dept;
        }

        public static XmlElement Account(XmlElement root, string userName)
        {
            XmlElement account = Child(root, "Account", userName);
            if (account == null)
                throw new ArgumentException("user not found: " + userName);
            return account;
        }

        /// <summary>The user's membership elements, one in each department it is in.</summary>
        public static System.Collections.Generic.List<XmlElement> Memberships(XmlElement root, string userName)
        {
            System.Collections.Generic.List<XmlElement> members = new System.Collections.Generic.List<XmlElement>();
            foreach (XmlElement member in root.SelectNodes("//Department/User"))
            {
                if (member.GetAttribute("Name") == userName)
                    members.Add(member);
            }
            return members;
        }

        public static string DeptPath(XmlElement dept)
        {
            string path = dept.GetAttribute("Name");
            for (XmlElement up = (XmlElement)dept.ParentNode; up.Name == "Department"; up = (XmlElement)up.ParentNode)
                path = up.GetAttribute("Name") + "\\" + path;
            return path;
        }

        public static string List(XmlElement root, string listName, string itemName, System.Collections.Generic.IEnumerable<string> names)
        {
            XmlElement list = root.OwnerDocument.CreateElement(listName);
            foreach (string name in names)
                Add(list, itemName, name);
            list.IsEmpty = false;
            return list.OuterXml;
        }

        public static System.Collections.Generic.List<string> Names(XmlNodeList nodes)
        {
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            foreach (XmlElement node in nodes)
                names.Add(node.GetAttribute("Name"));
            return names;
        }
    }

    internal class DeptManagerClass : RTXSAPIDeptManager
    {
        private readonly RTXSAPIRootObj server;

        public DeptManagerClass(RTXSAPIRootObj server)
        {
            this.server = server;
        }

        public string GetChildDepts(string bstrDeptName)
        {
            return Server.Use(server, root => Server.List(root, "Departments", "Department", Server.Names(Server.Dept(root, bstrDeptName).SelectNodes("Department"))));
        }

        public string GetDeptUsers(string bstrDeptName)
        {
            return Server.Use(server, root => Server.List(root, "Users", "User", Server.Names(Server.Dept(root, bstrDeptName).SelectNodes("User"))));
        }

        public string GetUserDepts(string bstrUserName)
        {
            return Server.Use(server, root =>
            {
                Server.Account(root, bstrUserName);
                System.Collections.Generic.List<string> paths = new System.Collections.Generic.List<string>();
                foreach (XmlElement member in Server.Memberships(root, bstrUserName))
                    paths.Add(Server.DeptPath((XmlElement)member.ParentNode));
                return Server.List(root, "Departments", "Department", paths);
            });
        }

        public void AddDept(string bstrDeptName, string bstrParentDept)
        {
            Server.Use(server, root =>
            {
                XmlElement parent = Server.Dept(root, bstrParentDept);
                if (Server.Child(parent, "Department", bstrDeptName) != null)
                    throw new ArgumentException("department exists: " + bstrDeptName);
                Server.Add(parent, "Department", bstrDeptName);
            });
        }

        public void DelDept(string bstrDeptName, bool bDelSubDept)
        {
            Server.Use(server, root =>
            {
                XmlElement dept = Server.Dept(root, bstrDeptName);
                if (!bDelSubDept && dept.SelectSingleNode("Department") != null)
                    throw new InvalidOperationException("department has subdepartments: " + bstrDeptName);
                dept.ParentNode.RemoveChild(dept);
            });
        }

        public void AddUserToDept(string bstrUserName, string bstrSrcDeptName, string bstrDestDeptName, bool bIsCopy)
        {
            Server.Use(server, root =>
            {
                Server.Account(root, bstrUserName);
                XmlElement dest = Server.Dept(root, bstrDestDeptName);
                if (bstrSrcDeptName != "" && !bIsCopy)
                {
                    XmlElement src = Server.Dept(root, bstrSrcDeptName);
                    XmlElement old = Server.Child(src, "User", bstrUserName);
                    if (old != null)
                        src.RemoveChild(old);
                }
                if (Server.Child(dest, "User", bstrUserName) == null)
                    Server.Add(dest, "User", bstrUserName);
            });
        }

        public void DelUserFromDept(string bstrUserName, string bstrDeptName)
        {
            Server.Use(server, root =>
            {
                XmlElement dept = Server.Dept(root, bstrDeptName);
                XmlElement member = Server.Child(dept, "User", bstrUserName);
                if (member == null)
                    throw new ArgumentException("user not in department: " + bstrUserName);
                dept.RemoveChild(member);
            });
        }
    }

    internal class UserManagerClass : RTXSAPIUserManager
    {
        private static readonly string[] details = { "QQ", "HomePage", "Fax", "Address", "PostalCode", "CompanyTel", "CompanyAddress", "CompanyPostalCode", "JobTitle", "Position" };
        private readonly RTXSAPIRootObj server;

        public UserManagerClass(RTXSAPIRootObj server)
        {
            this.server = server;
        }

        public bool IsUserExist(string bstrUserName)
        {
            return Server.Use(server, root => Server.Child(root, "Account", bstrUserName) != null);
        }

        public void AddUser(string bstrUserName, int lAuthType)
        {
            Server.Use(server, root =>
            {
                if (Server.Child(root, "Account", bstrUserName) != null)
                    throw new ArgumentException("user exists: " + bstrUserName);
                Server.Add(root, "Account", bstrUserName).SetAttribute("AuthType", lAuthType.ToString());
            });
        }

        public void DeleteUser(string bstrUserName)
        {
            Server.Use(server, root =>
            {
                root.RemoveChild(Server.Account(root, bstrUserName));
                foreach (XmlElement member in Server.Memberships(root, bstrUserName))
                    member.ParentNode.RemoveChild(member);
            });
        }

        private void Set(string userName, params string[] namesAndValues)
        {
            Server.Use(server, root =>
            {
                XmlElement account = Server.Account(root, userName);
                for (int i = 0; i < namesAndValues.Length; i += 2)
                    account.SetAttribute(namesAndValues[i], namesAndValues[i + 1] ?? "");
            });
        }

        public void SetUserPwd(string bstrUserName, string bstrPwd)
        {
            Set(bstrUserName, "Password", bstrPwd, "PasswordType", "plain");
        }

        public void SetUserMd5Pwd(string bstrUserName, string bstrMd5Pwd)
        {
            Set(bstrUserName, "Password", bstrMd5Pwd, "PasswordType", "md5");
        }

        public void SetUserBasicInfo(string bstrUserName, string bstrName, int lGender, string bstrMobile, string bstrEMail, string bstrPhone, int lAuthType)
        {
            Set(bstrUserName, "TrueName", bstrName, "Gender", lGender.ToString(), "Mobile", bstrMobile, "EMail", bstrEMail, "Phone", bstrPhone, "AuthType", lAuthType.ToString());
        }

        public void GetUserDetailInfo(string bstrUserName, out int lGender, out short shBirthYear, out short shBirthDay, out string bstrQQ, out string bstrHomePage, out string bstrFax,
            out string bstrAddress, out string bstrPostalCode, out string bstrCompanyTel, out string bstrCompanyAddress, out string bstrCompanyPostalCode, out string bstrJobTitle, out string bstrPosition, out int lSalutation)
        {
            string[] values = Server.Use(server, root =>
            {
                XmlElement account = Server.Account(root, bstrUserName);
                string[] read = new string[details.Length + 4];
                read[0] = account.GetAttribute("Gender");
                read[1] = account.GetAttribute("BirthYear");
                read[2] = account.GetAttribute("BirthDay");
                read[3] = account.GetAttribute("Salutation");
                for (int i = 0; i < details.Length; i++)
                    read[i + 4] = account.GetAttribute(details[i]);
                return read;
            });
            lGender = values[0] == "" ? 0 : Convert.ToInt32(values[0]);
            shBirthYear = values[1] == "" ? (short)0 : Convert.ToInt16(values[1]);
            shBirthDay = values[2] == "" ? (short)0 : Convert.ToInt16(values[2]);
            lSalutation = values[3] == "" ? 0 : Convert.ToInt32(values[3]);
            bstrQQ = values[4];
            bstrHomePage = values[5];
            bstrFax = values[6];
            bstrAddress = values[7];
            bstrPostalCode = values[8];
            bstrCompanyTel = values[9];
            bstrCompanyAddress = values[10];
            bstrCompanyPostalCode = values[11];
            bstrJobTitle = values[12];
            bstrPosition = values[13];
        }

        /// <summary>A gender of -1 keeps the one the user has.</summary>
        public void SetUserDetailInfo(string bstrUserName, int lGender, short shBirthYear, short shBirthDay, string bstrQQ, string bstrHomePage, string bstrFax,
            string bstrAddress, string bstrPostalCode, string bstrCompanyTel, string bstrCompanyAddress, string bstrCompanyPostalCode, string bstrJobTitle, string bstrPosition, int lSalutation)
        {
            Set(bstrUserName, "BirthYear", shBirthYear.ToString(), "BirthDay", shBirthDay.ToString(), "Salutation", lSalutation.ToString(),
                "QQ", bstrQQ, "HomePage", bstrHomePage, "Fax", bstrFax, "Address", bstrAddress, "PostalCode", bstrPostalCode, "CompanyTel", bstrCompanyTel,
                "CompanyAddress", bstrCompanyAddress, "CompanyPostalCode", bstrCompanyPostalCode, "JobTitle", bstrJobTitle, "Position", bstrPosition);
            if (lGender != -1)
                Set(bstrUserName, "Gender", lGender.ToString());
        }

        public void SetUserPhoto(string bstrUserName, string bstrPhotoFile)
        {
            Set(bstrUserName, "Photo", Convert.ToBase64String(File.ReadAllBytes(bstrPhotoFile)));
        }
    }
}
