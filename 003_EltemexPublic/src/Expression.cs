/*
 * Builds a SQL WHERE clause and an ORDER BY list by recording conditions in an in-memory XML tree
 * instead of concatenating text directly. Each Expression wraps one element whose Method attribute
 * joins its children: Item children hold a template, a parameter and an empty-allowed flag, and
 * nested Expression children form bracketed sub-groups. AddExpression returns a wrapper over the
 * same document, so conditions added through it land in the parent's tree. WhereString walks the
 * tree recursively when read, and sorting is kept only on the root as an OrderBy attribute.
 */
using System;
using System.Globalization;
using System.Xml;

using Eltemex.Public;

namespace Eltemex.Public
{
    /// <summary>
    /// 类Expression描述了用于任意类型数据库的SQL条件表达式生成器类
    /// </summary>
    public class Expression
    {
        XmlDocument xmlExpDoc;
        XmlElement xmlExp;
        /// <summary>
        /// True only for roots built by the public constructors; sub-expression wrappers refuse the
        /// structured AddSortLogic.
        /// </summary>
        bool canAddSort;

        /// <summary>
        /// 构建,多个表达式之间的关系由logicMethod指定
        /// </summary>
        public Expression(string logicMethod)
        {
            canAddSort = true;
            xmlExpDoc = new XmlDocument();
            xmlExpDoc.LoadXml(@"<?xml version=""1.0"" encoding=""gb2312""?><Expression></Expression>");
            xmlExpDoc.DocumentElement.SetAttribute("Method", logicMethod);
            xmlExp = xmlExpDoc.DocumentElement;
        }		

        /// <summary>
        /// 构建,多个表达式之间的关系为AND
        /// </summary>
        public Expression()
        {
            canAddSort = true;
            xmlExpDoc = new XmlDocument();
            xmlExpDoc.LoadXml(@"<?xml version=""1.0"" encoding=""gb2312""?><Expression></Expression>");
            xmlExpDoc.DocumentElement.SetAttribute("Method", "AND");
            xmlExp = xmlExpDoc.DocumentElement;
        }

        /// <summary>
        /// 构建子表达式用
        /// </summary>
        /// <param name="xmlExpDoc"></param>
        /// <param name="xmlExp"></param>
        internal Expression(XmlDocument xmlExpDoc, XmlElement xmlExp)
        {
            canAddSort = false;
            this.xmlExpDoc = xmlExpDoc;
            this.xmlExp = xmlExp;
        }

        /// <summary>
        /// 添加一个表达式到某个表达式中，并将新表达式返回，多个表达式之间关系为AND
        /// </summary>
        public Expression AddExpression()
        {
            return AddExpression("AND");
        }

        /// <summary>
        /// 添加一个表达式到某个表达式中，并将新表达式返回，指示新表达式和上个表达式的逻辑关系
        /// </summary>
        /// <param name="logicMethod"></param>
        public Expression AddExpression(string logicMethod)
        {
            // logicMethod becomes the Method that joins the new group's own children; the group's
            // bracketed result is joined to its siblings by the parent's Method.
            XmlElement newExp = xmlExpDoc.CreateElement("Expression");
            newExp.SetAttribute("Method", logicMethod);
            xmlExp.AppendChild(newExp);
            return new Expression(xmlExpDoc, newExp);
        }

        /// <summary>
        /// 添加排序逻辑
        /// </summary>
        /// <param name="sortColumn"></param>
        /// <param name="sortState"></param>
        public void AddSortLogic(string sortColumn, string sortState)
        {
            if (!canAddSort) { throw new Exception("不允许在子表达式上添加排序逻辑！"); }

            string strOrder = xmlExp.GetAttribute("OrderBy");
            StringParam sp;

            if (strOrder == null || strOrder == "")
            {
                sp = new StringParam();
            }
            else
            {
                sp = new StringParam(strOrder);
            }

            // The existing OrderBy text is parsed into a StringParam, the column and direction are
            // set on it, and the result is written back, so earlier sort columns survive.
            sp.Set(sortColumn, sortState);
            xmlExp.SetAttribute("OrderBy", sp.ToString());
        }
        
        
        public void AddSortLogic(string orderby)
        {
            // Overwrites OrderBy with raw text and skips the sub-expression check; OrderByString
            // later parses it with StringParam, so the text must be in a form StringParam reads.
            xmlExp.SetAttribute("OrderBy", orderby);		
        }

        /// <summary>
        /// 添加过滤逻辑项
        /// </summary>
        /// <param name="exp">逻辑过滤表达式,如SellerID={S,32},SellerID为字段名,S表示字段类型为字符串</param>
        /// <param name="param">参数["' --> ['']</param>
        public void AddLogic(string exp, object param)
        {
            AddLogic(exp, param, false);
        }

