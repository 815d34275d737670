/*
 * Serializes the rows of a DataTable into an XML string: a <Root> element holding one self-closing
 * element per row, named after the table, with attributes read through a DTO. The constructor
 * stores a table name, and CreateXml switches on it to pick one of four private builders, or
 * returns an empty string for an unknown name. Each builder creates one DTO and refills it from
 * every row with ToSetDataRow before appending that row's attributes. The encoding differs per
 * attribute. Keyword and parameter text goes through SecurityElement.Escape, and report-type Name
 * and Code are HTML-encoded and then URL-encoded. The other values are appended through their
 * default text form.
 */
using System;
using Ufida.T.TUFO.FormReport.DTO;
using System.Data;
using Ufida.T.EAP.DataStruct;
using System.Text;
using Ufida.T.EAP.ErrorInfo;
using System.Linq;

namespace Ufida.T.TUFO.FormReport.BE
{
    /// <summary>
    /// 构造xml工厂
    /// </summary>
    public sealed class ReportXmlCreateFactory
    {

        #region FormulaType

        /// <summary>
        /// Writes SubSysId, Assembly, ClassName, ID, TypeName, Flag and IsVisible in that fixed
        /// order, separated by runs of spaces.
        /// </summary>
        private string CreateFormulaTypeXmlString(DataTable _DataTable)
        {

            StringBuilder str = new StringBuilder();
            // The root is opened before the loop and closed after it, so a table with no rows
            // still yields "<Root></Root>".
            string s_XmlTemp = "<Root>";
            // One DTO serves all rows. Each ToSetDataRow call overwrites it, so its values must be
            // written out before the loop moves to the next row.
            ReportFormulaTypeDTO _ReportFormulaTypeDTO = new ReportFormulaTypeDTO();
            foreach (DataRow _DataRow in _DataTable.Rows)
            {
                _ReportFormulaTypeDTO.ToSetDataRow(_DataRow);
                str.Append("<");
                str.Append("TUFO_ReportFormulaType");
                str.Append("   ");
                str.Append("SubSysId");
                str.Append("=\"");
                str.Append(_ReportFormulaTypeDTO.SubSysId);
                str.Append("\"   ");
                str.Append("Assembly");
                str.Append("=\"");
                str.Append(_ReportFormulaTypeDTO.Assembly);
                str.Append("\"   ");
                str.Append("ClassName");
                str.Append("=\"");
                str.Append(_ReportFormulaTypeDTO.ClassName);
                str.Append("\"    ");
                // The DTO's TypeID is written under the attribute name ID, so a reader must look
                // for ID rather than TypeID.
                str.Append("ID");
                str.Append("=\"");
                str.Append(_ReportFormulaTypeDTO.TypeID);
                str.Append("\"    ");
                str.Append("TypeName");
                str.Append("=\"");
                str.Append(_ReportFormulaTypeDTO.TypeName);
                str.Append("\"    ");
                str.Append("Flag");
                str.Append("=\"");
                str.Append(_ReportFormulaTypeDTO.Flag.ToString());
                str.Append("\"    ");
                str.Append("IsVisible");
                str.Append("=\"");
                str.Append(_ReportFormulaTypeDTO.IsVisible.ToString());
                str.Append("\"    ");
                str.Append("  />");

            }
            s_XmlTemp += str.ToString();
            s_XmlTemp += "</Root>";
            return s_XmlTemp;

        }
        #endregion

