/*
 * Exercises the Eltemex data helpers. DbTool turns a DataTable into lists, forms and enums and
 * builds SQL text. QueryBuilder turns a template form and a data form into WHERE, ORDER BY and
 * paging. DataForm, DataList and DataStore are used as in-memory containers. Most checks share the
 * two-row table from Departments and compare exact XML or SQL strings, so any change in attribute
 * order, quoting or spacing fails here.
 */
using System.Data;
using Eltemex.Data;
using Eltemex.Public;
using Xunit;

namespace Backend.Tests
{
    public class EltemexDataTests
    {
        /// <summary>
        /// Every column is untyped text, and the first row's Sub is empty; the enum and
        /// GetDataListIds checks below depend on that.
        /// </summary>
        static DataTable Departments()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Id");
            table.Columns.Add("Name");
            table.Columns.Add("Sub");
            table.Rows.Add("1", "Head", "");
            table.Rows.Add("2", "Sales", "Region");
            return table;
        }

        [Fact]
        public void DbToolConvertsTablesListsFormsAndEnums()
        {
            DataTable table = Departments();
            DataList list = DbTool.DataTableToDataList(table);
            Assert.Equal("<List><Item Id=\"1\" Name=\"Head\" Sub=\"\" /><Item Id=\"2\" Name=\"Sales\" Sub=\"Region\" /></List>", list.ToString());
            Assert.Equal(3, list.GetAttrCount());

            // Only the first row becomes the form, so Name reads Head and index 0 reads the Id
            // column.
            DataForm form = DbTool.DataTableToDataForm(table);
            Assert.Equal("Head", form.GetValue("Name"));
            Assert.Equal("1", form.GetValue(0));

            // Name supplies Text, Id supplies Value and Sub supplies SubEnum. The null extra
            // column still yields an empty ExtValue, and an empty Sub comes back from GetSubEnum
            // as null rather than as an empty string.
            DataEnum de = DbTool.DataTableToDataEnum(table, "Name", "Id", "Sub", null);
            Assert.Equal("<Item Value=\"2\" Text=\"Sales\" SubEnum=\"Region\" ExtValue=\"\" />", de.GetItem(1).ToString());
            Assert.Null(de.GetSubEnum(0));
            Assert.Equal("Region", de.GetSubEnum(1));

            Assert.Equal("Sales", DbTool.DataRowToDataItem(table.Rows[1]).GetAttr("Name"));
            DataEnum fromList = DbTool.DataListToDataEnum(list, "Name", "Id");
            Assert.Equal("<Enum><Item Value=\"1\" Text=\"Head\" /><Item Value=\"2\" Text=\"Sales\" /></Enum>", fromList.ToString());

            DataList heads = new DataList("<List><Item Id=\"2\" Boss=\"Wang\" /></List>");
            // Joins on Id and returns a new list. The matched item gets Boss from the second list,
            // and the unmatched one gets it as an empty string. The source list never gains a Boss
            // attribute.
            DataList combined = DbTool.CombineDataList(list, heads, "Id");
            Assert.Equal("", combined.GetItem(0).GetAttr("Boss"));
            Assert.Equal("Wang", combined.GetItemById("2").GetAttr("Boss"));
            Assert.Null(list.GetItem(1).GetAttr("Boss"));

            Assert.Equal("<List><Item Name=\"Head\" /><Item Name=\"Sales\" /></List>", DbTool.SubDataList(list, "Name").ToString());
            // Only the named attribute survives; Id is dropped as well.
            Assert.Equal("<List><Item DeptId=\"1\" /></List>", DbTool.SubDataList(new DataList("<List><Item Id=\"2\" DeptId=\"1\" Name=\"a\" /></List>"), "DeptId").ToString());
            Assert.Equal("<List><Item Name=\"Head\" /><Item Name=\"Sales\" /></List>", DbTool.FilterDataList(list, "Name").ToString());
            // Fields are renamed by position, so Id becomes Key and Name becomes Title.
            Assert.Equal("<List><Item Key=\"1\" Title=\"Head\" /><Item Key=\"2\" Title=\"Sales\" /></List>", DbTool.SubDataList(list, "Id,Name", "Key,Title").ToString());
            // This overload has no key. It takes the listed fields from each list and pairs the
            // items by position, so Id and Y are left out.
            Assert.Equal("<List><Item Name=\"a\" DeptId=\"7\" X=\"x\" /></List>", DbTool.CombineDataList(new DataList("<List><Item Name=\"a\" Id=\"1\" DeptId=\"7\" /></List>"), "Name,DeptId", new DataList("<List><Item X=\"x\" Y=\"y\" /></List>"), "X").ToString());
            // Returns the Ids of items that match every name/value pair. No row is named Sales
            // with an empty Sub, so the second call is empty.
            Assert.Equal(new[] { "2" }, DbTool.GetDataListIds(list, "Name", "Sales", "Sub", "Region"));
            Assert.Empty(DbTool.GetDataListIds(list, "Name", "Sales", "Sub", ""));
            Assert.Equal("<Form><Name>Head</Name></Form>", DbTool.FilterDataForm(form, "Name").ToString());
            // An empty field list returns the very same form instance, not a copy.
            Assert.Same(form, DbTool.FilterDataForm(form, ""));
        }

