/*
 * Turns table definitions held as DataStore, DataList and DataItem structures into SQL Server DDL
 * and runs it. Each DataList is a table named by GetName, and each DataItem is a column described
 * by its FieldKey, DataType and NotAllowEmpty attributes. GetColumnDefine maps one column to a
 * clause, and GetTableCreateSql joins those clauses into a CREATE TABLE statement. ModifyTables
 * matches new against old definitions by table name and by FieldKey, collects CREATE, DROP TABLE
 * and ALTER TABLE statements, and sends them in one ExecSqlTrans call. Table keys are
 * dot-separated, with the database name in the second part and the table name in the third.
 */
using System;
using Eltemex.Data;
using Eltemex.Public;
using System.Collections;
using System.Data.SqlClient;
namespace Eltemex.Data
{
	/// <summary>
	/// DbDefine 数据库定义类
	/// </summary>
	public class DbDefine
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		public DbDefine()
		{
		}

		/// <summary>
		/// 取得DbDefine对应的数据库存取对象
		/// </summary>
		public static DbAccess GetDbAccess(string dbKey)
		{
			// dbKey is not read; every call connects with the "AdminCntString" value from the
			// "System" section of Config.
			string admCntStr = Config.Get("System", "AdminCntString");

			return new DbAccess(admCntStr);
		}

