/*
 * Reads and maintains enumerations kept in two tables: EnumDef holds one definition row per full
 * key, and EnumItem holds the items of each key with text, value, sort index, optional sub-enum
 * key and extra value. Every instance loads the items for its key in the constructor, so the
 * static Get and GetAll overloads only build an instance and return its result. Keys pass through
 * Func.FullKey before use, so definitions, items and lookups share one key form. Overloads without
 * a DbAccess open one on the system connection string, and all SQL is built as text with single
 * quotes doubled by Quote.
 */
using Eltemex.Public;
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Xml;

namespace Eltemex.Data
{
	/// <summary>
	/// 枚举数据类,用于存取枚举数据
	/// </summary>
	public class DbEnum
	{
		private const string enumDefTable = "EnumDef";
		/// <summary>
		/// Also passed to IdFactory as the key for new item ids.
		/// </summary>
		private const string enumTable = "EnumItem";
		/// <summary>
		/// Full key, already normalised by Func.FullKey in the constructor; every item statement
		/// filters or writes by it.
		/// </summary>
		private string enumKey;
		private DbAccess dbAccess;	
		/// <summary>
		/// Items for enumKey, loaded once in the constructor; later InsertItem, UpdateItem or
		/// DeleteItem calls do not reload it.
		/// </summary>
		private DataEnum dataEnum;
		/// <summary>
		/// Read once when the class is first used; every overload without a DbAccess connects with
		/// it.
		/// </summary>
		private static string SystemConnectString = Config.Get("System", "AdminCntString");
		private static int refInterval = 15;
		/// <summary>
		/// 枚举数据刷新时间间隔
		/// </summary>
		public static int RefreshInterval{
			get{return refInterval;}
			set{refInterval=value;}
		}
		private static Hashtable cacheEnums = new Hashtable();
		private static Hashtable cachePreReadTimes = new Hashtable();

		//转义单引号
		private static string Quote(string value)
		{
			// Null stays null, and a null concatenated into SQL becomes an empty string between
			// the quotes; "O'Brien" becomes "O''Brien".
			if (value==null) return null;
			return value.Replace("'","''");
		}
	
