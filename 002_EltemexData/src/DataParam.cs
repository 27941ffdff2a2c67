/*
 * Represents a single parameter node: a DataNode whose Type is set to "Param" by every
 * constructor. An instance can start empty, from an XML source string, from an XmlElement, from
 * another DataParam's string form, or from a name and value. The internal constructor wraps an
 * element that belongs to an existing XmlDocument. Both Clone methods copy the underlying element
 * through the base CloneNode overloads and wrap the copy with that internal constructor, so a
 * clone shares this instance's XmlDoc.
 */
using System.Xml;
using System.Collections;
using Eltemex.Public;

namespace Eltemex.Data
{
	/// <summary>
	/// Schema data's data param operator.
	/// </summary>
	public class DataParam : DataNode
	{
		/// <summary>
		/// Construct a DataParam instance.
		/// </summary>
		public DataParam()
		{
			this.Type="Param";
			// Init is called only by the constructors that receive no XML; those given a source
			// string or an element leave the initial content to the base constructor.
			Init();
		}

		/// <summary>
		/// Construct a DataParam instance with an xmlsrc. 
		/// </summary>
		/// <param name="xmlsrc">xml source string.</param>
		public DataParam(string xmlsrc):base(xmlsrc)
		{
			// Type is assigned after the base constructor has run, so this value is the one the
			// instance keeps.
			this.Type="Param";
		}

		/// <summary>
		/// Construct a DataParam instance with an xmlsrc. 
		/// </summary>
		/// <param name="xmlEle">xmlEle</param>
		public DataParam(XmlElement ele):base(ele)
		{
			this.Type="Param";
		}

		/// <summary>
		/// Construct a DataParam instance with a DataParam. 
		/// </summary>
		/// <param name="dataParam">dataParam</param>
		public DataParam(DataParam dataParam):base(dataParam.ToString())
		{
			// The copy is built from dataParam's ToString result, passed to the base constructor
			// that takes a source string, and not from its XmlElement.
			this.Type="Param";
		}

		/// <summary>
		/// Construct a DataParam instance with a name and value,and other default value.
		/// </summary>
		/// <param name="name">param name</param>
		/// <param name="value">param value</param>
		public DataParam(string name,string value)
		{
			this.Type="Param";
			Init();
			// Name and value are applied only after Init, so they are set on the freshly
			// initialised node.
			SetName(name);
			SetValue(value);
		}


		/// <summary>
		/// Both Clone methods use this to wrap a cloned element together with the document it came
		/// from.
		/// </summary>
		internal DataParam(XmlDocument doc,XmlElement ele):base(doc, ele)
		{
			this.Type="Param";
		}

/*-------------------- DataItem Operator-----------------------*/

		#region

		public DataItem AddItem(DataItem dItem)
		{
			return null;
		}

		#endregion

		#region Remove a DataItem

		/// <summary>
		/// Remove a subnode by the index value.
		/// </summary>
		/// <param name="index">the index value.</param>
		public void Remove(int index)
		{			
		}

		/// <summary>
		/// Remove a subnode
		/// </summary>
		/// <param name="obj">DataItem.</param>
		public void Remove(DataItem obj)
		{		
		}

		/// <summary>
		/// Remove all subnodes.
		/// </summary>
		public void Clear()
		{
		}

		#endregion

		#region Retrieve the DataItem instance.

		/// <summary>
		/// Return the count of Items.
		/// </summary>
		/// <returns>Count</returns>
		public int GetItemCount()
		{
			return 0;
		}

		/// <summary>
		/// Retrieve the DataItem by the value of index.
		/// </summary>
		/// <param name="index">the index value.</param>
		/// <returns>Returns null if none exists.Else a reference to new DataItem object.</returns>
		public DataItem GetItem(int index)
		{
			return null;
		}

		/// <summary>
		/// Retrieve the DataItem by the xpath.
		/// either one DataItem or Null will be returned.
		/// </summary>
		/// <param name="xpath">the xpath value used to search.</param>
		/// <returns>Returns null if none exists.Else a reference to new DataItem object.</returns>
		public DataItem GetItem(string xpath)
		{
			return null;
		}


		/// <summary>
		/// Retrieve an array DataItem.
		/// Return null,if none exists.Else return an ArrayList.
		/// </summary>
		/// <param name="xpath"></param>
		/// <returns></returns>
		public ArrayList GetItems(string xpath)
		{
			return null;
		}

		#endregion

		/// <summary>
		/// Return a DataParam instance similar to this DataList.All the XmlElement created or calculated
		/// in this DataList would not be cloned as well.
		/// </summary>
		/// <returns>A DataParam instance that this DataList imiatate.</returns>
		public DataParam Clone(bool includeChild)
		{
			// The base CloneNode result is cast to XmlElement, so a node of any other kind would
			// raise InvalidCastException here; includeChild is passed straight through.
			XmlElement xmlElement=(XmlElement)base.CloneNode(includeChild);
			return new DataParam(this.XmlDoc,xmlElement);
		}

		/// <summary>
		/// Return a DataParam instance similar to this DataList.All the XmlElement created or calculated
		/// in this DataList would not be cloned as well.
		/// </summary>
		/// <returns>A DataParam instance that this DataList imiatate.</returns>
		public DataParam Clone(string name)
		{
			// Same as the other Clone, except the base CloneNode overload that takes a name makes
			// the copy.
			XmlElement xmlElement=(XmlElement)base.CloneNode(name);
			return new DataParam(this.XmlDoc,xmlElement);
		}
	}
}