        #region KeyWords
        /// <summary>
        /// Writes KeyName, KeyText, KeyType, ID and SubSysId. Only the two text attributes are
        /// escaped.
        /// </summary>
        private string CreateKeyWordsXmlString(DataTable _DataTable)
        {
            StringBuilder str = new StringBuilder();
            string s_XmlTemp = "<Root>";
            ReportKeyWordsDTO _ReportKeyWordsDTO = new ReportKeyWordsDTO();
            foreach (DataRow _DataRow in _DataTable.Rows)
            {
                _ReportKeyWordsDTO.ToSetDataRow(_DataRow);
                str.Append("<");
                str.Append("TUFO_ReportKeyWords");
                str.Append("   ");
                str.Append("KeyName");
                str.Append("=\"");
                // SecurityElement.Escape replaces <, >, &, " and ' with entities, so a"b becomes
                // a&quot;b and cannot close the attribute early. A null KeyName makes Escape
                // return null, and Append then adds nothing.
                str.Append(System.Security.SecurityElement.Escape(_ReportKeyWordsDTO.KeyName));
                str.Append("\"    ");
                str.Append("KeyText");
                str.Append("=\"");
                str.Append(System.Security.SecurityElement.Escape(_ReportKeyWordsDTO.KeyText));
                str.Append("\"    ");
                str.Append("KeyType");
                str.Append("=\"");
                str.Append(_ReportKeyWordsDTO.KeyType);
                str.Append("\"    ");
                str.Append("ID");
                str.Append("=\"");
                str.Append(_ReportKeyWordsDTO.ID);
                str.Append("\"    ");
                str.Append("SubSysId");
                str.Append("=\"");
                str.Append(_ReportKeyWordsDTO.SubSysId);
                str.Append("\"    ");
                str.Append("  />");

            }
            s_XmlTemp += str.ToString();
            s_XmlTemp += "</Root>";
            return s_XmlTemp;
        }

        #endregion

        #region ReportType
        /// <summary>
        /// Writes one element per report type with eleven attributes. Some attribute names differ
        /// from the DTO members they come from.
        /// </summary>
        private string CreateReportTypeXmlString(DataTable _DataTable)
        {
            StringBuilder str = new StringBuilder();
            string s_XmlTemp = "<Root>";
            ReportTypeDTO _ReportTypeDTO = new ReportTypeDTO();
            foreach (DataRow _DataRow in _DataTable.Rows)
            {
                _ReportTypeDTO.ToSetDataRow(_DataRow);
                str.Append("<");
                str.Append("TUFO_ReportType");
                str.Append("   ");
                str.Append("CreateDate");
                str.Append("=\"");
                // CreateDate is formatted as text by TPDateTime with its DateTime style, rather
                // than with the DataRow's own formatting.
                str.Append(TPDateTime.ToString(_ReportTypeDTO.CreateDate, TPDateTime.ToStringStyle.DateTime));
                str.Append("\"    ");
                str.Append("IsSystem");
                str.Append("=\"");
                str.Append(_ReportTypeDTO.IsSystem);
                str.Append("\"    ");
                str.Append("IDParent");
                str.Append("=\"");
                // ParentID is written as IDParent, and further down TypeID is written as ID, so
                // readers must match these attribute names.
                str.Append(_ReportTypeDTO.ParentID);
                str.Append("\"    ");
                str.Append("SubSysId");
                str.Append("=\"");
                str.Append(_ReportTypeDTO.SubSysId);
                str.Append("\"    ");
                str.Append("ID");
                str.Append("=\"");
                str.Append(_ReportTypeDTO.TypeID);
                str.Append("\"    ");
                str.Append("TypeLevel");
                str.Append("=\"");
                str.Append(_ReportTypeDTO.TypeLevel);
                str.Append("\"    ");
                str.Append("Name");
                str.Append("=\"");
                // HtmlEncode runs first, then UrlEncode. For example, "A&B" becomes "A&amp;B" and
                // then "A%26amp%3bB", and a space becomes "+". Readers must undo both steps in
                // reverse order.
                str.Append(System.Web.HttpUtility.UrlEncode(System.Web.HttpUtility.HtmlEncode(_ReportTypeDTO.TypeName)));
                str.Append("\"    ");
                str.Append("Code");
                str.Append("=\"");
                // Code gets the same two-step encoding as Name, so it must be decoded the same
                // way.
                str.Append(System.Web.HttpUtility.UrlEncode(System.Web.HttpUtility.HtmlEncode(_ReportTypeDTO.TypeCode)));
                str.Append("\"    ");
                str.Append("HasChild");
                str.Append("=\"");
                str.Append(_ReportTypeDTO.HasChild);
                str.Append("\"    ");
                str.Append("InId");
                str.Append("=\"");
                str.Append(_ReportTypeDTO.InId);
                str.Append("\"    ");
                str.Append("TypeState");
                str.Append("=\"");
                // State is written as a number through Convert.ToInt32 under the name TypeState.
                // For example, a member whose value is 2 is written as TypeState="2".
                str.Append(Convert.ToInt32(_ReportTypeDTO.State));
                str.Append("\"    ");
                str.Append("  />");

            }
            s_XmlTemp += str.ToString();
            s_XmlTemp += "</Root>";
            return s_XmlTemp;
        }
        #endregion

