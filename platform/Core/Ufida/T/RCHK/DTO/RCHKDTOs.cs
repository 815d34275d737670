/*
 * Declares the RCHK report entities, each a DTO subclass tagged with its table name, plus
 * parameter and result carriers for analysis and data fetching. Five of the tagged classes add no
 * members and carry only what the base DTO has. The carriers keep dates, top counts and ordering
 * as strings, so any parsing or checking is left to whoever reads them.
 */
using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.RCHK.DTO
{
    /// <summary>报表(卡片)：RCHK_Report</summary>
    [Serializable, Table("RCHK_Report")]
    public class RCHKReportDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// IdParent and IdReportModel are typed object, so any key type fits; nothing here checks
        /// that they point at existing rows.
        /// </summary>
        public object IdParent { get; set; }
        public object IdReportModel { get; set; }
        public string IdmembersForSingleValue { get; set; }
    }

    /// <summary>报表模型：RCHK_ReportModel</summary>
    [Serializable, Table("RCHK_ReportModel")]
    public class RCHKReportModelDTO : Ufida.T.EAP.Domains.DTO { }

    /// <summary>取数函数(指标)：RCHK_Member</summary>
    [Serializable, Table("RCHK_Member")]
    public class RCHKMemberDTO : Ufida.T.EAP.Domains.DTO
    {
        public string MemberType { get; set; }
        public string Datasource { get; set; }
        public string Content { get; set; }
        public bool IsAtomExpression { get; set; }
        public string FixedWhereExpression { get; set; }
        public string Tablename { get; set; }
        public string ValueType { get; set; }
    }

    [Serializable, Table("RCHK_Dimension")]
    public class RCHKDimensionDTO : Ufida.T.EAP.Domains.DTO { }

    [Serializable, Table("RCHK_Detail_Dimension")]
    public class RCHKDetailDimensionDTO : Ufida.T.EAP.Domains.DTO { }

    [Serializable, Table("RCHK_Detail_Member")]
    public class RCHKDetailMemberDTO : Ufida.T.EAP.Domains.DTO { }

    [Serializable, Table("RCHK_Member_Dimension")]
    public class RCHKMemberDimensionDTO : Ufida.T.EAP.Domains.DTO { }

    /// <summary>分析模型的结果：文本、指标、颜色</summary>
    public class ReturnAnalysisInfo
    {
        /// <summary>
        /// Both lists are null on a new object, unlike SettingTable's collections, which start
        /// empty.
        /// </summary>
        public System.Collections.Generic.List<AnalysisMember> AnalysisMembers { get; set; }
        public System.Collections.Generic.List<string> AnalysisInfo { get; set; }
        public string Color { get; set; }
    }

    public class AnalysisMember
    {
        public string MemberName { get; set; }
        public string MemberValue { get; set; }
        public string LinkUrl { get; set; }
        public string LinkTitle { get; set; }
        public string MenuCode { get; set; }
    }

    public class ParasOfAnalysisModel
    {
        /// <summary>
        /// Shares BeginDate, EndDate, DimensionCode, ITop and Orderby with ParasOfGetMember, all of
        /// them strings.
        /// </summary>
        public string ReportModelCode { get; set; }
        public string BeginDate { get; set; }
        public string EndDate { get; set; }
        public string Expression { get; set; }
        public string Content { get; set; }
        public string LastContent { get; set; }
        public string DimensionCode { get; set; }
        public string ITop { get; set; }
        public string Orderby { get; set; }
        public string LinkUrl { get; set; }
    }

    /// <summary>取数参数</summary>
    public class ParasOfGetMember
    {
        public string ReportModelCode { get; set; }
        public string ReporCode { get; set; }
        /// <summary>
        /// Embeds the whole member DTO rather than its id, so one object carries the member's
        /// Content, Tablename and FixedWhereExpression together with the period and filters.
        /// </summary>
        public RCHKMemberDTO RCHKMemberDTO { get; set; }
        public string BeginDate { get; set; }
        public string EndDate { get; set; }
        public string DimensionCode { get; set; }
        public string ITop { get; set; }
        public string Orderby { get; set; }
        public string DepartmentId { get; set; }
        public string ExpenseId { get; set; }
        public string WhereSql { get; set; }
        public string SFlag { get; set; }
    }

    /// <summary>查询区域选项</summary>
    public class SearchItem
    {
        /// <summary>
        /// type, range and selector match the parameters of IRCHKReportService.SaveSearchItem and
        /// GetChartData.
        /// </summary>
        public int type { get; set; }
        public string range { get; set; }
        public string selector { get; set; }
    }
}
