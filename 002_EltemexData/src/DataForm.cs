/*
 * Wraps an XML element whose child elements are the form's fields: each field is a child element
 * named after the field, holding its value as inner text or inner XML. Reads find a field by child
 * position or by name through SelectSingleNode and pass the text through DataStore.FilterNull.
 * Writes create a missing field on demand, so setting an unknown name appends it at the end.
 * ToDataItem flattens the fields into attributes of a single element, and QueryForm derives from
 * the form with setters for query conditions.
 */
using System;
using System.Xml;
using Eltemex.Public;

namespace Eltemex.Data
{
	/// <summary>
	/// DataForm 的摘要说明。
	/// </summary>
	public class DataForm:DataNode
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		public DataForm()
		{
			// Only this parameterless constructor calls Init; the other constructors take their
			// XML from the base constructors and only set Type afterwards.
			Type = "Form";
            Init();
		}

        /// <summary>
        /// 从XML字符串构造对象，并根据内容确定对象类型
        /// </summary>
        /// <param name="xmlsrc"></param>
        public DataForm(string xmlsrc) : base(xmlsrc)
        {
            Type = "Form";
        }

        /// <summary>
        /// 从XML字符串构造
        /// </summary>
        public DataForm(DataForm dataForm) : base(dataForm.ToString())
        {
            Type = "Form";
        }
        public DataForm(XmlElement ele) : base(ele)
        {
            Type = "Form";
        }
        
        /// <summary>
        /// Adopts an element that already belongs to doc; Clone uses it so the copy stays in the
        /// same document as the source.
        /// </summary>
        internal DataForm(XmlDocument doc, XmlElement ele) : base(doc, ele)
		{
			Type = "Form";
		}
		
		/// <summary>
		/// 增加一个Item
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public DataItem AddItem(string name, string value)
		{
			// The element name is the field name, so it must be a valid XML name. A duplicate name
			// adds a second child with that name, and GetValue(string) finds only the first of
			// them.
			XmlElement newElm = XmlDoc.CreateElement(name);
			XmlEle.AppendChild(newElm);
			newElm.InnerText = value;
			// The returned DataItem wraps the same element that was just appended, so changes made
			// through it change this form.
			return new DataItem(XmlDoc, newElm);
		}
		/// <summary>
		/// 新建一个Item
		/// </summary>
		/// <returns></returns>
		public DataItem NewItem()
		{
			return null;
		}
		
		/// <summary>
		/// 取得表单中指定字段的值
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string GetValue(int index)
		{
			// ChildNodes counts every child node, including any text or comment nodes, so index is
			// a node position. An index past the end makes the XmlNodeList indexer return null,
			// which reaches the null branch.
			XmlNode node = XmlEle.ChildNodes[index];
			if(node == null)
				return null;
			else
				return DataStore.FilterNull(node.InnerText);
		}
		/// <summary>
		/// 取得表单中指定字段的值
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public string GetValue(string name)
		{
			// The name is evaluated as an XPath expression relative to the form element, so a
			// plain field name matches the first child element with that name.
			XmlNode node = XmlEle.SelectSingleNode(name);
			if(node == null)
				return null;
			else
				return DataStore.FilterNull(node.InnerText);
		}
		/// <summary>
		/// 修改表单中指定字段的值
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public void SetValue(string name, string value)
		{
			XmlNode node = XmlEle.SelectSingleNode(name);
			if(node == null)
			{
				// A missing field is created and appended, so SetValue never fails on an unknown
				// name, and new fields keep the order of their first assignment.
				node = XmlDoc.CreateElement(name);
				XmlEle.AppendChild(node);
			}
			node.InnerText = value;
		}
		/// <summary>
		/// 取得表单中指定字段的值，该值是一个泛文本的完整XML表达式
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public string GetXmlValue(string name)
		{
			// InnerXml keeps the markup of nested elements, whereas GetValue returns only their
			// concatenated text.
			XmlNode node = XmlEle.SelectSingleNode(name);
			if(node == null)
				return null;
			else
				return DataStore.FilterNull(node.InnerXml);
		}
		/// <summary>
		/// 修改表单中指定字段的值，该值是一个泛文本的完整XML表达式
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public void SetXmlValue(string name, string value)
		{
			XmlNode node = XmlEle.SelectSingleNode(name);
			if(node == null)
			{
				node = XmlDoc.CreateElement(name);
				XmlEle.AppendChild(node);
			}
			// The value must be well-formed XML content, otherwise setting InnerXml throws
			// XmlException and nothing is assigned.
			node.InnerXml = value;
		}