		/// <summary>
		/// 获取数据枚举
		/// </summary>
		/// <param name="dbAccess">数据操作对象</param>
		/// <param name="enumKey">枚举关键字</param>
		/// <returns></returns>
		public static DataEnum Get(DbAccess dbAccess,string enumKey)
		{
			//数据操作对象
			DbEnum dbEnum=new DbEnum(dbAccess,enumKey);
			// Returns only the items of enumKey; sub-enum keys stay as plain keys and are not
			// expanded.
			return dbEnum.dataEnum;
		}
		/// <summary>
		/// 获取数据枚举,系统数据库中读
		/// </summary>		
		/// <param name="enumKey">枚举关键字</param>
		/// <returns></returns>
		public static DataEnum Get(string enumKey)
		{
			//数据操作对象
			DbAccess dbAccess=new DbAccess(SystemConnectString);
			DbEnum dbEnum=new DbEnum(dbAccess,enumKey);
			return dbEnum.dataEnum;
		}
		/// <summary>
		/// 获取数据枚举及其子枚举项
		/// </summary>
		/// <param name="dbAccess">数据操作对象</param>
		/// <param name="enumKey">枚举关键字</param>
		/// <returns></returns>
		public static DataEnum GetAll(DbAccess dbAccess,string enumKey)
		{
			//数据操作对象
			DbEnum dbEnum=new DbEnum(dbAccess,enumKey);
			// Expands sub-enums recursively by embedding each child's text into its parent item's
			// XmlValue.
			return dbEnum.GetAllDataEnum();
		}
		/// <summary>
		/// 获取数据枚举及其子枚举项
		/// </summary>
		/// <param name="dbAccess">数据操作对象</param>
		/// <param name="enumKey">枚举关键字</param>
		/// <returns></returns>
		public static DataEnum GetAll(DbAccess dbAccess,string enumKey, ref DataStore dataStore)
		{
			//数据操作对象
			DbEnum dbEnum=new DbEnum(dbAccess,enumKey);
			DataEnum de=dbEnum.dataEnum;        
            int itemCount = de.GetItemCount();
			// Instead of embedding children, each sub-enum key found is fetched recursively and
			// added to dataStore as its own entry; a key already in the store is skipped, so a
			// shared sub-enum is loaded once. The enum returned here is not added, so the caller
			// must add it.
			for(int i=0;i<itemCount;i++)
			{
				string subEnum=de.GetSubEnum(i);
				if (subEnum!=null&&dataStore.Enums(subEnum)==null)
				{
					// Recursion runs before the Add below, so grandchildren reach the store ahead
					// of their parent.
					DataEnum childEnum =GetAll(dbAccess,subEnum,ref dataStore);
					//加入到store中
					dataStore.Add(childEnum);
					
				}
			}


			return de ;
		}
		/// <summary>
		/// 获取数据枚举及其子枚举项，从系统数据库中获取
		/// </summary>
		/// <param name="enumKey">枚举关键字</param>
		/// <returns></returns>
		public static DataEnum GetAll(string enumKey)
		{
			//数据操作对象
			DbAccess dbAccess=new DbAccess(SystemConnectString);
			DbEnum dbEnum=new DbEnum(dbAccess,enumKey);
			return dbEnum.GetAllDataEnum();
		}
		/// <summary>
		/// 添加枚举定义
		/// </summary>
		/// <param name="dbAccess">数据操作对象</param>
		/// <param name="enumKey">枚举关键字</param>
		/// <param name="title">标题</param>
		/// <param name="type">类型</param>
		/// <param name="description">描述</param>
		/// <returns></returns>
		public static DbResult Insert(DbAccess dbAccess,string enumKey,string title,string type,string description)
		{
			enumKey=Func.FullKey(enumKey);
            // The first dot-separated segment is the system key, e.g. full key "Sys.Color" gives
            // "Sys" for the System column.
            string[] ary = enumKey.Split(new char[] { '.' });
			string sysKey=ary[0];
			string sql="SELECT EnumKey FROM EnumDef WHERE EnumKey='"+Quote(enumKey)+"'";
			if (description!=null)
			{
				// Doubled here instead of with Quote because it is concatenated raw below; a null
				// description still concatenates as an empty string.
				description=description.Replace("'","''");
			}
			// A key that is already defined returns RecordExist and nothing is written.
			if(dbAccess.CheckIsExist(sql)) return DbResult.RecordExist;

			// The id comes from IdFactory under the EnumDefine key, not under the table name.
			string id=IdFactory.Get("EnumDefine");
			sql="INSERT INTO EnumDef(Id,System,EnumKey,Title,Type,Description) VALUES ('"+id+"','"+Quote(sysKey)+"','"+Quote(enumKey)+"','"+Quote(title)+"','"+Quote(type)+"','"+description+"')";

			int rowCount=dbAccess.ExecSql(sql);
			// Zero affected rows maps to SqlError.
			if (rowCount<=0) return DbResult.SqlError;

			return DbResult.Successful;
		}

