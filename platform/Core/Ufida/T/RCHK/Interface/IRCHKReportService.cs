/*
 * Declares the report service: lookup by code, saving search items, settings and themes, chart
 * data and paged settings. It works in RCHK DTOs, with Root as the chart payload and Set as a
 * settings card.
 */
using System.Collections;
using System.Collections.Generic;
using Ufida.T.RCHK.DTO;
using Ufida.T.RCHK.DTO.RequestDto;

namespace Ufida.T.RCHK.Interface
{
    /// <summary>
    /// 经营分析报表服务
    /// </summary>
    public interface IRCHKReportService
    {
        RCHKReportDTO GetReportByCode(string reportNmae);
        void SaveSearchItem(int type, string range, string selector, string UserID, int isTop, object reportID);
        void SaveSettings(IList settingListDTO);
        void SaveTheme(string theme, string userID, string reportName);
        /// <summary>
        /// Takes the same type, range and selector as SaveSearchItem and SearchItem; departmentId,
        /// expenseId and flag arrive as strings.
        /// </summary>
        Root GetChartData(string name, int type, string range, string selector, string departmentId, string expenseId, string flag);
        List<Set> GetDetailSettings(string reportName, string dataSource, int pageIndex, int pageSize);
        Dictionary<string, object> GetSettings(string reportName, string dataSource, int pageIndex, int pageSize);
        List<Set> GetReportModelInfo(object parentReportID, string dataSource, int pageIndex, int pageSize);
        Set GetWarnings(string reportName);
        void UpdateLastViewTime();
        /// <summary>
        /// With a key this overload returns one Root; the overload without a key returns Roots in a
        /// dictionary keyed by string.
        /// </summary>
        Root PersonGetChartData(YlfxRequestContext paras, string key);
        Dictionary<string, Root> PersonGetChartData(YlfxRequestContext paras);
        Dictionary<string, Root> ExpenseGetChartData(YlfxRequestContext paras);
    }
}
