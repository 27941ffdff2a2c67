using System;
using System.Data.SqlClient;

namespace Eltemex.Public
{
	/// <summary>
	/// 这个是标识符服务工厂
	/// （创建标识符）
	/// 集中控制对象的标识
	/// 生成出的标识符
	/// 不会重复创建
	/// </summary>
	public class IdFactory : IDisposable
	{
		private const string defaultTableName="SysGlobalId";
		private static IdFactory SelfObject = null;
		private static int refInterval = 15;
		private const string appName="System";
		private const string paramName="AdminCntString";
		private static DateTime preRead;
		private string cntString;
		private SqlConnection sqlCnt;

		/// <summary>
		/// 用于生成对象的构造函数
		/// </summary>
		/// <param name="maintFlag"></param>
		public IdFactory(bool maintFlag)
		{
			try 
			{
				// Only the connection string is loaded here; a failure is logged and thrown on
				// to the caller.
				cntString=Config.Get(appName,paramName);
			}
			catch(Exception e) 
			{
				ErrorLog.SysWrite("IdFactory","构造函数错误!",e.Message);
				throw;
			}
                    
		}

		/// <summary>
		/// 缺省构造函数
		/// </summary>
		protected IdFactory()
		{
			if (cntString==null) 
			{cntString=Config.Get(appName,paramName);}
			// preRead and refInterval are only stored; nothing in this class reads them to decide
			// when to refresh.
			preRead=new DateTime(DateTime.Now.Ticks); //初始化更新时间
                
			//获得连接字符串
			cntString=Config.Get(appName,paramName);
				
			//打开数据库
			sqlCnt=new System.Data.SqlClient.SqlConnection();
			sqlCnt.ConnectionString=cntString;
		}

		/// <summary>
		/// 更新间隔时间
		/// </summary>
		public static int RefreshInterval
		{
			get
			{
				return refInterval;
			}
			set
			{
				refInterval=value;
			}
		}

		/// <summary>
		/// 取得指定的ID值
		/// </summary>
		public static string Get(string key)
		{
			InitSelfObject();
			key=Func.FullKey(key);
			return SelfObject.GetIDValue(key);
		}

		/// <summary>
		/// 取得指定数量的ID值
		/// </summary>
		public static string[] GetMulti(string key,int num)
		{
			InitSelfObject();
			key=Func.FullKey(key);
			return SelfObject.GetMultiIDValue(key,num);
		}

		/// <summary>
		/// 取得功能的前缀
		/// </summary>
		public static string GetPrefix(string key)
		{
			key=Func.FullKey(key);
			SqlConnection cnt=new SqlConnection();
			string cntStr = Config.Get(appName,paramName);
			string sql="SELECT Prefix  FROM SysGlobalId WHERE IdKey=@IdKey";

			cnt.ConnectionString=cntStr;
			try
			{
				cnt.Open();

				SqlCommand cmd= new SqlCommand(sql,cnt);
				// A key with no matching row returns null rather than throwing.
				cmd.Parameters.AddWithValue("@IdKey",key ?? "");
				object result=cmd.ExecuteScalar();

				if (result!=null)
					return result.ToString();
				else
					return null;
			}
			finally
			{
				cnt.Close();
			}
		}

