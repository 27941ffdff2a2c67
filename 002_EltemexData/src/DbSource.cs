/*
 * Loads a stored query by id from the AfDataSource table on the system database and runs it
 * against the database that the record names. The SQL text marks parameters as {name}: the
 * constructor extracts these names in order, creates one empty value slot per name, and reads the
 * result's column names. Callers fill the values through the int or string indexers, then GetData
 * replaces each {name} with its quoted value, runs the query and returns one field of the first
 * row.
 */
using System;
using System.Collections ;
using System.Data;

namespace Eltemex.Data
{
	/// <summary>
	/// 数据源
	/// </summary>
	public class DbSource
	{
		/// <summary>
		/// 数据源名称
		/// </summary>
		private string name ;
		/// <summary>
		/// 参数名
		/// </summary>
		private System.Collections.ArrayList paramNameList ;
		/// <summary>
		/// 参数值
		/// </summary>
		private System.Collections.ArrayList paramValueList ;
		/// <summary>
		/// SQL语句描述
		/// </summary>
		private string sqlText ;

		/// <summary>
		/// 目标源标识
		/// </summary>
		private string identifier ;
		/// <summary>
		/// 目标数据库访问对象
		/// </summary>
		private DbAccess targetdbAccess ;
		/// <summary>
		/// 数据表字段列
		/// </summary>
		private string[] columns ;
		/// <summary>
		/// 数据库访问（从系统库中获取数据源信息）
		/// </summary>
		private DbAccess dbAccess = new DbAccess(Eltemex.Public.Config.Get("System","AdminCntString"));

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="Id">数据源标识（AfDataSource表中标识）</param>
		public DbSource(string Id)
		{  
			//参数列表
			paramNameList = new System.Collections.ArrayList();
			//获取数据源SqlText
			DbRecord dbRecord = new DbRecord(dbAccess,"AfDataSource(DataSourceName,DataBaseName,Identifier,SqlText)",Id);
			this.sqlText = dbRecord["SqlText"] ;
			this.identifier = dbRecord["Identifier"];
			this.name = dbRecord["DataSourceName"] ;
			//创建目标数据库访问对象
			this.targetdbAccess = new DbAccess(Eltemex.Public.Config.Get("System",dbRecord["DataBaseName"]));
			//解析Sqltext
			ParseSqlText();
			//获取字段列
			ParseColumns();
		}
        #region ///////////解析SqlText得到参数列表///////////////
        /// <summary>
		/// 解析SQL语句,得到参数列表
		/// </summary>
		private void ParseSqlText()
		{
			// Scans left to right: the first '{' after the previous '}' opens a name and the next
			// '}' closes it, and any extra '{' before the close becomes part of the name. For
			// example "A={a} AND B={b}" gives a, b, and "{x{y}" gives "x{y".
			int pos = 0;//移动位置
			int start = -1;//开括号位置
			int end = -1;//闭括号位置

			while(true)
			{
				bool seekingOpen = true;
				//依次取{}之间的参数标识名放入到参数列表中
				for(pos = end+1 ;pos < sqlText.Length;pos++)
				{
					if(sqlText[pos] == '{')
					{
						if(seekingOpen)
						{
							start = pos;
							seekingOpen = false;
						}
					}

					if(sqlText[pos] == '}' && !seekingOpen)
					{
						end = pos ;
						seekingOpen = true;
						break;
					}
				}
				//找到最后也没有找起始"{"位置,则解析完毕
				if(pos == sqlText.Length)
				{
					break;
				}

				// Adjacent braces "{}" would give an empty name and are rejected.
				if(( end - start )== 1)
				{
					throw new Exception("解析时出现空({})参数");
				}

				//取{}中的参数名
				string paramName = sqlText.Substring(start+1,end-start-1);
				// Names keep their order of appearance, and a repeated name is added again.
				paramNameList.Add(paramName);
			}

			if(paramNameList.Count == 0)
			{
				throw new Exception("解析时没有发现参数");
			}

			//参数值
			paramValueList = new System.Collections.ArrayList(paramNameList.Count);
			// One empty-string slot per name, index-aligned with paramNameList.
			for(int i = 0 ;i < paramNameList.Count;i++)
			{
				paramValueList.Add("");
			}
		}
		#endregion

