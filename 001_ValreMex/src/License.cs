/*
 * Stores and verifies a plugin license in a registry subkey under HKEY_LOCAL_MACHINE named after
 * pluginName, so pluginName must be set before any registry method runs. startCheck is the entry
 * point: loadKey reads the stored entry, or on first run creates a trial entry with a generated
 * certificate, and returns a status code. Depending on that code, checkPBLics or checkLics
 * recomputes an MD5 over selected fields plus KEY_LIC and compares it with Certificate. importLics
 * writes a full registration with status ZS_OK, while importPBLics writes a trial-style entry with
 * status ZS_PB. The public fields are the shared state: loaders fill them and checkers read them.
 */
using System;
using System.Text;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Net.NetworkInformation;

namespace ValreMex
{
    /// <summary>
    /// 注册对象
    /// </summary>
    public class License
    {
        //公司键值
        private string KEY_COMPANY = "Company";
        //负责人键值
        private string KEY_MAN = "Man";
        //电话键值
        private string KEY_TEL = "Tel";
        //地址键值
        private string KEY_ADDRESS = "Address";
        //邮箱键值
        private string KEY_EMAIL = "Email";
        //邮编键值
        private string KEY_POSTCODE = "Postcode";
        //授权时间键值
        private string KEY_TIME = "time";
        //证书键值
        private string KEY_CERTIFICATE = "Certificate";
        //用户数键值
        private string KEY_USERS = "users";
        //证书状态键值
        private string KEY_STATUS = "status";
        //密码键值
        private string KEY_LIC = "<license-salt>";
        //插件名称键值
        private string KEY_PLUGIN = "plugin";

        //公司名称
        public string Company;

        //负责人
        public string Man;

        //电话
        public string Tel;

        //地址
        public string Address;

        //邮箱
        public string Email;

        //邮编
        public string Postcode;

        //授权时间
        public string time;

        //证书
        public string Certificate;

        //最大使用人数
        public string users;

        //证书集编号
        public int ZS_NO;

        //验证是否有注册功能的插件
        public string validatemonth = "";

        //插件名称
        public string pluginName = "";

        //证书状态
        public int ZS_PB = 1;
        /// <summary>
        /// Values stored under KEY_STATUS: ZS_PB (1) marks an unverified trial entry and ZS_OK (2)
        /// a registered one; loadKey also returns 0 and 99 for its other outcomes.
        /// </summary>
        public int ZS_OK = 2;
        public int status;