		/// <summary>
		/// 转成一个DataItem结构
		/// </summary>
		/// <param name="tag">如果为空串，缺省为Item</param>
		/// <returns></returns>
		public DataItem ToDataItem(string tag)
		{
			// Only the exact empty string is replaced by "Item"; a null tag is passed on to
			// CreateElement unchanged.
			if(tag == "")
				tag = "Item";
			
			// The new element is created in the form's document but never appended, so it stays
			// outside the form tree.
			XmlElement item = XmlDoc.CreateElement(tag);
			XmlNodeList list = XmlEle.ChildNodes;
			for(int i=0; i<list.Count; i++)
			{
				// Each child becomes an attribute named after it, and a repeated name overwrites
				// the earlier value. For example, children <A>1</A><B>2</B> give <Item A="1"
				// B="2"/>.
				item.SetAttribute(list[i].Name, list[i].InnerText);
			}
			return new DataItem(XmlDoc, item);
		}

		/// <summary>
		/// 创建For的克隆
		/// </summary>
		public DataForm Clone(bool includeChild)
		{
			// The base CloneNode result is cast to XmlElement and wrapped in the form's own
			// document through the internal constructor.
			XmlElement ele = (XmlElement)CloneNode(includeChild);
			return new DataForm(XmlDoc, ele);
		}
		/// <summary>
		/// 创建For的克隆
		/// </summary>
		public DataForm Clone(string name)
		{
			XmlElement ele = (XmlElement)CloneNode(name);
			return new DataForm(XmlDoc, ele);
		}
	}

	/// <summary>
	/// 查询表单对象，与DataForm的唯一区别就是每个字段除可以存储一个值外，
	/// 还可以存储关于该字段查询的一些条件，如匹配条件，逻辑条件等。
	/// </summary>
	public class QueryForm:DataForm
	{
		public QueryForm() : base()
		{
		}

		public QueryForm(string xmlString) : base(xmlString)
		{
		}
		/// <summary>
		/// 设置匹配条件
		/// </summary>
		/// <param name="name"></param>
		/// <param name="mType"></param>
		public void SetMatch(string name, MatchType mType)
		{
		}
		/// <summary>
		/// 设置匹配条件
		/// </summary>
		/// <param name="name"></param>
		/// <param name="mType"></param>
		public void SetMatch(string name, MatchType mType, bool isNot)
		{
		}
		/// <summary>
		/// 默认内部逻辑条件关系
		/// </summary>
		/// <param name="lType"></param>
		public void SetLogic(LogicType lType)
		{
		}
		/// <summary>
		/// 某组的内部逻辑条件关系
		/// </summary>
		/// <param name="groupName"></param>
		/// <param name="lType"></param>
		public void SetLogic(string groupName, LogicType lType)
		{
		}
		/// <summary>
		/// 默认进行匹配的分组名
		/// </summary>
		/// <param name="groupName"></param>
		public void SetGroup(string groupName)
		{
		}
		/// <summary>
		/// 定义组名对应的字段集合
		/// </summary>
		/// <param name="groupName"></param>
		/// <param name="groupFields"></param>
		public void SetGroupFields(string groupName, string groupFields)
		{
		}
	}
}