		/// <summary>
		/// 添加枚举定义，数据库操作对象从系统数据库中获取
		/// </summary>
		/// <param name="enumKey">枚举关键字</param>
		/// <param name="title">标题</param>
		/// <param name="type">类型</param>
		/// <param name="description">描述</param>
		/// <returns></returns>
		public static DbResult Insert(string enumKey,string title,string type,string description)
		{
			//数据操作对象
			DbAccess dbAccess=new DbAccess(SystemConnectString);

			return Insert(dbAccess,enumKey,title,type,description);
		}
		/// <summary>
		/// 更新枚举定义
		/// </summary>
		/// <param name="dbAccess">数据操作对象</param>
		/// <param name="enumKey">枚举关键字</param>
		/// <param name="title">标题</param>
		/// <param name="type">类型</param>
		/// <param name="description">描述</param>
		/// <returns></returns>
		public static DbResult Update(DbAccess dbAccess,string enumKey,string title,string type,string description)
		{
			enumKey=Func.FullKey(enumKey);
			if (description!=null)
			{
				description=description.Replace("'","''");
			}
			// There is no existence check: an unknown key matches no row, so rowCount is 0 and
			// SqlError is returned.
			string sql="UPDATE EnumDef SET Title='"+Quote(title)+"',Type= '"+Quote(type)+"',Description= '"+description+"' WHERE EnumKey= '"+Quote(enumKey)+"'";
			int rowCount=dbAccess.ExecSql(sql);
			if (rowCount<=0) return DbResult.SqlError;

			return DbResult.Successful;
		}
		/// <summary>
		/// 更新枚举定义
		/// </summary>
		/// <param name="enumKey">枚举关键字</param>
		/// <param name="title">标题</param>
		/// <param name="type">类型</param>
		/// <param name="description">描述</param>
		/// <returns></returns>
		public static DbResult Update(string enumKey,string title,string type,string description)
		{
			//数据操作对象
			DbAccess dbAccess=new DbAccess(SystemConnectString);
			return Update(dbAccess,enumKey,title,type,description);
		}
		/// <summary>
		/// 删除枚举,即删除枚举关键字所标示的枚举定义和其下的枚举项
		/// </summary>
		/// <param name="dbAccess">数据操作对象</param>
		/// <param name="enumKey">枚举关键字</param>
		/// <returns></returns>
		public static DbResult Remove(DbAccess dbAccess,string enumKey)
		{
			enumKey=Func.FullKey(enumKey);
			//判断该枚举定义是否存在
			string sql="SELECT EnumKey FROM EnumDef WHERE EnumKey='"+Quote(enumKey)+"'";
			// A missing definition returns RecordNotExist before anything is read or deleted.
			if(!dbAccess.CheckIsExist(sql)) return DbResult.RecordNotExist;

			string[] sqlAry = new string[2];
		
			//删除枚举定义
			sqlAry[0]="DELETE FROM EnumDef WHERE EnumKey= '"+Quote(enumKey)+"'";
			//删除子枚举定义中的枚举项
            XmlElement xmlEle = GetAll(dbAccess, enumKey).XmlEle;
            XmlNodeList xmlNodeList = xmlEle.SelectNodes("//Enum");
			string strExp="";
			for(int i=0;i<xmlNodeList.Count;i++)
			{
                // Builds "EnumKey='A' OR EnumKey='A.B' OR " from the Name attribute of every Enum
                // element in the expanded tree; the Substring below cuts the trailing " OR " (four
                // characters).
                strExp = strExp + "EnumKey='" + Quote(((XmlElement)xmlNodeList[i]).GetAttribute("Name")) + "' OR ";
			}
			sqlAry[1]="DELETE FROM EnumItem WHERE "+strExp.Substring(0,strExp.Length-4);

			// Both deletes run in one transaction: only the root's EnumDef row is removed, while
			// item rows go for every key found in the tree.
			int rowCount=dbAccess.ExecSqlTrans(sqlAry);
			// Zero reported rows maps to SystemError.
			if (rowCount<=0) return DbResult.SystemError;

			return DbResult.Successful;
		}
		/// <summary>
		/// 删除枚举,即删除枚举关键字所标示的枚举定义和其下的枚举项,从系统数据库中操作
		/// </summary>
		/// <param name="enumKey">枚举关键字</param>
		/// <returns></returns>
		public static DbResult Remove(string enumKey)
		{
			//数据操作对象
			DbAccess dbAccess=new DbAccess(SystemConnectString);

			return Remove(dbAccess,enumKey);
		}