		private bool CheckTableExist(DbAccess dba, string tableKey)
		{
			// Existence is probed by querying the table's template, and any exception at all
			// counts as "table absent".
			try
			{
				dba.QueryTemplate( GetTableName(tableKey) );
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// 创建多张表格
		/// </summary>
		/// <param name="tblDefs">创建的表格定义合集</param>
		public static void CreateTables(DataStore tblDefs)
		{
			// MainTableKey only selects the connection; each created table is named by its own
			// list.
			string tableKey = tblDefs["MainTableKey"];
			DbAccess dba = GetDbAccess(GetDbName(tableKey));

			int count = tblDefs.GetNodeCount("list");
			string[] sqls = new string[count];
			for(int i=0; i<count; i++)
			{
				// Builds one CREATE statement per child list, and all of them go to the database
				// together in a single ExecSqlTrans call.
				sqls[i] = GetTableCreateSql(tblDefs.Lists(i));
			}
			dba.ExecSqlTrans(sqls, false);
		}

		/// <summary>
		/// 取得建立表格的SQL语句
		/// </summary>
		/// <param name="newTable">表格定义</param>
		/// <returns></returns>
		private static string GetTableCreateSql(DataList newTable)
		{
			string tableName = newTable.GetName();

			string sql = "CREATE TABLE " + tableName + " (";
			int colCount = newTable.GetItemCount();
			for(int i=0; i<colCount; i++)
			{
				DataItem col = newTable.GetItem(i);
				sql += GetColumnDefine(col);
			}
			// Every column clause ends with a comma, so the last character is replaced by the
			// closing parenthesis. For example, the clauses "Id CHAR(8),PRIMARY KEY(Id) ," and
			// "Name VARCHAR(50) ," give "CREATE TABLE T (Id CHAR(8),PRIMARY KEY(Id) ,Name
			// VARCHAR(50) )". The table needs at least one column.
			sql = sql.Substring(0, sql.Length-1) + ")";
			return sql;
		}

		/// <summary>
		/// 取得列字段定义
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		private static string GetColumnDefine(DataItem item)
		{
			string fieldKey = item.GetAttr("FieldKey");
			// Both DataType and NotAllowEmpty are lower-cased, so matching them is
			// case-insensitive.
			string dataType = item.GetAttr("DataType").ToLower();
			string notEmpty = item.GetAttr("NotAllowEmpty").ToLower();

			// An unrecognised DataType adds no SQL type, leaving only the column name in the
			// clause.
			switch(dataType)
			{
				case "sstr":		//20位
					fieldKey += " VARCHAR(20) ";
					break;
				case "str":			//50位
					fieldKey += " VARCHAR(50) ";
					break;
				case "lstr":		//200位
					fieldKey += " VARCHAR(200) ";
					break;
				case "vlstr":		//500位
					fieldKey += " VARCHAR(500) ";
					break;
				case "text":		//文本
					fieldKey += " TEXT ";
					break;
				case "int":			//整数
					fieldKey += " INT ";
					break;
				case "long":		//Long整数
					fieldKey += " BIGINT ";
					break;
				case "bool":		//逻辑变量
					fieldKey += " CHAR(1) ";
					break;
				case "float":		//浮点数
					fieldKey += " FLOAT ";
					break;
				case "double":		//双精度浮点数
					fieldKey += " FLOAT(53) ";
					break;
				case "datetime":	//时间日期
					fieldKey += " DATETIME ";
					break;
				// "pkid" appends a table-level PRIMARY KEY constraint after its own comma. Callers
				// that split the clause on ',' therefore keep only the column part.
				case "pkid":		//主键
					fieldKey += " CHAR(8),PRIMARY KEY(" + item.GetAttr("FieldKey") + ") ";
					break;
				case "fkid":		//ID关联类型
					fieldKey += " CHAR(8) ";
					break;
                case "enum":
                    fieldKey += " VARCHAR(20) ";
                    break;
			}

			// Only "t", in any case, makes the column NOT NULL.
			if(notEmpty == "t")
				fieldKey += " NOT NULL ";
			// The trailing comma lets callers concatenate clauses and trim only the final comma.
			fieldKey += ",";
			return fieldKey;
		}

		/// <summary>
		/// 更新多张表格
		/// </summary>
		/// <param name="newDefine">更新后的表格合集</param>
		/// <param name="oldDefine">更新前的表格合集</param>
		/// <param name="onlyAddModify">是否只能增加和修改（不能删除）</param>
		public static void ModifyTables(DataStore newDefine, DataStore oldDefine, bool onlyAddModify)
		{
			string tableKey = newDefine["MainTableKey"];
			DbAccess dba = GetDbAccess(GetDbName(tableKey));

			DataList newTable = null;
			DataList oldTable = null;

			int n,m;
			// The first pass matches tables by name. It sets Flag to "new" on unmatched new tables
			// and to "old" on both sides of a match. The flags are stored as attributes, so both
			// DataStores passed in are changed.
			for(n=0; n<newDefine.GetNodeCount("List"); n++)
			{
				newTable = newDefine.Lists(n);

				oldTable = oldDefine.Lists(newTable.GetName());
				if(oldTable == null)
				{	//新增的表格
					newTable.SetAttr("Flag", "new");
				}
				else
				{
					newTable.SetAttr("Flag", "old");
					oldTable.SetAttr("Flag", "old");
				}
			}

			ArrayList sqls = new ArrayList();
			//增加新建的表格
			for(n=0; n<newDefine.GetNodeCount("List"); n++)
			{
				newTable = newDefine.Lists(n);
				if(newTable.GetAttr("Flag")=="new")
				{
					sqls.Add(GetTableCreateSql(newTable));
					// After its CREATE is queued, a new table is removed from newDefine, and n is
					// decremented so the list that shifts into position n is not skipped. Only
					// matched tables remain for the column pass.
					newDefine.Remove(newTable);
					n--;
				}
			}

			//删除不用的表格
			if(!onlyAddModify)
			{
				// Old tables that never got the "old" flag have no counterpart in the new
				// definition, so they receive DROP TABLE unless onlyAddModify is set.
				for(n=0; n<oldDefine.GetNodeCount("List"); n++)
				{
					oldTable = oldDefine.Lists(n);
					if(oldTable.GetAttr("Flag") != "old")
					{	//删除的表格
						sqls.Add( "DROP TABLE " + oldTable.GetName());
						oldDefine.Remove(oldTable);
						n--;
					}
				}
			}

			//修改列定义
			string[] tmpsqls;
			// By this point newDefine holds only matched tables, so looking up oldDefine by name
			// finds each counterpart.
			for(n=0; n<newDefine.GetNodeCount("List"); n++)
			{
				newTable = newDefine.Lists(n);
				oldTable = oldDefine.Lists(newTable.GetName());
				tmpsqls = GetTableModifySql(newTable, oldTable, onlyAddModify);
				for(m=0; m<tmpsqls.Length; m++)
				{
					sqls.Add(tmpsqls[m]);
				}
			}

			// The statements run in the order CREATE, then DROP TABLE, then each table's ALTER
			// statements.
			string[] nsqls = new string[sqls.Count];
			for(int i=0; i<nsqls.Length; i++)
				nsqls[i] = (string)sqls[i];

			dba.ExecSqlTrans(nsqls, false);
		}

		private static string[] GetTableModifySql(DataList newTable, DataList oldTable, bool onlyAddModify)
		{
			// colFields starts as a copy of the old columns, and every matched column is removed
			// from it. Whatever remains at the end exists only in the old definition and is
			// dropped.
			DataList colFields = oldTable.Clone(true);
			DataList addCols = new DataList();
			DataList modCols = new DataList();

			for(int i=0; i<newTable.GetItemCount(); i++)
			{				
				DataItem newCol = newTable.GetItem(i);

				string newField = newCol.GetAttr("FieldKey");
				DataItem oldCol = colFields.GetItem("FieldKey", newField);
				if(oldCol == null)
				{	//新增的字段
					addCols.AddItem(newCol);
				}
				else
				{
					// Attributes are compared position by position, so equal values held in a
					// different order still count as a change.
					for(int j=0; j<newCol.GetAttrCount(); j++)
					{
						if(newCol.GetAttr(j) != oldCol.GetAttr(j))
						{	//属性有改变的字段
							colFields.Remove(oldCol);
							modCols.AddItem(newCol);
							break;
						}
					}
					//未改变的字段
					colFields.Remove(oldCol);
				}
			}

			// The array also has slots for the drops; when onlyAddModify is set, those slots stay
			// null at the end.
			string[] mSqls = new string[colFields.GetItemCount() + addCols.GetItemCount() + modCols.GetItemCount()];
			int sqlIndex=0;
			string tableName = newTable.GetName();
			if(!onlyAddModify)
			{
				for(int m=0; m<colFields.GetItemCount(); m++)
				{
					DataItem delCol = colFields.GetItem(m);
					mSqls[sqlIndex++] = "ALTER TABLE " + tableName + " DROP COLUMN " + delCol.GetAttr("FieldKey");
				}
			}

			for(int m=0; m<addCols.GetItemCount(); m++)
			{
				DataItem addCol = addCols.GetItem(m);
				// TrimEnd removes the trailing comma from the column clause, which keeps its NOT
				// NULL and, for "pkid", the PRIMARY KEY part.
				mSqls[sqlIndex++] = "ALTER TABLE " + tableName + " ADD " + GetColumnDefine(addCol).TrimEnd(',');
			}

			for(int m=0; m<modCols.GetItemCount(); m++)
			{
				DataItem modCol = modCols.GetItem(m);
				// Split(',')[0] keeps only the text before the first comma, which drops the
				// trailing comma and, for "pkid", the PRIMARY KEY constraint.
				mSqls[sqlIndex++] = "ALTER TABLE " + tableName + " ALTER COLUMN " + GetColumnDefine(modCol).Split(',')[0];
			}

			return mSqls;
		}
		
		/// <summary>
		/// 删除表格
		/// </summary>
		/// <param name="tableKey"></param>
		private DataStore DeleteTable(string tableKey)
		{
			DbAccess dba = GetDbAccess(GetDbName(tableKey));
			dba.ExecSql( "DROP TABLE " + GetTableName(tableKey) );
			return null;
		}

		/// <summary>
		/// 从完整表格名中得到表格名
		/// </summary>
		/// <param name="tableKey"></param>
		/// <returns></returns>
		public static string GetTableName(string tableKey)
		{
			// For example, "a.Db1.Users" gives "Users"; a key with fewer than three parts throws
			// IndexOutOfRangeException.
			string[] ts = tableKey.Split('.');
			return ts[2];
		}
		/// <summary>
		/// 从完整表格名中得到数据库名
		/// </summary>
		/// <param name="tableKey"></param>
		/// <returns></returns>
		public static string GetDbName(string tableKey)
		{
			string[] ts = tableKey.Split('.');
			// For the same example, "a.Db1.Users" gives "Db1".
			return ts[1];
		}
	}
}
