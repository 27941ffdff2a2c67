/*
 * Wraps SQL Server access behind two connections built from one connection string: sqlConn serves
 * every read and is opened and closed inside each query call, while transConn serves ExecSql,
 * stored procedures and explicit transactions. The read helpers first pass their SQL through
 * InsertTopPartInSql, which caps the row count with a TOP clause. BeginTrans opens transConn and
 * sets hasTrans, which makes OpenTransConn and CloseTransConn leave the connection alone and
 * enlist each command in the transaction instead. CommitTrans or RollbackTrans must follow to
 * clear that state and close the connection. Read failures are logged through ErrorLog and
 * rethrown as DbException.
 */
using System;
using System.Data;
using System.Data.OleDb;
using Eltemex.Public;

using System.Data.SqlClient;
using System.Collections;



namespace Eltemex.Data
{

	public class DbAccess
	{

		/// <summary>
		/// Maps an affected-row count to a DbResult: a negative count gives SystemError, 0 gives
		/// RecordNotExist, and any positive count gives Successful.
		/// </summary>
		public static DbResult Error(int returnCount)
		{
			DbResult returnValue;

			if(returnCount<0)
				returnValue = DbResult.SystemError;
			else if(returnCount==0)
				returnValue = DbResult.RecordNotExist;
			else 
				returnValue = DbResult.Successful;

			return returnValue;
		}

		/// <summary>
		/// Default TOP cap for the read helpers. A value of 0 turns the cap off.
		/// </summary>
		private int  queryMaxRecordCount = 1000;

		public int QueryMaxRecordCount
		{
			set
			{
				// Negative values are stored as 0, which InsertTopPartInSql reads as no cap.
				if(value<0)
					value = 0;
				queryMaxRecordCount = value;
			}
			get
			{
				return queryMaxRecordCount;
			}
		}

		/// <summary>
		/// Both connections get the same connection string in the constructor. SqlConn and
		/// QueryConn both expose sqlConn.
		/// </summary>
		private SqlConnection  sqlConn               = new SqlConnection();
		private SqlConnection  transConn             = new SqlConnection();

		private SqlTransaction trans                 = null;
		private IsolationLevel transIso;


		private bool hasIso					       = false;
		public SqlConnection SqlConn
		{
			get
			{
				return sqlConn;
			}
		}
        public SqlTransaction Trans
        {
            get
            {
                return trans;
            }
        }
		public SqlConnection QueryConn
		{
			get
			{
				return sqlConn;
			}
		}

		public SqlConnection TransConn
		{
			get
			{
				return transConn;
			}
		}

        private string cntString;

        /// <summary>
        /// True from BeginTrans until a successful commit or rollback. While it is set, the
        /// per-call open and close helpers do not touch transConn.
        /// </summary>
        private bool hasTrans = false;

		public DbAccess(string cntString)
		{
			sqlConn.ConnectionString     = cntString;
			transConn.ConnectionString   = cntString;
            this.cntString = cntString;
		}

        public string ConnnectString
        {
            get
            {
                return cntString;
            }
        }

		public string DataBase
		{
			get {return sqlConn.Database;}
		}
		public string DataSource
		{
			get {return sqlConn.DataSource;}
		}

		/// <summary>
		/// Matching ignores case, so "serializable" also works. An unrecognised name gives
		/// Unspecified, and a null string throws on ToUpper.
		/// </summary>
		public IsolationLevel GetIso(string isoString)
		{
			IsolationLevel iso = IsolationLevel.Unspecified;

			switch(isoString.ToUpper())
			{
				case "CHAOS":
					iso = IsolationLevel.Chaos;
					break;
				
				case "READCOMMITTED":
					iso = IsolationLevel.ReadCommitted;
					break;
				case "READUNCOMMITTED":
					iso = IsolationLevel.ReadUncommitted;
					break;
				case "REPEATABLEREAD":
					iso = IsolationLevel.RepeatableRead;
					break;
				case "SERIALIZABLE":
					iso = IsolationLevel.Serializable;
					break;
				case "UNSPECIFIED":
					iso = IsolationLevel.Unspecified;
					break;
			}

			return iso;
		}
		
