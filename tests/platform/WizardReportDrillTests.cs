/*
 * Checks drill-throughs from a sum report's row to a detail report on accounts made with the
 * wizard. Drill builds a ReportQueryContext as if the detail report were opened from the source
 * report. It passes the source's name and the clicked row's values in the query string, runs
 * ReportEngine.Execute, and answers the rows as sorted strings. The base where clause matches
 * every row, so any narrowing in the results comes from the engine. Each test makes and signs in
 * to its own account, inserts rows, then compares the drilled rows; Dispose clears the thread's
 * HTTP context and user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ReportModel;
using Xunit;

namespace Ufida.T.Tests.Platform
{
    /// <summary>A drill-through from a sum report's row to its detail, on accounts made with the wizard, is narrowed by the source's where clause (ReportSqlBuilder.GetWhereSql).</summary>
    public class WizardReportDrillTests : IDisposable
    {
        public WizardReportDrillTests()
        {
            // A new folder per instance keeps the tests' accounts apart.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-169a-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// Clears the context and user that MakeAccount and SignIn set on this thread.
        /// </summary>
        public void Dispose() { System.Web.HttpContext.Current = null; TPContext.Current.SetUser(null); }

        /// <summary>
        /// row holds the clicked row's column values. solution carries the group columns, which map
        /// a row key to its field.
        /// </summary>
        private static string[] Drill(string report, ReportSearchType type, string source, string select, string join, Dictionary<string, string> row = null, ReportSolution solution = null)
        {
            ReportQueryContext query = new ReportQueryContext { ReportName = report, ReportSearchType = type, UrlString = "", ReportSolution = solution, SearchPlanInfo = new Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo(),
                QueryString = { { "SourceReportName", source }, { "reportname", report } }, SqlResult = new ReportSqlResult { SelectSql = select, JoinSql = join, WhereSql = " where 1=1" } };
            // Row values are added after SourceReportName and reportname; a null row adds nothing.
            foreach (KeyValuePair<string, string> value in row ?? new Dictionary<string, string>()) query.QueryString.Add(value.Key, value.Value);
            // Strings stay as they are, and other values are converted to integers and joined with
            // "|": a receipt with code RE-1 and 20 points becomes "RE-1|20". Sorting makes the
            // comparison ignore row order.
            return ReportEngine.Execute(query).Data.Rows.Cast<System.Data.DataRow>().Select(r => string.Join("|", r.ItemArray.Select(v => v is string ? (string)v : Convert.ToInt32(v).ToString()))).OrderBy(r => r).ToArray();
        }

        [Fact]
        public void J211_the_wage_sums_WL10_row_drills_to_WL10s_lines_only()
        {
            DBSession db = DBSessionFactory.getDBSession(Wizard.MakeAccount(64, "a64", "pw64", "Wages", "PieceWage", "WarehousingLogisticsWage"));
            Wizard.SignIn(64, "a64", "pw64");
            db.executeNonQuery("insert into PBC_PieceWageSettle (id, code, VoucherTypeCode) values (1, 'A', 'WL10'), (2, 'B', 'WL20');" +
                "insert into PBC_PieceWageSettle_b (id, IdPieceWageSettleDTO) values (1, 1), (2, 1), (3, 1), (4, 2), (5, 2)");
            // the sum's definition: its lines, each joined to its voucher; the row's voucher type is its group column
            ReportSqlBuilder.LeftJoinMappings["WL_WarehousingLogisticsWageSumRpt"] = new Dictionary<int, Dictionary<string, Dictionary<string, string>>> { { 0, new Dictionary<string, Dictionary<string, string>> {
                { "PBC_b", ReportSqlBuilder.GetLeftTableMapping("PBC_PieceWageSettle_b", " from ", "", "", "True") },
                { "PieceWageSettle", ReportSqlBuilder.GetLeftTableMapping("PBC_PieceWageSettle", " left join ", "PBC_b", "PieceWageSettle.id=PBC_b.IdPieceWageSettleDTO", "False") } } } };
            Assert.Equal(new[] { "1", "2", "3" }, Drill("WL_WarehousingLogisticsWageDetailRpt", ReportSearchType.Associated, "WL_WarehousingLogisticsWageSumRpt", "LogisticsPieceWageSettleVoucherDetail.id",
                " from PBC_PieceWageSettle_b LogisticsPieceWageSettleVoucherDetail", new Dictionary<string, string> { { "PieceWageSettle_VoucherTypeCode", "WL10" } },
                new ReportSolution { GroupColumnInfoCollection = { GroupColumnInfos = { new GroupColumnInfo { ColumnName = "PieceWageSettle_VoucherTypeCode", FieldName = "PieceWageSettle.VoucherTypeCode" } } } }));
        }

        [Fact]
        public void J072_the_storage_sums_point_sums_and_project_checks_drills_answer_their_rows()
        {
            // The account is made with the Member module.
            DBSession db = DBSessionFactory.getDBSession(Wizard.MakeAccount(65, "a65", "pw65", "Member"));
            Wizard.SignIn(65, "a65", "pw65");
            // RE-1 and RE-2 belong to member 1, while RE-3 has no member, and only RE-1 gave
            // change. The asserts below expect RE-1 alone for change, RE-1 and RE-2 for points,
            // and PS-1 alone for the project check.
            db.executeNonQuery("insert into AA_DR_MemberRetail (id,code,idMember,VoucherDate,ConsumeType,integral,givechangeforstorageamount) values ('1','RE-1','1','2026-12-01','2127',20,5),('2','RE-2','1','2026-12-02','2128',-5,0),('3','RE-3',null,'2026-12-03','2127',7,0);" +
                "insert into ME_ProjectStorage (id,code,idmember) values (1,'PS-1',1),(2,'PS-2',2); insert into ME_ProjectStorage_b (id,idProjectStorageVoucherDTO,amount) values (1,1,250),(2,2,90);" +
                "insert into ME_MemberProjectStorage_TimesCardDetail (id,idmember,VoucherType,IdProjectStorageVoucherProjectDetailDTO) values (1,1,56749,1),(2,1,56750,null),(3,2,56749,2)");
            // the storage sum's change-to-stored-value cell: the receipts that gave change to the balance
            Assert.Equal(new[] { "RE-1" }, Drill("ME_MemberRetailDetailRpt", ReportSearchType.fromreport, "ME_MemberStorageSumRpt", "MemberRetail.code AS Code",
                " FROM AA_DR_MemberRetail MemberRetail"));
            // the point change sum's retail points: the members' receipts' points, earned and returned
            Assert.Equal(new[] { "RE-1|20", "RE-2|-5" }, Drill("ME_RetailIntegralDetailRpt", ReportSearchType.ASSOCIATE_DETAIL, "ME_IntegralChangeSumRpt", "MemberRetailDTO.code AS Code, MemberRetailDTO.integral AS Integral",
                " FROM AA_DR_MemberRetail MemberRetailDTO"));
            // the project check's stored values: of the members who used a project
            Assert.Equal(new[] { "PS-1|250" }, Drill("ME_StoredValueOfProjectDetailsRpt", ReportSearchType.Associate, "ME_ProjectStorageCheckAccountSumRpt", "ProjectStorageVoucher.code AS Code, ProjectStorageVoucherProjectDetail.amount AS Amount",
                " FROM ME_ProjectStorage_b ProjectStorageVoucherProjectDetail left join ME_ProjectStorage ProjectStorageVoucher on ProjectStorageVoucher.id=ProjectStorageVoucherProjectDetail.idProjectStorageVoucherDTO "));
        }
    }
}
