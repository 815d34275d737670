/*
 * Chart and settings service for the business analysis reports, built on RCHKReportBP.
 * GetChartData finds the report by code and turns the range and period type into query dates. It
 * then reads member values from RCHKMemberBP and hint text and members from RCHKAnalysisModelBP,
 * and packs both into a Root. GetSettings gathers the report's cards with their dimensions and
 * warning values, plus its search area and theme. The person and expense entry points both go
 * through GetChartData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.EAP.DataStruct;
using Ufida.T.RCHK.BP;
using Ufida.T.RCHK.BP.RCHKReportBP;
using Ufida.T.RCHK.DTO;
using Ufida.T.RCHK.DTO.RequestDto;
using Ufida.T.RCHK.Interface;

namespace Ufida.T.RCHK.Service
{
    /// <summary>
    /// 经营分析报表服务：032 的 RCHKReportBP 实现 IRCHKReportService，其余调用交给 032 的各 BP
    /// </summary>
    public class RCHKReportService : RCHKReportBP, IRCHKReportService
    {
        public void SaveTheme(string theme, string userID, string reportName)
        {
            // theme must hold digits: a null becomes 0, and other text throws a FormatException.
            SaveTheme(Convert.ToInt32(theme), userID, reportName);
        }

        /// <summary>
        /// 报表的取数函数(或所选指标)按维度取数，分析模型给出提示文本与指标；range 为“开始,结束”
        /// </summary>
        public Root GetChartData(string name, int type, string range, string selector, string departmentId, string expenseId, string flag)
        {
            List<string[]> rows = new List<string[]>();
            Root root = new Root { data = rows };
            RCHKReportDTO report = GetReportByCode(name);
            // An unknown report gives empty data with no tips.
            if (report == null) return root;
            // "a,b" gives begin a and end b. Without a comma the end is empty, a null range leaves
            // both empty, and parts after the second are ignored.
            string[] dates = (range ?? string.Empty).Split(',');
            string beginDate = dates[0], endDate = dates.Length > 1 ? dates[1] : string.Empty, begin = beginDate, end = endDate;
            // Only the copies are adjusted by GetDateValue; the analysis below receives the raw
            // range.
            RCHKCommon.GetDateValue((DateType)type, ref begin, ref end);
            RCHKMemberBP memberBP = new RCHKMemberBP();
            ParasOfGetMember paras = new ParasOfGetMember
            {
                ReportModelCode = new RCHKReportModelBP().FindById(report.IdReportModel).Code,
                ReporCode = name,
                RCHKMemberDTO = memberBP.FindByCode(selector) ?? memberBP.FindByCode(memberBP.GetMemberCode(name)),
                BeginDate = begin,
                EndDate = end,
                DimensionCode = new RCHKDimensionBP().GetDimensionFromReportForApi(name),
                DepartmentId = departmentId,
                ExpenseId = expenseId,
                SFlag = flag
            };
            foreach (DataRow row in memberBP.GetMemberValueForList(paras).Rows)
            {
                // Database nulls become empty strings.
                rows.Add(row.ItemArray.Select(Convert.ToString).ToArray());
            }
            ReturnAnalysisInfo info = new RCHKAnalysisModelBP().GetAnalysisInfo(name, (DateType)type, beginDate, endDate, departmentId);
            // The analysis text pieces are joined with no separator.
            root.tips = new Tips { type = info.Color, text = string.Join("", info.AnalysisInfo) };
            // Each member row is laid out as name, value, link, and name is the key column.
            SettingTable members = new SettingTable { keyColumn = "name" };
            members.columnMaps.Add("name", 0);
            members.columnMaps.Add("value", 1);
            members.columnMaps.Add("linkUrl", 2);
            members.rowData.AddRange(info.AnalysisMembers.Select(m => new[] { m.MemberName, m.MemberValue, m.LinkUrl }));
            root.extraData = new Dictionary<string, SettingTable> { { "members", members } };
            return root;
        }

        public List<Set> GetDetailSettings(string reportName, string dataSource, int pageIndex, int pageSize)
        {
            return new RCHKReportModelBP().GetRepoetDetailModelInfo(reportName, dataSource, pageIndex, pageSize);
        }

        public List<Set> GetReportModelInfo(object parentReportID, string dataSource, int pageIndex, int pageSize)
        {
            return new RCHKReportModelBP().GetReportModelInfo(parentReportID, dataSource, pageIndex, pageSize);
        }

        /// <summary>
        /// 报表的卡片(含维度、预警值)、查询区域选项与主题
        /// </summary>
        public Dictionary<string, object> GetSettings(string reportName, string dataSource, int pageIndex, int pageSize)
        {
            RCHKReportDTO report = GetReportByCode(reportName);
            RCHKReportModelBP modelBP = new RCHKReportModelBP();
            // Unlike GetChartData, an unknown report name throws here.
            List<Set> settings = modelBP.GetReportModelInfo(report.ID, dataSource, pageIndex, pageSize);
            foreach (Set set in settings)
            {
                set.dimensions = new RCHKDimensionBP().GetDimensionTableForApi(set.key);
                set.warningvalue = new RCHKInfoBP().GetInfoTableForApi(set.key);
            }
            return new Dictionary<string, object> { { "settings", settings }, { "searchItem", modelBP.GetSearchItem(report.ID) }, { "theme", modelBP.GetTheme(report.ID) } };
        }

        public Set GetWarnings(string reportName)
        {
            return new Set { key = reportName, warningvalue = new RCHKInfoBP().GetInfoTableForApi(reportName) };
        }

        public void UpdateLastViewTime()
        {
            RCHKCommon.UpdateLastViewTime();
        }

        public Root PersonGetChartData(YlfxRequestContext paras, string key)
        {
            // Only the first department is used, and having none gives "-1". The selector, expense
            // id and flag are sent empty.
            string dept = paras.DepartmentIds != null && paras.DepartmentIds.Length > 0 ? paras.DepartmentIds[0].ToString() : "-1";
            return GetChartData(key, paras.QueryPeriodType, paras.range, string.Empty, dept, string.Empty, string.Empty);
        }

        public Dictionary<string, Root> PersonGetChartData(YlfxRequestContext paras)
        {
            // A null key list gives an empty dictionary, and duplicate keys throw.
            return (paras.queryReportKeys ?? new List<string>()).ToDictionary(key => key, key => PersonGetChartData(paras, key));
        }

        public Dictionary<string, Root> ExpenseGetChartData(YlfxRequestContext paras)
        {
            // Gives the same result as the person entry point.
            return PersonGetChartData(paras);
        }
    }
}
