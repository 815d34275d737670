/*
 * Turns an XML string into a list of report DTOs of type T, choosing the parser by the table name
 * passed to the constructor. A few table names have their own parser, and any other name gives
 * back an empty list, so one instance handles one kind of table.
 */
using Ufida.T.EAP.DBLayer;
using Ufida.T.TUFO.FormReport.DTO;
using Ufida.T.EAP.DataStruct;
using System.Collections.Generic;

namespace Ufida.T.TUFO.FormReport.BE
{
    /// <summary>
    /// xml解析工厂
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public sealed partial class ReportXmlAnalyseFactory<T> where T : ReportAbstractDTO
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dtoTable"></param>
        public ReportXmlAnalyseFactory(string dtoTable)
        {
            table = dtoTable;
        }

        /// <summary>
        /// Set by the constructor and read only by AnalyseXml's switch.
        /// </summary>
        string table = string.Empty;

        /// <summary>
        /// 解析xml
        /// </summary>
        /// <param name="xmlstr"></param>
        /// <returns></returns>
        public List<T> AnalyseXml(string xmlstr)
        {
            // Matching is exact and case-sensitive, so "tufo_ReportType" goes to the default
            // branch and yields an empty list, not an error.
            switch (table)
            {
                case "TUFO_ReportFormulaType":
                    return ReportFormulaTypeFormXml(xmlstr);

                case "TUFO_ReportKeyWords":
                    return GetReportKeyWordsFromXml(xmlstr);

                case "TUFO_ReportType":
                    return GetReportTypeFromXml(xmlstr);

                // Parameter XML has a builder in the create factory but nothing is parsed here;
                // the result is an empty list, the same as for an unknown name.
                case "EAP_ReportParameter":
                    return new List<T>();

                default:
                    return new List<T>();
            }


        }

    }

}