        [Fact]
        public void DbToolBuildsSql()
        {
            // Column names in parentheses after the table become the select list; without them the
            // query uses *.
            Assert.Equal("SELECT Id,Name FROM Department WHERE Id='1' ORDER BY Name", DbTool.GetSelectSql("Department(Id,Name)", "Id='1'", "Name"));
            // The two-argument form treats its second argument as an Id value and doubles the
            // apostrophe inside the quotes.
            Assert.Equal("SELECT * FROM Department WHERE Id='O''Neil'", DbTool.GetSelectSql("Department", "O'Neil"));
            // From a full SELECT, the column list becomes COUNT(*) AS Count and ORDER BY is
            // removed; the double space is part of the expected text.
            Assert.Equal("SELECT COUNT(*) AS Count  FROM Department WHERE Id='1'", DbTool.GetCountSql("SELECT Id FROM Department WHERE Id='1' ORDER BY Name"));
            // Here the column list in the table spec is ignored, and the name/value pair becomes
            // an escaped WHERE with a trailing space.
            Assert.Equal("SELECT Count(*) FROM Department WHERE Name='a''b' ", DbTool.GetCountSql("Department(Id)", "Name", "a'b"));
            // The array alternates field names and values, and the pairs are joined with AND. A
            // null array gives an empty string rather than a bare WHERE.
            Assert.Equal("WHERE Name='a''b' AND Id='1' ", DbTool.GetWhereString(true, new[] { "Name", "a'b", "Id", "1" }));
            Assert.Equal("", DbTool.GetWhereString(true, null));
            Assert.Equal("ORDER BY a ASC,b DESC", DbTool.GetOrderByString(new StringParam("a:ASC;b:DESC"), true));
            // Each letter becomes a range test on the character at the same position: position 1
            // for a and position 2 for Z. The bounds come from Tool.GetHanziScope.
            Assert.Equal("((SUBSTRING(Name, 1, 1) >= '啊' AND SUBSTRING(Name, 1, 1) <= '澳') AND (SUBSTRING(Name, 2, 1) >= '匝' AND SUBSTRING(Name, 2, 1) <= '座') )",
                DbTool.GetPinyinWhereString("Name", "aZ"));
            // No letters gives the always-true condition, so it can still be joined with AND.
            Assert.Equal("(1=1)", DbTool.GetPinyinWhereString("Name", ""));
            // The array is indexed as [letter, bound], with 0 for the low bound and 1 for the high
            // one. A letter without a range, such as i, is its own low and high bound.
            string[,] scope = Tool.GetHanziScope("hi");
            Assert.Equal(new[] { "哈", "祸", "i", "i" }, new[] { scope[0, 0], scope[0, 1], scope[1, 0], scope[1, 1] });
        }

