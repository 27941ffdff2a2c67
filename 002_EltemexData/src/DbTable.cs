/*
 * Wraps one table described as "[database.]table[(col1,col2,...)]" and offers two ways to work
 * with it. Direct statements (CheckExist, DeleteRecord and the SelectDataList family) build SQL
 * from the parsed names and run it at once. The list path loads rows into a DataTable with
 * FetchList, which also keeps the SqlDataAdapter and its generated commands; callers then change
 * rows in memory with NewRow, DeleteRow, Clear or SaveDataList and write everything back with
 * Update. FetchList must therefore be called before any member that touches dataTable or sqlDA,
 * and whereString and orderBy feed SqlString unless an explicit SQL string overrides them.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Eltemex.Public;

namespace Eltemex.Data
{
	/// <summary>
	/// 数据表实例
	/// </summary>
	public class DbTable:IDbAccess
	{
		//数据访问对象
		protected DbAccess dbAccess;
		//数据表对应的DataTable
		private DataTable dataTable;
		//数据库
		private string dataBase;	
		//数据源
		private string dataSource;
		//数据表名
		private string tableName;	
		/// <summary>
		/// 字段列
		/// </summary>
		private string[] columns;
		//数据配接器
		private SqlDataAdapter sqlDA;
        /// <summary>
        /// 表名和字段名(此字段为构造函数的参数，不是DataTable)
        /// </summary>
        private string tableAndFields = "";
        /// <summary>
        /// 检索记录的条件，即Where后面的条件
        /// </summary>
        private string whereString = "";
        /// <summary>
        /// 排序字段
        /// </summary>
        private string orderBy = "";
        //给定的SQL语句
        private string sqlString = "";

        //转义单引号
        private static string Quote(string value)
        {
            // Doubles single quotes; null stays null.
            if (value == null) return null;
            return value.Replace("'", "''");
        }

        //转义并连接标识列表
        private static string JoinIds(string[] ids)
        {
            // Quotes each id and joins them with "','", so callers wrap the result in ('...'):
            // ["a","b'c"] becomes ('a','b''c'), and an empty array gives ('').
            string[] quoted = new string[ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                quoted[i] = Quote(ids[i]);
            }
            return string.Join("','", quoted);
        }

        #region ///////////////new/////////////
        /// <summary>
        /// 数据表构造函数,连接指定数据集(此构造函数用于动态的更换whereString)
        /// </summary>
        /// <param name="dbAccess">数据访问对象</param>
        public DbTable(DbAccess dbAccess)
        {
            // Only dbAccess is set, while the table name, columns and condition stay unset, so
            // this form relies on an explicit SQL string such as the one FetchList(sqlStr) takes.
            this.dbAccess = dbAccess;
        }

        /// <summary>
        /// 数据表构造函数,连接指定数据集(定义了字段，但不用SQL查询，仅为了构造SQL语句使用)
        /// </summary>
        /// <param name="dbAccess">数据访问对象</param>
        /// <param name="tableAndFields">表名和字段名</param>
        public DbTable(
            DbAccess dbAccess,
            string tableAndFields)
        {
            Init(dbAccess, tableAndFields, null, null);
        }

        /// <summary>
        /// 数据表构造函数，带检索条件
        ///	</summary>
        public DbTable(DbAccess dbAccess, string tableAndFields, string whereString)
        {
            Init(dbAccess, tableAndFields, null, whereString);
        }
        /// <summary>
        /// 数据表构造函数，带排序字段和检索条件
        ///	</summary>
        public DbTable(DbAccess dbAccess, string tableAndFields, string orderBy, string whereString)
        {
            Init(dbAccess, tableAndFields, orderBy, whereString);
        }
        /// <summary>
        /// 数据表构造函数，以字段名和值构造检索条件
        ///	</summary>
        public DbTable(DbAccess dbAccess, string tableAndFields, params string[] nameAndValues)
        {
            // DbTool turns the name/value pairs into a condition before Init runs.
            string whereString = DbTool.GetWhereString(nameAndValues);
            Init(dbAccess, tableAndFields, null, whereString);
        }
        /// <summary>
        /// 数据表构造函数，带排序字段，以字段名和值构造检索条件
        ///	</summary>
        public DbTable(DbAccess dbAccess, string tableAndFields, string orderBy, params string[] nameAndValues)
        {
            string whereString = DbTool.GetWhereString(nameAndValues);
            Init(dbAccess, tableAndFields, orderBy, whereString);
        }

        private void Init(DbAccess dbAccess, string tableAndFields, string orderBy, string whereString)
        {
            this.dbAccess = dbAccess;
            this.tableAndFields = tableAndFields;
            // Null arguments keep the "" defaults, which SqlString treats as no clause.
            if (orderBy != null)
            {
                this.orderBy = orderBy;
            }
            if (whereString != null)
            {
                this.whereString = whereString;
            }

            string tableName; //表名
            // Parses e.g. "Sales.Orders(Id,Name)" into tableName "Sales.Orders" and columns
            // ["Id","Name"]. Column names are split on commas without trimming, and without '('
            // columns stays null so SQL selects *.
            int i = tableAndFields.IndexOf('(');
            if (i < 0)
            {
                tableName = tableAndFields;
            }
            else
            {
                tableName = tableAndFields.Substring(0, i);
                int j = tableAndFields.IndexOf(")");
                string columns = tableAndFields.Substring(i + 1, j - i - 1);
                if (columns.Trim() == "")
                {
                    this.columns = new string[0];
                }
                else
                {
                    this.columns = columns.Split(',');
                }
            }
            // A dot after the first character splits the database from the table, and only the
            // first two segments are used; otherwise the database comes from dbAccess.
            if (tableName.IndexOf(".") > 0)
            {
                string[] tableAry = tableName.Split('.');
                this.dataBase = tableAry[0];
                this.tableName = tableAry[1];
            }
            else
            {
                this.tableName = tableName;
                this.dataBase = dbAccess.DataBase;
            }
            dataSource = dbAccess.DataSource;
        }
        #endregion
        //属性方法

        /// <summary>
        /// 获取数据源
        ///	</summary>
        public string DataSource
        {
            get { return dataSource; }
        }
        /// <summary>
        /// 表名和字段名
        /// </summary>
        public string TableAndFields
        {
            get { return tableAndFields; }
            set { tableAndFields = value; }
        }
        /// <summary>
        /// 数据库
        /// </summary>
        public string DataBase
        {
            get { return dataBase; }
            set { dataBase = value; }
        }
        /// <summary>
        /// 表名
        /// </summary>
        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }
        public string WhereString
        {
            get { return whereString; }
            set { whereString = value; }
        }
        /// <summary>
        /// Sql语句,插入时也可使用
        ///	</summary>
        public string SqlString
        {
            get
            {
                if (sqlString != "")
                {
                    return sqlString;
                }
                // E.g. columns Id,Name, whereString "Type='A'" and orderBy "Name" give "SELECT
                // Id,Name FROM Orders WHERE Type='A' ORDER BY Name"; unlike DeleteRecord and
                // CheckExist, the database name is not part of it.
                string strSql;
                strSql = "SELECT ";
                if (columns == null)
                {
                    strSql += "* FROM ";
                }
                else
                {
                    strSql = strSql + string.Join(",", columns) + " FROM ";
                }
                strSql += tableName;
                if (this.whereString.Length > 0)
                {
                    strSql = strSql + " WHERE " + whereString;
                }
                if (this.orderBy.Length > 0)
                {
                    strSql = strSql + " ORDER BY " + orderBy;
                }
                return strSql;
            }
            set { this.sqlString = value; }
        }
        /// <summary>
        /// 表全名
        /// </summary>
        public string FullTableName
        {
            get
            {
                // Three-part name in the form source.database.table.
                return dataSource + "." + dataBase + "." + tableName;
            }
        }

        //方法
        /// <summary>
        /// 获取DataTable
        ///	</summary>
        public DataTable GetDataTable()
        {
            return dataTable;
        }
        /// <summary>
        /// 获取与本表关联的数据库访问对象
        ///	</summary>
        public DbAccess GetDbAccess()
        {
            return dbAccess;
        }
        /// <summary>
        /// 获取或创建本表的一条记录
        ///	</summary>
        public DbRecord GetRecord(string id)
        {
            // Records are built from tableAndFields, so they use the same column list as this
            // table.
            return new DbRecord(dbAccess, tableAndFields, id);
        }
        public DbRecord GetRecord(params string[] nameAndValues)
        {
            return new DbRecord(dbAccess, tableAndFields, nameAndValues);
        }
        /// <summary>
        /// 创建本表一条新记录
        ///	</summary>
        public DbRecord NewRecord()
        {
            return new DbRecord(dbAccess, tableAndFields);
        }
        /// <summary>
        /// 判断本表是否存在记录
        ///	</summary>
        public bool CheckExist(params string[] nameAndValues)
        {
            // Takes name/value pairs, so an odd count reads past the end of the array. Values have
            // their quotes doubled while names are used as given, and Substring cuts "AND " from
            // the last " AND ": ("Code","A1","Type","x") gives " WHERE Code='A1' AND Type='x' ".
            string strSql = "SELECT TOP 1 * FROM " + dataBase + ".." + tableName;
            string strWhere = " WHERE ";
            for (int i = 0; i < nameAndValues.Length; i += 2)//注：偶数个
            {
                strWhere += nameAndValues[i] + "='" + nameAndValues[i + 1].Replace("'", "''") + "' AND ";
            }
            strSql += strWhere.Substring(0, strWhere.Length - 4);

            return dbAccess.CheckIsExist(strSql);
        }
        public bool CheckExist(string name, string value)
        {
            string strSql = "SELECT TOP 1 * FROM " + dataBase + ".." + tableName;
            string strWhere = " WHERE ";
            strWhere += name + "='" + value.Replace("'", "''") + "'";
            return dbAccess.CheckIsExist(strSql + strWhere);
        }
        /// <summary>
        /// 建立一个新的记录集
        ///	</summary>
        public void NewList()
        {
            // The condition 1=0 matches no row, so FetchList yields an empty table that still has
            // the schema and adapter commands for adding rows, and the caller's condition is
            // restored afterwards. When an explicit SQL string is set, this temporary condition
            // has no effect.
            string oldWhere = whereString;
            whereString = "1=0";
            FetchList();
            whereString = oldWhere;
        }
        /// <summary>
        /// 获取记录集
        ///	</summary>
        /// <param name="isReadonly">是否只读</param>
        public void FetchList(bool isReadonly)
        {
            try
            {
                // The adapter comes back through the out parameter and is kept for Update and
                // DeleteList.
                string strSql = SqlString;
                dataTable = dbAccess.QueryDataTable(strSql, out sqlDA);
                //加入表的主键，GetRow(id)、DeleteRow(id)按主键查找
                sqlDA.FillSchema(dataTable, SchemaType.Source);
                //需加此语句，否则会提示UpdateCommand属性未初始化
                SqlCommandBuilder scb = new SqlCommandBuilder();
                // The builder works over its own adapter on dbAccess.TransConn with the same SQL,
                // and the commands it generates are then attached to sqlDA.
                scb.DataAdapter = new SqlDataAdapter(strSql, dbAccess.TransConn);
                // A read-only list gets no update, delete or insert commands, so Update and
                // DeleteList need a list fetched with isReadonly false.
                if (!isReadonly)
                {
                    sqlDA.UpdateCommand = scb.GetUpdateCommand();
                    sqlDA.DeleteCommand = scb.GetDeleteCommand();
                    sqlDA.InsertCommand = scb.GetInsertCommand();
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a DbException with SystemError and the original
                // message.
                throw new DbException(DbResult.SystemError, ex.Message);
            }
        }
        public void FetchList()
        {
            this.FetchList(false);
        }
        public void FetchList(string sqlStr)
        {
            // The SQL string is kept, so later FetchList, NewList and SqlString calls reuse it.
            this.sqlString = sqlStr;
            this.FetchList(false);
        }
        public void FetchList(string sqlStr, bool isReadonly)
        {
            this.sqlString = sqlStr;
            this.FetchList(isReadonly);
        }
        public void FetchList(string[] ids)
        {
            string oldWhere = whereString;
            // Same temporary-condition pattern as NewList, with ids turned into Id IN ('a','b').
            whereString = " Id IN ('" + JoinIds(ids) + "')";
            this.FetchList();
            whereString = oldWhere;
        }

        /// <summary>
        /// 删除记录集中的所有记录
        ///	</summary>
        public void DeleteList()
        {
            DataRowCollection dataRows = dataTable.Rows;
            try
            {
                // Rows are only marked deleted in memory here; nothing reaches the database until
                // sqlDA.Update below.
                foreach (DataRow dataRow in dataRows)
                {
                    dataRow.Delete();
                }
                // The delete command is bound to the transaction connection for this update, and
                // CloseTransConn runs on both the success and the failure path.
                dbAccess.OpenTransConn(sqlDA.DeleteCommand);
                sqlDA.Update(dataTable);
                dbAccess.CloseTransConn();
            }
            catch (Exception ex)
            {
                dbAccess.CloseTransConn();
                throw new DbException(DbResult.SystemError, ex.Message);
            }
        }
        /// <summary>
        /// 获取数据集中的一行
        ///	</summary>
        /// <param name="i">
        /// 数据记录的序号
        ///	</param>
        public DataRow GetRow(int i)
        {
            DataRowCollection rows = dataTable.Rows;
            // Throws from the row collection when i is out of range.
            return rows[i];
        }
        /// <summary>
        /// 获取数据集中的一行
        ///	</summary>
        /// <param name="id">
        /// 数据标识
        ///	</param>
        public DataRow GetRow(string id)
        {
            DataRowCollection rows = dataTable.Rows;
            // Find uses the primary key that FillSchema loaded and returns null when no row has
            // this key.
            return rows.Find(id);
        }
        /// <summary>
        /// 获取数据集中的行
        ///	</summary>
        /// <param name="nameAndValues">
        /// 字段名和值
        ///	</param>
        public DataRow[] GetRows(params string[] nameAndValues)
        {
            string strWhere = DbTool.GetWhereString(nameAndValues);
            // Filters the loaded rows in memory without querying the database.
            return dataTable.Select(strWhere);
        }
        public DataList GetDataList(string where)
        {
            return DbTool.DataRowArrayToDataList(dataTable.Select(where));
        }

        /// <summary>
        /// 给列表添加一条记录
        ///	</summary>
        public DataRow NewRow()
        {
            DataRow row = dataTable.NewRow();
            // The row is added to the table at once, so the next Update inserts it even if its
            // fields stay unset.
            dataTable.Rows.Add(row);
            return row;
        }
        /// <summary>
        /// 获取列表中记录的个数
        ///	</summary>
        public int GetRowCount()
        {
            if (dataTable != null)
            {
                return dataTable.Rows.Count;
            }
            // -1 means no list has been fetched yet, which sets it apart from an empty list (0).
            return -1;
        }
        /// <summary>
        /// 删除数据集中的行
        ///	</summary>
        /// <param name="index">
        /// 数据记录的序号
        ///	</param>
        public void DeleteRow(int index)
        {
            DataRowCollection rows = dataTable.Rows;
            // Marks the row only; the database changes on Update.
            rows[index].Delete();
        }
        /// <summary>
        /// 删除数据集中的行
        ///	</summary>
        /// <param name="id">
        /// 数据标识
        ///	</param>
        public void DeleteRow(string id)
        {
            DataRowCollection rows = dataTable.Rows;
            DataRow row = rows.Find(id);
            // An unknown id is ignored.
            if (row != null)
            {
                row.Delete();
            }
        }
        /// <summary>
        /// 删除数据集中的行
        ///	</summary>
        /// <param name="nameAndValues">
        /// 字段名和值
        ///	</param>
        public void DeleteRow(params string[] nameAndValues)
        {
            string strWhere = DbTool.GetWhereString(nameAndValues);
            DataRow[] dataRows = dataTable.Select(strWhere);
            foreach (DataRow row in dataRows)
            {
                row.Delete();
            }
        }

        /// <summary>
        /// 修改数据集
        ///	</summary>
        /// <returns>
        /// 更新的记录数
        ///	</returns>
        public int Update()
        {
            int result = 0;
            try
            {
                // All three commands go to the transaction connection; sqlDA.Update then sends
                // inserts, updates and deletes together and returns the number of affected rows.
                dbAccess.OpenTransConn(sqlDA.UpdateCommand, sqlDA.DeleteCommand, sqlDA.InsertCommand);
                result = sqlDA.Update(dataTable);
                dbAccess.CloseTransConn();
                return result;
            }
            catch (Exception ex)
            {
                dbAccess.CloseTransConn();
                throw new DbException(DbResult.SystemError, ex.Message);
            }
        }

        /// <summary>
        /// 根据条件删除数据库记录
        ///	</summary>
        public DbResult DeleteRecord(string id)
        {
            // Uses the database..table form, so the statement can address the parsed database
            // rather than only the connection's default one.
            string sql = "DELETE  " + dataBase + ".." + tableName + " WHERE Id='" + Quote(id) + "'";
            int rowCount = dbAccess.ExecSql(sql);
            // DbAccess.Error turns the affected row count into a DbResult.
            return DbAccess.Error(rowCount);
        }
        public DbResult DeleteMultiRecord(string[] ids)
        {
            string sql = "DELETE  " + dataBase + ".." + tableName + " WHERE Id IN ('" + JoinIds(ids) + "')";
            int rowCount = dbAccess.ExecSql(sql);
            return DbAccess.Error(rowCount);
        }
        public DbResult DeleteRecord(params string[] nameAndValues)
        {
            string sql = "DELETE  " + dataBase + ".." + tableName;
            string strWhere = DbTool.GetWhereString(nameAndValues);
            // With no conditions no WHERE is appended, so the statement removes every row of the
            // table.
            if (strWhere != "")
            {
                sql += " WHERE " + strWhere;
            }
            int rowCount = dbAccess.ExecSql(sql);
            return DbAccess.Error(rowCount);
        }
        /// <summary>
        /// 清空数据集中的行
        ///	</summary>
        public void Clear()
        {
            // Walks backwards because deleting a row added since the fetch removes it from the
            // collection, which would shift the indexes still to be visited.
            for (int i = dataTable.Rows.Count - 1; i >= 0; i--)
            {
                dataTable.Rows[i].Delete();
            }
        }
        /// <summary>
        /// 选择列表
        ///	</summary>
        public DataList SelectDataList()
        {
            // Runs SqlString directly and leaves the fetched dataTable untouched.
            DataTable dataTable = dbAccess.QueryDataTable(SqlString);
            if (dataTable == null) return null;
            return DbTool.DataTableToDataList(dataTable);
        }
        public DataList SelectDataList(PageIndex pageIndex)
        {
            return SelectDataList(pageIndex, null);
        }
        public DataList SelectDataListByIds(string[] ids)
        {
            // Quoted ids form the Id IN condition, and orderBy is not applied.
            string sql = DbTool.GetSelectSql(tableAndFields, " Id IN ('" + JoinIds(ids) + "')", "");
            DataTable dataTable = dbAccess.QueryDataTable(sql);
            if (dataTable == null) return null;
            return DbTool.DataTableToDataList(dataTable);
        }
        /// <summary>
        /// 选择数据列表
        /// 条件可能不止一条，所以用数组传递参数
        ///	</summary>
        public DataList SelectDataList(PageIndex pageIndex, params string[] nameAndValues)
        {
            string where = DbTool.GetWhereString(nameAndValues);
            // Joins the pairs' condition and whereString with AND when both are present.
            if (where != "" && whereString != "") where += "AND ";
            string sqlString = DbTool.GetCountSql(tableAndFields, where + whereString);
            // Counts first: TotalDataRecordCount keeps the real total, while TotalRecordCount is
            // capped by QueryMaxRecordCount, where 0 means no cap. E.g. 5000 matches with a cap of
            // 1000 report 5000 and 1000.
            int totalRecordCount = (int)dbAccess.QueryValue(sqlString);
           
            pageIndex.TotalDataRecordCount = totalRecordCount;
            if (totalRecordCount > dbAccess.QueryMaxRecordCount && dbAccess.QueryMaxRecordCount != 0)
            {
                totalRecordCount = dbAccess.QueryMaxRecordCount;
            }
            //同时完成ItemsCount和ItemsStart的计算
            pageIndex.TotalRecordCount = totalRecordCount;
            //执行前后操作，如回调
            pageIndex.ExecAction();

            // GetRecordStart is read only after TotalRecordCount and ExecAction have set up the
            // page position, and the page is then fetched with this start and the page size.
            int start = pageIndex.GetRecordStart();
            int count = pageIndex.RecordCountPerPage;
            string sql = DbTool.GetSelectSql(tableAndFields, where + whereString, orderBy);
            DataTable dataTable = dbAccess.QueryDataTable(sql, start, count);
            if (dataTable == null) return null;
            return DbTool.DataTableToDataList(dataTable);
        }
        /// <summary>
        /// 选择数据列表
        /// 条件可能不止一条，所以用数组传递参数
        ///	</summary>
        public DataList SelectDataList(string szSQLMaxCount, string szSQL, PageIndex pageIndex, params string[] nameAndValues)
        {
            // The caller supplies both the count query and the select query; capping and paging
            // work as in the overload above.
            int totalRecordCount = (int)dbAccess.QueryValue(szSQLMaxCount);

            pageIndex.TotalDataRecordCount = totalRecordCount;
            if (totalRecordCount > dbAccess.QueryMaxRecordCount && dbAccess.QueryMaxRecordCount != 0)
            {
                totalRecordCount = dbAccess.QueryMaxRecordCount;
            }

            //同时完成ItemsCount和ItemsStart的计算
            pageIndex.TotalRecordCount = totalRecordCount;
            //执行前后操作，如回调
            pageIndex.ExecAction();

            int start = pageIndex.GetRecordStart();
            int count = pageIndex.RecordCountPerPage;
            DataTable dataTable = dbAccess.QueryDataTable(szSQL, start, count);
            if (dataTable == null) return null;
            return DbTool.DataTableToDataList(dataTable);
        }
        /// <summary>
        /// [临时]选择列表
        /// 条件可能不止一条，所以用数组传递参数
        ///	</summary>
        public DataList SelectDataListEx(PageIndex pageIndex, params string[] nameAndValues)
        {
            nameAndValues = null;
            string sql = DbTool.GetSelectSql(tableAndFields, DbTool.GetWhereString(nameAndValues) + whereString, orderBy);
            //采用先取所有的记录集然后取处理的记录集的时候用这个if...
            DataTable dt = dbAccess.QueryDataTable(sql);
            // Counts by loading the whole result and reading its rows, then queries again for the
            // page only; TotalDataRecordCount is not set on this path.
            int totalRecordCount = dt.Rows.Count;
            if (totalRecordCount > dbAccess.QueryMaxRecordCount && dbAccess.QueryMaxRecordCount != 0)
            {
                totalRecordCount = dbAccess.QueryMaxRecordCount;
            }
            //同时完成ItemsCount和ItemsStart的计算
            pageIndex.TotalRecordCount = totalRecordCount;
            //执行前后操作，如回调
            pageIndex.ExecAction();

            int start = pageIndex.GetRecordStart();
            int count = pageIndex.RecordCountPerPage;
            DataTable dataTable = dbAccess.QueryDataTable(sql, start, count);
            if (dataTable == null) return null;
            return DbTool.DataTableToDataList(dataTable);
        }
        /// <summary>
        /// 保存数据列表
        /// 从datalist更新dataTable
        /// 用于查询列表创建后的保存
        ///	</summary>
        public int SaveDataList(DataList inList)
        {
            // Works on a clone, so the "_same" markers never reach the caller's list.
            DataList list = inList.Clone("");
            int rowCount = dataTable.Rows.Count;
            DataRowCollection rowCols = dataTable.Rows;
            int columnCount = dataTable.Columns.Count;
            DataColumnCollection colCols = dataTable.Columns;
            //先更新数据
            for (int i = 0; i < rowCount; i++)
            {
                DataRow row = rowCols[i];
                DataItem dataItem = null;
                // A row matches the first item whose every non-empty attribute equals the row's
                // column text, with empty or missing attributes matching anything. Unmatched rows
                // are deleted and matched items are marked, and an item that is already marked can
                // still match later rows.
                for (int j = 0; j < list.GetItemCount(); j++)
                {
                    DataItem tempItem = list.GetItem(j);
                    bool isSame = true;
                    for (int k = 0; k < columnCount; k++)
                    {
                        string colName = colCols[k].ColumnName;
                        if (tempItem.GetAttr(colName) != null && tempItem.GetAttr(colName) != "")
                        {
                            if (tempItem.GetAttr(colName) != row[colName].ToString())
                            {
                                isSame = false;
                                break;
                            }
                        }
                    }
                    if (isSame)
                    {
                        dataItem = tempItem;
                        break;
                    }
                }
                if (dataItem == null)
                {
                    row.Delete();
                }
                else
                {
                    dataItem.SetAttr("_same", "true");
                }
            }
            //修改成功后，最后处理剩余的部分
            int len = list.GetItemCount();
            for (int i = 0; i < len; i++)
            {
                DataRow row = dataTable.NewRow();
                // Only unmarked items become new rows, filled from their non-null attributes; a
                // row is created for every item but added only in this case.
                if (list.GetItem(i).GetAttr("_same") != "true")
                {
                    DataItem dataItem = list.GetItem(i);
                    for (int j = 0; j < columnCount; j++)
                    {
                        string colName = colCols[j].ColumnName;
                        if (dataItem.GetAttr(colName) != null)
                        {
                            row[colName] = dataItem.GetAttr(colName);
                        }
                    }
                    dataTable.Rows.Add(row);
                }
            }
            // One Update writes all the deletes and inserts.
            return this.Update();
        }
        /// <summary>
        /// 保存本地修改到数据库
        /// 从datalist更新dataTable
        /// 用于查询列表创建后的保存
        ///	</summary>
        public int SaveDataList(DataList inList, string idFacKey)
        {
            //当inList为查询出的列表,则Id与当前表的Id相同
            DataList list = inList.Clone("");
            int rowCount = dataTable.Rows.Count;
            DataRowCollection rowCols = dataTable.Rows;
            int columnCount = dataTable.Columns.Count;
            DataColumnCollection colCols = dataTable.Columns;
            //先更新数据
            for (int i = 0; i < rowCount; i++)
            {
                DataRow row = rowCols[i];
                // Rows are matched by Id, and only non-empty attributes that differ are written,
                // so an empty attribute never clears a column.
                DataItem dataItem = list.GetItemById(row["Id"].ToString());
                if (dataItem == null)
                {
                    row.Delete();
                }
                else
                {
                    for (int j = 0; j < columnCount; j++)
                    {
                        string colName = colCols[j].ColumnName;
                        if (dataItem.GetAttr(colName) != null && dataItem.GetAttr(colName) != "")
                        {
                            if (dataItem.GetAttr(colName) != row[colName].ToString())
                            {
                                row[colName] = dataItem.GetAttr(colName);
                            }
                        }
                    }
                    // Marks the clone's item as handled so it is not inserted below.
                    dataItem.SetAttr("_modify", "true");
                }
            }
            //修改成功后，最后处理剩余的部分
            int len = list.GetItemCount();
            for (int i = 0; i < len; i++)
            {
                if (list.GetItem(i).GetAttr("_modify") != "true")
                {
                    string newId = null;
                    // Each remaining item gets a new Id from IdFactory under idFacKey, replacing
                    // any Id attribute it carried.
                    newId = IdFactory.Get(idFacKey);
                    DataRow row = dataTable.NewRow();
                    DataItem dataItem = list.GetItem(i);
                    for (int j = 0; j < columnCount; j++)
                    {
                        string colName = colCols[j].ColumnName;
                        if (dataItem.GetAttr(colName) != null)
                        {
                            row[colName] = dataItem.GetAttr(colName);
                        }
                    }
                    row["Id"] = newId;
                    // The new Id is written to inList at the same index i used in the clone, so
                    // the caller's list shows the Ids of the inserted rows.
                    inList.GetItem(i).SetAttr("Id", newId);
                    dataTable.Rows.Add(row);
                }
            }
            return this.Update();
        }
        /// <summary>
        /// 将DataTable转换成DataList
        ///	</summary>
        public DataList ToDataList()
        {
            return this.ToDataList(null);
        }
        /// <summary>
        /// 从DataTable转换成DataList
        ///	</summary>
        public DataList ToDataList(string name)
        {
            // The name is applied only when both the list and the name are non-null.
            DataList list = DbTool.DataTableToDataList(dataTable);
            if (list != null && name != null)
            {
                list.SetName(name);
            }
            return list;
        }
	}
}
