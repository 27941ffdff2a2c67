/* Data structure

CREATE TABLE SysGlobalId (
	Id			VARCHAR(128) NOT NULL ,
	System		VARCHAR(128) NOT NULL ,
	IdKey		VARCHAR(128) NOT NULL ,
	Type		CHAR(3)		 NOT NULL ,
	Prefix		VARCHAR(128) NOT NULL ,
	SequNo		VARCHAR(30)	 NOT NULL DEFAULT ('0001'),
	Description VARCHAR(512)  NULL    
)
GO
*/
using System;
using System.Data.SqlClient;

namespace Eltemex.Public
{
	/// <summary>
	/// EPCIdFactory Id生成器,简化了全局SysGlobalId表的使用方式
	/// </summary>
	public class EPCIdFactory : IDisposable
	{
        const string defaultTableName = "SysGlobalId";      //默认的生成器对象表名称
        /// <summary>
        /// The connection string for every query in this class is read from the ContractAdmin item
        /// of the System application in Config.
        /// </summary>
        const string appName = "System";                    //应用程序名称
        const string paramName = "ContractAdmin";           //要读取的配置项名
        
        
        static int refInterval = 15;        //设置生成器刷新周期与上次更新时间的差,也就是,此时间内使用缓存值;超过此时间则刷新值 //int,单位秒
        static DateTime preRead;//上一次读取的时间
        /// <summary>
        /// Shared instance behind the static Get and GetMulti; created lazily by InitSelfObject
        /// through the protected constructor.
        /// </summary>
        static EPCIdFactory SelfObject = null;

        string cntString=null;    //数据库连接字串
        SqlConnection sqlCnt;     //数据库连接

