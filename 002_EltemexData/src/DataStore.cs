/*
 * Holds named List, Form, Enum and Param nodes as children of one Store element and finds them by
 * element name and Name attribute. Nodes are deep-copied into the store's document when added, so
 * later changes to the original do not reach the store. Lookups return new wrappers over the
 * stored elements.
 */
using System.Xml;

namespace Eltemex.Data
{
	/// <summary>
	/// 数据仓库：&lt;Store&gt;中存放有名称的列表、表单、枚举和参数，自身属性可按名称存取
	/// </summary>
	public class DataStore : DataNode
	{
		public DataStore()
		{
			Type = "Store";
			Init();
		}

		public DataStore(string xmlsrc) : base(xmlsrc)
		{
			Type = "Store";
		}

		/// <summary>
		/// 仓库的属性
		/// </summary>
		public string this[string name]
		{
			// A missing attribute reads as null, and assigning a value creates or overwrites the
			// attribute.
			get { return GetAttr(name); }
			set { SetAttr(name, value); }
		}

		/// <summary>
		/// 空值转为空串
		/// </summary>
		public static string FilterNull(string value)
		{
			if (value == null)
				return "";
			return value;
		}

		/// <summary>
		/// 加入一个节点的复制品
		/// </summary>
		public void Add(DataNode node)
		{
			// The store keeps the imported copy, not node itself, so calling Remove with the
			// original node finds no match and does nothing.
			XmlEle.AppendChild(XmlDoc.ImportNode(node.XmlEle, true));
		}

		/// <summary>
		/// 删除仓库中的一个节点
		/// </summary>
		public void Remove(DataNode node)
		{
			if (node.XmlEle.ParentNode == XmlEle)
				XmlEle.RemoveChild(node.XmlEle);
		}

		/// <summary>
		/// 某类节点（List、Form、Enum、Param，不分大小写）的个数
		/// </summary>
		public int GetNodeCount(string type)
		{
			return Nodes(type).Count;
		}

		public DataList Lists(int index)
		{
			// XmlNodeList returns null past its end, so an out-of-range index gives null instead
			// of throwing.
			XmlElement ele = (XmlElement)Nodes("List")[index];
			return ele == null ? null : new DataList(XmlDoc, ele);
		}

		public DataList Lists(string name)
		{
			// When several Lists share a name, the first one in document order is returned.
			XmlElement ele = Node("List", name);
			return ele == null ? null : new DataList(XmlDoc, ele);
		}

		public DataEnum Enums(string name)
		{
			XmlElement ele = Node("Enum", name);
			return ele == null ? null : new DataEnum(XmlDoc, ele);
		}

		private XmlNodeList Nodes(string type)
		{
			// XPath 1.0 cannot compare without case, so translate upper-cases each element name
			// and compares it with the upper-cased type. This way "list" and "LIST" both match
			// List elements.
			string upper = type.ToUpper();
			return XmlEle.SelectNodes("*[translate(name(),'abcdefghijklmnopqrstuvwxyz','ABCDEFGHIJKLMNOPQRSTUVWXYZ')='" + upper + "']");
		}

		private XmlElement Node(string type, string name)
		{
			foreach (XmlElement ele in Nodes(type))
			{
				if (ele.GetAttribute("Name") == name)
					return ele;
			}
			return null;
		}
	}
}
