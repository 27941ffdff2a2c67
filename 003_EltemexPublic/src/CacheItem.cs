/*
 * Keeps one cached value together with a rule that decides when it goes stale: never, after a
 * number of seconds, when listed files are rewritten, or when rows for listed tables in
 * SysCacheFlag change. CheckExpiration compares a fresh file or table snapshot with the one stored
 * on the previous check and clears the value when they differ. An optional condition string is
 * part of the rule too, so a new condition also drops the value. Child entries keyed by their own
 * condition share the parent's expiry: when the parent expires, every child is discarded with it.
 */
using System;
using System.Collections;
using System.IO;
using System.Web;
using System.Data.SqlClient;

namespace Eltemex.Public
{
	public class CacheItem
	{
		/// <summary>
		/// Minimum number of seconds between two real expiry checks; inside this window
		/// CheckExpiration answers false without reading files or the database.
		/// </summary>
		public static int FixedCacheTime = 2;
		/// <summary>
		/// Key passed to Config.Get under "System" to obtain the connection string for the
		/// SysCacheFlag query.
		/// </summary>
		public static string CacheDbName = "AdminCntString";
		
		private string _name;
		private CacheType _type;
		private string _condition;

		private object _value;

		private int _timeSpan;
		private DateTime _lastTime;

		private string[] _fileNames;
		private string _fileLastState;

		private string[] _dbTableNames;
		private string _dbTableLastState;

		private string _cntString;
		private string _sqlString;
		
		private int _readCount = 0;
		private Hashtable _childs;
		