		/// <summary>
		/// 增加一个IdKey
		/// </summary>
		/// <param name="key"></param>
		/// <param name="type"></param>
		/// <param name="prefix"></param>
		/// <param name="sequNo"></param>
		/// <param name="description"></param>
		/// <returns>-1失败；0已存在；1成功</returns>
		public int Insert(string key,string type,string prefix,string sequNo,string description)
		{
			key=Func.FullKey(key);
			// The System column takes the text before the first dot of the full key.
			string system=key.Split('.')[0];

			SqlConnection sqlCnt=new SqlConnection();
			try
			{
				sqlCnt.ConnectionString=cntString;
				sqlCnt.Open();

				//Prefix不能重复!
				string sql=null;
				string sqlPre=null;
				sql="SELECT Count(*) AS Num FROM SysGlobalId WHERE Prefix= @Prefix";
				// Short prefixes are also checked as the start of an existing prefix, so "AB" is
				// refused when "ABC1" already exists.
				if (prefix.Length<4)
					sqlPre="SELECT Count(*) AS Num FROM SysGlobalId WHERE Prefix like @Prefix";
				SqlCommand cmdString=new SqlCommand(sql,sqlCnt);
				cmdString.Parameters.AddWithValue("@Prefix",prefix);
				int numString=-1;
				int numPre=-1;
				numString=(int)cmdString.ExecuteScalar();
				if (prefix.Length<4)
				{
					SqlCommand cmdPre = new SqlCommand(sqlPre,sqlCnt);
					cmdPre.Parameters.AddWithValue("@Prefix",prefix+"%");
					numPre=(int)cmdPre.ExecuteScalar();
				}
                    
				// Returns 0 for a taken prefix before any insert; -1 is reserved for exceptions.
				if (numString>0||numPre>0)
				{
					return 0;
				}

				// The new row's own Id comes from the "IdFactory" sequence, which uses a separate
				// connection and commits on its own, so that value is used up even if the insert
				// below fails.
				string id=Get("IdFactory");
				string sql1="INSERT INTO SysGlobalId(Id,System,IdKey,Type,Prefix,SequNo,Description)"
					+" VALUES(@Id,@System,@IdKey,@Type,@Prefix,@SequNo,@Description)";
				SqlCommand cmd=new SqlCommand(sql1,sqlCnt);
				cmd.Parameters.AddWithValue("@Id",id ?? "");
				cmd.Parameters.AddWithValue("@System",system ?? "");
				cmd.Parameters.AddWithValue("@IdKey",key ?? "");
				cmd.Parameters.AddWithValue("@Type",type ?? "");
				cmd.Parameters.AddWithValue("@Prefix",prefix);
				cmd.Parameters.AddWithValue("@SequNo",sequNo ?? "");
				cmd.Parameters.AddWithValue("@Description",description ?? "");
				cmd.ExecuteNonQuery();
				cmd.Dispose();
				sqlCnt.Close();
				
				return 1;
			}
			catch(Exception e) 
			{
				return -1;
			}
			finally
			{
				sqlCnt.Close();
			}
			
		}

		/// <summary>
		/// 更改指定IdFactory的序列
		/// </summary>
		/// <param name="key"></param>
		/// <param name="sequNo"></param>
		/// <param name="description"></param>
		/// <returns>
		/// -1 失败
		/// 其他 成功
		/// </returns>
		public int Update(string key,string sequNo,string description)
		{
			key=Func.FullKey(key);
			SqlConnection cnt = new SqlConnection();
			try 
			{
				string sql="UPDATE SysGlobalId SET "
					+" SequNo=@SequNo,Description=@Description "
					+" WHERE IdKey=@IdKey";
                    
				cnt.ConnectionString=cntString;
				cnt.Open();

				SqlCommand cmd=new SqlCommand(sql,cnt);
				cmd.Parameters.AddWithValue("@SequNo",sequNo ?? "");
				cmd.Parameters.AddWithValue("@Description",description ?? "");
				cmd.Parameters.AddWithValue("@IdKey",key ?? "");
				int result=cmd.ExecuteNonQuery();
                    
				cmd.Dispose();
				return result;
			}
			catch(Exception e) 
			{
				return -1;
			}
			finally
			{
				cnt.Close();
			}
		}