		public void OpenQueryConn()
		{
			sqlConn.Open();
		}
		public void CloseQueryConn()
		{
			sqlConn.Close();
		}
		public void OpenTransConn()
		{
			if(transConn==null)
				transConn   = new SqlConnection(this.ConnnectString);

			// Opens the connection only when no transaction owns it and it is currently closed, so
			// it can be called again without error.
			if(!hasTrans && transConn.State == ConnectionState.Closed)
				transConn.Open();
		}	
		/// <summary>
		/// Outside a transaction this always calls Open. Inside one, the connection is already
		/// open, and each command is bound to the pending transaction, which SqlClient requires
		/// before a command can run on that connection.
		/// </summary>
		public void OpenTransConn(params SqlCommand[] sqlCmds)
		{
			if(transConn==null)
				transConn   = new SqlConnection(this.ConnnectString);
			try
			{
				if(!hasTrans)
					transConn.Open();
				else
				{
					if(trans!=null && sqlCmds!=null)
					{
						for(int i=0;i<sqlCmds.Length;i++)
						{
							sqlCmds[i].Transaction = trans;
						}
					}
				}
				
			}
			catch(Exception e)
			{
				throw e;
			}
		}

		public void CloseTransConn()
		{
			if(transConn==null)
				throw new ApplicationException("transaction connection does not exist.");
			
			// Inside a transaction the connection stays open for the following statements. Commit
			// or rollback closes it.
			if(!hasTrans && transConn.State != ConnectionState.Closed)
				transConn.Close();
		}

		public void BeginTrans(string iso)
		{
			this.BeginTrans(GetIso(iso));
		}

		public void BeginTrans()
		{
			// With no argument the transaction runs at ReadUncommitted.
			this.BeginTrans(IsolationLevel.ReadUncommitted);
		}
			
		public void BeginTrans(IsolationLevel iso)
		{
			transIso = iso;

			hasTrans = true;
			// Only one transaction per instance: calling BeginTrans while one is active throws, so
			// transactions cannot be nested.
			if(trans == null)
			{
				transConn.Open();

				trans   = transConn.BeginTransaction(iso);
			}
			else
				throw new ApplicationException();
		}

		public  void CommitTrans()
		{
			if(trans==null)
				throw new ApplicationException();

			try
			{
				trans.Commit();
				trans.Dispose();
				trans                  = null;

				hasTrans = false;
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				// transConn is closed whether or not the commit succeeds.
				transConn.Close();
			}
   
		}

		public  void RollbackTrans()
		{
			if(trans==null)
				throw new ApplicationException();

			try
			{
				trans.Rollback();
				trans.Dispose();
				trans                  = null;

				hasTrans = false;
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				transConn.Close();
			}
		}

