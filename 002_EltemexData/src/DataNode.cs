/*
 * Base for the data classes: it keeps one XML element together with the document that owns it and
 * gives attribute, text and child access on that element. A node gets its element in one of three
 * ways: parsed from a string, handed an existing element, or created empty by Init after a
 * subclass sets Type. Children are returned as DataItem wrappers over the same document, so all
 * reads and writes act on the live tree.
 */
using System.Xml;

namespace Eltemex.Data
{
	/// <summary>
	/// XML数据节点：DataForm、DataList、DataEnum、DataParam、DataStore的基类。
	/// 节点是一个XML元素，元素名即节点类型（Form、List、Enum、Param、Store），名称存于Name属性。
	/// </summary>
	public class DataNode
	{
		/// <summary>
		/// Element name used only by Init; it has no effect on a node built from a string or from
		/// an existing element.
		/// </summary>
		private string type;
		private XmlDocument xmlDoc;
		private XmlElement xmlEle;

		/// <summary>
		/// 构造函数，由子类设置Type后调用Init
		/// </summary>
		public DataNode()
		{
		}

		/// <summary>
		/// 从XML字符串构造
		/// </summary>
		public DataNode(string xmlsrc)
		{
			xmlDoc = new XmlDocument();
			// LoadXml throws XmlException on malformed input. The root element becomes this node
			// whatever its name is.
			xmlDoc.LoadXml(xmlsrc);
			xmlEle = xmlDoc.DocumentElement;
		}

		/// <summary>
		/// Uses the element's own document so that children created later belong to it.
		/// </summary>
		public DataNode(XmlElement ele) : this(ele.OwnerDocument, ele)
		{
		}

		internal DataNode(XmlDocument doc, XmlElement ele)
		{
			xmlDoc = doc;
			xmlEle = ele;
		}

		/// <summary>
		/// 节点类型
		/// </summary>
		public string Type
		{
			get { return type; }
			set { type = value; }
		}

		public XmlDocument XmlDoc
		{
			get { return xmlDoc; }
		}

		public XmlElement XmlEle
		{
			get { return xmlEle; }
		}

		/// <summary>
		/// 建立一个以Type为元素名的空节点
		/// </summary>
		public void Init()
		{
			// Each call replaces both the document and the element, so items taken from the node
			// before the call no longer belong to it.
			xmlDoc = new XmlDocument();
			xmlEle = xmlDoc.CreateElement(type);
			xmlDoc.AppendChild(xmlEle);
		}

		public void SetName(string name)
		{
			xmlEle.SetAttribute("Name", name);
		}

		public string GetName()
		{
			return GetAttr("Name");
		}

		public void SetValue(string value)
		{
			// InnerText replaces all children, Item elements included, with a single text node.
			xmlEle.InnerText = value;
		}

		public void SetAttr(string name, string value)
		{
			xmlEle.SetAttribute(name, value);
		}

		/// <summary>
		/// 取得属性值，没有该属性时为null
		/// </summary>
		public string GetAttr(string name)
		{
			if (!xmlEle.HasAttribute(name))
				return null;
			return xmlEle.GetAttribute(name);
		}

		/// <summary>
		/// 子项的个数
		/// </summary>
		public int GetItemCount()
		{
			// Counts every child node, including text and comment nodes, and GetItem(index)
			// returns null for those.
			return xmlEle.ChildNodes.Count;
		}

		/// <summary>
		/// 取得第index个子项，没有时为null
		/// </summary>
		public DataItem GetItem(int index)
		{
			XmlElement ele = xmlEle.ChildNodes[index] as XmlElement;
			if (ele == null)
				return null;
			return new DataItem(xmlDoc, ele);
		}

		/// <summary>
		/// 按xpath（相对于本节点）取得子项，没有时为null
		/// </summary>
		public DataItem GetItem(string xpath)
		{
			// SelectSingleNode returns the first match in document order. A match that is an
			// attribute or a text node is treated as no match.
			XmlElement ele = xmlEle.SelectSingleNode(xpath) as XmlElement;
			if (ele == null)
				return null;
			return new DataItem(xmlDoc, ele);
		}

		/// <summary>
		/// 复制本节点的元素（属于同一文档，未加入文档）
		/// </summary>
		public XmlNode CloneNode(bool includeChild)
		{
			return xmlEle.CloneNode(includeChild);
		}

		/// <summary>
		/// 复制本节点的元素及其子项，name不为空时作为复制品的名称
		/// </summary>
		public XmlNode CloneNode(string name)
		{
			XmlElement ele = (XmlElement)xmlEle.CloneNode(true);
			// A null or empty name keeps the Name attribute copied from the original.
			if (name != null && name != "")
				ele.SetAttribute("Name", name);
			return ele;
		}

		public override string ToString()
		{
			return xmlEle.OuterXml;
		}
	}
}