		/// <summary>
		/// 删除指定的IdFactory
		/// </summary>
		/// <param name="key"></param>
		/// <returns>
		/// -1 失败
		/// 其他 成功
		/// </returns>
		public int Delete(string key)
		{
			key=Func.FullKey(key);
			SqlConnection cnt = new SqlConnection();
			try 
			{
				string sql="DELETE FROM SysGlobalId WHERE IdKey=@IdKey";
                    
				cnt.ConnectionString=cntString;
				cnt.Open();
				SqlCommand cmd=new SqlCommand(sql,cnt);
				cmd.Parameters.AddWithValue("@IdKey",key ?? "");
				int result=cmd.ExecuteNonQuery();
				return result;
			}
			catch(Exception e) 
			{
				return -1;
			}
			finally
			{
				cnt.Close();
			}
		}

		/// <summary>
		/// 取得标识符的全局ID
		/// </summary>
		public string AutoGen()
		{
			SqlConnection sqlCnt=new SqlConnection();
			SqlTransaction trans=null;
			try 
			{
				sqlCnt.ConnectionString=cntString;
				sqlCnt.Open();
                    
				//开始事务
				trans=sqlCnt.BeginTransaction();
				//取得原始序列
				string tempSql="SELECT ParamValue FROM Parameter WITH (UPDLOCK) WHERE ParamKey = 'System.AutoIdSequNo'";
				SqlCommand cmdTemp=new SqlCommand(tempSql,sqlCnt,trans);
				string sequNo=(string)cmdTemp.ExecuteScalar();
				// The row stays locked until the commit, so two concurrent calls cannot read the
				// same sequence number.
				string newSequNo=AddSequNo(sequNo,36);
				//更新Parameter
				tempSql="UPDATE Parameter SET ParamValue=@ParamValue WHERE ParamKey = 'System.AutoIdSequNo'";
				cmdTemp=new SqlCommand(tempSql,sqlCnt);
				cmdTemp.Parameters.AddWithValue("@ParamValue",newSequNo);
				cmdTemp.Transaction=trans;
				int result=cmdTemp.ExecuteNonQuery();
				// A missing System.AutoIdSequNo parameter row is logged and yields null instead of
				// a key.
				if (result<=0) 
				{
					ErrorLog.SysWrite("IdFactory.AutoGen","更新Parameter(System.AutoIdSequNo)失败!","记录不存在!");
					return null;
				}
				//增加IdFactory
				sequNo="0"+sequNo;
				string key="Auto."+sequNo;
				// This draws from the "IdFactory" sequence in its own transaction, outside trans,
				// so a later rollback does not return that value.
				string autoId=IdFactory.Get("IdFactory");
                    
				string sql="INSERT INTO SysGlobalId(Id,System,IdKey,Type,Prefix,SequNo,Description)"
					+" VALUES(@Id,'Auto',@IdKey,'HEX',@Prefix,'0000','Auto Generate')";
				cmdTemp=new SqlCommand(sql,sqlCnt);
				cmdTemp.Parameters.AddWithValue("@Id",autoId ?? "");
				cmdTemp.Parameters.AddWithValue("@IdKey",key);
				cmdTemp.Parameters.AddWithValue("@Prefix",sequNo);
				cmdTemp.Transaction=trans;
				result=cmdTemp.ExecuteNonQuery();
				if (result<=0) 
				{
					ErrorLog.SysWrite("IdFactory.AutoGen","插入IdFactory项失败!","");
					return null;
				}
				//提交事务
				trans.Commit();
                    
				return key;

			}
			catch(Exception e) 
			{
				//回滚事务
				if (trans!=null) trans.Rollback();

				ErrorLog.SysWrite("IdFactory.AutoGen","系统发生错误!","");
				return null;
			}
			finally
			{
				sqlCnt.Close();
			}
		}
            
