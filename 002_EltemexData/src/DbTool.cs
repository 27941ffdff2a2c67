/*
 * Runs queries through a DbAccess and converts between ADO.NET tables and rows and the XML-based
 * DataForm, DataList and DataEnum types. The select methods build SQL text from a descriptor such
 * as "Department(Id, Name)" plus optional where and order strings via GetSelectSql, run it through
 * dbAccess, and turn the returned DataTable into a form or list. The paged variants first run a
 * COUNT query made by GetCountSql to fill a PageIndex, then fetch only that page. The conversion
 * helpers write each row as an Item element with one attribute per column and parse the text
 * inside a root element. The result helpers package an outcome code and messages as an ExecReturn
 * DataParam inside a DataStore.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Text;
using System.Data;
using Eltemex.Public;


namespace Eltemex.Data
{
	/// <summary>
	/// DbTool converts between DataForm/DataList and other data representations.
	/// Queries against the database are done through DbAccess.
	///</summary>
	public class DbTool:IDbAccess
	{
		/// <summary>
		/// Every query in the instance methods goes through this object; it is supplied by the
		/// constructor and returned unchanged by GetDbAccess.
		/// </summary>
		protected DbAccess dbAccess;
		/// <summary>
		/// Prefix placed before ".." and the table name in both CheckExist overloads; the
		/// constructor starts it as an empty string.
		/// </summary>
		protected string dataBase;

		/// <summary>
		/// Construct DbTool.A DbAccess object is needed.
		/// </summary>
		/// <param name="dbAccess">The DbAccess object.</param>
		public DbTool(DbAccess dbAccess)
		{
			this.dbAccess = dbAccess;
			dataBase = "";
		}

		/// <summary>
		/// Get DbAccess object
		/// USED IN DATADETAILP,DATALISTP
		/// </summary>
		/// <returns></returns>
		public DbAccess GetDbAccess()
		{
			return dbAccess;
		}

		#region 产生(或测试)SQL语句(operator with SQL)

		/// <summary>
		/// 判断数据表中是否已经存在某个值
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="nameAndValues">字段名和值数组</param>
		/// <returns>数据表中的某个值存在与否</returns>
		public bool CheckExist(string tableName,params string[] nameAndValues)
		{			
			string sql="SELECT TOP 1 * FROM "+dataBase+".."+tableName;
			string whereClause=" WHERE ";
			for(int i=0;i<nameAndValues.Length;i+=2)
			{
				// nameAndValues alternates column name and value, so an odd length raises
				// IndexOutOfRangeException on i+1. Example: ("Name","O'Hara","Age","3") gives
				// Name='O''Hara' AND Age='3' AND with a trailing AND still present.
				whereClause+=nameAndValues[i]+"='"+nameAndValues[i+1].Replace("'","''")+"' AND ";
			}
			// Cuts the final "AND " (4 characters), leaving one trailing space after the last
			// condition.
			sql+=whereClause.Substring(0,whereClause.Length-4);
			return dbAccess.CheckIsExist(sql);
		}


		/// <summary>
		/// 判断数据表中是否已经存在某个值
		/// </summary>
		/// <param name="tableName">表名</param>
		/// <param name="name">字段名</param>
		/// <param name="value">字段值</param>
		/// <returns>数据表中的某个值存在与否</returns>
		public bool CheckExist(string tableName,string name,string value)
		{			
			string sql="SELECT TOP 1 * FROM "+dataBase+".."+tableName;
			string whereClause=" WHERE ";
			// A null value raises NullReferenceException from Replace; a single condition needs no
			// trailing AND to be trimmed.
			whereClause+=name+"='"+value.Replace("'","''")+"'";			
			sql+=whereClause;
			return dbAccess.CheckIsExist(sql);
		}

		/// <summary>
		/// Get DataForm instance,sqlString is used to get the record
		/// In case you can't get any record, null will returned
		/// </summary>
		/// <param name="sqlString">SQL string</param>
		/// <returns></returns>
		public DataForm SelectForm(string sqlString)
		{
			DataTable dataTable=dbAccess.QueryDataTable(sqlString);
			// Returns null both for a null table and for zero rows, which matters because
			// DataTableToDataForm reads Rows[0] unconditionally.
			if(dataTable==null||dataTable.Rows.Count==0)return null;
			return DataTableToDataForm(dataTable);
		}

		/// <summary>
		/// Get DataForm instance.tableAndFields 表名、字段，如（Department(Id, Name, ParentId)）
		/// </summary>
		/// <param name="sqlString">SQL string</param>
		/// <returns></returns>
		public DataForm SelectForm(string tableAndFields,string whereString)
		{
			// An empty order string is treated by GetSelectSql the same as null, so no ORDER BY is
			// added.
			string tmpSqlString=GetSelectSql(tableAndFields,whereString,"");
			return SelectForm(tmpSqlString);
		}

		/// <summary>
		/// Get DataForm instance,sqlString is used to get the record
		/// In case you can't get any record, null will returned
		/// </summary>
		/// <param name="sqlString">SQL string</param>
		/// <returns></returns>
		public DataForm SelectFormById(string tableAndFields,string id)
		{
			// GetSelectSql's two-argument overload turns id into an escaped Id='...' condition.
			string tmpSqlString=GetSelectSql(tableAndFields,id);
			return SelectForm(tmpSqlString);
		}

		/// <summary>
		/// Get DataList instance.sqlString is used to get the record
		/// In cast you can't get any record, null will returned
		/// </summary>
		/// <param name="sqlString">SQL string</param>
		/// <returns></returns>
		public DataList SelectList(string sqlString)
		{
			DataTable dataTable=dbAccess.QueryDataTable(sqlString);
			// Unlike SelectForm, zero rows still produce a DataList, an empty "<List></List>";
			// only a null table gives null.
			if(dataTable==null)return null;
			return DataTableToDataList(dataTable);
		}
		
		/// <summary>
		/// Get DataList instance.tableAndFields 表名、字段，如（Department(Id, Name, ParentId)）
		/// </summary>
		/// <param name="sqlString">SQL string</param>
		/// <returns></returns>
		public DataList SelectList(string tableAndFields,string whereString)
		{
			string sqlString=GetSelectSql(tableAndFields,whereString,null);
			DataTable dataTable=dbAccess.QueryDataTable(sqlString);
			if(dataTable==null)return null;
			return DataTableToDataList(dataTable);
		}

		/// <summary>
		/// 获取指定数目的DataList实例
		/// </summary>
		/// <param name="tableAndFields"></param>
		/// <param name="ids"></param>
		/// <returns></returns>
		public DataList SelectListByIds(string tableAndFields,string[] ids)
		{
			// Example: ids {"1","2"} gives the condition Id IN ('1','2'), with each id's single
			// quotes doubled first.
			string sqlString=GetSelectSql(tableAndFields," Id IN ('"+string.Join("','",EscapeValues(ids))+"')",null);
			return SelectList(sqlString);
		}

		/// <summary>
		/// Get DataList instance.tableAndFields 表名、字段，如（Department(Id, Name, ParentId)）
		/// </summary>
		/// <param name="sqlString">SQL string</param>
		/// <returns></returns>
		public DataList SelectList(string tableAndFields, string whereString, string orderString)
		{
			string sqlString = GetSelectSql(tableAndFields, whereString, orderString);
			return SelectList(sqlString);
		}

		/// <summary>
		/// Get DataList instance.tableAndFields 表名、字段，如（Department(Id, Name, ParentId)）
		/// </summary>
		/// <param name="sqlString">SQL string</param>
		/// <returns></returns>
		public DataList SelectList(string tableAndFields, Eltemex.Public.Expression exp)
		{
			// The Expression supplies both the where and the order clause text.
			string sqlString = GetSelectSql(tableAndFields, exp.WhereString, exp.OrderByString);
			return SelectList(sqlString);
		}


		/// <summary>
		/// Get a DataList for pageIndex
		/// </summary>
		/// <param name="index"></param>
		/// <param name="sqlString"></param>
		/// <returns></returns>
		public DataList SelectList(PageIndex pageIndex,string sqlString)
		{
			try
			{
				// The count query is GetCountSql applied to the same SQL, i.e. the select list
				// replaced by COUNT(*) and any trailing ORDER BY removed. The (int) cast needs
				// QueryValue to return a boxed int; anything else throws and is rewrapped below.
				int count=(int)dbAccess.QueryValue(GetCountSql(sqlString));
			

				// The order is kept: the total is stored, ExecAction runs, and only then are the
				// record start and page length read back from pageIndex for the page query.
				pageIndex.TotalRecordCount=count;
				pageIndex.ExecAction();
				int pageStart=pageIndex.GetRecordStart();
				int pageLen=pageIndex.RecordCountPerPage;

				// Only pageLen rows starting at pageStart are fetched, using the original SQL
				// including its ORDER BY.
				DataTable dataTable=dbAccess.QueryDataTable(sqlString,pageStart,pageLen);
				if(dataTable==null)return null;
				return DataTableToDataList(dataTable);
			}
			catch(Exception e)
			{
				// Any failure in the count, the PageIndex steps or the page query is rethrown as a
				// DbException with SystemError; only the original message is carried over.
				throw new DbException(DbResult.SystemError,e.Message);
			}	
		}

		/// <summary>
		/// 指定表名、字段和查询条件,以指定现实页数来返回一个记录集DataList
		/// </summary>
		/// <param name="pindex">页码</param>
		/// <param name="tableAndFields">指定表名、字段和查询条件</param>
		/// <param name="whereString">指定查询条件</param>
		/// <param name="orderString">指定排序条件</param>
		/// <returns></returns>
		public DataList SelectList(Eltemex.Public.PageIndex pindex, string tableAndFields, string whereString, string orderString)
		{
			string sqlString = GetSelectSql(tableAndFields, whereString, orderString);
			return SelectList(pindex, sqlString);
		}

		/// <summary>
		/// Same as the overload above, with where and order text taken from the Expression.
		/// </summary>
		public DataList SelectList(Eltemex.Public.PageIndex pindex, string tableAndFields, Eltemex.Public.Expression exp)
		{
			string sqlString = GetSelectSql(tableAndFields, exp.WhereString, exp.OrderByString);
			return SelectList(pindex, sqlString);
		}

		/// <summary>
		/// Quey a datalist when a DataForm is condition.
		/// </summary>
		/// <param name="tableAndFields"></param>
		/// <param name="qryForm"></param>
		/// <returns></returns>
		public DataList SelectList(string tableAndFields,DataForm qryForm)
		{
			// The same form serves as both the query template and the query data.
			return SelectList(tableAndFields,qryForm,qryForm);
		}

		/// <summary>
		/// Query a datalist by an qryTmpl DataForm,fill in the datalist by the qryData DataForm.
		/// If qryData has attr "PageIndex",return pageIndex
		/// </summary>
		/// <param name="tableAndFields"></param>
		/// <param name="qryTmpl"></param>
		/// <param name="qryData"></param>
		/// <returns></returns>
		public DataList SelectList(string tableAndFields,DataForm qryTmpl,DataForm qryData)
		{
			//Create QueryBuilder
			QueryBuilder qb=new QueryBuilder(qryTmpl,qryData);
			//Creat SQL
			string sqlString=GetSelectSql(tableAndFields,qb.GetSimpleWhereString(),qb.GetOrderByString());
			//Create PageIndex
			PageIndex pi=qb.GetPageIndex();
			//Get DataList
			if(pi==null)
			{
				// QueryBuilder supplied no PageIndex, so the whole result is returned unpaged.
				return SelectList(sqlString);
			}
			else
			{
				DataList dl=SelectList(pi,sqlString);
				// Written after the paged query, so the stored PageIndex text includes the
				// TotalRecordCount set by the count query.
				qryData.SetAttr("PageIndex",pi.ToString());
				return dl;
			}
		}

		#endregion
		/*-------------------------------------------------------------------*/
		#region 对象操作和转换（operate with object）

		/// <summary>
		/// 在表list中增加一个字段fkTitle,根据表中的Id值查找tableName中对应的Id值对应的className字段
		/// </summary>
		/// <param name="list"></param>
		/// <param name="fkTableName">客户表名，如,commodity</param>
		/// <param name="fkColumnName">客户编号,如,company_id</param>
		/// <param name="fkTitleColumnName">客户名称,如company_name</param>
		/// <returns></returns>
		public DataList AddFkTitleToDataList(DataList list,string fkColumnName,string fkTableName,string fkTitleColumnName)
		{	
				
			// Collects the fkColumnName values of every row; GetDataListIds also splits any value
			// containing dots into separate entries.
			string[] ids=GetDataListIds(list,fkColumnName);
			// The lookup filters fkTableName by its Id column against those values, selecting
			// fkColumnName and the title column.
			string sqlString="SELECT "+fkColumnName+","+fkTitleColumnName+" FROM "+fkTableName+" WHERE Id IN('"+string.Join("','",EscapeValues(ids))+"')";
			DataList fkList=this.SelectList(sqlString);
			// The merge matches rows whose fkColumnName values are equal in both lists; rows with
			// no match get every attribute that fkList reports set to empty strings.
			list=CombineDataList(list,fkList,fkColumnName);
			return list;
		}

		public void AddFkTitleToDataForm(DataForm form,string fkColumnName,string fkTableName,string fkTitleColumnName)
		{
			string fkValue=form.GetValue(fkColumnName);
			// Looks up one title for the form's single fkColumnName value and appends it as a new
			// item named fkTitleColumnName.
			string sqlString="SELECT "+fkTitleColumnName+" FROM "+fkTableName+" WHERE Id IN('"+EscapeValue(fkValue)+"')";
			// QueryValue's result is converted with ToString, so a null result would raise
			// NullReferenceException here.
			form.AddItem(fkTitleColumnName,dbAccess.QueryValue(sqlString).ToString());
		}

		/// <summary>
		/// Convert a DataRow to DataForm
		/// </summary>
		/// <param name="dr"></param>
		/// <returns></returns>
		public static DataForm DataRowToDataForm(DataRow dr)
		{
			DataForm df=new DataForm();

			DataTable dt=dr.Table;
			foreach(DataColumn dc in dt.Columns)
			{
				// Each column becomes one item named after the column; DBNull values become empty
				// strings through ToString.
				df.AddItem(dc.ColumnName,dr[dc].ToString());
			}
			return df;
		}

		/// <summary>
		/// Convert a DataRow to DataForm
		/// </summary>
		/// <param name="dr"></param>
		/// <returns></returns>
		public static DataItem DataRowToDataItem(DataRow dr)
		{
			DataItem item=new DataItem();

			DataTable dt=dr.Table;
			foreach(DataColumn dc in dt.Columns)
			{
				// Columns become attributes of one item rather than separate items as in
				// DataRowToDataForm.
				item.SetAttr(dc.ColumnName,dr[dc].ToString());
			}
			return item;
		}

		/// <summary>
		/// To convert a DataTable to DataList
		/// </summary>
		/// <param name="dt">DataTable</param>
		/// <returns>DataList</returns>
		public static DataList DataTableToDataList(DataTable dt)
		{
			// A null table gives null; a table with no rows gives a list parsed from
			// "<List></List>".
			if(dt==null)return null;

			StringBuilder stringBuilder=new StringBuilder();
			StringWriter stringWriter=new StringWriter(stringBuilder);
			XmlTextWriter xmlTextWriter=new XmlTextWriter(stringWriter);
			xmlTextWriter.Formatting=System.Xml.Formatting.Indented;

			//Fill the DataList
			foreach(DataRow dr in dt.Rows)
			{
				xmlTextWriter.WriteStartElement("Item");
				foreach(DataColumn dc in dt.Columns)
				{
					// The namespace is null, so each column name is written as a plain attribute
					// name.
					xmlTextWriter.WriteStartAttribute(dc.ColumnName,null);
					xmlTextWriter.WriteString(dr[dc].ToString());
					xmlTextWriter.WriteEndAttribute();
				}
				xmlTextWriter.WriteEndElement();
			}

			// Flush must come before reading the StringBuilder so buffered output is included.
			// Example: one row with Id 5 and Name A becomes <List><Item Id="5" Name="A" /></List>.
			xmlTextWriter.Flush();
			DataList dataList=new DataList("<List>"+stringBuilder.ToString()+"</List>");
			xmlTextWriter.Close();
			return dataList;
		}

		/// <summary>
		/// To convert a DataRow Array to DataList
		/// </summary>
		/// <param name="dt">DataTable</param>
		/// <returns>DataList</returns>
		public static DataList DataRowArrayToDataList(DataRow[] drArray)
		{
			if(drArray==null)return null;
			// An empty array gives a new empty DataList rather than null.
			if(drArray.Length==0)return new DataList();

			// Columns come from the first row's table, so every row in the array is read with that
			// table's columns.
			DataTable dt=drArray[0].Table;
			StringBuilder stringBuilder=new StringBuilder();
			StringWriter stringWriter=new StringWriter(stringBuilder);
			XmlTextWriter xmlTextWriter=new XmlTextWriter(stringWriter);
			xmlTextWriter.Formatting=System.Xml.Formatting.Indented;

			//Fill the DataList
			foreach(DataRow dr in drArray)
			{
				xmlTextWriter.WriteStartElement("Item");
				foreach(DataColumn dc in dt.Columns)
				{
					xmlTextWriter.WriteStartAttribute(dc.ColumnName,null);
					xmlTextWriter.WriteString(dr[dc].ToString());
					xmlTextWriter.WriteEndAttribute();
				}
				xmlTextWriter.WriteEndElement();
			}
			xmlTextWriter.Flush();
			DataList dataList=new DataList("<List>"+stringBuilder.ToString()+"</List>");
			xmlTextWriter.Close();
			return dataList;
		}

		public static DataEnum DataTableToDataEnum(DataTable dt,string textColumnName,string valueColumnName)
		{
			// Sub-enum and extra-value column names are passed as null and so fall back to
			// "SubEnum" and "ExtValue".
			return DataTableToDataEnum(dt,textColumnName,valueColumnName,null,null);
		}

		public static DataEnum DataTableToDataEnum(DataTable dt,string textColumnName,string valueColumnName,string subEnumColumnName,string extvalueColumnName)
		{		
			// Null column names fall back to defaults; the output attribute names are always
			// Value, Text, SubEnum and ExtValue whatever the source columns are called.
			if(valueColumnName==null)valueColumnName="Value";
			if(textColumnName==null)textColumnName="Text";
			if(subEnumColumnName==null)subEnumColumnName="SubEnum";
			if(extvalueColumnName==null)extvalueColumnName="ExtValue";

			StringBuilder stringBuilder=new StringBuilder();
			StringWriter stringWriter=new StringWriter(stringBuilder);
			XmlTextWriter xmlTextWriter=new XmlTextWriter(stringWriter);
			xmlTextWriter.Formatting=System.Xml.Formatting.Indented;

			//Fill the DataList
			foreach(DataRow dr in dt.Rows)
			{
				xmlTextWriter.WriteStartElement("Item");
				// Value and Text are read without a guard, so a missing value or text column makes
				// the DataRow indexer throw.
				xmlTextWriter.WriteStartAttribute("Value",null);
				xmlTextWriter.WriteString(dr[valueColumnName].ToString());
				xmlTextWriter.WriteEndAttribute();
				xmlTextWriter.WriteStartAttribute("Text",null);
				xmlTextWriter.WriteString(dr[textColumnName].ToString());
				xmlTextWriter.WriteEndAttribute();
				xmlTextWriter.WriteStartAttribute("SubEnum",null);
				// A missing SubEnum or ExtValue column is swallowed here, leaving that attribute
				// empty instead of failing the conversion.
				try
				{
					xmlTextWriter.WriteString(dr[subEnumColumnName].ToString());
				}
				catch
				{
					//do notting 
				}
				xmlTextWriter.WriteEndAttribute();
				xmlTextWriter.WriteStartAttribute("ExtValue",null);
				try
				{
					xmlTextWriter.WriteString(dr[extvalueColumnName].ToString());
				}
				catch
				{
					//do notting 
				}
				xmlTextWriter.WriteEndAttribute();
				xmlTextWriter.WriteEndElement();
			}


			xmlTextWriter.Flush();
			DataEnum dataEnum=new DataEnum("<Enum>"+stringBuilder.ToString()+"</Enum>");
			xmlTextWriter.Close();
			return dataEnum;
		}

		public static DataEnum DataTableToDataEnum(DataTable dt,string textColumnName)
		{
			// Passes null for the value column, which becomes "Value".
			return DataTableToDataEnum(dt,textColumnName,null);
		}

		public static DataEnum DataTableToDataEnum(DataTable dt)
		{
			// Both names are null, so the columns "Text" and "Value" are used.
			return DataTableToDataEnum(dt,null,null);
		}

		/// <summary>
		/// To convert a DataTable to DataForm
		/// </summary>
		/// <param name="dt">DataTable</param>
		/// <returns>DataForm</returns>
		public static DataForm DataTableToDataForm(DataTable dt)
		{			
			// Only the first row is converted; an empty table makes Rows[0] throw
			// IndexOutOfRangeException, so callers such as SelectForm check Rows.Count first.
			DataColumnCollection dcc=dt.Columns;

			DataForm df=new DataForm();//<--- Table
			
			DataRow dr=dt.Rows[0];//<--- Table.Row

			for(int i=0;i<dcc.Count;i++)
			{
				// Columns are read by index so item order follows the table's column order.
				df.AddItem(dcc[i].ColumnName,dr[i].ToString());				
			}
			return df;
		}

		/// <summary>
		/// To convert a DataList to DataEnum
		/// </summary>
		/// <param name="dl">DataList</param>
		/// <param name="textColumnName">Name of text column</param>
		/// <param name="valueColumnName">Name of value column</param>
		/// <returns>DataEnum</returns>
		public static DataEnum DataListToDataEnum(DataList dl,string textColumnName,string valueColumnName)
		{
			DataEnum de=new DataEnum();

			int itemCount=dl.GetItemCount();
			// An empty list returns an empty DataEnum.
			if(itemCount<=0)return de;

			for(int i=0;i<itemCount;i++)
			{
				// AddItem receives the text attribute first and the value attribute second.
				de.AddItem(dl.GetItem(i).GetAttr(textColumnName),dl.GetItem(i).GetAttr(valueColumnName));
			}
			return de;
		}

		/// <summary>
		/// A method to filter out some attributess struct a DataForm.
		/// </summary>
		/// <param name="df"></param>
		/// <param name="fields"></param>
		/// <returns></returns>
		public static DataForm FilterDataForm(DataForm df,string fields)
		{
			// With no field list the same instance is returned, not a copy.
			if(fields==""||fields==null)return df;
			
			// CloneNode(false) copies the root element and its attributes but no child nodes, so
			// the new form starts with no items.
			XmlNode cloneXmlNode=df.XmlEle.CloneNode(false);
			DataForm cloneDf=new DataForm(cloneXmlNode.OuterXml);
			string[] arrayFields=fields.Split(',');
			// Items are added in the order listed in fields; names are not trimmed, so "a, b"
			// looks up " b" with its space.
			for(int i=0;i<arrayFields.Length;i++)cloneDf.AddItem(arrayFields[i],df.GetValue(arrayFields[i]));
			return cloneDf;
		}

		/// <summary>
		/// Remove some attributs of DataItems in DataList.
		/// fields is the attributs to keep,split by ','.
		/// </summary>
		/// <param name="df"></param>
		/// <param name="fields"></param>
		/// <returns></returns>
		public static DataList FilterDataList(DataList dl,string fields)
		{		
			// No field list or no items returns the original list itself.
			if(fields==""||fields==null)return dl;

			if(dl.GetItemCount()==0)return dl;

			XmlNode cloneXmlNode=dl.XmlEle.CloneNode(false);
			DataList cloneDl=new DataList(cloneXmlNode.OuterXml);
			string[] arrayFields=fields.Split(',');
			for(int i=0,len=dl.GetItemCount();i<len;i++)
			{
				// A new item is created in the clone for every source item, holding only the
				// listed attributes.
				DataItem item=cloneDl.NewItem();
				for(int j=0;j<arrayFields.Length;j++)item.SetAttr(arrayFields[j],dl.GetItem(i).GetAttr(arrayFields[j]));
			}
			return cloneDl;
		}
		#endregion
		
		#region 静态工具函数（static method）

		/// <summary>
		/// Generator a like SQL string(Simple)
		/// </summary>
		/// <param name="fieldName">fieldName</param>
		/// <param name="pinyinIndex">pinyinIndex</param>
		/// <returns>SQL string(Simple)</returns>
		public static string GetPinyinWhereString(string fieldName,string pinyinIndex)
		{
			// GetHanziScope returns one [low, high] pair per character position; position i of the
			// field is tested against row i.
			string[,] scope=Tool.GetHanziScope(pinyinIndex);
			// Example with two rows: ((SUBSTRING(f, 1, 1) >= 'lo1' AND SUBSTRING(f, 1, 1) <=
			// 'hi1') AND (SUBSTRING(f, 2, 1) >= 'lo2' AND SUBSTRING(f, 2, 1) <= 'hi2')).
			string where="(";
			for(int i=0;i<scope.GetLength(0);i++)
			{
				where+="(SUBSTRING("+fieldName+", "+(i+1)+", 1) >= '"+scope[i,0]+"' AND SUBSTRING("+fieldName+", "+(i+1)+", 1) <= '"+scope[i,1]+"') AND ";
			}
			// The trailing "AND " is cut and the outer parenthesis closed.
			if(where.EndsWith("AND "))
				return where.Substring(0,where.Length-4)+")";
			// With no ranges the text never ends in AND, so the condition (1=1) matches every row.
			return "(1=1)";
		}

		/// <summary>
		/// Generator a select SQL string
		/// </summary>
		/// <param name="tableAndFields">tableAndFields</param>
		/// <param name="id">id</param>
		/// <returns>a select SQL string</returns>
		public static string GetSelectSql(string tableAndFields,string id)
		{
			// Builds the Id='...' condition with the id's single quotes doubled and no ORDER BY.
			return GetSelectSql(tableAndFields,"Id='"+EscapeValue(id)+"'",null);
		}

		/// <summary>
		/// Generator a select SQL string
		/// </summary>
		/// <param name="table">table</param>
		/// <param name="fields">fields</param>
		/// <param name="whereString">whereString</param>
		/// <param name="orderString">orderString</param>
		/// <returns></returns>
		public static string GetSelectSql(string tableAndFields,string whereString,string orderString)
		{
			string table;
			string fields;
			// Without a parenthesis the whole string is the table and all columns are selected.
			// Example: ("Department", "ParentId='1'", "Name") gives SELECT * FROM Department WHERE
			// ParentId='1' ORDER BY Name.
			int startPos=tableAndFields.IndexOf('(');
			if(startPos<0)
			{
				table=tableAndFields;
				fields="SELECT * FROM "+table;
			}
			else
			{
				table=tableAndFields.Substring(0,startPos);
				int endPos=tableAndFields.IndexOf(")");
				// Example: "Department(Id, Name, ParentId)" gives table Department and SELECT Id,
				// Name, ParentId FROM Department; an opening parenthesis with no closing one makes
				// endPos -1 and Substring throws.
				string curFields=tableAndFields.Substring(startPos+1,endPos-startPos-1);
				fields="SELECT "+curFields+" FROM "+table;
			}
			// Null and empty where or order strings are both skipped, so no empty WHERE or ORDER
			// BY is emitted.
			if(whereString!=null&&whereString!="")
			{
				fields=fields+" WHERE "+whereString;
			}
			if(orderString!=null&&orderString!="")
			{
				fields=fields+" ORDER BY "+orderString;
			}
			return fields;
		}

		
		/// <summary>
		/// Generator a SQL string for count
		/// </summary>
		/// <param name="sqlString">SqlString</param>
		/// <returns>A SQL string for count</returns>
		public static string GetCountSql(string sqlString)
		{
			string countSqlString=null;
			// Both searches run on an upper-cased copy so lowercase keywords match; the first FROM
			// and the last ORDER BY are used.
			int fromPos=sqlString.ToUpper().IndexOf(" FROM ");
			int orderPos=sqlString.ToUpper().LastIndexOf(" ORDER BY ");
			if(orderPos<0)
			{
				// Example: SELECT Id FROM T WHERE x=1 gives SELECT COUNT(*) AS Count FROM T WHERE
				// x=1.
				countSqlString="SELECT COUNT(*) AS Count "+sqlString.Substring(fromPos);
			}
			else
			{
				// The ORDER BY part is cut off: SELECT Id FROM T ORDER BY Id gives SELECT COUNT(*)
				// AS Count FROM T.
				countSqlString="SELECT COUNT(*) AS Count "+sqlString.Substring(fromPos,orderPos-fromPos);
			}
			return countSqlString;
		}

		/// <summary>
		/// Generator a SQL string for select count(*)
		/// </summary>
		/// <param name="sqlString">SqlString</param>
		/// <returns>A SQL string for select count(*)</returns>
		public static string GetCountSql(string tableAndFields,params string[] nameAndValues)
		{			
			// The where text is a single string, so this resolves to the (string, string) overload
			// below rather than back to this params overload.
			return GetCountSql(tableAndFields, GetWhereString( nameAndValues));
		}

		/// <summary>
		/// Generator a SQL string for select count(*).
		/// </summary>
		/// <param name="table">table</param>
		/// <param name="whereString">whereString</param>
		/// <returns>A SQL string for select count(*)</returns>
		public static string GetCountSql(string tableAndFields,string whereString)
		{
			// Any field list in parentheses is dropped; only the table name is used. Unlike the
			// single-argument GetCountSql, the count has no alias.
			string table;
			int startPos=tableAndFields.IndexOf('(');
			if(startPos<0)
			{
				table=tableAndFields;
			}
			else
			{
				table=tableAndFields.Substring(0,startPos);
			}			
			string curFields="SELECT Count(*) FROM "+table;
			if(whereString!=null && whereString!="")
			{
				curFields=curFields+" WHERE "+whereString;
			}
			return curFields;
		}

		/// <summary>
		/// Generator a where string.
		/// </summary>
		/// <param name="nameAndValues"></param>
		/// <returns></returns>
		public static string GetWhereString(string[] nameAndValues)
		{
			// Delegates without the WHERE prefix.
			return GetWhereString(false,nameAndValues);
		}

		/// <summary>
		/// Generator a where string.
		/// </summary>
		/// <param name="hasPrefix">Prefix code string(WHERE).True to add it,false remove.</param>
		/// <param name="nameAndValues">Name and values arrary</param>
		/// <returns></returns>
		public static string GetWhereString(bool hasPrefix,string[] nameAndValues)
		{			
			// A null array yields an empty string; an empty non-null array makes the trim below
			// call Substring with a negative length and throw.
			if(nameAndValues==null)return "";

			string tmp="";
			if(hasPrefix)tmp="WHERE ";

			string whereString="";
			// Values have single quotes doubled; names are used as given. Example:
			// {"Name","A","Age","3"} gives Name='A' AND Age='3' with one trailing space.
			for(int i=0;i<nameAndValues.Length;i+=2)
			{
				whereString+=nameAndValues[i]+"='"+nameAndValues[i+1].Replace("'","''")+"' AND ";
			}
			whereString=whereString.Substring(0,whereString.Length-4);
			return tmp+whereString;
		}

		/// <summary>
		/// Generator a where string.
		/// </summary>
		/// <param name="hasPrefix">Prefix code string(ORDER BY).True to add it,false remove.</param>
		/// <param name="pks">StringParm static keys and values</param>
		/// <returns></returns>
		public static string GetOrderByString(StringParam pks)
		{
			// Delegates without the ORDER BY prefix.
			return GetOrderByString(pks,false);
		}

		/// <summary>
		/// Generator a where string.
		/// </summary>
		/// <param name="hasPrefix">Prefix code string(ORDER BY).True to add it,false remove.</param>
		/// <param name="pks">StringParm static keys and values</param>
		/// <returns></returns>
		public static string GetOrderByString(StringParam pks,bool hasPrefix)
		{			
			string tmp="";
			if(hasPrefix)tmp="ORDER BY ";

			string orderString="";
			for(int i=0;i<pks.Count;i++)
			{
				// Each key is followed by its value, e.g. key Name with value DESC gives Name
				// DESC, and entries are comma separated.
				orderString+=pks.Keys[i]+" "+pks[i]+",";
			}
			// An empty StringParam returns an empty string even when a prefix was requested.
			if(orderString=="")return "";
			return tmp+orderString.TrimEnd(',');
		}

		/// <summary>
		/// Create a result DataParam Element.When a method executed,we should response a result about the execute.
		/// Name="ExecResult",Attr:result="result",ErrorMsg=""
		/// </summary>
		/// <param name="result">Execute result.The Value is integer type.</param>
		/// <param name="errorMsg">Error Message</param>
		/// <returns></returns>
		public static DataParam GetResultParam(int result,string errorMsg,StringParam errorParam)
		{
			DataParam dp=new DataParam();
			// The node is always named ExecReturn; Result always holds the integer code.
			dp.SetName("ExecReturn");			
			dp.SetAttr("Result",result.ToString());
			// ErrorMsg and ErrorParam are added only when supplied, so readers must allow them to
			// be absent.
			if(errorMsg!=null)dp.SetAttr("ErrorMsg",errorMsg);
			if(errorParam!=null)dp.SetAttr("ErrorParam",errorParam.ToString());

			return dp;
		}

		/// <summary>
		/// Create a result DataParam Element.When a method executed,we should response a result about the execute.
		/// Name="ExecResult",Attr:result="result",ErrorMsg=""
		/// </summary>
		/// <param name="result">Execute result.</param>
		/// <param name="errorMsg">Error Message</param>
		/// <returns></returns>
		public static DataParam GetResultParam(DbResult result,string errorMsg)
		{
			// The DbResult value is stored as its integer code.
			return GetResultParam((int)result,errorMsg,null);
		}

		/// <summary>
		/// Create a result DataParam Element.When a method executed,we should response a result about the execute.
		/// Name="ExecResult",Attr:result="result",ErrorMsg=""
		/// </summary>
		/// <param name="result">Execute result.</param>
		/// <returns></returns>
		public static DataParam GetResultParam(DbResult result)
		{
			return GetResultParam((int)result,null,null);
		}

		/// <summary>
		/// Create a result DataParam Element
		/// Name="ExecResult",Attr:result="result",ErrorMsg=""
		/// </summary>
		/// <param name="result"></param>
		/// <param name="errorMsg"></param>
		/// <param name="userInfo"></param>
		/// <returns></returns>
		public static DataStore GetResultDs(int result,string errorMsg,string userInfo,StringParam errorParam)
		{
			// The DataStore holds exactly one DataParam, the result built by GetResultParam.
			DataStore ds=new DataStore();
			DataParam dpResult=GetResultParam(result,errorMsg,errorParam);
			// UserInfo is added only when non-null.
			if(userInfo!=null)dpResult.SetAttr("UserInfo",userInfo);
			ds.Add(dpResult);
			return ds;
		}

		/// <summary>
		/// Create a result DataParam Element
		/// Name="ExecResult",Attr:result="result",ErrorMsg=""
		/// </summary>
		/// <param name="result"></param>
		/// <param name="errorMsg"></param>
		/// <returns></returns>
		public static DataStore GetResultDs(DbResult result,string errorMsg,string userInfo)
		{
			return GetResultDs((int)result,errorMsg,userInfo,null);
		}

		/// <summary>
		/// Create a result DataParam Element
		/// Name="ExecResult",Attr:result="result",ErrorMsg=""
		/// </summary>
		/// <param name="result"></param>
		/// <param name="errorMsg"></param>
		/// <returns></returns>
		public static DataStore GetResultDs(DbResult result,string errorMsg)
		{
			return GetResultDs((int)result,errorMsg,null,null);
		}


		/// <summary>
		/// Create a result DataParam Element
		/// Name="ExecResult",Attr:result="result",ErrorMsg=""
		/// </summary>
		/// <param name="result"></param>
		/// <param name="errorMsg"></param>
		/// <returns></returns>
		public static DataStore GetResultDs(int result,string errorMsg)
		{
			return GetResultDs(result,errorMsg,null,null);
		}

		/// <summary>
		/// Create a result DataParam Element
		/// Name="ExecResult",Attr:result="result",ErrorMsg=""
		/// </summary>
		/// <param name="result"></param>
		/// <param name="errorMsg"></param>
		/// <returns></returns>
		public static DataStore GetResultDs(DbResult result)
		{
			return GetResultDs((int)result,null,null,null);
		}

		/// <summary>
		/// Create a result DataParam Element
		/// Name="ExecResult",Attr:result="result",ErrorMsg=""
		/// </summary>
		/// <param name="result"></param>
		/// <param name="errorMsg"></param>
		/// <returns></returns>
		public static DataStore GetResultDs(DbException dbe)
		{
			string userInfo="";
			// UserInfo defaults to an empty string, so this path always writes a UserInfo
			// attribute, empty when the exception carries none.
			if(dbe.UserInfo!=null){userInfo=dbe.UserInfo.ToString();}
			return GetResultDs((int)dbe.Result,dbe.ErrorMsg,userInfo,dbe.Params);
		}

		/// <summary>
		/// Create a result DataParam Element
		/// Name="ExecResult",Attr:result="result",ErrorMsg=""
		/// </summary>
		/// <param name="result"></param>
		/// <param name="errorMsg"></param>
		/// <returns></returns>
		public static DataStore GetResultDs(Exception e)
		{
			// Any other exception is reported with the fixed code 1 and only its message.
			return GetResultDs(1,e.Message,null,null);
		}

		/// <summary>
		/// Generator a DataList's Id values arrary
		/// </summary>
		/// <param name="list"></param>
		/// <returns></returns>
		public static string[] GetDataListIds(DataList list)
		{
			// With a single string this resolves to the (DataList, string) overload, not the
			// params one.
			return GetDataListIds(list,"Id");
		}

		/// <summary>
		/// Generator a DataList's Id values arrary
		/// </summary>
		/// <param name="list"></param>
		/// <returns></returns>
		public static string[] GetDataListIds(DataList list,string columnName)
		{			
			// The values are joined with dots and split again, so a value containing dots becomes
			// several entries. Example: "1" and "2.3" give {"1","2","3"}; an empty list gives one
			// empty string, not an empty array.
			string[] ids=new string[list.GetItemCount()];
			for(int i=0;i<list.GetItemCount();i++)
			{
				ids[i]=list.GetItem(i).GetAttr(columnName);
			}
			//获取以点号隔开的字符串
			string j=string.Join(".",ids);
			//按点号分割这个字符串，获取数组
			string[] ids2=j.Split('.');
			return ids2;
		}

		/// <summary>
		/// Generator a DataList's Id values arrary
		/// </summary>
		/// <param name="list"></param>
		/// <returns></returns>
		public static string[] GetDataListIds(DataList list,params string[] nameAndValues)
		{
			List<string> ids=new List<string>();
			for(int i=0;i<list.GetItemCount();i++)
			{
				bool match=true;
				for(int j=0;j<nameAndValues.Length;j+=2)
				{
					// Attributes are compared as strings with !=, so matching is exact and
					// case-sensitive; with no pairs every item matches.
					if(list.GetItem(i).GetAttr(nameAndValues[j])!=nameAndValues[j+1]) match=false;
				}
				// The Id attribute of each matching item is returned, whatever columns were
				// compared.
				if(match) ids.Add(list.GetItem(i).GetAttr("Id"));
			}
			return ids.ToArray();
		}

		/// <summary>
		/// Add Column to a DataList
		/// </summary>
		/// <param name="list"></param>
		/// <param name="columnName"></param>
		/// <param name="columnValue"></param>
		/// <returns></returns>
		public static DataList DataListAddColumn(DataList list,string columnName,object columnValue)
		{
			int len=list.GetItemCount();
			for(int i=0;i<len;i++)
			{
				DataItem item=list.GetItem(i);
				// Items are changed in place and the same list is returned; every item gets the
				// same value.
				item.SetAttr(columnName,columnValue.ToString());
			}
			return list;
		}

		/// <summary>
		/// 把两个DATALIST合并
		/// </summary>
		/// <param name="listA"></param>
		/// <param name="listB"></param>
		/// <returns></returns>
		public static DataList UnionDataList(DataList listA,DataList listB)
		{
			DataList newList = new DataList();
			// Only the items of both lists are copied, A's first; the root attributes of listA and
			// listB are not carried over.
			newList.XmlEle.InnerXml = listA.XmlEle.InnerXml + listB.XmlEle.InnerXml;
			return newList;
		}

		/// <summary>
		/// 将ListB ADD TO ListA的后面 ADD LIST ROW。
		/// 注意LIST A 和 LIST B的ITEM行数应该相等，而LIST A 和 LIST B的属性可以不同，一个ROW各属性最终都合并到一起
		/// </summary>
		/// <param name="listA"></param>
		/// <param name="listB"></param>
		/// <returns></returns>
		public static DataList CombineDataList(DataList listA,DataList listB)
		{			

			//Clone listA
			DataList newList=new DataList();
			// Setting InnerXml copies A's items into a new list, so listA itself is not modified.
			newList.XmlEle.InnerXml=listA.XmlEle.InnerXml;
			
			//Combine
			int itemCountA=listA.GetItemCount();
			int itemCountB=listB.GetItemCount();
			// The attribute names copied are the ones listB reports, read by index j.
			int attrCountB=listB.GetAttrCount();
			for(int i=0;i<itemCountA;i++)
			{
				for(int j=0;j<attrCountB;j++)
				{
					// Rows are paired by position. Example: A has 3 rows and B has 2, so row 2
					// gets every one of B's attributes as an empty string.
					newList.GetItem(i).SetAttr(listB.GetAttrName(j),i>=itemCountB?"":listB.GetItem(i).GetAttr(j));
				}
			}	

			return newList;
		}

		/// <summary>
		/// 更好的合并算法，按照按listA的itemCount遍历，并以KEYCOLUMN字段的值为比较条件从LISTB中取值
		/// </summary>
		/// <param name="listA"></param>
		/// <param name="listB"></param>
		/// <returns></returns>
		public static DataList CombineDataList(DataList listA,DataList listB,string keyColumn)
		{			

			//Clone listA
			DataList newList=new DataList();
			newList.XmlEle.InnerXml=listA.XmlEle.InnerXml;
			
			//Combine
			int itemCountA=listA.GetItemCount();
			int itemCountB=listB.GetItemCount();
			int attrCountB=listB.GetAttrCount();
			for(int i=0;i<itemCountA;i++)
			{
				// Finds the first child of B whose keyColumn attribute equals row i's value in A,
				// using an XPath of the form *[@key='value'].
				DataItem itemB=listB.GetItem("*[@"+keyColumn+"='"+listA.GetItem(i).GetAttr(keyColumn)+"']");
				if(itemB!=null)
				{
					for(int j=0;j<itemB.GetAttrCount();j++)
					{
						// Every attribute of the matched B item is copied, the key column
						// included, overwriting same-named attributes from A.
						newList.GetItem(i).SetAttr(itemB.GetAttrName(j),itemB.GetAttr(j));
					}
				}
				else
				{
					for(int j=0;j<attrCountB;j++)
					{
						// With no match, each attribute name B reports is still added, as an empty
						// string, so all rows end up with the same attribute names.
						newList.GetItem(i).SetAttr(listB.GetAttrName(j),"");
					}
				}

			}	

			return newList;
		}


		public static DataList CombineDataList(DataList listA,string columnNamesA,DataList listB,string columnNamesB)
		{
			//去除要去除的属性
			DataList newList=SubDataList(listA,columnNamesA);
			int itemCountA=listA.GetItemCount();
			int itemCountB=listB.GetItemCount();
			int attrCountB=listB.GetAttrCount();

			string[] columnsNamesArrayB=columnNamesB.Split(',');			
			for(int i=0;i<itemCountA;i++)
			{
				//增加要增加的属性
				for(int j=0;j<columnsNamesArrayB.Length;j++)
				{
					// Rows are paired by position; rows of A beyond B's row count get empty
					// strings for the listed B columns.
					newList.GetItem(i).SetAttr(columnsNamesArrayB[j],i>=itemCountB?"":listB.GetItem(i).GetAttr(columnsNamesArrayB[j]));
				}
			}

			return newList;
		}
		
		/// <summary>
		/// 把一个枚举类型转换成一个DATAENUM
		/// eg:EnumToDataEnum(typeof(StatusEnum))
		/// </summary>
		/// <param name="enumType"></param>
		/// <returns></returns>
		public static DataEnum EnumToDataEnum(Type enumType)
		{
			string[] enumStrings=Enum.GetNames(enumType);

			StringBuilder stringBuilder=new StringBuilder();
			StringWriter stringWriter=new StringWriter(stringBuilder);
			XmlTextWriter xmlTextWriter=new XmlTextWriter(stringWriter);
			xmlTextWriter.Formatting=System.Xml.Formatting.Indented;

			int i;

			//Fill the DataList
			for(i=0;i<enumStrings.Length;i++)
			{
				xmlTextWriter.WriteStartElement("Item");
				xmlTextWriter.WriteStartAttribute("Value",null);
					// Value is the enum member's numeric value and Text its name. Example: Open =
					// 1 becomes <Item Value="1" Text="Open" />. The (int) cast fails for enums
					// whose underlying type is not int.
					xmlTextWriter.WriteString(((int)Enum.Parse(enumType, enumStrings[i], true)).ToString());
					xmlTextWriter.WriteEndAttribute();
				xmlTextWriter.WriteStartAttribute("Text",null);
				xmlTextWriter.WriteString(enumStrings[i]);
				xmlTextWriter.WriteEndAttribute();
				xmlTextWriter.WriteEndElement();
			}
			xmlTextWriter.Flush();
			// Flushed before the text is read and wrapped in an Enum root element.
			DataEnum dataEnum=new DataEnum("<Enum>"+stringBuilder.ToString()+"</Enum>");
			xmlTextWriter.Close();
			return dataEnum;
		}
		/// <summary>
		/// 从DataList中截取部分字段组成新的数据列表
		/// </summary>
		/// <param name="list"></param>
		/// <param name="columnNames"></param>
		/// <returns></returns>
		public static DataList SubDataList(DataList list, string columnNames)
		{
			DataList newList=new DataList();
			// The items are copied so the source list is left unchanged.
			newList.XmlEle.InnerXml=list.XmlEle.InnerXml;


			string[] keepNames=columnNames.Split(',');
			List<int> removeAttrIndexes=new List<int>();
			// Indexes to remove are worked out once from the names the list reports, so every item
			// must hold its attributes at those same indexes.
			for(int i=0;i<newList.GetAttrCount();i++)
			{
				if(Array.IndexOf(keepNames,newList.GetAttrName(i))==-1)
				{
					removeAttrIndexes.Add(i);
				}
			}


			int itemCountA=list.GetItemCount();
			for(int i=0;i<itemCountA;i++)
			{
				//去除要去除的属性
				for(int j=removeAttrIndexes.Count-1;j>=0;j--)
				{
					newList.GetItem(i).RemoveAttr(removeAttrIndexes[j]);
				}				
			}

			return newList;
		}

		/// <summary>
		/// 从一个DataList中按要求抽取相应列放到另一个新的DataList中
		/// EXAMPLE:增加DataList的属性fkTitle fkLevel,分别复制到fkColumn fkLevelColumn中
		/// DbTool.SubDataList(list,"sTitle,iAge,Id","fkTitle,fkLevel,fkColumn")
		///		1，两个字段时，不需要逗号分隔
		/// </summary>
		/// <param name="list"></param>
		/// <param name="fromColumnNames"></param>
		/// <param name="toColumnNames"></param>
		/// <returns></returns>
		public static DataList SubDataList(DataList list, string fromColumnNames, string toColumnNames)
		{
			DataList newList=new DataList();

			DataItem newItem;
			string[] arrayFromColumn=fromColumnNames.Split(',');
			// From and to names are paired by position; a to-list shorter than the from-list
			// raises IndexOutOfRangeException.
			string[] arrayToColumn=toColumnNames.Split(',');
			for(int i=0;i<list.GetItemCount();i++)
			{
				newItem = newList.NewItem();
				for(int j=0;j<arrayFromColumn.Length;j++)
				{
					// Example: from "sTitle,iAge,Id" to "fkTitle,fkLevel,fkColumn" copies sTitle
					// into fkTitle, iAge into fkLevel and Id into fkColumn; the new items hold
					// only these names.
					newItem.SetAttr(arrayToColumn[j],list.GetItem(i).GetAttr(arrayFromColumn[j]));
				}
			}
			
			return newList;
		}

		/// <summary>
		/// 传一个OBJECT,返回一个字符串
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static String ParseString(Object obj)
		{
			// null and DBNull both become an empty string; other values are converted and trimmed
			// of surrounding whitespace.
			if(obj == null || Convert.IsDBNull(obj))
				return "";
			else
				return obj.ToString().Trim();
		}

		/// <summary>
		/// 传一个OBJECT，返回一个DOUBLE
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static double ParseDouble(Object obj)
		{
			string str = ParseString(obj);
			if(str == "")
				return 0;
			else
				return Convert.ToDouble(str);
		}

		/// <summary>
		/// Double the single quotes of a value put into a SQL string literal.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private static string EscapeValue(string value)
		{
			if(value==null)return value;
			// Null passes through unchanged. Example: O'Hara becomes O''Hara.
			return value.Replace("'","''");
		}

		/// <summary>
		/// Double the single quotes of each value put into a SQL string literal.
		/// </summary>
		/// <param name="values"></param>
		/// <returns></returns>
		private static string[] EscapeValues(string[] values)
		{
			if(values==null)return null;
			string[] escaped=new string[values.Length];
			// Each element is escaped into a new array, so the caller's array is left unchanged; a
			// null array gives null.
			for(int i=0;i<values.Length;i++)escaped[i]=EscapeValue(values[i]);
			return escaped;
		}

		#endregion
	}
}