		public CacheItem(string name, CacheType type, object setting)
		{
			_name = name;
			Set(type,setting);
			_lastTime = DateTime.Now;
		}
		public CacheItem(string name, CacheType type,object setting,string condition)
		{
			_name = name;
			Set(type, setting);
			_lastTime = DateTime.Now;
			_condition = condition;
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public CacheType Type
		{
			get
			{
				return _type;
			}
		}

		public string Condition
		{
			get
			{
				return _condition;
			}
			set
			{
				// Only an actual change of condition drops the cached value, so assigning the same
				// string again keeps it.
				if (_condition != value)
				{
					_value = null;
				}
				_condition = value;
			}
		}

		public int ReadCount
		{
			get
			{
				return _readCount;
			}
		}

		public DateTime LastTime
		{
			get
			{
				return _lastTime; 
			}
		}

		public int MaxChildCount
		{
			get
			{
				return 10;
			}
		}

		public Hashtable Childs
		{
			get
			{
				if (_childs == null)
				{
					_childs = new Hashtable();
				}
				return _childs;
			}
		}

		///   <summary>
		///   "TimeSpanExpire:10"
		///   "FileChangeExpire:d:\a.txt,d:\b.aspx"
		///   "DbTableChangeExpire:tbl_role,tbl_user"
		///   </summary>
		public void Set(string allSetting)
		{
			// Only the first colon splits the text, so later colons stay in the setting. For
			// example, "FileChangeExpire:d:\a.txt" gives the type FileChangeExpire and the setting
			// "d:\a.txt". The type name is matched without regard to case.
			int begin = allSetting.IndexOf(":");
			CacheType type = (CacheType)Enum.Parse(typeof(CacheType), allSetting.Substring(0, begin),true);
			Set(type,allSetting.Substring(begin+1));
		}

		public void Set(string allSettings,string condition)
		{
			Set(allSettings);
			// Unlike the Condition setter, this assigns the condition directly and leaves the
			// current value in place.
			_condition = condition;
		}

		public void Set(CacheType type, object setting)
		{
			_type = type;
			switch (type)
			{
				case CacheType.TimeSpanExpire:
					_timeSpan = Convert.ToInt32(setting);
					break;
				case CacheType.FileChangeExpire:
					_fileNames = Convert.ToString(setting).Split(',');
					break;
				case CacheType.DbTableChangeExpire:
					_dbTableNames = Convert.ToString(setting).Split(',');
					// Clearing the cached query makes SqlString rebuild it for the new number of
					// table placeholders.
					_sqlString = null;
					break;
			}
		}

		public void Set(CacheType type,object setting,string condition)
		{
			Set(type, setting);
			_condition = condition;
		}

		public object Value
		{
			get
			{
				// Each read counts, and the setter resets the count to zero.
				_readCount ++;
				return _value;
			}
			set
			{
				_value = value;
				_readCount = 0;
				// Setting a value also restarts the FixedCacheTime window and the TimeSpanExpire
				// clock.
				_lastTime = DateTime.Now;
			}
		}

		public CacheItemChild GetChild(string condition)
		{
			if (Childs.ContainsKey(condition))
			{
				return (CacheItemChild)Childs[condition];
			}
			 return null;
		}
		
		public void SetChild(string condition,object value)
		{
			lock (Childs)
			{
				if (Childs.ContainsKey(condition))
				{
					((CacheItemChild)Childs[condition]).Value = value;
				}
				else
				{
					CacheItemChild child = new CacheItemChild();
					child.Value = value;
					Childs.Add(condition, child);
				}
			}
		}

		public void ClearChild()
		{
			lock (Childs)
			{
				Childs.Clear();
			}
		}
		
		/// <summary>
		/// Returns true when the parent has expired, in which case all children are discarded, or
		/// when no child exists yet for childCondition.
		/// </summary>
		public bool CheckChildExpiration(string childCondition)
		{
			bool isExpires = CheckExpiration();
			if (isExpires) 
			{
				ClearChild();
				return true;
			}
			if (!Childs.ContainsKey(childCondition))
				return true;
			return false;
		}
		
		public bool CheckChildExpiration(string condition, string childCondition)
		{
			bool isExpires = CheckExpiration(condition);
			if (isExpires) 
			{
				ClearChild();
				return true;
			}
			if (!Childs.ContainsKey(childCondition))
				return true;
			return false;
		}
		
		public bool CheckExpiration(string condition)
		{
			if (CheckExpiration())
			{
				return true;
			}
			if (condition != _condition)
			{
				// The new condition is stored so the next call with the same condition returns
				// false once a value has been set again.
				_condition = condition;
				_value = null;
				return true;
			}
			return false;
		}

		public bool CheckExpiration()
		{
			if (_value == null)
			{
				return true;
			}
			if (_type == CacheType.NoExpire)
			{
				return false;
			}
			//小于一定时间内，不查询检查。防止频繁查询。
			TimeSpan ts = DateTime.Now - _lastTime;
			// For example, a check 1.5 s after the value was set returns false even if the watched
			// file has already changed. The change is seen on the first check after 2 s.
			if (ts.TotalSeconds < FixedCacheTime) return false;

			if (_type  == CacheType.TimeSpanExpire)
			{
				// With _timeSpan 10, a check 12 s after the last set clears the value. Resetting
				// _lastTime here means the next check falls inside the FixedCacheTime window.
				if (ts.TotalSeconds > _timeSpan)
				{
					_value = null;
					_lastTime = DateTime.Now;
					return true;
				}
				else
				{
					return false;
				}
			}
			else if (_type == CacheType.FileChangeExpire)
			{
				// The timestamp is refreshed on every real check, so file and table snapshots are
				// taken at most once per FixedCacheTime seconds.
				_lastTime = DateTime.Now;
				string state = FileState();
				// The first check only records a baseline to compare against, so changes made
				// before it are not detected.
				if (_fileLastState == null)
				{
					_fileLastState = state;
				}
				if (_fileLastState != state)
				{
					_value = null;
					_fileLastState = state;
					return true;
				}
				else
				{
					return false;
				}
			}
			else if (_type == CacheType.DbTableChangeExpire)
			{
				_lastTime = DateTime.Now;
				string state = TableState();
				if (_dbTableLastState == null) 
				{
					_dbTableLastState = state;
				}
				if (_dbTableLastState != state)
				{
					_value = null;
					_dbTableLastState = state;
					return true;
				}
				else
				{
					return false;
				}
			}
			// Any other type value is reported as expired.
			return true;
		}
		
		private string FileState()
		{
			string state = "";
			for (int i=0;i<_fileNames.Length;i++)
			{
				if (state == "")
				{
					// Each file adds its last write time, joined by commas. Any single file that
					// is rewritten changes the whole string.
					DateTime lastTime = File.GetLastWriteTime(_fileNames[i]);
					state = lastTime.ToString();
				}
				else
				{
					state += "," + File.GetLastWriteTime(_fileNames[i]).ToString();
				}
			}
			return state;
		}

		private string CntString
		{
			get
			{
				if (_cntString == null)
				{
					_cntString = Config.Get("System", CacheDbName);
				}
				return _cntString;
			}
		}

		private string SqlString
		{
			get
			{
				if (_sqlString == null)
				{
					string where = "";
					for (int i=0;i<_dbTableNames.Length;i++)
					{
						where += "TableName=@TableName" + i + " OR ";
					}
					// Removes the trailing "OR ", leaving a space. For two tables the condition
					// reads "TableName=@TableName0 OR TableName=@TableName1 ".
					if (where != "") where = where.Substring(0,where.Length-3);
					// Built on first use and reused until Set gives other table names.
					_sqlString = "SELECT TableName,LastModifyTime FROM SysCacheFlag WHERE " + where + " ORDER BY TableName";
				}
				return _sqlString;
			}
		}

		private string TableState()
		{
			SqlConnection cn = new SqlConnection(CntString);
			try
			{
				cn.Open();
				SqlCommand cm = new SqlCommand(SqlString,cn);
				for (int i=0;i<_dbTableNames.Length;i++)
				{
					// Parameter names must match the numbered placeholders built by SqlString, one
					// for each table name.
					cm.Parameters.AddWithValue("@TableName" + i, _dbTableNames[i]);
				}
				SqlDataReader dr = cm.ExecuteReader();
				string state = "";
				while (dr.Read())
				{
					// Rows come back sorted by TableName, so the state string only changes when a
					// LastModifyTime changes or a row appears or disappears.
					state += dr.GetString(0) + ":" + dr.GetDateTime(1).ToString() +";";
				}
				dr.Close();
				return state;
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				// Runs on both success and failure, so the connection is closed even when the
				// query throws.
				cn.Close();
			}
		}

		public override string ToString()
		{
			string setting = "";
			string state = "";
			switch (_type)
			{
				case CacheType.TimeSpanExpire:
					setting = _timeSpan.ToString();
					state = _lastTime.ToString();
					break;
				case CacheType.FileChangeExpire:
					setting = string.Join(",",_fileNames);
					state = _fileLastState;
					break;
				case CacheType.DbTableChangeExpire:
					setting = string.Join(",",_dbTableNames);
					state = _dbTableLastState;
					break;
				case CacheType.NoExpire:break;
			}
			// For example, "news|TimeSpanExpire|10|<last set time>". For NoExpire, the setting and
			// state parts are empty.
			return Name + "|" + Type.ToString() + "|" + setting + "|" + state;
		}
	}

	/// <summary>
	/// 缓存的数据项元素，包含有数据属性
	/// </summary>
	public class CacheItemChild
	{
		public int ReadCount
		{
			get { return _readCount; }
		}

		public DateTime LastTime
		{
			get { return _lastTime; }
		}

		public Object Value
		{
			get
			{
				_readCount++;

				return this._value;
			}
			set
			{
				this._value = value;
				this._lastTime = DateTime.Now;
				this._readCount = 0;
			}
		}

		private int _readCount;
		private DateTime _lastTime;
		private Object _value;
	}
}