		/// <summary>
		/// 取字符的有效值(36)
		/// 可接受0-9及A-Z
		/// </summary>
		private static int ConvChar(char char36)
		{
			int base10=(int)'A';
			int base0=(int)'0';
			int char36int=(int)char36;
			// Anything below 'A' is read as a digit from '0', anything else as a letter from 'A'
			// worth 10 and up. Only 0-9 and upper-case A-Z map into 0..35; other characters yield
			// values outside that range.
			if (char36int<base10)
			{
				return (char36int-base0);
			}
			else
			{
				return (char36int-base10+10);
			}
		}
		/// <summary>
		/// 整形转换为字符
		/// (36)
		/// 0-9 A-Z
		/// </summary>
		private static char ConvInt(int int36)
		{
			int base10=(int)'A';
			int base0=(int)'0'; 
			// Inverse of ConvChar for 0..35: 7 gives '7', 10 gives 'A', 35 gives 'Z'.
			if (int36<10)
			{
				return (char)(int36+base0);
			}
			else
			{
				return (char)(int36+base10-10);
			}
		}
		/// <summary>
		/// 增加序列
		/// 输入：当前序列
		/// 返回：增加后的序列
		/// </summary>
		public static string AddSequNo(string sequNo,int radix)
		{
			//赋初值
			int[] curInt=new int[sequNo.Length];//当前序列号
			// Every character is mapped as base 36 whatever the base passed in, so a stored DEC
			// sequence must already hold only the digits 0-9 for the carry to stay in base 10.
			for (int i=0;i<sequNo.Length; i++)
			{
				//赋初值
				curInt[i]=ConvChar(sequNo.ToCharArray()[i]);
			}

			int step=1;
	
			//计算递增量
			for(int i=sequNo.Length-1;i>=0;i--)
			{
				// Carry step: a digit that would reach the base wraps to 0 and the carry moves one
				// place left; the first digit that can absorb it ends the loop. Example in base
				// 36: "00AZ" becomes "00B0"; "ZZ", the last value of its width, throws instead of
				// wrapping to "00" and issuing the old values again.
				if (curInt[i]+step>=radix)
				{
					if (i==0) throw new OverflowException("序列已到最大值: "+sequNo);
					curInt[i]=0;
				}
				else
				{
					curInt[i]=curInt[i]+step;
					break;
				}
			}
			
			//返回值
			string newSequNo="";
			// The result has the same length as the input, so the width of the stored SequNo fixes
			// how many distinct values a key can produce.
			for (int i=0;i<sequNo.Length;i++)
			{
				newSequNo = newSequNo + ConvInt(curInt[i]).ToString();
			}
			return newSequNo;
		}

		/// <summary>
		/// 更新标识符，并返回键值
		/// </summary>
		private string GetIDValue(string key)
		{
			SqlConnection sqlCnt=new SqlConnection(cntString);
			SqlTransaction trans=null;
			SqlDataReader dr=null;
			try 
			{
				sqlCnt.Open();
				//锁住该行直到提交，并发的调用读不到同一个序列
				string sql="SELECT * FROM SysGlobalId WITH (UPDLOCK) WHERE IdKey=@IdKey";
				// The read and the write-back share one transaction, so a failure before Commit
				// leaves the stored SequNo unchanged.
				trans=sqlCnt.BeginTransaction();
				SqlCommand  sqlComm=new SqlCommand(sql,sqlCnt,trans);
				sqlComm.Parameters.AddWithValue("@IdKey",key ?? "");
				//获得数据
                    
				dr=sqlComm.ExecuteReader();
				// Read's result is not checked; an unknown key makes the next column read throw,
				// which ends in the catch block returning null.
				dr.Read();
				string id=(string)(dr["Id"]);
				string prefix=(string)(dr["Prefix"]);
				string oriSequNo=(string)(dr["SequNo"]);
				string codetype=((string)dr["Type"]);

				int codeNum=36 ;
				// Any type other than DEC or CMD, including HEX, counts in base 36.
				if (codetype.ToUpper()=="DEC")
				{
					codeNum=10;
				}

				//取值

				string curSequNo = null;
				// CMD keys count as a plain integer, so the stored value carries no padding:
				// "0099" becomes "100".
				if (codetype.ToUpper()=="CMD") 
				{
					long cmdId = Convert.ToInt64(oriSequNo)+1;
					curSequNo = Convert.ToString(cmdId);
				}
				else
				{
					curSequNo=AddSequNo(oriSequNo,codeNum);
				}

				// The reader must be closed before the same connection can run the UPDATE.
				dr.Close();
				sqlComm.Dispose();

				sql="UPDATE SysGlobalId SET SequNo=@SequNo WHERE Id=@Id";

				sqlComm.CommandText=sql;
				sqlComm.Parameters.Clear();
				sqlComm.Parameters.AddWithValue("@SequNo",curSequNo);
				sqlComm.Parameters.AddWithValue("@Id",id);
				sqlComm.ExecuteNonQuery();
				trans.Commit();
				sqlComm.Dispose();
				return (prefix+curSequNo);
				
			}
			catch(Exception e) 
			{
				if (dr!=null) dr.Close();
				if (trans!=null) trans.Rollback();
				ErrorLog.SysWrite("IdFactory.GetIDValue",e.Message+"/"+e.ToString());
				return null;
			}
			finally
			{
				sqlCnt.Close();
			}
		}

