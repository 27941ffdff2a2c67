/*
 * Carries one LOGIN_SECURITY_LOG row between DBControl's insert and query methods, one field per
 * table column.
 */
namespace RTXDataSyncConfig
{
    internal class SecurityLogBean
    {
        public int logId;
        public string loginAction;
        public string loginIp;
        public string loginResult;
        public string loginTime;
        public string mode;
        public string uin;
        public string userName;
    }
}