        /// <summary>
        /// 添加逻辑项
        /// </summary>
        /// <param name="exp">逻辑表达式,如SellerID={S,32},SellerID为字段名,S表示字段类型为字符串</param>
        /// <param name="param">参数</param>
        /// <param name="allowEmpty">参数为空(null,"")时是否参加构建WHERE语句</param>
        public void AddLogic(string exp, object param, bool allowEmpty)
        {
            string rp = null;
            if (param != null && (param.ToString() != "null"))
            {
                // Parameters are trimmed and single quotes are doubled, e.g. O'Brien is stored as
                // O''Brien. Null, or the text "null", is stored unchanged (null becomes "").
                rp = param.ToString().Trim().Replace("'", "''");
            }

            XmlElement xmlItem = xmlExpDoc.CreateElement("Item");
            // Items are appended in call order, which is also the order of the conditions in the
            // generated WHERE clause.
            xmlExp.AppendChild(xmlItem);
            xmlItem.SetAttribute("Exp", exp);
            xmlItem.SetAttribute("Param", rp != null ? rp : Convert.ToString(param));
            if (allowEmpty)
                xmlItem.SetAttribute("AllowEmpty", "TRUE");
            else
                xmlItem.SetAttribute("AllowEmpty", "FALSE");
        }

        /// <summary>
        /// 获取WHERE字句的字符串
        /// </summary>
        public string WhereString
        {
            get { return this.ExpResult; }
        }

        /// <summary>
        /// 获取OrderBy字句的字符串
        /// </summary>
        public string OrderByString
        {
            get
            {
                if (canAddSort)
                {
                    string strOrderBy = xmlExp.GetAttribute("OrderBy");
                    if (strOrderBy == null || strOrderBy == "") return "";
                    StringParam spp = new StringParam(strOrderBy);
                    string strPro = "";

                    for (int i = 0; i < spp.Count; i++)
                    {
                        // Produces "column direction" pairs separated by commas, e.g. Name/ASC and
                        // Date/DESC give "Name ASC,Date DESC" once the trailing comma is cut;
                        // sub-expressions return null.
                        strPro += spp.Keys[i] + " " + spp[i] + ",";
                    }

                    if (strPro.Length == 0)
                    {
                        return "";
                    }
                    else
                    {
                        return strPro.Substring(0, strPro.Length - 1);
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 获取表达式生成器所生成的WHERE表达式
        /// </summary>
        private string ExpResult
        {
            get
            {
                string result = "";

                string method = xmlExp.GetAttribute("Method");

                if (xmlExp.ChildNodes.Count > 0)
                {
                    for (int i = 0; i < xmlExp.ChildNodes.Count; i++)
                    {
                        XmlElement xmlItem = (XmlElement)xmlExp.ChildNodes[i];

                        if (xmlItem.Name == "Expression")
                        {
                            Expression exi = new Expression(xmlExpDoc, (XmlElement)xmlExp.ChildNodes[i]);
                            string strLocal = exi.ExpResult;
                            if (strLocal.Length > 0)
                            {
                                if (result.Length == 0)
                                    result += strLocal;
                                else
                                    result = result + " " + method + strLocal;
                            }
                        }
                        else if (xmlItem.Name == "Item")
                        {
                            // A condition is skipped when its parameter is empty or "null", unless
                            // AllowEmpty was set, so optional filters drop out by passing an empty
                            // value.
                            if (((xmlItem.GetAttribute("Param").Trim().Length > 0) &&
                                (xmlItem.GetAttribute("Param").Trim() != "null")) ||
                                xmlItem.GetAttribute("AllowEmpty") == "TRUE")
                            {
                                string strRow = xmlItem.GetAttribute("Exp");
                                // The type code is the single character after the first '{'. S and
                                // D are quoted, N is quoted only when the parameter is not
                                // numeric, and any other code is inserted bare.
                                string typeCode = strRow.Substring(strRow.IndexOf("{") + 1, 1);
                                string sign = "";
                                string signE = "";

                                switch (typeCode)
                                {
                                    case "S":
                                    case "D":
                                        sign = "'";
                                        signE = "'";
                                        break;
                                    case "N":
                                        if (IsNumericParam(xmlItem.GetAttribute("Param")))
                                        {
                                            sign = "";
                                            signE = "";
                                        }
                                        else
                                        {
                                            sign = "'";
                                            signE = "'";
                                        }
                                        break;
                                }

                                // The whole first {...} placeholder is replaced, and every other
                                // occurrence of the same placeholder text is replaced too.
                                // "SellerID={S,32}" with "A01" gives "SellerID='A01'". Adding
                                // "Price>{N,10}" with "5" under AND gives "( (SellerID='A01') AND
                                // (Price>5) )".
                                string paraS = strRow.Substring(strRow.IndexOf("{"), strRow.IndexOf("}") - strRow.IndexOf("{") + 1);
                                string paraR = sign + xmlItem.GetAttribute("Param") + signE;

                                string strN = strRow.Replace(paraS, paraR);

                                if (result.Length == 0)
                                    result = result + "(" + strN + ")";
                                else
                                    result = result + " " + method + " (" + strN + ")";
                            }
                        }
                    }
                }

                if (result.Trim().Length == 0)
                    return "";

                return "( " + result + " )";
            }
        }

        /// <summary>
        /// Empty or "null" counts as numeric and stays unquoted. Otherwise every comma-separated
        /// part must parse as an invariant-culture decimal, so "1,2.5" stays bare while "1,abc"
        /// gets quoted.
        /// </summary>
        private static bool IsNumericParam(string value)
        {
            string v = value.Trim();
            if (v.Length == 0 || v.ToLower() == "null")
                return true;
            foreach (string part in v.Split(','))
            {
                decimal d;
                if (!decimal.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 获取表达式生成器的表达式定义的结构
        /// </summary>
        public string ExpStruct
        {
            // XML of this element and everything below it, useful for inspecting how conditions
            // were nested.
            get { return this.xmlExp.OuterXml; }
        }
    }
}
