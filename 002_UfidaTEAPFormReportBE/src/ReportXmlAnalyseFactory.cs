/*
 * Turns an XML string into a list of report DTOs, choosing the parser by the table name given to
 * the constructor; T must be ReportAbstractDTO or a subclass.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.BE
{
	/// <summary>
	/// 分析Xml的工厂类
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public sealed partial class ReportXmlAnalyseFactory<T> where T:ReportAbstractDTO//定义泛型的约束条件（必须为基类或其子类）
	{

        //定义内部变量用于区别不同表
        string table = "";
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="dtoTable"></param>
		public ReportXmlAnalyseFactory(String dtoTable)
		{
			table = dtoTable;
		}

		/// <summary>
		/// 分析Xml
		/// </summary>
		/// <param name="xmlstr"></param>
		/// <returns></returns>
		public List<T> AnalyseXml(string xmlstr)
		{
			// Matching is exact and case-sensitive; EAP_ReportParameter and any unknown name both
			// yield a new empty list rather than null.
			switch (table)
			{
				case "EAP_ReportFormulaType":
					return ReportFormulaTypeFormXml(xmlstr);
				case "EAP_ReportKeyWords":
					return GetReportKeyWordsFromXml(xmlstr);
				case "EAP_ReportType":
					return GetReportTypeFromXml(xmlstr);
				case "EAP_ReportParameter":
					return new List<T>();
			}
			return new List<T>();
		}

	}
}