		/// <summary>
		/// 更新标识符，并返回字符串数组
		/// 数组长度根据得到数量取决
		/// </summary>
		private string[] GetMultiIDValue(string key,int num)
		{
			SqlConnection sqlCnt=new SqlConnection(cntString);
			SqlTransaction trans=null;
			SqlDataReader dr=null;
			try 
			{
				sqlCnt.Open();
				//-生成num个字符串数组
				string[] strMultiID = new string[num];
                        
				string sql="SELECT * FROM SysGlobalId WITH (UPDLOCK) WHERE IdKey=@IdKey";
				trans=sqlCnt.BeginTransaction();
				SqlCommand  sqlComm=new SqlCommand(sql,sqlCnt,trans);
				sqlComm.Parameters.AddWithValue("@IdKey",key ?? "");
				//获得数据
                    
				dr=sqlComm.ExecuteReader();
				dr.Read();
				string id=(string)(dr["Id"]);
				string prefix=(string)(dr["Prefix"]);
				string tmpSequNo=(string)(dr["SequNo"]);
				string codetype=((string)dr["Type"]);

				int codeNum=36 ;
				if (codetype.ToUpper()=="DEC")
				{
					codeNum=10;
				}

				// Each value is derived from the one before it, and only the last is saved, so one
				// call reserves num consecutive values. CMD keys count as a plain integer, as in
				// GetIDValue.
				for (int i=0; i<num; i++)
				{
					if (codetype.ToUpper()=="CMD")
						tmpSequNo=Convert.ToString(Convert.ToInt64(tmpSequNo)+1);
					else
						tmpSequNo=AddSequNo(tmpSequNo,codeNum);
					strMultiID[i]=prefix+tmpSequNo;
				}
				string curSequNo = tmpSequNo;
				dr.Close();
				sqlComm.Dispose();

				sql="UPDATE SysGlobalId SET SequNo=@SequNo WHERE Id=@Id";

				sqlComm.CommandText=sql;
				sqlComm.Parameters.Clear();
				sqlComm.Parameters.AddWithValue("@SequNo",curSequNo);
				sqlComm.Parameters.AddWithValue("@Id",id);
				sqlComm.ExecuteNonQuery();
				trans.Commit();
				sqlComm.Dispose();
				return strMultiID;
			}
			catch(Exception e) 
			{
				if (dr!=null) dr.Close();
				if (trans!=null) trans.Rollback();
				ErrorLog.SysWrite("IdFactory.GetMultiIDValue","发生错误!");
				return null;
			}
			finally
			{
				sqlCnt.Close();
			}
		}

		/// <summary>
		/// 初始化SelfObject
		/// </summary>
		private static void InitSelfObject()
		{
			// The shared instance is created without a lock, so two threads arriving at the same
			// time can each build one.
			if  (SelfObject==null) 
			{
				SelfObject=new IdFactory();
			}
		}
            
		/// <summary>
		/// 释放资源
		/// </summary>
		public void Dispose()
		{
		}
             
	}
}