        /// <summary>
        /// Used to create instances for Insert, Update, Delete and AutoGen; it only loads the
        /// connection string, and a failed Config lookup is logged and rethrown.
        /// </summary>
        public EPCIdFactory(bool maintFlag)
        {
            try
            {
                cntString = Eltemex.Public.Config.Get(appName, paramName);               
            }
            catch (Exception ex)
            {
                ErrorLog.SysWrite("EPCIdFactory", "构造函数错误!", ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Only reached through InitSelfObject. It records the creation time in preRead and
        /// prepares sqlCnt, but the instance methods open their own connections from cntString.
        /// </summary>
        protected EPCIdFactory()
        {
            if (cntString == null)
                cntString = Eltemex.Public.Config.Get(appName, paramName);
            preRead = new DateTime(DateTime.Now.Ticks);
            cntString = Eltemex.Public.Config.Get(appName, paramName);
            sqlCnt = new SqlConnection();
            sqlCnt.ConnectionString = cntString;
        }
        #region 属性和方法

        /// <summary>
        /// 设置或获取生成器刷新周期与上次更新时间的差,也就是,此时间内使用缓存值;超过此时间则刷新值
        /// </summary>
        static public int RefreshInterval
        {
            get { return refInterval; }
            set { refInterval = value; }
        }

        /// <summary>
        /// 根据Key值生成Value值
        /// </summary>
        /// <param name="key">Key值</param>
        /// <returns>返回Value值</returns>
        static public string Get(string key)
        {
            // Func.FullKey normalises the caller's key before the row is looked up; a null result
            // means the lookup or update failed and was logged.
            InitSelfObject();
            key = Func.FullKey(key);
            return SelfObject.GetIDValue(key);
        }

        /// <summary>
        /// 一次性生成多个ID
        /// </summary>
        /// <param name="key">Key值</param>
        /// <param name="num">要生成的个数</param>
        /// <returns>返回Value值集合</returns>
        static public string[] GetMulti(string key, int num)
        {
            InitSelfObject();
            key = Func.FullKey(key);
            return SelfObject.GetMultiIDValue(key, num);
        }

        /// <summary>
        /// 依据IdKey得到Prefix
        /// </summary>
        /// <param name="key">Key值</param>
        /// <returns>返回Prefix值</returns>
        static public string GetPrefix(string key)
        {

            // Opens its own connection on every call. Open runs before the try, so a connection
            // failure reaches the caller as an exception; a missing IdKey returns null.
            key = Func.FullKey(key);
            SqlConnection cnt = new SqlConnection();
            string cntString = Config.Get(appName, paramName);
            String strSQL = "SELECT Prefix  FROM SysGlobalId WHERE IdKey=@IdKey";
            cnt.ConnectionString = cntString;
            cnt.Open();
            try
            {
                SqlCommand sqlCmd = new SqlCommand(strSQL, cnt);
                sqlCmd.Parameters.AddWithValue("@IdKey", key ?? "");
                object val = sqlCmd.ExecuteScalar();
                if (val != null)
                {
                    return val.ToString();
                }
                return null;
            }
            finally
            {
                cnt.Close();
            }
        }

        /// <summary>
        /// The key is used as given, without Func.FullKey. A missing row, an empty SequNo and any
        /// database error all return "".
        /// </summary>
        static public string Query(string idKey)
        {
            String idValue = "";
            SqlConnection sqlCnt = new SqlConnection();
            try
            {
                sqlCnt.ConnectionString = Eltemex.Public.Config.Get(appName, paramName);
                sqlCnt.Open();
                SqlCommand Cmd = new SqlCommand(" Select SequNo From SysGlobalId Where IdKey=@IdKey", sqlCnt);
                Cmd.Parameters.AddWithValue("@IdKey", idKey ?? "");
                object val = Cmd.ExecuteScalar();
                if (val != null && val.ToString() != "")
                {
                    idValue = val.ToString();
                }
                return idValue;
            }
            catch
            {
                return "";
            }
            finally
            {
                sqlCnt.Close();
            }
        }

        /// <summary>
        /// A compare-and-set: the first read returns false early when the stored value already
        /// differs, and the AND SequNo condition on the update makes a change made in between end
        /// with 0 rows and false. Any exception also gives false.
        /// </summary>
        static public bool UpdateSequNo( string idKey,string curSequNo,string updateSequNo)
        {
            SqlConnection sqlCnt = new SqlConnection();
            try
            {
                if (curSequNo == Query(idKey))
                {
                    sqlCnt.ConnectionString = Eltemex.Public.Config.Get(appName, paramName);
                    sqlCnt.Open();
                    //只在序列仍为curSequNo时更新，期间被别人改过则不更新
                    SqlCommand Cmd = new SqlCommand(" Update SysGlobalId Set  SequNo=@SequNo  Where IdKey=@IdKey AND SequNo=@CurSequNo",sqlCnt);
                    Cmd.Parameters.AddWithValue("@SequNo", updateSequNo ?? "");
                    Cmd.Parameters.AddWithValue("@CurSequNo", curSequNo ?? "");
                    Cmd.Parameters.AddWithValue("@IdKey", idKey ?? "");
                    if (Cmd.ExecuteNonQuery() > 0)
                    { 
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
            finally
            {
                sqlCnt.Close();
            }
        }

        /// <summary>
        /// 往SysGlobalId数据表中插入记录
        /// </summary>
        /// <param name="key">IdKey</param>
        /// <param name="type">Type</param>
        /// <param name="prefix">Prefix</param>
        /// <param name="sequNo">SequNo</param>
        /// <param name="description">Description</param>
        /// <returns>-1:系统错误,0:记录已存在,1:插入成功</returns>
        public int Insert(string key, string type,string prefix, string sequNo, string description)
        {
			key = Func.FullKey(key);
			string nodeString =key;
			// The System column is the text before the first '.', e.g. "Sales.Order" gives
			// "Sales"; a key without a dot uses the whole key.
			string system = nodeString.Split('.')[0];
            
			SqlConnection sqlCnt =new SqlConnection();
			try
			{
				sqlCnt.ConnectionString=cntString;
				sqlCnt.Open();

                String strSQL = null, strSQL1 = null ; 

				strSQL = "SELECT Count(*) AS Num FROM SysGlobalId WHERE Prefix= @Prefix";
                // Short prefixes are also checked as leading text, so "AB" is rejected when "ABC1"
                // already exists; prefixes of 4 or more characters only clash on an exact match. A
                // null prefix throws here, and the catch turns that into -1.
                if (prefix.Length < 4)
                {
                    strSQL1 = "SELECT Count(*) AS Num FROM SysGlobalId WHERE Prefix like @Prefix + '%'";
                }
                
                SqlCommand cmd = new SqlCommand(strSQL,sqlCnt);   
                cmd.Parameters.AddWithValue("@Prefix", prefix);
             
                int inum = -1;
                int numPrefix = -1;

                inum = (int)cmd.ExecuteScalar();
                if(prefix.Length < 4)
                {
                    SqlCommand cmd1= new SqlCommand(strSQL1, sqlCnt);
                    cmd1.Parameters.AddWithValue("@Prefix", prefix);
                    numPrefix = (int)cmd1.ExecuteScalar();
                }
				if(inum > 0 || numPrefix>0)
					return 0;

				//主键
				string id = EPCIdFactory.Get("EPCIdFactory");
				//插入记录
				strSQL = "INSERT INTO SysGlobalId(Id,System,IdKey,Type,Prefix,SequNo,Description)"
					+" VALUES(@Id,@System,@IdKey,@Type,@Prefix,@SequNo,@Description)";
				SqlCommand Cmd = new SqlCommand(strSQL,sqlCnt);
				Cmd.Parameters.AddWithValue("@Id", id ?? "");
				Cmd.Parameters.AddWithValue("@System", system ?? "");
				Cmd.Parameters.AddWithValue("@IdKey", key ?? "");
				Cmd.Parameters.AddWithValue("@Type", type ?? "");
				Cmd.Parameters.AddWithValue("@Prefix", prefix);
				Cmd.Parameters.AddWithValue("@SequNo", sequNo ?? "");
				Cmd.Parameters.AddWithValue("@Description", description ?? "");
				Cmd.ExecuteNonQuery();
				Cmd.Dispose();
				sqlCnt.Close();

				return 1;
			}
			catch(Exception ex)
			{
				return -1;
			}
			finally
			{
				sqlCnt.Close();
			}
		}


		/// <summary>
		/// 更新SysGlobalId数据表
		/// </summary>
		/// <param name="key">IdKey</param>
        /// <param name="sequNo">SequNo</param>
        /// <param name="description">Description</param>
        /// <returns>-1:系统错误,0:记录不存在,1:更新成功</returns>
		public int Update(string key,  string sequNo,  string description)
		{
			key = Func.FullKey(key);
			SqlConnection sqlCnt =new SqlConnection();
			try
			{
				string strSQL ="UPDATE SysGlobalId SET " 
					+" SequNo=@SequNo,Description=@Description"
					+"  WHERE IdKey=@IdKey";

				sqlCnt.ConnectionString=cntString;
				sqlCnt.Open();
				SqlCommand Cmd = new SqlCommand(strSQL,sqlCnt);
				Cmd.Parameters.AddWithValue("@SequNo", sequNo ?? "");
				Cmd.Parameters.AddWithValue("@Description", description ?? "");
				Cmd.Parameters.AddWithValue("@IdKey", key ?? "");
				int rows= Cmd.ExecuteNonQuery();
				Cmd.Dispose();
				// Returns the affected row count rather than a fixed 1, so it is 0 when no row has
				// this IdKey and can exceed 1 if several rows share it.
				return rows;
			}
			catch(Exception ex)
			{
				return -1;
			}
			finally
			{
				sqlCnt.Close();
			}
			
		}

        
		/// <summary>
		/// 删除记录
		/// </summary>
		/// <param name="key">IdKey</param>
		/// <returns>-1:系统错误,0:记录不存在,1:删除成功</returns>
        public int Delete(string key)
		{
			key = Func.FullKey(key);
			SqlConnection sqlCnt =new SqlConnection();
			try
			{
				string strSQL = "DELETE FROM SysGlobalId WHERE IdKey=@IdKey";
				sqlCnt.ConnectionString=cntString;
				sqlCnt.Open();
				SqlCommand Cmd = new SqlCommand(strSQL,sqlCnt);
				Cmd.Parameters.AddWithValue("@IdKey", key ?? "");
				// Same result rule as Update: number of rows deleted, 0 when none match, -1 on
				// error.
				int rows= Cmd.ExecuteNonQuery();
				return rows;
			}
			catch(Exception ex)
			{
				return -1;
			}
			finally
			{
				sqlCnt.Close();
			}
		}
		

		/// <summary>
		/// 自动生成一个36进制数,并保存到数据库
		/// </summary>
		/// <returns>返回36进制数</returns>
		public string AutoGen()
		{
			SqlConnection sqlCnt = new SqlConnection();
			SqlTransaction trans = null;

			try
			{
				sqlCnt.ConnectionString=cntString;
				sqlCnt.Open();
				trans = sqlCnt.BeginTransaction();
				//锁住该行直到提交，并发的调用读不到同一个序列
				string strSQL="SELECT ParamValue FROM Parameter WITH (UPDLOCK) WHERE ParamKey = 'System.AutoIdSequNo'";
				SqlCommand Cmd = new SqlCommand(strSQL,sqlCnt,trans);
				string sequNo = (string)Cmd.ExecuteScalar();
				
				// AddSequNo keeps the width, so the counter wraps into an OverflowException
				// (handled by the catch) once every digit is Z.
				string nextSequNo = EPCIdFactory.AddSequNo(sequNo,36);

				strSQL = "UPDATE Parameter SET ParamValue=@ParamValue WHERE ParamKey = 'System.AutoIdSequNo'";
				Cmd = new SqlCommand(strSQL,sqlCnt);
				Cmd.Parameters.AddWithValue("@ParamValue", nextSequNo);
				Cmd.Transaction = trans;
				int rowsEffected = Cmd.ExecuteNonQuery();
				if (rowsEffected <= 0)
				{
					ErrorLog.SysWrite("EPCIdFactory.AutoGen","更新Parameter(System.AutoIdSequNo)失败!","记录不存在!");
					return null;
				}

				//此时,sequNo做为36进制数
				sequNo = "0"+sequNo;

				string key = "Auto."+sequNo;
				//插入一条记录返回
				string id = EPCIdFactory.Get("EPCIdFactory");
				strSQL = "INSERT INTO SysGlobalId(Id,System,IdKey,Type,Prefix,SequNo,Description)"
					+" VALUES(@Id,'Auto',@IdKey,'HEX',@Prefix,'0000','Auto Generate')";
				Cmd = new SqlCommand(strSQL,sqlCnt);
				Cmd.Parameters.AddWithValue("@Id", id ?? "");
				Cmd.Parameters.AddWithValue("@IdKey", key);
				Cmd.Parameters.AddWithValue("@Prefix", sequNo);
				Cmd.Transaction = trans;
				rowsEffected = Cmd.ExecuteNonQuery();
				if (rowsEffected <= 0)
				{
					ErrorLog.SysWrite("EPCIdFactory.AutoGen","插入EPCIdFactory项失败!","");
					return null;
				}

				trans.Commit();
				return key;
				
			}
			catch(Exception ex)
			{
				if(trans !=null)
					trans.Rollback();
				ErrorLog.SysWrite("EPCIdFactory.AutoGen","系统发生错误!","");
				return null;
			}
			finally
			{
				sqlCnt.Close();
			}
			
		}

		// a-z; convert a char between 0-9,A-Z to int
		private static int ConvChar(char char36)
		{
			// Digits '0'-'9' map to 0-9 and 'A'-'Z' to 10-35, e.g. 'C' is 67-65+10 = 12. Any
			// character below 'A' is treated as a digit, and input is expected in upper case.
			int indexAtoZ     = 65;  //int 'A' == 65;
			int indexAtoZNum  = 48;  //int '0' == 48;
			int ichar36 = (int)char36;

			if (ichar36 < indexAtoZ)
				return (ichar36 - indexAtoZNum);
			else
				return (ichar36 - indexAtoZ + 10);
		}
		
		// a-z; convert a int between 0-9,A-Z to char
		private static char ConvInt(int int36)
		{
			// Inverse of ConvChar: 12 becomes 'C' and 7 becomes '7'.
			int indexAtoZ     = 65;  //int 'A' == 65;
			int indexAtoZNum  = 48;  //int '0' == 48;
			if (int36 < 10)
				return (char)(int36 + indexAtoZNum);
			else
				return (char)(int36 + indexAtoZ - 10);
		}		

		//-- 小于36的数字才有效
		public static string AddSequNo(string sequNo, int radix)
		{
			int i;
			int add = 1;
			int [] seqArr = new int[sequNo.Length];
			for ( i = 0 ; i < sequNo.Length ; i++)
			{
				seqArr[i] = ConvChar(sequNo.ToCharArray()[i]);				
			}

			//从右端开始记录,如果大于指定进制,则左边加1
			for ( i = sequNo.Length-1 ;  i >= 0 ; i--)
			{
				// add stays 1; the carry is carried by continuing the loop to the next digit on
				// the left instead of breaking.
				if(seqArr[i] + add >=radix )
				{
					if (i == 0) throw new OverflowException("序列已到最大值: " + sequNo);
					seqArr[i] = 0;
				}
				else
				{
					seqArr[i] = seqArr[i] + add;
					break;
				}
			}

			//返回新的序号字串
			string outStr = "";
			for ( i = 0 ; i < sequNo.Length ; i++)
			{
				outStr += ConvInt(seqArr[i]).ToString();
			}

			return outStr;
		}

		//-- 返回ID值并更新:key-IdKey
		private string GetIDValue(string key)
		{
			SqlConnection sqlCnt = new SqlConnection(cntString);
			SqlTransaction trans = null;
			SqlDataReader dr = null;

			try
			{
				sqlCnt.Open();
				//锁住该行直到提交，并发的调用读不到同一个序列
				string strSQL="SELECT * FROM SysGlobalId WITH (UPDLOCK) WHERE IdKey=@IdKey";
				trans = sqlCnt.BeginTransaction();

				SqlCommand Cmd = new SqlCommand(strSQL,sqlCnt,trans);
				Cmd.Parameters.AddWithValue("@IdKey", key ?? "");
				dr = Cmd.ExecuteReader();
				dr.Read();

				string id =(string) dr["Id"];
				string prefix =(string) dr["Prefix"];
				string sequNo =(string) dr["SequNo"];
				string type =(string) dr["Type"];
				int numBase =36;

				// DEC counts in base 10 and every other type except CMD counts in base 36. E.g.
				// prefix "PO", SequNo "0099", type DEC gives "0100" and returns "PO0100".
				if(type.ToUpper() == "DEC")
					numBase =10;

                string newSequNo = null; 

                //decimal
                if (type.ToUpper() == "CMD")
                {
                    // CMD values are parsed as Int64, so leading zeros are dropped: "0099" becomes
                    // "100".
                    long l_NewSequNo = Convert.ToInt64(sequNo) + 1;
                    newSequNo = Convert.ToString(l_NewSequNo);
                }
                else
                {
                    newSequNo = AddSequNo(sequNo, numBase);
                }

				// The reader must be closed before the same connection can run the UPDATE.
				dr.Close();
                Cmd.Dispose();
								
				strSQL="UPDATE SysGlobalId SET SequNo=@SequNo WHERE Id=@Id";
				Cmd.CommandText = strSQL;						
				Cmd.Parameters.Clear();
				Cmd.Parameters.AddWithValue("@SequNo", newSequNo);
				Cmd.Parameters.AddWithValue("@Id", id);
				Cmd.ExecuteNonQuery();

				trans.Commit();
                Cmd.Dispose();
				return prefix+newSequNo;
			}
			catch(Exception ex)
			{
				if(dr != null)
					dr.Close();
				if(trans !=null)
					trans.Rollback();
				ErrorLog.SysWrite("EPCIdFactory.GetIDValue",ex.Message+"/"+ex.ToString());
				return null;
			}
			finally
			{
				sqlCnt.Close();
			}
		}

		/// <summary>
		/// Same locking and numbering as GetIDValue, but advances num times in one transaction and
		/// stores only the last value. E.g. "PO", "0099", DEC, num 3 gives PO0100, PO0101, PO0102
		/// and stores "0102". num 0 returns an empty array, and a negative num fails allocation and
		/// returns null.
		/// </summary>
		private string[] GetMultiIDValue(string key, int num)
		{
			SqlConnection sqlCnt = new SqlConnection(cntString);
			SqlTransaction trans = null;
			SqlDataReader dr = null;
			string[] outArr;

			try
			{
				sqlCnt.Open();
				outArr = new string[num];

				string strSQL="SELECT * FROM SysGlobalId WITH (UPDLOCK) WHERE IdKey=@IdKey";
				trans = sqlCnt.BeginTransaction();

				SqlCommand Cmd = new SqlCommand(strSQL,sqlCnt,trans);
				Cmd.Parameters.AddWithValue("@IdKey", key ?? "");
				dr = Cmd.ExecuteReader();
				dr.Read();

				string id =(string) dr["Id"];
				string prefix =(string) dr["Prefix"];
				string sequNo =(string) dr["SequNo"];
				string type =(string) dr["Type"];
				int numBase =36;

				if(type.ToUpper() == "DEC")
					numBase =10;

				for(int i=0; i<num; i++)
				{
					//decimal
					if(type.ToUpper() == "CMD")
						sequNo = Convert.ToString(Convert.ToInt64(sequNo) + 1);
					else
						sequNo = AddSequNo(sequNo,numBase);

					outArr[i] = prefix+sequNo;
				}

				string newSequNo = sequNo;

				dr.Close();
				Cmd.Dispose();

				strSQL="UPDATE SysGlobalId SET SequNo=@SequNo WHERE Id=@Id";
				Cmd.CommandText = strSQL;						
				Cmd.Parameters.Clear();
				Cmd.Parameters.AddWithValue("@SequNo", newSequNo);
				Cmd.Parameters.AddWithValue("@Id", id);
				Cmd.ExecuteNonQuery();

				trans.Commit();
				Cmd.Dispose();
				return outArr;
			}
			catch(Exception ex)
			{
				if(dr != null)
					dr.Close();
				if(trans !=null)
					trans.Rollback();
				ErrorLog.SysWrite("EPCIdFactory.GetMultiIDValue",@"发生错误!");
				return null;
			}
			finally
			{
				sqlCnt.Close();
			}
		}
       
		//-- 如果对象为空则创建之.
		private static void InitSelfObject()
		{
			if (SelfObject == null)
			{
				SelfObject = new EPCIdFactory();
			}
		}

		//实现销毁接口
		public void Dispose()
		{
		}
		
        #endregion

		
	} //!EPCIdFactory

}
