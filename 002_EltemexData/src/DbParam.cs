/*
 * Reads and updates the SysParameter table by key, returning each row as a Parameter whose value
 * is held as a string. Keys are normalised by Func.FullKey before every lookup. Loaded Parameters
 * are kept in a static cache for up to refInterval seconds. Set updates the cached object in
 * place, Delete drops it, and the DbParam constructor does the cached or fresh lookup behind Get.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using Eltemex.Public;

namespace Eltemex.Data 
{
	public class DbParam
	{
		/// <summary>
		/// Holds one parameter row. Its typed properties convert the stored string when read and
		/// store ToString text when written, using the current culture.
		/// </summary>
		public class Parameter
		{
			public Parameter(string paramKey,string paramValue,string title)
			{

				key = Func.FullKey(paramKey);
				this.paramValue = paramValue;
				this.title = title;
			}

			/// <summary>
			/// The setter is internal so Set can update a cached instance. Writing through the
			/// public properties changes only the in-memory object, never the database.
			/// </summary>
			internal string Value
			{
				get{return paramValue;}
				set{paramValue=value;}
			}

			public string Key
			{
				get{return key;}
			}
			
			public string Title
			{
				get{return title;}
			}

			public string StringValue
			{
				get{return this.Value;}
				set{this.Value = value;}
			}
	
			public int IntValue
			{
				get
				{
					// A non-numeric value throws FormatException, and a null value gives 0.
					return Convert.ToInt32(this.Value);
				}
				set
				{
					this.Value = value.ToString();
				}
			}
			public long LongValue
			{
				get
				{
					return Convert.ToInt64(this.Value);
				}
				set
				{
					this.Value = value.ToString();
				}
			}
			public double FloatValue
			{
				get
				{
					return Convert.ToDouble(this.Value);
				}
				set
				{
					this.Value = value.ToString();
				}
			}
			public DateTime DateValue
			{
				get
				{
					return Convert.ToDateTime(this.Value);
				}
				set
				{
					this.Value = value.ToString();
				}
			}
			private string  key;   
			private string paramValue;
			private string title;
		}

		private DbAccess dbAccess;
		private Parameter param;
		private const string paramTable = "SysParameter";
		/// <summary>
		/// Read once when the type is first used. Every overload without a DbAccess argument uses
		/// it.
		/// </summary>
		private static string SystemConnectString = Config.Get("System","AdminCntString");

		//缓存的参数
		static Hashtable cacheParams = new Hashtable();
		/// <summary>
		/// Cache lifetime in seconds, counted from when the entry was loaded.
		/// </summary>
		static int refInterval=15;
		static Hashtable cachePreReadTimes = new Hashtable();

		/// <summary>
		/// Doubles single quotes so the text stays inside a quoted SQL literal.
		/// </summary>
		private static string EscapeSql(string text)
		{
			if(text==null)
				return text;
			return text.Replace("'","''");
		}

		public static Parameter Get(string key)
		{
			DbAccess dbAccess = new DbAccess(DbParam.SystemConnectString);

			DbParam dbParam = new DbParam(dbAccess,key);
			return dbParam.GetParameter();
		}

		
		public static Parameter Get(DbAccess dbAccess,string key)
		{
			DbParam dbParam = new DbParam(dbAccess,key);
			return dbParam.GetParameter();
		}

		public static void Set(string key,object value)
		{
			DbAccess dbAccess = new DbAccess(DbParam.SystemConnectString);
			DbParam.Set(dbAccess,key,value);
		}

		public static void Set(DbAccess dbAccess,string key,object value)
		{
			key              = Func.FullKey(key);
			string sql;
			// value.ToString() is called unguarded, so a null value throws.
			sql = "UPDATE SysParameter SET ParamValue='" + EscapeSql(value.ToString()) + "' WHERE ParamKey='" + EscapeSql(key) + "'";

			int returnCount = dbAccess.ExecSql(sql);
			if(returnCount<=0)
				throw new DbException(DbResult.SystemError);

			// The cached object is changed in place, and its load time stays the same.
			if(cacheParams.ContainsKey(key))
			{
				Parameter p = (Parameter)cacheParams[key];
				p.Value = value.ToString();
			}
			
		}

		public static void Insert(string key,string title,string paramValue,string description)
		{
			DbAccess dbAccess = new DbAccess(DbParam.SystemConnectString);
			// This overload takes the title before the value, and reorders them for the call
			// below.
			DbParam.Insert(dbAccess,key,paramValue,title,description);
		}

		public static void Insert(DbAccess dbAccess,string paramKey,string paramValue,string title,string description)
		{
			paramKey		 = Func.FullKey(paramKey);
			string sql;

			sql = "SELECT * FROM SysParameter WHERE ParamKey='" + EscapeSql(paramKey) + "'";
			DataTable dt = dbAccess.QueryDataTable(sql);
			if(dt.Rows.Count>0)
				throw new DbException(DbResult.RecordExist);


			string system;
			// The System column gets the part of the full key before the first dot: for "A.B" it
			// stores "A".
			system           = paramKey.Split('.')[0];
			string id        = IdFactory.Get("Parameter");
			// Quotes are doubled here, which is why paramValue is not passed through EscapeSql
			// below.
			paramValue       = paramValue.Replace("'","''");

			sql = "INSERT SysParameter(Id,System,ParamKey,ParamValue,Title,Description) " +
				"VALUES('" + EscapeSql(id) + "','" + EscapeSql(system) + "','" + EscapeSql(paramKey) + "','" + paramValue + "','" + EscapeSql(title) + "','" + EscapeSql(description) + "')";
			int returnCount = dbAccess.ExecSql(sql);
			if(returnCount<=0)
				throw new DbException(DbResult.SystemError);

		
		}

		public static void Delete(string key)
		{
			DbAccess dbAccess = new DbAccess(DbParam.SystemConnectString);
			DbParam.Delete(dbAccess,key);
		}

		public static void Delete(DbAccess dbAccess,string key)
		{
			key = Func.FullKey(key);
			string sql;
			sql = "DELETE SysParameter WHERE ParamKey='" + EscapeSql(key) + "'";

			int returnCount = dbAccess.ExecSql(sql);
			if(returnCount<=0)
				throw new DbException(DbResult.SystemError);
			cacheParams.Remove(key);
		}

		public DbParam(DbAccess dbAccess,string key)
		{
			this.dbAccess    = dbAccess;

			bool    refresh = true;
			key              = Func.FullKey(key);
			//判断参数是否存在
			if(cacheParams.ContainsKey(key))
			{
				//超时,要刷新
				if((DateTime.Now-(DateTime)cachePreReadTimes[key]).TotalSeconds>refInterval)
				{
					// A stale entry is removed before the reload. If the reload then finds no row,
					// the key stays uncached.
					cacheParams.Remove(key);
					refresh = true;
				}
				else//直接赋值
				{
					this.param = (Parameter)cacheParams[key];
					refresh = false;
				}
			}

			if(refresh)
			{
				string sql;
				sql = "SELECT * FROM SysParameter WHERE ParamKey='" + EscapeSql(key) + "'";
				DataTable dataTable = dbAccess.QueryDataTable(sql);
				
				if(dataTable.Rows.Count<=0)
					throw new DbException(DbResult.RecordNotExist);

				DataRow row = dataTable.Rows[0];
				// The key read back from the row goes through FullKey again in the Parameter
				// constructor.
				param = new Parameter((string)row["ParamKey"],(string)row["ParamValue"],(string)row["Title"]);

				//缓存parameter
				cacheParams.Add(key,param);
				// Example: an entry loaded at 10:00:00 is served from the cache until more than 15
				// seconds have passed, so a read at 10:00:20 loads it again.
				cachePreReadTimes[key]=DateTime.Now;
			}
		}
		
		public Parameter GetParameter()
		{
			// Returns the shared cached instance, so every caller holding it sees changes made
			// through Set.
			return param;
		}
	}


}