		public void BeginGlobalTrans(IsolationLevel iso)
		{
			this.BeginTrans(iso);
		}
		public void BeginGlobalTrans(string isoString)
		{
			this.BeginTrans(isoString);
            
		}
		public void BeginGlobalTrans()
		{
			this.BeginTrans();
		}
		public  void CommitGlobalTrans()
		{
			this.CommitTrans();
		}
		public  void RollbackGlobalTrans()
		{
			this.RollbackTrans();
		}
		/// <summary>
		/// Loads every row the SQL returns and reports true if there is at least one. No TOP cap is
		/// applied here, and failures are reported as SystemError rather than SqlError.
		/// </summary>
		public bool CheckIsExist(string strSql)
		{
			try
			{
				sqlConn.Open();
				SqlDataAdapter sqlDA = new SqlDataAdapter(strSql, sqlConn);
				DataTable dt = new DataTable(); 
				sqlDA.Fill(dt);
				
				if(dt==null || dt.Rows.Count<=0)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			catch(Exception e)
			{
				ErrorLog.SysWrite(e.Source,e.Message,"SQL语句:" + strSql);
				throw new DbException(DbResult.SystemError,e.Message,strSql);
			}
			finally
			{
				sqlConn.Close();
			}
		}

		public Object QueryValue(string sqlString)
		{
			try
			{
				sqlConn.Open();
				
				SqlCommand sqlCmd = new SqlCommand(sqlString,sqlConn);
				// Returns the first column of the first row, or null when the query yields no
				// rows.
				Object result = sqlCmd.ExecuteScalar();
				sqlCmd.Dispose();

				return result;
			}
			catch(Exception e)
			{
				ErrorLog.SysWrite(e.Source,e.Message,"SQL语句:" + sqlString);
				throw new DbException(DbResult.SqlError,e.Message,sqlString);
			}
			finally
			{
                
				sqlConn.Close();
			}
		}

        /// <summary>
        /// Puts "TOP n" after the first "select" in the SQL, or after a "distinct" that directly
        /// follows it. A count of 0 or less falls back to QueryMaxRecordCount, and SQL without
        /// "select" is returned unchanged. Positions are found in a lower-cased copy and applied to
        /// the original string. Example with count 1000: "SELECT Name FROM T" becomes "SELECT TOP
        /// 1000  Name FROM T".
        /// </summary>
        private string InsertTopPartInSql(string sqlString, int count)
        {
            if (count <= 0)
                count = this.QueryMaxRecordCount;
            if (count <= 0)
                return sqlString;

            //smaller than 0,get the default count.

            string tempString;
            tempString = sqlString.ToLower();
            int selectPos = tempString.IndexOf("select");
            string limitedSql;

            if (selectPos >= 0)
            {
                int distinctPos = tempString.IndexOf("distinct", selectPos);
                // Only whitespace between select and distinct means TOP must follow DISTINCT.
                // Example with count 5: "SELECT DISTINCT Name FROM T" has distinct at 7, so the
                // text is inserted at 15, giving "SELECT DISTINCT TOP 5  Name FROM T".
                if (distinctPos < 0 || tempString.Substring(selectPos + 6, distinctPos - selectPos - 6).Trim() != "")
                    limitedSql = sqlString.Insert(selectPos + 6, " TOP " + count.ToString() + " ");
                else
                    limitedSql = sqlString.Insert(distinctPos + 8, " TOP " + count.ToString() + " ");
            }
            else
                limitedSql = sqlString;

            return limitedSql;
        }
		public DataTable QueryDataTable(string sqlString)
		{
            sqlString = this.InsertTopPartInSql(sqlString, 0);//use the default config

			try
			{
				sqlConn.Open();
				
				SqlDataAdapter sqlDA = new SqlDataAdapter(sqlString,sqlConn);
				DataTable dataTable  = new DataTable();

				sqlDA.Fill(dataTable);

				return dataTable;
			}
			catch(Exception e)
			{
				ErrorLog.SysWrite(e.Source,e.Message,"SQL语句:" + sqlString);
				throw new DbException(DbResult.SqlError,e.Message,sqlString);
			}
			finally
			{
				sqlConn.Close();
			}

		}

		public DataRow QueryDataRow(string sqlString)
		{
            // TOP 1 is enough because only the first row is returned, and the method returns null
            // when there is none.
            sqlString = this.InsertTopPartInSql(sqlString, 1);

			try
			{
				sqlConn.Open();
				
				SqlDataAdapter sqlDA = new SqlDataAdapter(sqlString,sqlConn);
				DataTable dataTable = new DataTable();

				sqlDA.Fill(dataTable);

				if(dataTable.Rows.Count==0)
				{
					return null;
				}
				else
				{
					return dataTable.Rows[0];
				}
			}
			catch(Exception e)
			{
				ErrorLog.SysWrite(e.Source,e.Message,"SQL语句:" + sqlString);
				throw new DbException(DbResult.SqlError,e.Message,sqlString);
			}
			finally
			{
				sqlConn.Close();
			}
		}


		public DataSet QueryDataSet(string sqlString,string tblName)
		{
            sqlString = this.InsertTopPartInSql(sqlString, 0);//use the default config

			// Open runs before the try, so a connection failure here escapes as the raw exception
			// without being logged.
			sqlConn.Open();

			try
			{
				SqlDataAdapter sqlDA    = new SqlDataAdapter(sqlString,sqlConn);
				DataSet dataSet = new DataSet();
				// With an empty name, Fill gives the table its default name.
				if(tblName!=String.Empty)
				{
					sqlDA.Fill(dataSet,tblName);
				}
				else
				{
					sqlDA.Fill(dataSet);
				}
				
				return dataSet;
			}
			catch(Exception e)
			{
				ErrorLog.SysWrite(e.Source,e.Message,"SQL语句:" + sqlString);
				throw new DbException(DbResult.SqlError,e.Message,sqlString);
			}
			finally
			{
				sqlConn.Close();
			}
		}

		private SqlDataReader QueryDataReader(string sqlString)
		{
            sqlString = this.InsertTopPartInSql(sqlString, 0);//use the default config

			sqlConn.Open();

			try
			{
				SqlCommand sqlCommand = new SqlCommand(sqlString,sqlConn);
				return sqlCommand.ExecuteReader();
			}
			catch(Exception e)
			{
				ErrorLog.SysWrite(e.Source,e.Message,"SQL语句:" + sqlString);
				throw new DbException(DbResult.SqlError,e.Message,sqlString);
			}
			finally
			{
				
				sqlConn.Close();
			}
		}
		
		/// <summary>
		/// Passes the adapter back to the caller. Its select command still refers to sqlConn, which
		/// is closed again before this returns.
		/// </summary>
		public DataTable QueryDataTable(string sqlString,out SqlDataAdapter sqlDA)
		{
            sqlString = this.InsertTopPartInSql(sqlString, 0);//use the default config
			sqlConn.Open();

			try
			{
				sqlDA = new SqlDataAdapter(sqlString,sqlConn);
				DataTable dataTable = new DataTable();
				
				sqlDA.Fill(dataTable);

				return dataTable;
			}
			catch(Exception e)
			{
				ErrorLog.SysWrite(e.Source,e.Message,"SQL语句:" + sqlString);
				sqlDA = null;
				throw new DbException(DbResult.SqlError,e.Message,sqlString);
			}
			finally
			{
				sqlConn.Close();
			}
		}


		public DataTable QueryDataTable(string sqlString,int startRecord,int maxRecord)
		{
            // The server returns only enough rows to reach the end of the page, and Fill then
            // skips startRecord rows and keeps maxRecord. Example: start 20, max 10 gives TOP 30
            // and keeps zero-based rows 20 to 29. When maxRecord is 0, the default cap applies and
            // Fill keeps all rows after start.
            sqlString = this.InsertTopPartInSql(sqlString, maxRecord > 0 ? startRecord + maxRecord : 0);//the page's end, or the default config
			sqlConn.Open();

			try
			{
				SqlDataAdapter sqlDA = new SqlDataAdapter(sqlString,sqlConn);

				DataSet dataSet = new DataSet();
				sqlDA.Fill(dataSet,startRecord,maxRecord,"ResultTable");
			
				DataTable dataTable = dataSet.Tables["ResultTable"];

				sqlDA.Dispose();
				dataSet.Dispose();
				
				return dataTable;
			}
			catch(Exception e)
			{
				ErrorLog.SysWrite(e.Source,e.Message,"SQL语句:" + sqlString + "\nStartRecord:" + startRecord + "\nMaxRecord:" + maxRecord);
				throw new DbException(DbResult.SqlError,e.Message,sqlString +"\nStartRecord:" + startRecord + "\nMaxRecord:" + maxRecord);
			}
			finally
			{
				sqlConn.Close();
			}
		}

		public DataTable QueryDataTable(string sqlString,int startRecord,int maxRecord,out SqlDataAdapter sqlDA)
		{
            sqlString = this.InsertTopPartInSql(sqlString, maxRecord > 0 ? startRecord + maxRecord : 0);//the page's end, or the default config
			sqlConn.Open();

			try
			{
				sqlDA = new SqlDataAdapter(sqlString,sqlConn);

				DataSet dataSet = new DataSet();
				sqlDA.Fill(dataSet,startRecord,maxRecord,"ResultTable");
			
				DataTable dataTable = dataSet.Tables["ResultTable"];
				dataSet.Dispose();
				
				return dataTable;
			}
			catch(Exception e)
			{
                ErrorLog.SysWrite(e.Source, e.Message, "SQL语句:" + sqlString + "\nStartRecord:" + startRecord + "\nMaxRecord:" + maxRecord);
				sqlDA = null;
                throw new DbException(DbResult.SqlError, e.Message, sqlString + "\nStartRecord:" + startRecord + "\nMaxRecord:" + maxRecord);
                
                
			}
			finally
			{
				sqlConn.Close();
			}
		}

		public DataTable QueryTemplate(string tableName)
		{
			// The WHERE 1=0 filter returns the table's columns with no rows, giving an empty table
			// with the right schema.
			return QueryDataTable("SELECT  * FROM " + tableName + " WHERE 1=0");
		}




		#region sql语句执行

		/// <summary>
		/// 执行单条非查询语句
		/// </summary>
		/// <param name="sqlString"></param>
		/// <returns></returns>
		public int ExecSql(string sqlString)
		{
			int returnValue = -1;

			SqlCommand sqlCmd = new SqlCommand();
			OpenTransConn(sqlCmd);
			try
			{
				sqlCmd.Connection              = transConn;
				sqlCmd.CommandText             = sqlString;
				// The command timeout is set to the connection's ConnectionTimeout value.
				sqlCmd.CommandTimeout          = sqlCmd.Connection.ConnectionTimeout;

				// This is the affected-row count. ExecuteNonQuery gives -1 for statements that are
				// not inserts, updates or deletes.
				returnValue = sqlCmd.ExecuteNonQuery();
				sqlCmd.Dispose();

			}
			catch(Exception e)
			{
				ErrorLog.SysWrite(e.Source,e.Message,"SQL语句:" + sqlString);

				throw new DbException(DbResult.SqlError,e.Message,sqlString);
			}
			finally
			{
				// Inside a transaction this leaves the connection open. Otherwise it closes it.
				CloseTransConn();
			}

			return returnValue;
		}
		
		/// <summary>
		/// Runs the statements in order on one reused command and returns the total rows affected.
		/// The first failure stops the loop and is thrown, and statements that already ran are not
		/// undone unless a transaction is active.
		/// </summary>
		public int ExecSql(string[] sqlString)
		{
			int rowNum        = 0;
            
			SqlCommand sqlCmd = new SqlCommand();

			OpenTransConn(sqlCmd);
			sqlCmd.Connection = transConn;
			for(int i=0;i<sqlString.Length;i++)
			{
				try
				{
					sqlCmd.CommandText  = sqlString[i];
					rowNum    +=  sqlCmd.ExecuteNonQuery();
				}
				catch(Exception e)
				{
					ErrorLog.SysWrite(e.Source,e.Message,"SQL语句:" + sqlString[i]);
					CloseTransConn();
					throw new DbException(DbResult.SqlError,e.Message,sqlString[i]);
				}
			}
			CloseTransConn();

			return rowNum;
		}

		/// <summary>
		/// Unlike the overload above, a failing statement does not stop the batch: its slot is set
		/// to -1 and the loop continues. Each slot holds that statement's own row count.
		/// </summary>
		public int[] ExecSql(string[] sqlString,bool IsArr)
		{
			SqlCommand sqlCmd = new SqlCommand();
			int[] returnValue = new int[sqlString.Length];

			for(int i=0;i<returnValue.Length;i++)
				returnValue[i]=0;

			OpenTransConn(sqlCmd);
			sqlCmd.Connection = transConn;
			for(int i=0;i<sqlString.Length;i++)
			{
				try
				{
					sqlCmd.CommandText     = sqlString[i];
					returnValue[i]    = sqlCmd.ExecuteNonQuery();
				}
				catch(Exception e)
				{
					ErrorLog.SysWrite(e.Source,e.Message,"SQL语句:" + sqlString[i]);
					returnValue[i]    = -1;
				}
			}
			CloseTransConn();

			return returnValue;
		}
		
		public int ExecSqlTrans(string[] sqls)
		{
			return ExecSqlTrans(sqls,null,true);
		}

		public int ExecSqlTrans(string[] sqls,bool countZeroRollback)
		{
			return ExecSqlTrans(sqls,null,countZeroRollback);
		}

		/// <summary>
		/// Runs all statements in one transaction. With countZeroRollback, any statement that
		/// affects 0 rows, or that returns -1, rolls everything back and returns -1. On success it
		/// commits and returns 1, not a row count, and an empty array also commits and returns 1. A
		/// DbException rolls back and is rethrown. An outer transaction already in progress makes
		/// BeginTrans throw.
		/// </summary>
		public int ExecSqlTrans(string[] sqls,string isoString,bool countZeroRollback)
		{
			
			int returnValue = -1;

			if(isoString!=null)
				BeginTrans(isoString);
			else
				BeginTrans();
		
			try
			{
				for(int i=0;i<sqls.Length;i++)
				{
					returnValue = ExecSql(sqls[i]);
					
					if(countZeroRollback && returnValue<=0)
					{
						RollbackTrans();
						return -1;
					}
				}
			}
			catch(DbException e)
			{
				RollbackTrans();
				throw e;
			}

			CommitTrans();
			return 1;

		}

		#endregion 
		#region 存储过程调用

		/// <summary>
		/// The hasTrans argument picks transConn or sqlConn and shadows the field of the same name.
		/// Each item in sqlParams goes to Parameters.Add as an object, so it must be a
		/// SqlParameter. srtn chooses the return shape: a boxed row count, an open reader, a
		/// DataSet, a DataTable, or an array of output values. Errors are logged and give null
		/// instead of an exception, so callers must check for null.
		/// </summary>
		public object ExecSp(SpReturn srtn,bool hasTrans,string spName,params object[] sqlParams)
		{
			SqlConnection cnn;
			if(hasTrans)
				cnn = this.transConn;
			else
				cnn = this.sqlConn;


			SqlCommand cmd = new SqlCommand(spName, cnn);
			cmd.CommandType = CommandType.StoredProcedure;
			SqlDataAdapter sqlDa = new SqlDataAdapter(cmd);

			object returnValue = null;
			try
			{
				if(hasTrans)
				{
					OpenTransConn(cmd);
				}
				else
					sqlConn.Open();
				
				if(sqlParams!=null && sqlParams.Length>0)
				{
					for(int i=0;i<sqlParams.Length;i++)
					{
						cmd.Parameters.Add(sqlParams[i]);
					}
				}

				switch(srtn)
				{
					case SpReturn.Empty:
						int cnt = cmd.ExecuteNonQuery();
						returnValue = cnt;
						break;
					case SpReturn.DataReader:
						//读取器关闭时关闭连接；事务中的连接由事务关闭
						returnValue = cmd.ExecuteReader(hasTrans && this.hasTrans ? CommandBehavior.Default : CommandBehavior.CloseConnection);
						break;
					case SpReturn.DataSet:
						DataSet ds = new DataSet();
						sqlDa.Fill(ds, spName);
						returnValue = ds;
						break;
					case SpReturn.DataTable:
						DataTable dt = new DataTable();
						sqlDa.Fill(dt);
						returnValue = dt;
						break;
					case SpReturn.Param:
						cmd.ExecuteNonQuery();
						
						ArrayList arrList = new ArrayList();
						for(int i=0;i<cmd.Parameters.Count;i++)
						{
							// Only Output parameters are collected, in the order they were added.
							// InputOutput and ReturnValue parameters are skipped.
							if(cmd.Parameters[i].Direction==ParameterDirection.Output)
							{
								arrList.Add(cmd.Parameters[i].Value);
							}
						}

						returnValue = arrList.ToArray();
						break;
				}

				sqlDa.Dispose();
				cmd.Dispose();

				return returnValue;
			}
			catch(Exception e)
			{
				ErrorLog.SysWrite(e.Source, e.Message, "存储过程:" + spName);
				return null;
			}
			finally
			{
				//返回的读取器仍要用它的连接
				if(srtn!=SpReturn.DataReader || returnValue==null)
				{
					// For the transaction connection, CloseTransConn keeps it open while a
					// transaction is active.
					if(hasTrans)
					{
						CloseTransConn();
					}
					else
						sqlConn.Close();
				}
			}

		}
		#endregion 
    }
}
