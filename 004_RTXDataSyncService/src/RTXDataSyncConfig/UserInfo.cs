/*
 * Plain data holder for one user record, filled by UserSelectForm.queryDepartUserInfo from
 * database rows; depart holds a backslash-joined company and department path rather than an id.
 */
namespace RTXDataSyncConfig
{
    public class UserInfo
    {
        public string bstrUserName;
        public string bstrName;
        /// <summary>
        /// Filled with Convert.ToInt32 on the sex column, so a non-numeric value throws while the
        /// tree loads.
        /// </summary>
        public int lGender;
        public string bstrMobile;
        public string bstrEMail;
        public string bstrPhone;
        public string lAuthType;
        public string bstrPwd;
        public string depart;
        public string jobactivity;
        public string sBloodType;
        public string sConstellation;
        public string bstrCollege;
        public string strHomePage;
        public string bstrFax;
        public string bstrAddress;
        public string bstrPostCode;
        public string bstrProvince;
        public string bstrCity;
        public string bstrStreet;
        public string lUserLevel;
    }
}
