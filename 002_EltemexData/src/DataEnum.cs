/*
 * Wraps an Enum element whose Item children carry Value and Text attributes, on top of DataNode's
 * shared document and element. Each constructor sets Type to "Enum", and only the parameterless
 * one builds a new empty element, which is why it must set Type first.
 */
using System.Xml;

namespace Eltemex.Data
{
	/// <summary>
	/// 数据枚举：&lt;Enum&gt;&lt;Item Value="" Text="" SubEnum="" ExtValue=""/&gt;&lt;/Enum&gt;
	/// </summary>
	public class DataEnum : DataNode
	{
		public DataEnum()
		{
			// Type must be set before Init, because Init names the new root element after it.
			Type = "Enum";
			Init();
		}

		public DataEnum(string xmlsrc) : base(xmlsrc)
		{
			Type = "Enum";
		}

		internal DataEnum(XmlDocument doc, XmlElement ele) : base(doc, ele)
		{
			Type = "Enum";
		}

		/// <summary>
		/// 增加一个枚举项
		/// </summary>
		public DataItem AddItem(string text, string value)
		{
			XmlElement ele = XmlDoc.CreateElement("Item");
			ele.SetAttribute("Value", value);
			ele.SetAttribute("Text", text);
			XmlEle.AppendChild(ele);
			return new DataItem(XmlDoc, ele);
		}

		/// <summary>
		/// 第index项的子枚举关键字，没有时为null
		/// </summary>
		public string GetSubEnum(int index)
		{
			// GetAttr gives null when SubEnum is missing and that null passes straight through;
			// only an empty value is turned into null here.
			string subEnum = GetItem(index).GetAttr("SubEnum");
			if (subEnum == "")
				return null;
			return subEnum;
		}
	}
}