        #region ///////////解析字段列///////////////
		/// <summary>
		/// 解析列
		/// </summary>
		private void ParseColumns()
		{
			// Column names are taken from the returned table's schema before any parameter value
			// has been set.
			string tempSqlText = sqlText + " OR 1=1";
			DataTable dataTable = targetdbAccess.QueryDataTable(tempSqlText,0,1);
			columns = new string[dataTable.Columns.Count];
			for(int i = 0; i < columns.Length ;i ++)
			{
				columns[i] = dataTable.Columns[i].ColumnName;
			}
		}
		#endregion

		#region ///////////////////访问器//////////////////////

		/// <summary>
		/// 获取参数列表
		/// </summary>
		public ArrayList ParamNameList
		{
			get
			{
				return paramNameList;
			}
		}
		/// <summary>
		/// 数据源名称
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
		}
		/// <summary>
		/// 设置参数
		/// </summary>
		public string this[int index]
		{
			get
			{
				//在paramValueList容器索引范围内
				if(index >= 0 && index < paramValueList.Count)
				{
					return paramValueList[index].ToString();
				}
				throw new Exception("索引超出范围");
			}
			set
			{
				//在paramValueList容器索引范围内
				if(index >= 0 && index < paramValueList.Count)
				{
					paramValueList[index] = value;
				}
				else
				{
					throw new Exception("索引超出范围");
				}
			}
		}
		/// <summary>
		/// 参数个数
		/// </summary>
		public int ParamCount
		{
			get
			{
				return paramNameList.Count;
			}
		}
		/// <summary>
		/// 目标源标识
		/// </summary>
		public string Identifier
		{
			get
			{
				return identifier;
			}
		}
		/// <summary>
		/// 设置参数
		/// </summary>
		public string this[string paramName]
		{
			get
			{
				// IndexOf finds the first slot with this name, so a repeated name reads or sets
				// only its first slot.
				int index = paramNameList.IndexOf(paramName);
				if(index == -1)
				{
					throw new Exception("没有该名称的参数");
				}

				return this.paramValueList[index].ToString();
			}
			set
			{
				int index = paramNameList.IndexOf(paramName);
				if(index == -1)
				{
					throw new Exception("没有该名称的参数");
				}

				this.paramValueList[index] = value;
			}
		}
		/// <summary>
		/// 获取字段列
		/// </summary>
		public string[] Columns
		{
			get
			{
				return columns;
			}
		}

		#endregion

		//转义单引号
		private static string Quote(string value)
		{
			if (value==null) return null;
			return value.Replace("'","''");
		}

		#region ///////////////////取得字段值/////////////////////
		/// <summary>
		/// 依据字段名取出记录
		/// </summary>
		/// <param name="fieldName"></param>
		/// <returns></returns>
		public string GetData(string fieldName)
		{
			string sqlText = this.sqlText;
			string paramName;
			string paramValue;
		
			//根据参数变量名和参数值替换SqlText中的参数
			for(int i=0;i<ParamCount;i ++)
			{
				// Every slot must be non-empty: the first empty or null one returns "" before any
				// query. Each {name} is replaced wherever it occurs with the quoted value.
				paramName = "{"+paramNameList[i].ToString()+"}";
				if(paramValueList[i]==null||paramValueList[i].ToString()=="")
					return "" ;
				paramValue = Quote(paramValueList[i].ToString());
				sqlText = sqlText.Replace(paramName,paramValue);
			}
			//根据字段名取出数据
			DataRow dataRow = targetdbAccess.QueryDataRow(sqlText);
            // Only the first row is used; when there is no row, or the field holds DBNull, the
            // result is "".
            if (dataRow == null) return "";
			if(dataRow[fieldName] is System.DBNull)
				return "";
			else
				return dataRow[fieldName].ToString() ;
		}

		#endregion

	}
}
