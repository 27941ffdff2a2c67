/*
 * Turns a query template and a query data form into a where clause, an order-by clause and a page
 * position for a list query. The template decides which fields are filtered, and the data form
 * supplies their values and the paging attributes. Expression and PageIndex do the formatting.
 */
using Eltemex.Public;

namespace Eltemex.Data
{
	/// <summary>
	/// 由查询模板和查询数据生成查询条件：模板的每个字段与数据中同名字段的值相等（值为空的字段不参加），
	/// 排序取自数据的OrderBy属性（如"Name:ASC;Age:DESC"），分页取自数据的PageIndex属性，
	/// 翻页动作取自PageAction与JumpNo属性。
	/// </summary>
	public class QueryBuilder
	{
		private DataForm qryTmpl;
		private DataForm qryData;

		public QueryBuilder(DataForm qryTmpl, DataForm qryData)
		{
			this.qryTmpl = qryTmpl;
			this.qryData = qryData;
		}

		public string GetSimpleWhereString()
		{
			Expression exp = new Expression();
			for (int i = 0; i < qryTmpl.GetItemCount(); i++)
			{
				string name = qryTmpl.GetItem(i).GetName();
				// A missing value becomes "", so AddLogic gets a string for every template field,
				// keyed by the template item's element name.
				exp.AddLogic(name + "={S}", qryData.GetValue(name) ?? "");
			}
			return exp.WhereString;
		}

		public string GetOrderByString()
		{
			string orderBy = qryData.GetAttr("OrderBy");
			if (orderBy == null || orderBy == "")
				return "";
			Expression exp = new Expression();
			// The whole OrderBy string is passed as-is, and splitting it into fields and
			// directions is left to AddSortLogic.
			exp.AddSortLogic(orderBy);
			return exp.OrderByString;
		}

		/// <summary>
		/// 数据没有PageIndex属性时为null
		/// </summary>
		public PageIndex GetPageIndex()
		{
			string index = qryData.GetAttr("PageIndex");
			if (index == null)
				return null;
			PageIndex pi = new PageIndex(index);
			string action = qryData.GetAttr("PageAction");
			if (action != null)
				pi.SetAction(action, System.Convert.ToInt32(qryData.GetAttr("JumpNo") ?? "0"));
			return pi;
		}
	}
}
