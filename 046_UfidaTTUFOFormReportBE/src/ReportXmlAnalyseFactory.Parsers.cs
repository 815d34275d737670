/*
 * Turns an XML string into a list of report DTOs. Each of the three type-specific readers hands
 * its string to AnalyseElements, which flattens every element under the root into one DataTable
 * row and passes the table to FormReportAdapter<T> for conversion.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Xml;
using Ufida.T.TUFO.FormReport.DTO;

namespace Ufida.T.TUFO.FormReport.BE
{
    /// <summary>
    /// xml解析工厂的解析部分：读 ReportXmlCreateFactory 写出的 Root 下各元素，每个元素一个实体
    /// </summary>
    public sealed partial class ReportXmlAnalyseFactory<T> where T : ReportAbstractDTO
    {
        private List<T> ReportFormulaTypeFormXml(string xmlstr)
        {
            return AnalyseElements(xmlstr);
        }

        private List<T> GetReportKeyWordsFromXml(string xmlstr)
        {
            return AnalyseElements(xmlstr);
        }

        private List<T> GetReportTypeFromXml(string xmlstr)
        {
            return AnalyseElements(xmlstr);
        }

        /// <summary>
        /// 属性名即列名（实体按列名取值）；Name、Code 写入时先 HtmlEncode 后 UrlEncode，这里反过来解
        /// </summary>
        private static List<T> AnalyseElements(string xmlstr)
        {
            // A null or empty string skips parsing, so the adapter receives a table with no
            // columns and no rows.
            DataTable table = new DataTable();
            if (!string.IsNullOrEmpty(xmlstr))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlstr);
                foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                {
                    // Comment and other non-element children are skipped, so only elements become
                    // rows.
                    if (node.NodeType != XmlNodeType.Element) continue;
                    DataRow row = table.NewRow();
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        // A column is added the first time an attribute name is seen, so elements
                        // may carry different attribute sets, and a row without an attribute holds
                        // DBNull there.
                        if (!table.Columns.Contains(attr.Name)) table.Columns.Add(attr.Name);
                        // Example: the writer turns "&" into "&amp;" and then into "%26amp%3b";
                        // URL-decoding here gives back "&amp;", and HTML-decoding then gives "&".
                        row[attr.Name] = attr.Name == "Name" || attr.Name == "Code" ? HttpUtility.HtmlDecode(HttpUtility.UrlDecode(attr.Value)) : attr.Value;
                    }
                    table.Rows.Add(row);
                }
            }
            return FormReportAdapter<T>.AdaptToList(table);
        }
    }
}
