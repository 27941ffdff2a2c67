/*
 * Records errors either in a local text file (SysWrite) or in an ErrorLog database table (Write).
 * Write sends its fields as SQL parameters, and when the insert fails for any reason it falls back
 * to the file. The file entry then adds a note about the failure and the entry itself, with the
 * stack trace appended to the user information. All members are static.
 */
using System;
using System.IO;
using System.Text;
using System.Data.SqlClient;

namespace Eltemex.Public
{
	public class ErrorLog
	{
		private ErrorLog()
		{
		}
		public static void SysWrite(string errSrc,string errMsg)
		{
			SysWrite(errSrc,errMsg,null);
		}
		public static void SysWrite(string errSrc,string errMsg,string userInfo)
		{
			// File.OpenWrite opens an existing file without truncating it, and seeking to the end
			// makes every call append a new block.
			FileStream fs = File.OpenWrite("C:\\GsErrorLog.txt");

			// Entries are written as UTF-16 text through Encoding.Unicode.
			StreamWriter logSW= new StreamWriter(fs,System.Text.Encoding.Unicode);
			logSW.BaseStream.Seek(0,SeekOrigin.End);
			logSW.Write("\n错误源：" + errSrc);
			logSW.Write("\n发生时间：" + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString());
			logSW.Write("\n错误信息：" + errMsg);
			if (userInfo != null) logSW.Write("\n用户信息：" + userInfo);
			logSW.Write("\n----------------------------------------------------------------------------------------------\n");
			logSW.Flush();
			logSW.Close();
		}

		public static void SysWrite(string errSrc,Exception error,string userInfo)
		{
			FileStream fs = File.OpenWrite("C:\\GsErrorLog.txt");

			StreamWriter logSW= new StreamWriter(fs,System.Text.Encoding.Unicode);
			logSW.Write("");
			logSW.BaseStream.Seek(0,SeekOrigin.End);
			logSW.Write("\n错误源：" + errSrc);
			logSW.Write("\n发生时间：" + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString());
			logSW.Write("\n错误信息：" + error.Message);
			logSW.Write("\n用户信息：" + userInfo);
			logSW.Write("\n堆栈跟踪：" + error.StackTrace);
			logSW.Write("\n----------------------------------------------------------------------------------------------\n");
			logSW.Flush();
			logSW.Close();
		}
		public static void Write(string errSrc,string errMsg)
		{
			Write(errSrc,errMsg,"");
		}

		public static void Write(string errSrc,string errMsg,string userInfo)
		{
			string strSQL=" INSERT INTO ErrorLog ";
			strSQL=strSQL+ " (ID, ErrSource, ErrTime, ErrMsg, UserMsg, StackTrace) ";
			strSQL=strSQL+ " VALUES ('1', @ErrSource, @ErrTime, @ErrMsg, @UserMsg, @StackTrace)";
			// The time is sent as a formatted long date and time string, not as a DateTime value.
			ExecuteSQL(strSQL, errSrc, DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString(), errMsg, userInfo, userInfo);
		} 

		public static void Write(string errSrc,Exception error,string userInfo)
		{
			string strSQL=" INSERT INTO ErrorLog ";
			strSQL=strSQL+ " (ID, ErrSource, ErrTime, ErrMsg, UserMsg, StackTrace) ";
			strSQL=strSQL+ " VALUES ('1', @ErrSource, @ErrTime, @ErrMsg, @UserMsg, @StackTrace)";
			ExecuteSQL(strSQL, errSrc, DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString(), error.Message, userInfo, error.StackTrace);
		}

		private static void ExecuteSQL(string sql,string errSrc,string errTime,string errMsg,string userMsg,string stackTrace)
		{
			// The connection string comes from Config.Get with section "BuildingEasy" and key
			// "ErrorLogCntString", and is read again on every call.
			string cntSTR = Config.Get("BuildingEasy","ErrorLogCntString");
			SqlConnection cn = new SqlConnection(cntSTR);
			try
			{
				SqlCommand cm = new SqlCommand(sql,cn);
				// A null argument is sent as DBNull.Value, because a SqlParameter whose value is
				// null counts as not supplied and the command would fail.
				cm.Parameters.AddWithValue("@ErrSource", (object)errSrc ?? DBNull.Value);
				cm.Parameters.AddWithValue("@ErrTime", (object)errTime ?? DBNull.Value);
				cm.Parameters.AddWithValue("@ErrMsg", (object)errMsg ?? DBNull.Value);
				cm.Parameters.AddWithValue("@UserMsg", (object)userMsg ?? DBNull.Value);
				cm.Parameters.AddWithValue("@StackTrace", (object)stackTrace ?? DBNull.Value);
				cm.Connection.Open();
				cm.ExecuteNonQuery();
			}
			catch (Exception)
			{
				SysWrite("ErrorLog.ExecuteSQL","错误日志数据库写入失败!");
				// The stack trace has no separate field in the file format, so it is appended to
				// the user information.
				SysWrite(errSrc,errMsg,userMsg + "\n堆栈跟踪：" + stackTrace);
			}
			finally
			{
				cn.Close();
			}
		}
	}
}
