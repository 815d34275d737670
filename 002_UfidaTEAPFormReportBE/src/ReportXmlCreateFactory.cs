/*
 * Serialises the rows of a DataTable into an XML string for one of four report tables, picked by
 * the table name passed to the constructor. CreateXml dispatches on that name to a private
 * builder. Each builder loads every row into a single reused DTO with ToSetDataRow, then writes
 * one self-closing element named after the table inside a Root element, with one attribute per DTO
 * field. The builders differ only in which fields they write and how they encode values: some are
 * XML-escaped, some are HTML-encoded and then URL-encoded, and others are appended as they are.
 */
using System.Data;
using System.Text;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.BE
{
	/// <summary>
	/// xml字符串生成
	/// </summary>
	public sealed class ReportXmlCreateFactory
	{
        //定义内部变量用于区别不同表
        string table = "";
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="dtoTable"></param>
		public ReportXmlCreateFactory(string dtoTable)
		{
			// The name is kept for the object's lifetime, so one instance always produces XML for
			// the same table.
			table = dtoTable;
		}

		/// <summary>
		/// 创建 Xml
		/// </summary>
		/// <param name="_DataTable"></param>
		/// <returns></returns>
		public string CreateXml(DataTable _DataTable)
		{
			switch (table)
			{
                case "EAP_ReportFormulaType":
                    return CreateFormulaTypeXmlString(_DataTable);
				case "EAP_ReportKeyWords":
                    return CreateKeyWordsXmlString(_DataTable);
                case "EAP_ReportType":
                    return CreateReportTypeXmlString(_DataTable);
				case "EAP_ReportParameter":
                    return CreateReportParameterXmlString(_DataTable);
			}
			// An unrecognised table name gives an empty string, not an empty Root element, so
			// callers can tell the two cases apart.
			return string.Empty;
		}

        //生成函数类XML字符
        private string CreateFormulaTypeXmlString(System.Data.DataTable _DataTable)
        {
            // An empty table still yields "<Root></Root>", since the loop body never runs.
            StringBuilder sb = new StringBuilder();
            string xmlstr = "<Root>";
            ReportFormulaTypeDTO _ReportFormulaTypeDTO = new ReportFormulaTypeDTO();
            // One DTO is reused for every row, and what it holds after ToSetDataRow is what the
            // element shows, so its attributes must be written before moving on to the next row.
            foreach (System.Data.DataRow dr in _DataTable.Rows)
            {
                _ReportFormulaTypeDTO.ToSetDataRow(dr);
                sb.Append("<");
                sb.Append("EAP_ReportFormulaType");
                sb.Append("   ");
                sb.Append("SubSysId");
                sb.Append("=\"");
                sb.Append(_ReportFormulaTypeDTO.SubSysId);
                sb.Append("\"   ");
                sb.Append("Assembly");
                sb.Append("=\"");
                sb.Append(_ReportFormulaTypeDTO.Assembly);
                sb.Append("\"   ");
                sb.Append("ClassName");
                sb.Append("=\"");
                sb.Append(_ReportFormulaTypeDTO.ClassName);
                sb.Append("\"    ");
                sb.Append("TypeID");
                sb.Append("=\"");
                sb.Append(_ReportFormulaTypeDTO.TypeID);
                sb.Append("\"    ");
                sb.Append("TypeName");
                sb.Append("=\"");
                sb.Append(_ReportFormulaTypeDTO.TypeName);
                sb.Append("\"    ");
                sb.Append("Flag");
                sb.Append("=\"");
                // Flag and IsVisible are written through ToString; a bool, for example, becomes
                // "True" or "False" rather than 1 or 0.
                sb.Append(_ReportFormulaTypeDTO.Flag.ToString());
                sb.Append("\"    ");
                sb.Append("IsVisible");
                sb.Append("=\"");
                sb.Append(_ReportFormulaTypeDTO.IsVisible.ToString());
                sb.Append("\"    ");
                // Closing with "  />" makes each row a self-closing element with no child content;
                // the spaces between attributes are only padding.
                sb.Append("  />");
            }
            xmlstr += sb.ToString();
            xmlstr += "</Root>";
            return xmlstr;
        }


        //关键字类Xml字符
        private string CreateKeyWordsXmlString(System.Data.DataTable _DataTable)
        {
            StringBuilder sb = new StringBuilder();
            string xmlstr = "<Root>";
            ReportKeyWordsDTO _ReportKeyWordsDTO = new ReportKeyWordsDTO();
            // Same pattern as the formula-type builder, but the two text fields are escaped.
            foreach (System.Data.DataRow dr in _DataTable.Rows)
            {
                _ReportKeyWordsDTO.ToSetDataRow(dr);
                sb.Append("<");
                sb.Append("EAP_ReportKeyWords");
                sb.Append("   ");
                sb.Append("KeyName");
                sb.Append("=\"");
                // SecurityElement.Escape replaces <, >, &, " and ' with XML entities, so a KeyName
                // such as a<b is written as a&lt;b and stays inside its quoted attribute.
                sb.Append(System.Security.SecurityElement.Escape(_ReportKeyWordsDTO.KeyName));
                sb.Append("\"    ");
                sb.Append("KeyText");
                sb.Append("=\"");
                sb.Append(System.Security.SecurityElement.Escape(_ReportKeyWordsDTO.KeyText));
                sb.Append("\"    ");
                sb.Append("KeyType");
                sb.Append("=\"");
                // KeyType, ID and SubSysId are appended as their plain string form without
                // escaping.
                sb.Append(_ReportKeyWordsDTO.KeyType);
                sb.Append("\"    ");
                sb.Append("ID");
                sb.Append("=\"");
                sb.Append(_ReportKeyWordsDTO.ID);
                sb.Append("\"    ");
                sb.Append("SubSysId");
                sb.Append("=\"");
                sb.Append(_ReportKeyWordsDTO.SubSysId);
                sb.Append("\"    ");
                sb.Append("  />");
            }
            xmlstr += sb.ToString();
            xmlstr += "</Root>";
            return xmlstr;
        }


        //报表类型参数类XML字符
        private string CreateReportTypeXmlString(System.Data.DataTable _DataTable)
        {
            // Twelve attributes per row, the most of the four builders.
            StringBuilder sb = new StringBuilder();
            string xmlstr = "<Root>";
            ReportTypeDTO _ReportTypeDTO = new ReportTypeDTO();
            foreach (System.Data.DataRow dr in _DataTable.Rows)
            {
                _ReportTypeDTO.ToSetDataRow(dr);
                sb.Append("<");
                sb.Append("EAP_ReportType");
                sb.Append("   ");
                sb.Append("CreateDate");
                sb.Append("=\"");
                sb.Append(_ReportTypeDTO.CreateDate);
                sb.Append("\"    ");
                sb.Append("IsSystem");
                sb.Append("=\"");
                sb.Append(_ReportTypeDTO.IsSystem);
                sb.Append("\"    ");
                // Attribute names do not always match the property names: ParentID is written as
                // IDParent and TypeID as ID, so a reader of this XML must use the attribute names.
                sb.Append("IDParent");
                sb.Append("=\"");
                sb.Append(_ReportTypeDTO.ParentID);
                sb.Append("\"    ");
                sb.Append("SubSysId");
                sb.Append("=\"");
                sb.Append(_ReportTypeDTO.SubSysId);
                sb.Append("\"    ");
                sb.Append("ID");
                sb.Append("=\"");
                sb.Append(_ReportTypeDTO.TypeID);
                sb.Append("\"    ");
                sb.Append("TypeLevel");
                sb.Append("=\"");
                sb.Append(_ReportTypeDTO.TypeLevel);
                sb.Append("\"    ");
                sb.Append("Name");
                sb.Append("=\"");
                // Name and Code are HTML-encoded and then URL-encoded, so reading them back needs
                // URL-decoding followed by HTML-decoding; for example, A&B becomes A&amp;B and
                // then A%26amp%3bB.
                sb.Append(System.Web.HttpUtility.UrlEncode(System.Web.HttpUtility.HtmlEncode(_ReportTypeDTO.TypeName)));
                sb.Append("\"    ");
                sb.Append("Code");
                sb.Append("=\"");
                sb.Append(System.Web.HttpUtility.UrlEncode(System.Web.HttpUtility.HtmlEncode(_ReportTypeDTO.TypeCode)));
                sb.Append("\"    ");
                sb.Append("HasChild");
                sb.Append("=\"");
                sb.Append(_ReportTypeDTO.HasChild);
                sb.Append("\"    ");
                sb.Append("NumbID");
                sb.Append("=\"");
                sb.Append(_ReportTypeDTO.NumbID);
                sb.Append("\"    ");
                sb.Append("InId");
                sb.Append("=\"");
                sb.Append(_ReportTypeDTO.InId);
                sb.Append("\"    ");
                sb.Append("TypeState");
                sb.Append("=\"");
                // State is written as its integer value through Convert.ToInt32, under the
                // attribute name TypeState.
                sb.Append(System.Convert.ToInt32(_ReportTypeDTO.State));
                sb.Append("\"    ");
                sb.Append("  />");
            }
            xmlstr += sb.ToString();
            xmlstr += "</Root>";
            return xmlstr;
        }

        //报表参数类
        private string CreateReportParameterXmlString(System.Data.DataTable _DataTable)
        {
            StringBuilder sb = new StringBuilder();
            string xmlstr = "<Root>";
            ReportParameterDTO _ReportParameterDTO = new ReportParameterDTO();
            foreach (System.Data.DataRow dr in _DataTable.Rows)
            {
                _ReportParameterDTO.ToSetDataRow(dr);
                sb.Append("<");
                sb.Append("EAP_ReportParameter");
                sb.Append("   ");
                sb.Append("ParameterText");
                sb.Append("=\"");
                // ParameterText and ParamterName are XML-escaped; ParamterName keeps that spelling
                // as the attribute name.
                sb.Append(System.Security.SecurityElement.Escape(_ReportParameterDTO.ParameterText));
                sb.Append("\"    ");
                sb.Append("ParamterName");
                sb.Append("=\"");
                sb.Append(System.Security.SecurityElement.Escape(_ReportParameterDTO.ParamterName));
                sb.Append("\"    ");
                sb.Append("ReportID");
                sb.Append("=\"");
                sb.Append(_ReportParameterDTO.ReportID);
                sb.Append("\"    ");
                sb.Append("Value");
                sb.Append("=\"");
                // Convert.ToString turns a null Value into an empty string before escaping, so the
                // attribute becomes Value="" rather than failing.
                sb.Append(System.Security.SecurityElement.Escape(System.Convert.ToString(_ReportParameterDTO.Value)));
                // Unlike the other builders, the last attribute closes with a bare quote and no
                // trailing padding before "  />".
                sb.Append("\"");
                sb.Append("  />");
            }
            xmlstr += sb.ToString();
            xmlstr += "</Root>";
            return xmlstr;
        }
	}
}
