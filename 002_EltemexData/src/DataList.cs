/*
 * Treats a List element as a table in which each child element is a row and its attributes are
 * columns. Rows are found by index or XPath through DataNode and are added either as fresh Item
 * elements or as imported copies. Each row is returned as a DataItem view over the same document,
 * so edits made through it change the list.
 */
using System.Xml;

namespace Eltemex.Data
{
	/// <summary>
	/// 数据列表：&lt;List&gt;&lt;Item col="value" .../&gt;&lt;/List&gt;，每个Item一行，属性为列
	/// </summary>
	public class DataList : DataNode
	{
		public DataList()
		{
			Type = "List";
			Init();
		}

		public DataList(string xmlsrc) : base(xmlsrc)
		{
			Type = "List";
		}

		internal DataList(XmlDocument doc, XmlElement ele) : base(doc, ele)
		{
			Type = "List";
		}

		/// <summary>
		/// 按列值取得一行，没有时为null
		/// </summary>
		public DataItem GetItem(string attrName, string value)
		{
			// Builds an XPath such as *[@Id='5'] that runs against this list's element, with the
			// value placed between single quotes exactly as given.
			return GetItem("*[@" + attrName + "='" + value + "']");
		}

		/// <summary>
		/// 按Id列取得一行，没有时为null
		/// </summary>
		public DataItem GetItemById(string id)
		{
			return GetItem("Id", id);
		}

		/// <summary>
		/// 加入一行的复制品
		/// </summary>
		public DataItem AddItem(DataItem item)
		{
			// ImportNode deep-copies the row into this list's document, so a row from another
			// document or a stand-alone item can be appended, and the caller's item is left
			// unchanged.
			XmlElement ele = (XmlElement)XmlDoc.ImportNode(item.XmlEle, true);
			XmlEle.AppendChild(ele);
			return new DataItem(XmlDoc, ele);
		}

		/// <summary>
		/// 加入一个空行
		/// </summary>
		public DataItem NewItem()
		{
			XmlElement ele = XmlDoc.CreateElement("Item");
			XmlEle.AppendChild(ele);
			return new DataItem(XmlDoc, ele);
		}

		/// <summary>
		/// 删除本列表中的一行
		/// </summary>
		public void Remove(DataItem item)
		{
			// Only a direct child of this list is removed; an item that belongs to another list or
			// document is ignored.
			if (item.XmlEle.ParentNode == XmlEle)
				XmlEle.RemoveChild(item.XmlEle);
		}

		/// <summary>
		/// 列数，以第一行为准
		/// </summary>
		public int GetAttrCount()
		{
			// An empty list has no first row, so it counts zero columns. Rows may carry different
			// attributes, and only the first row's attributes are counted.
			DataItem first = GetItem(0);
			return first == null ? 0 : first.GetAttrCount();
		}

		/// <summary>
		/// 第index列的列名，以第一行为准
		/// </summary>
		public string GetAttrName(int index)
		{
			// Expects at least one row and an index below GetAttrCount().
			return GetItem(0).GetAttrName(index);
		}

		public DataList Clone(bool includeChild)
		{
			// The clone shares XmlDoc but has no parent until a caller appends it somewhere.
			return new DataList(XmlDoc, (XmlElement)CloneNode(includeChild));
		}

		public DataList Clone(string name)
		{
			return new DataList(XmlDoc, (XmlElement)CloneNode(name));
		}
	}
}