        #region ReportParameter
        /// <summary>
        /// Writes ParameterText, ParamterName, ReportID and Value. The attribute name ParamterName
        /// is spelled exactly as the DTO member.
        /// </summary>
        private string CreateReportParameterXmlString(DataTable _DataTable)
        {
            StringBuilder str = new StringBuilder();
            string s_XmlTemp = "<Root>";
            // This local holds a ReportParameterDTO, refilled from each row like the DTOs in the
            // other builders.
            ReportParameterDTO _ReportTypeDTO = new ReportParameterDTO();
            foreach (DataRow _DataRow in _DataTable.Rows)
            {
                _ReportTypeDTO.ToSetDataRow(_DataRow);
                str.Append("<");
                str.Append("EAP_ReportParameter");
                str.Append("   ");
                str.Append("ParameterText");
                str.Append("=\"");
                str.Append(System.Security.SecurityElement.Escape(_ReportTypeDTO.ParameterText));
                str.Append("\"    ");
                str.Append("ParamterName");
                str.Append("=\"");
                str.Append(System.Security.SecurityElement.Escape(_ReportTypeDTO.ParamterName));
                str.Append("\"    ");
                str.Append("ReportID");
                str.Append("=\"");
                str.Append(_ReportTypeDTO.ReportID);
                str.Append("\"    ");
                str.Append("Value");
                str.Append("=\"");
                // Convert.ToString turns a null Value into an empty string before escaping, so
                // Value="" is written instead of nothing. A numeric value is written through its
                // ToString text.
                str.Append(System.Security.SecurityElement.Escape(System.Convert.ToString(_ReportTypeDTO.Value)));
                str.Append("\"");
                str.Append("  />");

            }
            s_XmlTemp += str.ToString();
            s_XmlTemp += "</Root>";
            return s_XmlTemp;
        }

        #endregion

        /// <summary>
        /// The table name selects the builder in CreateXml, and each builder writes elements named
        /// the same as its case label.
        /// </summary>
        string table = string.Empty;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dtoTable"></param>
        public ReportXmlCreateFactory(string dtoTable)
        {
            table = dtoTable;
        }

        /// <summary>
        /// 生成xml
        /// </summary>
        /// <param name="_DataTable"></param>
        /// <returns></returns>
        public string CreateXml(DataTable _DataTable)
        {
            // An unknown name returns string.Empty, not an empty "<Root></Root>", so a caller can
            // tell "no builder" from "no rows".
            switch (table)
            {
                case "TUFO_ReportFormulaType":
                    return CreateFormulaTypeXmlString(_DataTable);

                case "TUFO_ReportKeyWords":
                    return CreateKeyWordsXmlString(_DataTable);

                case "TUFO_ReportType":
                    return CreateReportTypeXmlString(_DataTable);

                case "EAP_ReportParameter":
                    return CreateReportParameterXmlString(_DataTable);

                default:
                    return string.Empty;
            }
        }

    }
}