        /// <summary>
        /// 检查许可证
        /// </summary>
        /// <returns>是否成功注册</returns>
        public bool importLics()
        {
            // startLog must run before LogInfo.log so that the log file name is set.
            LogInfo.startLog();
            RegistryKey rk = Registry.LocalMachine;
            // Every method here builds the path with the same expression, so they all open the
            // same subkey.
            string path = @"Software\\Tencent\\RTXC\\" + pluginName + @"\";
            // The key is opened writable and created if absent, so registration works even on a
            // machine where loadKey has never run.
            RegistryKey rkk = rk.OpenSubKey(path, true);
            if (rkk == null)
            {
                rkk = rk.CreateSubKey(path);
            }
            try
            {
                // A null field makes SetValue throw, which goes to the catch and returns false;
                // values already written before the failure stay in the registry.
                rkk.SetValue(KEY_COMPANY, Company);

                rkk.SetValue(KEY_MAN, Man);

                rkk.SetValue(KEY_PLUGIN, pluginName);

                rkk.SetValue(KEY_TEL, Tel);

                rkk.SetValue(KEY_ADDRESS, Address);

                rkk.SetValue(KEY_EMAIL, Email);

                rkk.SetValue(KEY_POSTCODE, Postcode);

                rkk.SetValue(KEY_TIME, time);

                rkk.SetValue(KEY_USERS, users);

                rkk.SetValue(KEY_CERTIFICATE, Certificate);

                // Status is written after the other values, so a failure part-way leaves any
                // earlier status in place; checkLics still has to match the certificate at the
                // next startCheck.
                rkk.SetValue(KEY_STATUS, ZS_OK);
                LogInfo.log(Company + "注册成功！");
                rk.Close();//关闭注册表
                rkk.Close();
            }
            catch (Exception ex)
            {
                LogInfo.log(Company + "注册失败！错误信息：" + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 导入插件
        /// </summary>
        /// <returns></returns>
        public bool importPBLics()
        {
            RegistryKey rk = Registry.LocalMachine;
            string path = @"Software\\Tencent\\RTXC\\" + pluginName + @"\";
            RegistryKey rkk = rk.OpenSubKey(path, true);
            if (rkk == null)
            {
                rkk = rk.CreateSubKey(path);
            }
            try
            {
                rkk = rk.CreateSubKey(path);
                rkk.SetValue(KEY_COMPANY, Company);
                // The ZS_PB status makes startCheck validate this entry with checkPBLics, which
                // hashes only Company, Tel, KEY_LIC and time.
                rkk.SetValue(KEY_STATUS, ZS_PB);
                rkk.SetValue(KEY_TEL, Tel);
                rkk.SetValue(KEY_USERS, users);

                rkk.SetValue(KEY_PLUGIN, pluginName);
                // Unlike importLics, this also updates the in-memory status field.
                status = ZS_PB;

                rkk.SetValue(KEY_TIME, time);

                rkk.SetValue(KEY_CERTIFICATE, Certificate);
                rk.Close();//关闭注册表
                rkk.Close();
            }
            catch (Exception ex)
            {
                LogInfo.startLog();
                LogInfo.log(Company + "注册失败！错误信息：" + ex.Message);
                return false;
            }
            return true;
        }


        /// <summary>
        /// 检查许可证
        /// </summary>
        /// <returns></returns>
        public bool checkLics()
        {
            // The field order is part of the key: changing the order, adding a field or changing
            // the encoding changes every certificate. Null fields concatenate as "".
            string keyStr = Company + Man + Tel + KEY_LIC + Address + users + Email +
                Postcode + time + pluginName;
            // Encoding.Default depends on the system code page, so non-ASCII field text can hash
            // differently on machines with different settings.
            byte[] bytes = System.Text.Encoding.Default.GetBytes(keyStr);

            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] md5Value = md5.ComputeHash(bytes); //获取字节数组的md5值    
            string md5Str = BitConverter.ToString(md5Value).Replace("-", "");
            // The 16-byte hash becomes 32 uppercase hex characters, which are split 8-4-4-4-12;
            // for example, "0123456789ABCDEF0123456789ABCDEF" becomes
            // "01234567-89AB-CDEF-0123-456789ABCDEF". The comparison below is case-sensitive.
            string resultStr = md5Str.Substring(0, 8) + "-" + md5Str.Substring(8, 4) +
                "-" + md5Str.Substring(12, 4) + "-" + md5Str.Substring(16, 4) + "-" + md5Str.Substring(20, 12);

            if (resultStr == Certificate)
            {
                status = ZS_OK;
                // Postcode also carries extra data: the text after the first "|" goes into
                // validatemonth, so "100000|12" gives "12". Without a "|", validatemonth keeps its
                // previous value.
                if (Postcode != "")
                {
                    int pos = Postcode.IndexOf("|");
                    if (pos >= 0)
                    {
                        validatemonth = Postcode.Substring(pos + 1, Postcode.Length - pos - 1);
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 检查许可证
        /// </summary>
        /// <param name="isFirst">是否首次生成证书</param>
        /// <returns></returns>
        public bool checkPBLics(bool isFirst)
        {
            // Only these four fields are hashed, so a trial certificate stays valid whatever Man,
            // Address and the other fields hold.
            string keyStr = Company + Tel + KEY_LIC + time;
            byte[] bytes = System.Text.Encoding.Default.GetBytes(keyStr);

            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] md5Value = md5.ComputeHash(bytes); //获取字节数组的md5值    
            string md5Str = BitConverter.ToString(md5Value).Replace("-", "");
            string resultStr = md5Str.Substring(0, 8) + "-" + md5Str.Substring(8, 4) +
                "-" + md5Str.Substring(12, 4) + "-" + md5Str.Substring(16, 4) + "-" + md5Str.Substring(20, 12);
            // With isFirst, the computed value becomes the Certificate, so the comparison below
            // always succeeds; loadKey uses this to create the trial certificate.
            if (isFirst)
            {
                Certificate = resultStr;
            }

            if (resultStr == Certificate)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 加载证书
        /// </summary>
        /// <returns>0为没有证书，1为证书未验证，2为证书已验证</returns>
        public int loadKey()
        {

            RegistryKey rk = Registry.LocalMachine;
            string path = @"Software\\Tencent\\RTXC\\" + pluginName + @"\";
            // Opened read-only; this method writes only in the first-run branch, through the newly
            // created key.
            RegistryKey rkk = rk.OpenSubKey(path);
            if (rkk == null)
            {
                //创建学习版本
                rkk = rk.CreateSubKey(path);
                // On first run a trial entry is created. time is set to the current moment and fed
                // into checkPBLics(true) to derive the certificate, so editing the stored time
                // without recomputing the certificate makes later trial checks fail.
                Company = "试用版";
                Tel = "00000000000";

                rkk.SetValue(KEY_COMPANY, Company);

                rkk.SetValue(KEY_STATUS, ZS_PB);

                rkk.SetValue(KEY_TEL, Tel);

                time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                status = ZS_PB;

                rkk.SetValue(KEY_TIME, time);
                checkPBLics(true);
                rkk.SetValue(KEY_CERTIFICATE, Certificate);
                // startCheck treats 0 the same as ZS_PB.
                return 0;
            }
            try
            {
                //未验证
                status = Convert.ToInt32(rkk.GetValue(KEY_STATUS, ZS_PB));

                //当前证书授权时间
                time = rkk.GetValue(KEY_TIME, "").ToString();
                //研究所名称
                Company = rkk.GetValue(KEY_COMPANY, "").ToString();
                //证书
                Certificate = rkk.GetValue(KEY_CERTIFICATE, "").ToString();
                //验证是否学习版本;
                if (status != ZS_OK)
                {
                    // Any status other than ZS_OK is returned as is, after loading only time,
                    // Company and Certificate; the remaining fields are read only for registered
                    // entries.
                    return status;
                }
                //负责人
                Man = rkk.GetValue(KEY_MAN, "").ToString();


                //代理商联系方式
                Tel = rkk.GetValue(KEY_TEL, "").ToString();

                //代理商地址
                Address = rkk.GetValue(KEY_ADDRESS, "").ToString();

                //代理商Email
                Email = rkk.GetValue(KEY_EMAIL, "").ToString();

                //代理商邮编
                Postcode = rkk.GetValue(KEY_POSTCODE, "").ToString();

                //用户数
                users = rkk.GetValue(KEY_USERS, "").ToString();
            }
            catch (Exception e)
            {
                // 99 is the error code that startCheck treats as a failed check.
                LogInfo.log(Company + "加载失败！错误信息：" + e.Message);
                return 99;
            }
            finally
            {
                // The finally block runs on every path that reaches the try, including the early
                // status return and the error return.
                if (rkk != null)
                {
                    rkk.Close();//关闭注册表
                }
                if (rk != null)
                {
                    rk.Close();
                }

            }
            // 2 equals ZS_OK, and startCheck sends it to checkLics.
            return 2;
        }

        /// <summary>
        /// 启动时检查
        /// </summary>
        /// <returns>bool true通过，false不通过</returns>
        public bool startCheck()
        {
            LogInfo.startLog();
            int licInfo = loadKey();
            // The dispatch works as follows: 99 fails; 0 or ZS_PB goes to the trial check; 2 goes
            // to the full check; any other stored status, such as 3, falls to the final else and
            // returns true without a certificate check.
            if (licInfo == 99)
            {
                return false;
            }
            //学习版和试用版
            else if (licInfo == 0 || licInfo == ZS_PB)
            {
                //验证学习版本
                if (!checkPBLics(false))
                {
                    return false;
                }
                return true;
            }
            else if (licInfo == 2)  //正式商业版
            {
                //重新计算key和已有的key比较
                if (!checkLics())
                {
                    // Only a failed full check is logged; a failed trial check returns false
                    // silently.
                    LogInfo.log("注册码错误，请联系购买!");
                    return false;
                }
                return true;
            }
            else
            {
                return true;
            }
        }
    }
}
