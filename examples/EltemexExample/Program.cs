/*
 * Prints each step's result to the console from an in-memory three-row table, so nothing here
 * needs a database connection or changes data.
 */
using System;
using System.Data;
using Eltemex.Data;
using Eltemex.Public;

namespace EltemexExample
{
	/// <summary>
	/// Eltemex without a database: a DataTable to DataList and DataForm and back to SQL text,
	/// a WHERE and ORDER BY from Expression, and paging with PageIndex.
	/// </summary>
	class Program
	{
		static void Main()
		{
			DataTable table = new DataTable("Department");
			table.Columns.Add("Id");
			table.Columns.Add("Name");
			table.Columns.Add("ParentId");
			table.Rows.Add("1", "Head office", "");
			// The name holds single quotes, so the SQL printed below shows how GetWhereString
			// writes a quote inside a value.
			table.Rows.Add("2", "O'Brien's team", "1");
			table.Rows.Add("3", "Sales", "1");

			DataList list = DbTool.DataTableToDataList(table);
			Console.WriteLine("DataList: " + list);
			DataForm form = DbTool.DataTableToDataForm(table);
			Console.WriteLine("DataForm: " + form);

			DataItem second = list.GetItemById("2");
			// The array alternates column and value: Name with row 2's name, then ParentId with
			// "1", read back through the DataItem.
			string where = DbTool.GetWhereString(new string[] { "Name", second.GetAttr("Name"), "ParentId", second.GetAttr("ParentId") });
			Console.WriteLine("SQL: " + DbTool.GetSelectSql("Department(Id,Name)", where, "Name"));
			Console.WriteLine("Count SQL: " + DbTool.GetCountSql("Department", "Id", form.GetValue("Id")));

			Expression exp = new Expression();
			exp.AddLogic("ParentId={S}", "1");
			exp.AddLogic("Name LIKE {S}", "S%");
			exp.AddSortLogic("Name", "DESC");
			Console.WriteLine("Expression: " + DbTool.GetSelectSql("Department", exp.WhereString, exp.OrderByString));

			PageIndex pages = new PageIndex();
			pages.RecordCountPerPage = 2;
			pages.TotalRecordCount = list.GetItemCount();
			// Page size and record count are set before SetAction and ExecAction move the page;
			// the printed line shows the page reached, the page count and the first record index.
			pages.SetAction(PageAction.PageNext, 0);
			pages.ExecAction();
			Console.WriteLine("Page " + pages.CurPageNo + " of " + pages.TotalPageCount + ", from record " + pages.GetRecordStart() + ": " + pages);
		}
	}
}
