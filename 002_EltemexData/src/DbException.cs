/*
 * Defines an exception that carries a database result code, an optional error number, message and
 * user object. Each constructor first builds the base message through GetMessage and then sets the
 * matching public fields, so the Message text and the fields hold the same values. An error number
 * that is not passed stays -1 and still appears in the message.
 */
using System;
using Eltemex.Data;
using Eltemex.Public;
namespace Eltemex.Data{
	public class DbException : Exception{
		/// <summary>
		/// Stays -1 unless a constructor that takes errorNo is used.
		/// </summary>
		public long            ErrorNo  = -1;
		public string          ErrorMsg = null;	
		public DbResult        Result   = DbResult.Unspecified;
		public object          UserInfo = null;
		public StringParam     Params   = new StringParam();
		
		public DbException (DbResult dbResult)
		: base (GetMessage(dbResult, -1, null, null))
		{
			Result = dbResult;
		}
		
		public DbException (DbResult dbResult, long errorNo)
		: base (GetMessage(dbResult, errorNo, null, null))
		{
			Result = dbResult;
			ErrorNo = errorNo;
		}

		public DbException (DbResult dbResult, string errorMsg)
		: base (GetMessage(dbResult, -1, errorMsg, null))
		{
			Result = dbResult;
			ErrorMsg = errorMsg;
		}
			
		public DbException (DbResult dbResult, string errorMsg, object userInfo)
		: base (GetMessage(dbResult, -1, errorMsg, userInfo))
		{
			Result = dbResult;
			ErrorMsg = errorMsg;
			UserInfo = userInfo;
		}
		public DbException (DbResult dbResult, long errorNo, string errorMsg, object userInfo)
		: base (GetMessage(dbResult, errorNo, errorMsg, userInfo))
		{
			Result = dbResult;
			ErrorNo = errorNo;
			ErrorMsg = errorMsg;
			UserInfo = userInfo;
		}
		
		/// <summary>
		/// Builds newline-separated lines: Result and ErrorNo are always written, while ErrorMsg
		/// and UserInfo are added only when they are non-null. For example, (SqlError, 5, null,
		/// null) gives "Result:SqlError\nErrorNo:5\n".
		/// </summary>
		static string GetMessage(DbResult dbResult, long errorNo, string errorMsg, object userInfo) {
			string msg = "Result:" + dbResult.ToString() + "\n";
			msg += "ErrorNo:" + errorNo.ToString() + "\n";
			if (errorMsg != null) {
				msg += "ErrorMsg:" + errorMsg + "\n";
			}
			if (userInfo != null) {
				msg += "UserInfo:" + userInfo.ToString() + "\n";
			}
			return msg;
		}
	} // End class DbException 
} // End namespace
