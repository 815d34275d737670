/*
 * Gives report pages three static AjaxPro calls with no shared state, each getting its service
 * from ServiceFactory on every call. One takes a field name and a report name, loads that report's
 * column set and returns a quoted, comma-joined list of related field names. The other two ask the
 * filter service which fields can form a matrix and ask the search service whether the current
 * advanced search plan has a grouping item.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Lanmeria.EAP.TSystem.Web.UI;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ColumnSet.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using AjaxPro;
using Ufida.T.EAP.VCache;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Interface;

[AjaxNamespace("AjaxReportHelp")]
public class AjaxReportHelp : Page
{
    /// <summary>
    /// 重分组时，获取报表当前列表中 能和当前节点 匹配的字段
    /// </summary>
    /// <param name="fieldName">当前字段名</param>
    /// <param name="rptName">报表名称</param>
    /// <returns>返回报表匹配结果</returns>
    [AjaxMethod]
    public static string GetAllFieldNames(string fieldName, string rptName)
    {
        IReportService reportservice = ServiceFactory.getService<IReportService>();
        string platformreportname = string.Empty;
        // If either argument is null or empty, the empty string is returned before any report
        // solution is loaded.
        if (string.IsNullOrEmpty(fieldName) || string.IsNullOrEmpty(rptName))
        {
            return platformreportname;
        }
        // Loads the named report's solution together with its table columns, which the helper
        // below searches.
        ReportSolution rptSolution = reportservice.GetReportSolutionAndColumnsByName(rptName, null, false, string.Empty);
        // 获取所有的分组字段名
        List<string> matches = GetReportColNameFromGroupCol(fieldName, rptSolution);

        foreach (string name in matches)
        {
            // Each name is wrapped in single quotes and followed by a comma, so matches ["Qty",
            // "Amount"] give "'Qty','Amount'," with the trailing comma kept. No matches give the
            // empty string.
            platformreportname = platformreportname + "'" + name + "',";
        }

        return platformreportname;
    }

    /// <summary>
    /// 用于获得业务库列func名称
    /// </summary>
    private static List<string> GetReportColNameFromGroupCol(string fieldName, ReportSolution solution)
    {
        List<string> bizIDs = new List<string>();
        foreach (ReportTableCol tableCol in solution.TableCols)
        {
            // Both sides are trimmed and compared case-insensitively under the current culture, so
            // " qty" matches "Qty".
            if (tableCol.FieldName.Trim().Equals(fieldName.Trim(), StringComparison.CurrentCultureIgnoreCase))
            {
                // A column with no Idparent adds only its own name. Otherwise every column sharing
                // that Idparent is added, this one included. If two matching columns share a
                // parent, that group is added twice.
                if (tableCol.Idparent == null)
                {
                    bizIDs.Add(tableCol.FieldName);
                }//处理合并列
                else
                {
                    foreach (ReportTableCol tempCol in solution.TableCols)
                    {
                        if (tempCol.Idparent != null && tempCol.Idparent.Equals(tableCol.Idparent))
                        {
                            bizIDs.Add(tempCol.FieldName);
                        }
                    }
                }
            }
        }

        return bizIDs;
    }

    [AjaxMethod]
    public static IList<string> GetCanMatrixFieldNameList(string searchName)
    {
        var filterItem = ServiceFactory.getService<IReportFilterItem>();
        // Passes the search name and an empty string straight to the filter service and returns
        // its list unchanged.
        return filterItem.GetCanMatrixFieldNameList(searchName, string.Empty);
    }

    [AjaxMethod]
    public static bool IsCurrentSearchPlanGather(string searchName)
    {
        ISearchService domainService = ServiceFactory.getService<ISearchService>();
        SearchPlanInfo plan = domainService.GetCurrentSearchPlan(searchName, SearchStyle.AdvanceSearch);

        // A plan with a null or empty GroupItemInfos list is not grouped. Otherwise the loop
        // returns true at the first item with IsGroup set.
        if (plan.GroupItemInfos == null || plan.GroupItemInfos.Count == 0)
        {
            return false;
        }
        foreach (GroupItemInfo info in plan.GroupItemInfos)
        {
            if (info.IsGroup)
            {
                return true;
            }
        }
        return false;
    }

}