        [Fact]
        public void QueryBuilderReadsTemplateDataOrderAndPaging()
        {
            // The template lists the queryable fields; the data form supplies values as elements
            // and ordering and paging as attributes.
            DataForm tmpl = new DataForm("<Form><Name /><Dept /><Age /></Form>");
            DataForm data = new DataForm("<Form OrderBy=\"Name:ASC;Age:DESC\"><Name>O'Neil</Name><Age></Age></Form>");
            QueryBuilder qb = new QueryBuilder(tmpl, data);
            // Dept is absent and Age is empty, so only Name is kept, with its apostrophe doubled.
            Assert.Equal("( (Name='O''Neil') )", qb.GetSimpleWhereString());
            Assert.Equal("Name ASC,Age DESC", qb.GetOrderByString());
            Assert.Null(qb.GetPageIndex());

            // PageAction is only applied when ExecAction runs, which moves page 1 to page 2.
            data.SetAttr("PageIndex", "TRC:25;RCPP:10;CPN:1");
            data.SetAttr("PageAction", "PageNext");
            PageIndex pi = new QueryBuilder(tmpl, data).GetPageIndex();
            pi.ExecAction();
            Assert.Equal(2, pi.CurPageNo);
            Assert.Equal("", new QueryBuilder(tmpl, tmpl).GetOrderByString());
        }

        [Fact]
        public void DataFormListAndStoreKeepTheirItems()
        {
            DataForm form = new DataForm();
            form.AddItem("Name", "a");
            // SetValue replaces an existing item's value and appends a missing one, so Age ends up
            // second.
            form.SetValue("Name", "b");
            form.SetValue("Age", "3");
            // Clone(true) copies the values, so the later change to Age does not reach the copy.
            // Clone(false) keeps the element but no items.
            DataForm copy = form.Clone(true);
            form.SetValue("Age", "4");
            Assert.Equal("<Form><Name>b</Name><Age>3</Age></Form>", copy.ToString());
            Assert.Equal("<Form></Form>", form.Clone(false).ToString());
            Assert.Null(form.GetValue("None"));
            Assert.Equal("Age", form.GetItem(1).GetName());

            DataList list = new DataList("<List><Item Id=\"1\" /><Item Id=\"2\" /></List>");
            DataItem two = list.GetItem("*[@Id='2']");
            Assert.Equal("2", list.GetItemById("2").GetAttr("Id"));
            // The renamed clone is independent, so removing from the original leaves it with two
            // items.
            DataList renamed = list.Clone("Copy");
            list.Remove(two);
            Assert.Null(list.GetItemById("2"));
            Assert.Equal(1, list.GetItemCount());
            Assert.Equal(2, renamed.GetItemCount());
            Assert.Equal("Copy", renamed.GetName());
            list.NewItem().SetAttr("Id", "3");
            // An item from another list is appended even though Id 1 is already present;
            // duplicates are kept.
            list.AddItem(renamed.GetItem(0));
            Assert.Equal("<List><Item Id=\"1\" /><Item Id=\"3\" /><Item Id=\"1\" /></List>", list.ToString());

            DataStore store = new DataStore();
            store["MainTableKey"] = "System.Main.Dept";
            list.SetName("Dept");
            store.Add(list);
            DataEnum de = new DataEnum();
            de.SetName("Kind");
            store.Add(de);
            // The node kind is given as list here and as List below; both count the same nodes.
            Assert.Equal(1, store.GetNodeCount("list"));
            Assert.Equal(3, store.Lists("Dept").GetItemCount());
            Assert.Equal("Dept", store.Lists(0).GetName());
            Assert.NotNull(store.Enums("Kind"));
            // Lookup is by kind as well as by name, and Dept exists only as a list.
            Assert.Null(store.Enums("Dept"));
            store.Remove(store.Lists("Dept"));
            Assert.Equal(0, store.GetNodeCount("List"));
            // Removing a child node leaves the store's own attributes in place.
            Assert.Equal("System.Main.Dept", store["MainTableKey"]);
        }
    }
}
