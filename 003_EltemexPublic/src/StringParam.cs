/*
 * Parses text such as "a:1;b:x%20y" into name/value pairs, URL-decoding each value, and ToString
 * writes them back in the same form with URL-encoded values. Both separators can be replaced.
 */
using System;
using System.Collections.Specialized;
using System.Web;

namespace Eltemex.Public
{
	public class StringParam:NameValueCollection 
	{
		private string divChar = ";";   //分割数据项的字符
		private string gapChar = ":";	//分割数据项名称和数据项值的字符

		public StringParam()
		{
			
		}

		public StringParam(string stringParam)
		{
			Init(stringParam);
		}

		public StringParam(string stringParam,string divChar,string gapChar)
		{
			this.divChar = divChar;
			this.gapChar = gapChar;
			Init(stringParam);
		}

		public string DivChar
		{
			get
			{
				return divChar;
			}
			set
			{
				divChar=value;
			}
		}

		public string GapChar
		{
			get
			{
				return gapChar;
			}
			set
			{
				gapChar = value;
			}
		}

		public string[] GetArray(string itemKey)
		{
			string[] retValue;
			try
			{
				// A missing key makes Get return null, so the Split throws and the method returns
				// null. A key added twice, as in "k:1;k:2", comes back from Get as "1,2" and
				// yields ["1","2"].
				retValue = Get(itemKey).Split(',');
			}
			catch
			{
				retValue = null;
			}
			return retValue;
		}

		private void Init(string stringParam)
		{
			// Each character of divChar acts as a separator on its own. Blank items, such as the
			// one after a trailing ";", are skipped.
			string[] items = stringParam.Split(divChar.ToCharArray());
			for (int i=0;i<items.Length;i++)
			{
				if (items[i].Trim() != "")
				{
					string[] singlePart = items[i].Split(gapChar.ToCharArray());
					string key = singlePart[0].Trim();
					// Each non-blank item must contain the gap character, or singlePart[1] throws.
					// Any text after a second gap character is dropped.
					string val = HttpUtility.UrlDecode(singlePart[1].Trim());
					this.Add(key,val);
				}
			}
		}

		public override string ToString() 
		{
			string retValue = "";
			if (this.Count <= 0) return "";
			for (int i=0;i<this.Count;i++)
			{
				// HttpUtility.UrlEncode turns a space into "+" and encodes ":" and ";", so the
				// values cannot break the separators.
				retValue+=this.Keys[i]+gapChar+HttpUtility.UrlEncode(this.Get(i))+divChar;
			}
			// Removes the final divider.
			return retValue.Substring(0,retValue.Length-divChar.Length);
		}
	}
}