		/// <summary>
		/// 实例构造
		/// </summary>
		/// <param name="dbAccess">数据操作对象</param>
		/// <param name="enumKey">枚举关键字</param>
		public DbEnum(
			DbAccess dbAccess,
			string enumKey
			)
		{			
			this.dbAccess=dbAccess;	
			// Normalised before storing, so every item method uses the full key.
			enumKey=Func.FullKey(enumKey);
			this.enumKey=enumKey;
			//获取枚举项存储在数据枚举里                                                        
			string sql="SELECT EnumText AS Text,EnumValue As Value,SubEnum,ExtValue FROM EnumItem WHERE EnumKey='"+Quote(enumKey)+"' ORDER BY SortIndex,EnumText";
			DataTable table=dbAccess.QueryDataTable(sql);
			// DbTool builds the enum from the Text, Value, SubEnum and ExtValue columns, and a new
			// DataEnum is created from its string form.
			dataEnum=new DataEnum(DbTool.DataTableToDataEnum(table,"Text","Value","SubEnum","ExtValue").ToString());
			// The enum is named with the full key, not with the key as passed in.
			dataEnum.SetName(this.enumKey);
		}
		/// <summary>
		/// 获取枚举数据
		/// </summary>
		/// <returns></returns>
		public DataEnum GetDataEnum()
		{
			return dataEnum;
		}
		/// <summary>
		/// 获取枚举数据，同时获取子枚举项，用于程式编译
		/// </summary>
		/// <returns></returns>
		public DataEnum GetAllDataEnum()
		{
			// Expands dataEnum in place and returns the same object.
			return GetSubEnum(dataEnum);
		}
		/// <summary>
		/// 插入枚举项
		/// </summary>
		/// <param name="text">枚举项名称</param>
		/// <param name="value">枚举项值</param>
		/// <param name="sortIndex">排序索引</param>
		/// <param name="subEnum">子枚举关键字</param>
		/// <returns></returns>
		public DbResult InsertItem(string text,string value,string sortIndex,string subEnum)
		{
			//判重判断
			string sql="SELECT * FROM EnumItem WHERE (EnumKey = '"+Quote(enumKey)+"') AND (EnumText = '"+Quote(text)+"') AND (EnumValue = '"+Quote(value)+"')";
			// A duplicate means the same key, text and value together; the same text with another
			// value is allowed.
			if (dbAccess.CheckIsExist(sql)) return DbResult.RecordExist;
		
			//插入记录
			string id=IdFactory.Get(DbEnum.enumTable);
			// ExtValue is not written here, and SortIndex is stored from its string form.
			sql="INSERT INTO EnumItem(Id,EnumKey,EnumText,EnumValue,SortIndex,SubEnum) VALUES ('"+id+"','"+Quote(enumKey)+"','"+Quote(text)+"','"+Quote(value)+"','"+Quote(sortIndex)+"','"+Quote(subEnum)+"')";
			int rowCount=dbAccess.ExecSql(sql);
			if (rowCount<=0) return DbResult.SystemError;
			return DbResult.Successful;
		}
		/// <summary>
		/// 更新枚举项
		/// </summary>
		/// <param name="id">记录标识</param>
		/// <param name="text">枚举项名称</param>
		/// <param name="value">枚举项值</param>
		/// <param name="sortIndex">排序索引</param>
		/// <param name="subEnum">子枚举关键字</param>
		/// <returns></returns>
		public DbResult UpdateItem(string id,string text,string value,string sortIndex,string subEnum)
		{
			//更新记录
			string sql="UPDATE EnumItem SET EnumText='"+Quote(text)+"',EnumValue= '"+Quote(value)+"',SortIndex='"+Quote(sortIndex)+"',SubEnum='"+Quote(subEnum)+"' WHERE Id= '"+Quote(id)+"'";
			// EnumKey is left unchanged; an unknown id affects no row and returns SystemError.
			int rowCount=dbAccess.ExecSql(sql);
			if (rowCount<=0) return DbResult.SystemError;
			return DbResult.Successful;
		}
		/// <summary>
		/// 删除枚举项
		/// </summary>
		/// <param name="id">记录标识</param>
		/// <returns></returns>
		public DbResult DeleteItem(string id)
		{
			//删除记录
			string sql="DELETE FROM EnumItem WHERE Id= '"+Quote(id)+"'";
			// An unknown id affects no row and returns SystemError.
			int rowCount=dbAccess.ExecSql(sql);
			if (rowCount<=0) return DbResult.SystemError;
			return DbResult.Successful;
		}
		//获取所有子枚举
		private DataEnum GetSubEnum(DataEnum dtEnum)
		{		
            int itemCount = dtEnum.GetItemCount();
			// For each item that has a sub-enum key, loads that enum through the same dbAccess,
			// expands it, then stores its string form in the item's XmlValue, so the parent
			// carries the whole subtree.
			for(int i=0;i<itemCount;i++)
			{
				//得到子枚举关键字
				string subEnum=dtEnum.GetSubEnum(i);
				if (subEnum!=null)
				{
					//获取子枚举项组成子DataEnum
					DataEnum child =Get(dbAccess,subEnum);
					// The child is expanded before SetXmlValue, which is what puts grandchildren
					// into the embedded text; the reverse order would embed only one level.
					GetSubEnum(child);
					//子枚举放在枚举项的XmlValue中
					dtEnum.GetItem(i).SetXmlValue(child.ToString());					
				}
			}			
			// dtEnum has been changed in place and is returned as is.
			return dtEnum;
		}
	}
}
