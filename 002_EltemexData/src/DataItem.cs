/*
 * Wraps one XML element and reads or writes its attributes, name and inner XML in place. A
 * DataItem keeps no copy, so every change lands in the document it shares with the node that
 * returned it.
 */
using System.Xml;

namespace Eltemex.Data
{
	/// <summary>
	/// 数据项：一个XML元素，列表和枚举的一行数据存于其属性，表单的一个字段存于其文本
	/// </summary>
	public class DataItem
	{
		/// <summary>
		/// The document that owns xmlEle: the item's own document when it stands alone, or the
		/// node's document when it was returned by one.
		/// </summary>
		private XmlDocument xmlDoc;
		private XmlElement xmlEle;

		/// <summary>
		/// 构造一个独立的Item
		/// </summary>
		public DataItem()
		{
			// A stand-alone item gets its own document with Item as the root, so DataList.AddItem
			// can later import it into a list.
			xmlDoc = new XmlDocument();
			xmlEle = xmlDoc.CreateElement("Item");
			xmlDoc.AppendChild(xmlEle);
		}

		internal DataItem(XmlDocument doc, XmlElement ele)
		{
			xmlDoc = doc;
			xmlEle = ele;
		}

		public XmlElement XmlEle
		{
			get { return xmlEle; }
		}

		/// <summary>
		/// 元素名，表单中即字段名
		/// </summary>
		public string GetName()
		{
			return xmlEle.Name;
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
			// HasAttribute is checked first because GetAttribute returns an empty string for a
			// missing attribute, which would hide the difference between absent and empty.
			if (!xmlEle.HasAttribute(name))
				return null;
			return xmlEle.GetAttribute(name);
		}

		/// <summary>
		/// Attributes are indexed in document order from 0 to GetAttrCount()-1.
		/// </summary>
		public string GetAttr(int index)
		{
			return xmlEle.Attributes[index].Value;
		}

		public int GetAttrCount()
		{
			return xmlEle.Attributes.Count;
		}

		public string GetAttrName(int index)
		{
			return xmlEle.Attributes[index].Name;
		}

		public void RemoveAttr(int index)
		{
			// Removing shifts every later attribute down by one index, so removing several in a
			// loop should run from the last index to the first.
			xmlEle.Attributes.RemoveAt(index);
		}

		/// <summary>
		/// 设置内容为一段XML
		/// </summary>
		public void SetXmlValue(string value)
		{
			// Replaces all children with the parsed fragment, and malformed XML throws
			// XmlException.
			xmlEle.InnerXml = value;
		}

		public override string ToString()
		{
			return xmlEle.OuterXml;
		}
	}
}
