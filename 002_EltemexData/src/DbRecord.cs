/*
 * Holds one row of a SQL Server table in an ADO.NET DataTable and writes changes back through a
 * SqlDataAdapter whose commands come from a SqlCommandBuilder. Init parses a spec such as
 * "db.table(col1,col2)" into the database, the table and an optional column list; the primary key
 * is kept as a flat name/value array such as {"Id","123"}. Loading constructors call SelectRecord,
 * which fills the table on the query connection and either takes the matching row or adds a blank
 * row for a new record. The notFetchData constructors skip this step, so NewData or FetchData must
 * run before the row is used. Update and Delete open the DbAccess transaction connection, apply
 * the adapter and close the connection in finally.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Eltemex.Public;
namespace Eltemex.Data
{
	/// <summary>
	/// 表中一行数据的对象数据库对象
	/// </summary>
	public class DbRecord:IDbAccess
	{
		/// <summary>
		/// dbAccess supplies the query connection used for reading, and also the transaction
		/// connection and transaction used for writing.
		/// </summary>
		protected DbAccess dbAccess;
		private string tableName;
		private string dataBase;
		private string dataSource;

		/// <summary>
		/// dataRow points at the current row of dataTable and stays null until a select, a fetch or
		/// NewData has run.
		/// </summary>
		private DataTable dataTable;
		private DataRow dataRow;

		/// <summary>
		/// The insert, update and delete commands are generated from cmdBuilder on first use and
		/// cached on sqlDA.
		/// </summary>
		private SqlDataAdapter sqlDA;
		private SqlCommandBuilder cmdBuilder;

		/// <summary>
		/// isNew decides whether the select uses WHERE 1=0 and whether Update inserts or updates.
		/// </summary>
		private bool isNew;

		/// <summary>
		/// Names and values alternate in this array, so its length must be even.
		/// </summary>
		private string[] pkNameValues;

		/// <summary>
		/// Stays null when the spec has no parentheses, which makes the queries use SELECT *.
		/// </summary>
		private string[] columns;

		private string tableAndFields;
		///<summary>
		///构造函数，取得/或新增一行数据
		///</summary> 
		///<param name="dbAccess">数据库存取操作对象</param> 
		///<param name="tableAndFields">表名</param> 
		///<param name="id">记录标志号</param> 
		public DbRecord(DbAccess dbAccess, string tableAndFields, string id)
		{
			// The single-id constructors assume the key column is named "Id".
			pkNameValues = new string[2];
			pkNameValues[0] = "Id";
			pkNameValues[1] = id;
			Init(dbAccess, tableAndFields);

            this.isNew = false;

			SelectRecord();
		}

		///<summary>
		///取得/或新增一行数据
		///</summary> 
		///<param name="dbAccess">数据库存取操作对象</param> 
		///<param name="tableAndFields">表名</param> 
		///<param name="pkNameValues">主键的名称值对，如:("Id","123456","ModuleId","10002")</param> 
		public DbRecord(DbAccess dbAccess, string tableAndFields, params string[] pkNameValues)
		{
			// The params array is stored as passed, not copied.
			this.pkNameValues = pkNameValues;
			Init(dbAccess, tableAndFields);
			isNew = false;
			
			SelectRecord();
		}

		///<summary>
		///构造函数，新增一行数据
		///</summary> 
		///<param name="dbAccess">数据库存取操作对象</param> 
		///<param name="tableAndFields">表名</param> 
		public DbRecord(DbAccess dbAccess, string tableAndFields)
		{
			// pkNameValues stays null here; GetRecordSql does not read it while isNew is true.
			isNew = true;

			Init(dbAccess, tableAndFields);
			
			this.SelectRecord();
		}

		///<summary>
		///构造函数，取得/或新增一行数据，动态查询所需的（不读取数据库数据）
		///</summary> 
		///<param name="dbAccess">数据库存取操作对象</param> 
		///<param name="notFetchData">是否禁止读取数据</param> 
		///<param name="tableAndFields">表名</param> 
		///<param name="id">记录标志号</param> 
		public DbRecord(DbAccess dbAccess, bool notFetchData, string tableAndFields, string id)
		{
			// The bool only selects this overload and is not read. No data is loaded, so dataRow
			// stays null until FetchData runs.
			pkNameValues = new string[2];
			pkNameValues[0] = "Id";
			pkNameValues[1] = id;
			Init(dbAccess, tableAndFields);

            this.isNew = false;
		}

		///<summary>
		///构造函数，取得/或新增一行数据，动态查询所需的（不读取数据库数据）
		///</summary> 
		///<param name="dbAccess">数据库存取操作对象</param> 
		///<param name="notFetchData">是否禁止读取数据</param> 
		///<param name="tableAndFields">表名</param> 
		///<param name="pkNameValues">主键的名称值对，如:("Id","123456","ModuleId","10002")</param> 
		public DbRecord(DbAccess dbAccess, bool notFetchData, string tableAndFields, params string[] pkNameValues)
		{
			this.pkNameValues = pkNameValues;
			Init(dbAccess, tableAndFields);
            this.isNew = false;
			
		}

		///<summary>
		///构造函数，新增一行数据，动态查询所需的（不读取数据库数据）
		///</summary> 
		///<param name="notFetchData">是否禁止读取数据</param> 
		///<param name="dbAccess">数据库存取操作对象</param> 
		///<param name="tableAndFields">表名</param> 
		public DbRecord(DbAccess dbAccess, bool notFetchData, string tableAndFields)
		{
			// dataRow stays null until NewData is called.
			Init(dbAccess, tableAndFields);
			isNew = true;
		}

		
		/// <summary>
		/// 数据库Server名称
		/// </summary>
		public string DataSource
		{
			get{return dataSource;}
		}
		/// <summary>
		/// 数据库名称
		/// </summary>
		public string DataBase
		{
			get{return dataBase;}
			set{dataBase = value;}
		}
		/// <summary>
		/// 表名
		/// </summary>
		public string TableName
		{
			get{return tableName;}
			set{tableName = value;}
		}
		/// <summary>
		/// 全名的表名
		/// </summary>
		public string FullTableName
		{
			// For example, server "S1", database "Db1" and table "T" give "S1.Db1.T".
			get{return dataSource + "." + dataBase + "." + tableName;}
		}
		/// <summary>
		/// 列字段名
		/// </summary>
		public string ColumnString
		{
			get
			{
				// The local variable shadows the field and reads the columns of the filled table.
				// With zero columns the Substring call throws.
				DataColumnCollection columns = dataTable.Columns;
				string str = "";
				for(int i=0; i<columns.Count; i++)
				{
					str += columns[i].ColumnName + ",";
				}
				return str.Substring(0, str.Length-1);
			}
		}
					
		/// <summary>
		/// 取/改一列数据
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				// DBNull reads as "", so this indexer cannot tell an empty value from a null one;
				// GetItem returns null instead.
				if(dataRow.IsNull(columnName))
					return "";
				return dataRow[columnName].ToString();
			}
			set
			{				
				// Null or "" is stored as DBNull, which mirrors the getter.
				if(value == null || value == "")
					dataRow[columnName] = System.DBNull.Value;
				else
					dataRow[columnName] = value;
			}
		}
		/// <summary>
		/// 取/改一列数据
		/// </summary>
		public string this[int index]
		{
			get
			{
				if(dataRow.IsNull(index))
					return "";
				return dataRow[index].ToString();
			}
			set
			{
				if(value == null || value == "")
					dataRow[index] = System.DBNull.Value;
				else
					dataRow[index] = value;						
			}
		}

		/// <summary>
		/// 主键对
		/// </summary>
		public string[] Pks
		{
			get{return pkNameValues;}
			set{pkNameValues = value;}
		}
					
		#region 初始化

		private void Init(DbAccess dbAccess, string tableAndFields)
		{
			this.tableAndFields = tableAndFields;
			this.dbAccess = dbAccess;

            //从格式中解析出表名和选字段
            int j = tableAndFields.IndexOf('(');
			string tblname;
			if( j < 0 )
				tblname = tableAndFields;
			else
			{
				tblname = tableAndFields.Substring(0,j);
				int k = tableAndFields.IndexOf(")");
				string fieldstr = tableAndFields.Substring(j+1, k-j-1);
				this.columns = fieldstr.Split(',');
			}
			
			//分解出库名和表名
			if(tblname.IndexOf(".") > 0)
			{
				string[] ts = tblname.Split('.');
				dataBase = ts[0];
				tableName = ts[1];
			}
			else
			{
				tableName = tblname;
				dataBase = dbAccess.DataBase;
			}
			dataSource = dbAccess.DataSource;
		}
		#endregion

		#region 数据库存取接口

		/// <summary>
		/// 取得该表行操作对象
		/// </summary>
		/// <returns></returns>
		public DataRow GetDataRow()
		{
			return dataRow;
		}
		/// <summary>
		/// 取得对象数据库存取对象
		/// </summary>
		/// <returns></returns>
		public DbAccess GetDbAccess()
		{
			return dbAccess;
		}
		/// <summary>
		/// 根据表名与当前值生成DbTable
		/// </summary>
		/// <returns></returns>
		public DbTable GetDbTable()
		{
			return new DbTable(dbAccess, tableAndFields);
		}
		/// <summary>
		/// 根据表名与当前值生成包括Pk的DbTable
		/// </summary>
		/// <returns></returns>
		public DbTable GetDbTable(bool includePks)
		{
			return new DbTable(dbAccess, tableAndFields, pkNameValues);
		}

		/// <summary>
		/// 新建一行数据
		/// </summary>
		public void NewData()
		{
			try
			{
				string strsql;
				if( this.columns == null )
					strsql = "SELECT * FROM ";
				else
					strsql = "SELECT " + string.Join(",",columns) + " FROM ";
				// "db..table" uses the default schema of that database.
				strsql = strsql + dataBase + ".." + tableName;
				
				// WHERE 1=0 returns the column schema and no rows, so the new row is added to an
				// empty table that has the right columns.
				strsql += " WHERE 1=0";

				if(dataTable != null)
				{
					dataTable.Dispose();
					dataTable = null;
				}
				dataTable = dbAccess.QueryDataTable(strsql, out sqlDA);

				// The command builder is attached to a new adapter with the same SELECT on the
				// transaction connection.
				this.cmdBuilder = new SqlCommandBuilder();
				this.cmdBuilder.DataAdapter = new SqlDataAdapter(strsql, dbAccess.TransConn);

				dataRow = dataTable.NewRow();
				dataTable.Rows.Add(dataRow);
			}
			catch(Exception e)
			{
				ErrorLog.SysWrite(e.Source, e.Message, "函数：DbRecord.NewData ");
				throw new DbException(DbResult.SystemError, e.Message);
			}
		}

		private string GetRecordSql()
		{
			string strsql;
			if( this.columns == null )
				strsql = "SELECT * FROM ";
			else
				strsql = "SELECT " + string.Join(",",columns) + " FROM ";
			if(isNew)
			{
				strsql = strsql + dataBase + ".." + tableName + " WHERE 1=0";
			}
			else
			{
				strsql = strsql + dataBase + ".." + tableName;

				string wstr="";
				for(int i=0; i<pkNameValues.Length; i+=2)
				{
					// Quotes in values are doubled and a null value becomes ''. For example,
					// {"Id","O'Neil","ModuleId","7"} gives "Id='O''Neil' AND ModuleId='7' AND ",
					// and the Substring then removes the final "AND ".
					wstr += pkNameValues[i] + "='" + (pkNameValues[i+1] ?? "").Replace("'", "''") + "' AND ";
				}
				strsql = strsql + " WHERE " + wstr.Substring(0, wstr.Length-4);
			}
			return strsql;
		}

		/// <summary>
		/// 读取记录
		/// </summary>
		private void SelectRecord()
		{
			// The query connection is opened only for the Fill and closed in finally; the filled
			// DataTable stays usable after it closes.
			dbAccess.OpenQueryConn();
			string curSqlStr = GetRecordSql();

			try
			{
				SqlCommand cmd = new SqlCommand();

				cmd.CommandText = curSqlStr;
				cmd.Connection = dbAccess.QueryConn;

				this.sqlDA = new SqlDataAdapter();
				this.sqlDA.SelectCommand = cmd;

				this.dataTable = new DataTable();
				this.sqlDA.Fill(this.dataTable);

				if(isNew)
				{
					this.dataRow = dataTable.NewRow();
					this.dataTable.Rows.Add(this.dataRow);
				}
				else
				{
					if(dataTable.Rows.Count > 0)
						dataRow = dataTable.Rows[0];
					else
						throw new DbException(DbResult.RecordNotExist, curSqlStr);
				}

				// The builder is bound to sqlDA, so the commands it generates later match this
				// SELECT.
				this.cmdBuilder = new SqlCommandBuilder();
				this.cmdBuilder.DataAdapter = this.sqlDA;
			}
			catch(Exception e)
			{
				// A RecordNotExist DbException passes through unchanged; any other error is logged
				// and wrapped as SqlError.
				if(e is DbException) throw;
				ErrorLog.SysWrite(e.Source, e.Message, "函数：DbRecord.SelectRecord SQL语句:" + curSqlStr);
				throw new DbException(DbResult.SqlError, e.Message, curSqlStr);
			}
			finally
			{
				dbAccess.CloseQueryConn();
			}
		}

		/// <summary>
		/// 读取数据
		/// </summary>
		/// <param name="isReadonly">是只读</param>
		public void FetchData(bool isReadonly)
		{
			string strsql="SELECT ";
			string curSqlStr="SELECT";
			try
			{
				if( this.columns == null )
					strsql += "* FROM ";
				else
					strsql = strsql + string.Join(",",columns) + " FROM ";
				strsql = strsql + dataBase + ".." + tableName;

				curSqlStr = "";
				// The key pairs must be set, because this WHERE clause is always built from them.
				for(int i=0; i<pkNameValues.Length; i+=2)
				{
					curSqlStr += pkNameValues[i] + "='" + (pkNameValues[i+1] ?? "").Replace("'", "''") + "' AND ";
				}
				strsql = strsql + " WHERE " + curSqlStr.Substring(0, curSqlStr.Length-4);

				if(dataTable != null)
				{
					dataTable.Dispose();
					dataTable = null;
				}
				dataTable = dbAccess.QueryDataTable(strsql, out sqlDA);

				this.cmdBuilder = new SqlCommandBuilder();
				this.cmdBuilder.DataAdapter = new SqlDataAdapter(strsql, dbAccess.TransConn);
			}
			catch(Exception e)
			{
				ErrorLog.SysWrite(e.Source, e.Message, "函数：DbRecord.FetchData SQL语句:" + strsql);
				throw new DbException(DbResult.SqlError, e.Message, strsql);
			}

			// This check sits outside the try, so a missing record is thrown without being logged
			// or wrapped.
			if(dataTable.Rows.Count > 0)
				dataRow = dataTable.Rows[0];
			else
				throw new DbException(DbResult.RecordNotExist);
		}  
		/// <summary>
		/// 读取数据
		/// </summary>
		public void FetchData()
		{
			FetchData(false);
		}

		/// <summary>
		/// 复制一个对象
		/// </summary>
		public DbRecord CloneByNewId(string newId)
		{
			// The copy is built with the insert constructor, so it starts with one blank row in a
			// table with the same column layout. Values are copied by position, and empty strings
			// become DBNull.
			DbRecord newRecord = new DbRecord(dbAccess, this.tableAndFields);
			for(int i=0; i<dataTable.Columns.Count; i++)
			{
				if(this[i].ToString() == "")
					newRecord.dataRow[i] = System.DBNull.Value;
				else
					newRecord.dataRow[i] = this[i].ToString();
			}
			// Update(newId) writes "Id" and inserts, so the table must have an "Id" column.
			newRecord.Update(newId);

			// The clone takes this record's key pairs with slot 1 replaced by newId; any other key
			// pairs keep the source values.
			newRecord.Pks = (string[])this.pkNameValues.Clone();
			newRecord.pkNameValues[1] = newId;

			return newRecord;
		}
		public DbRecord CloneByNewId(string newId, string clearColumns)
		{
			DbRecord newRecord = new DbRecord(dbAccess, this.tableAndFields);

			// Every name in clearColumns must be an existing column, otherwise the DataRow indexer
			// throws ArgumentException.
			string[] clearSets = clearColumns.Split(',');

			for(int i=0; i<this.dataTable.Columns.Count; i++)
			{
				// Raw values are copied, so their types are kept, unlike the other overload, which
				// converts them to strings.
				newRecord.dataRow[i] = this.dataRow[i];
			}
			foreach(string s in clearSets)
			{
				newRecord.dataRow[s] = System.DBNull.Value;
			}
			newRecord.Update(newId);
			
			newRecord.Pks = (string[])this.pkNameValues.Clone();
			newRecord.pkNameValues[1] = newId;

			return newRecord;
		}

		/// <summary>
		/// 存储表单表单
		/// </summary>
		public void SetData(DataForm dform)
		{
			int count = dform.GetItemCount();
			for(int i=0; i<count; i++)
			{
				// Form fields with no matching column are skipped, and empty values become DBNull.
				// Values are read by child position through GetValue(int).
				if(dataTable.Columns.Contains(dform.GetItem(i).GetName()))
				{
					if(dform.GetValue(i) == "")
					{
						dataRow[dform.GetItem(i).GetName()] = System.DBNull.Value;
					}
					else
					{
						dataRow[dform.GetItem(i).GetName()] = dform.GetValue(i);
					}
				}
			}
		}

		/// <summary>
		/// 存储Item对象
		/// </summary>
		public void SetData(DataItem ditem)
		{
			// Unlike the form overload, this does no column check, so every attribute must name an
			// existing column or the indexer throws.
			int count = ditem.GetAttrCount();
			for(int i=0; i<count; i++)
			{
				if(ditem.GetAttr(i) == "")
				{
					dataRow[ditem.GetAttrName(i)] = System.DBNull.Value;
				}
				else
				{
					dataRow[ditem.GetAttrName(i)] = ditem.GetAttr(i);
				}
			}
		}
		
		/// <summary>
		/// 存储QueryString
		/// </summary>
		public void SetData(StringParam sp)
		{
			int count = sp.Count;
			for(int i=0; i<count; i++)
			{
				if(sp[i] == "")
				{
					dataRow[sp.GetKey(i)] = System.DBNull.Value;
				}
				else
				{
					dataRow[sp.GetKey(i)] = sp[i];
				}
			}
		}

		/// <summary>
		/// 取得Insert的SQL语句
		/// </summary>
		/// <returns></returns>
		public string GetInsertSql()
		{
			// Only non-null columns are included; if every column is null, the Substring call
			// throws.
			int colCount = dataTable.Columns.Count;

			string strInsert = "INSERT " + dataBase + ".." + tableName;
			string strField = "";
			string strValue = "";
			for(int i=0; i<colCount; i++)
			{
				if(!Convert.IsDBNull(dataRow[i]))
				{
					strField += dataTable.Columns[i].ColumnName + ",";
					// Every value is written as a quoted string literal with its quotes doubled,
					// and the server converts it to the column type.
					strValue += "'" + dataRow[i].ToString().Replace("'", "''") + "',";
				}
			}
			strInsert = strInsert + "(" + strField.Substring(0, strField.Length-1) + ")VALUES(" + 
				strValue.Substring(0, strValue.Length-1) + ")";

			return strInsert;
		}
		/// <summary>
		/// 取得Update的SQL语句
		/// </summary>
		/// <returns></returns>
		public string GetUpdateSql()
		{
			int colCount = dataTable.Columns.Count;
			string strUpdate = "UPDATE " + dataBase + ".." + tableName + " SET ";
			string setstr="";				

			for(int i=0; i<colCount; i++)
			{
				setstr += dataTable.Columns[i].ColumnName + "=";
				if(Convert.IsDBNull(dataRow[i]))
					setstr += "NULL,";
				else
					setstr += "'" + dataRow[i].ToString().Replace("'", "''") + "',";
			}

			// Removing the last five characters strips the final " AND ". For example, {"Id","5"}
			// gives " WHERE Id='5'". A null key value throws NullReferenceException here.
			string wstr = " WHERE ";
			for(int i=0; i<pkNameValues.Length; i+=2)
			{
				wstr += pkNameValues[i] + "='" + pkNameValues[i+1].Replace("'", "''") + "' AND ";
			}
			strUpdate = strUpdate + setstr.Substring(0, setstr.Length-1) + wstr.Substring(0, wstr.Length-5);
			return strUpdate;
		}

		/// <summary>
		/// 取得Delete的SQL语句
		/// </summary>
		/// <returns></returns>
		public string GetDeleteSql()
		{
			int colCount = dataTable.Columns.Count;
			string strDelete = "DELETE " + dataBase + ".." + tableName;

			string wstr = " WHERE ";
			for(int i=0; i<pkNameValues.Length; i+=2)
			{
				wstr += pkNameValues[i] + "='" + pkNameValues[i+1].Replace("'", "''") + "' AND ";
			}
			strDelete += wstr.Substring(0, wstr.Length-5);
			return strDelete;
		}

		/// <summary>
		/// 取得某字段的值
		/// </summary>
		public string GetItem(string fieldName)
		{
			// Returns null for DBNull, unlike the indexer, which returns "".
			if(dataRow.IsNull(fieldName))
				return null;
			else
				return dataRow[fieldName].ToString();
		}
		/// <summary>
		/// 修改一字段的值
		/// </summary>
		public void SetItem(string fieldName, object fieldValue)
		{
			// The value is stored exactly as given, with no conversion of "" to DBNull.
			dataRow[fieldName] = fieldValue;
		}

		/// <summary>
		/// 取得某字段的值
		/// </summary>
		public DataField GetField(string fieldName)
		{
			return new DataField(dataRow[fieldName]);
		}
		/// <summary>
		/// 修改一字段的值
		/// </summary>
		public void SetField(string fieldName, DataField field)
		{
			dataRow[fieldName] = field.Value;
		}
		/// <summary>
		/// 修改一字段的值
		/// </summary>
		public void SetField(string fieldName, object field)
		{
			dataRow[fieldName] = field;
		}
		
		/// <summary>
		/// 更新记录
		/// </summary>
		public void Update(string newId)
		{
			// Goes through the indexer, so a null or empty newId is stored as DBNull.
			this["Id"] = newId;
			Update();
		}
		/// <summary>
		/// 更新记录
		/// </summary>
		public void Update()
		{
			try
			{
				// The command is generated once and bound to the transaction connection and the
				// current transaction. isNew is cleared before the write, so later calls update
				// the row instead of inserting it.
				if(isNew)
				{
					if(sqlDA.InsertCommand == null)
					{
						sqlDA.InsertCommand = cmdBuilder.GetInsertCommand();
						sqlDA.InsertCommand.Connection = dbAccess.TransConn;
						sqlDA.InsertCommand.Transaction = dbAccess.Trans;
					}
					isNew = false;			
				}
				else
				{
					if(sqlDA.UpdateCommand == null)
					{
						sqlDA.UpdateCommand = cmdBuilder.GetUpdateCommand();
						sqlDA.UpdateCommand.Connection = dbAccess.TransConn;
						sqlDA.UpdateCommand.Transaction = dbAccess.Trans;
					}
				}

				// The connection is opened just before the adapter writes and is always closed in
				// finally; errors are wrapped as SystemError without being logged.
				dbAccess.OpenTransConn();
				sqlDA.Update(dataTable);
			}
			catch(Exception e)
			{
				throw new DbException(DbResult.SystemError, e.Message);
			}
			finally
			{
				dbAccess.CloseTransConn();
			}
		}

		/// <summary>
		/// 删除记录
		/// </summary>
		public void Delete()
		{
			try
			{
				if(sqlDA.DeleteCommand == null)
				{
					sqlDA.DeleteCommand = cmdBuilder.GetDeleteCommand();
					sqlDA.DeleteCommand.Connection = dbAccess.TransConn;
					sqlDA.DeleteCommand.Transaction = dbAccess.Trans;
				}
				dbAccess.OpenTransConn();
				// Marks the row deleted; the following sqlDA.Update sends the DELETE.
				dataRow.Delete();
				sqlDA.Update(dataTable);
			}
			catch(Exception e)
			{
				ErrorLog.SysWrite(e.Source, e.Message, "函数：DbRecord.Delete ");
				throw new DbException(DbResult.SystemError, e.Message);
			}
			finally
			{
				dbAccess.CloseTransConn();
			}
		}
						
		#endregion

		#region 导出数据到StringParam或DataItem或DataForm
		/// <summary>
		/// 导出数据到StringParam
		/// </summary>
		/// <returns></returns>
		public StringParam ToStringParam()
		{
			StringParam sp = new StringParam();
			for(int i=0; i<dataTable.Columns.Count; i++)
			{
				// this[i] turns DBNull into "", so exported values are never null.
				sp.Add(dataTable.Columns[i].ColumnName, this[i].ToString());
			}
			return sp;
		}
		/// <summary>
		/// 导出数据到DataItem
		/// </summary>
		/// <returns></returns>
		public DataItem ToDataItem()
		{
			DataItem item = new DataItem();
			for(int i=0; i<dataTable.Columns.Count; i++)
			{
				item.SetAttr(dataTable.Columns[i].ColumnName, this[i].ToString());
			}
			return item;
		}
		/// <summary>
		/// 导出数据到DataForm
		/// </summary>
		/// <returns></returns>
		public DataForm ToDataForm()
		{
			return ToDataForm(null);
		}
		/// <summary>
		/// 导出数据到DataForm
		/// </summary>
		/// <returns></returns>
		public DataForm ToDataForm(string name)
		{
			// A null name keeps the form's default name. Each column becomes a child element
			// through AddItem, so column names must be valid XML names.
			DataForm df = new DataForm();
			if(name!=null)
				df.SetName(name);

			for(int i=0; i<dataTable.Columns.Count; i++)
			{
				df.AddItem(dataTable.Columns[i].ColumnName, this[i].ToString());
			}
			return df;
		}
		#endregion
	}
}
