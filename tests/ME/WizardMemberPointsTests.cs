/*
 * Checks the member points services on a new account that the wizard creates in a temporary data
 * folder. The constructor seeds one points-earning member type and two members of it with raw SQL,
 * then signs in so that service calls run as that account's user. Each test writes its own rows
 * straight into the tables and calls a service, a business class or the report engine. It then
 * checks either the returned objects or what the service wrote, read back through the same
 * session. Dispose clears the static web context and the context user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DR.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.ReportModel;
using Ufida.T.ME.DTO;
using Ufida.T.ME.Interface;
using Ufida.T.SA.DTO;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.ME
{
    /// <summary>The points kinds, the member type's points rules and the project check's row drill, on an account made with the wizard (type 01 with points, members V01 and V02 of it).</summary>
    public class WizardMemberPointsTests : IDisposable
    {
        /// <summary>
        /// Session on the wizard's account, used both to seed rows and to read back what the
        /// services stored.
        /// </summary>
        private readonly DBSession db;

        public WizardMemberPointsTests()
        {
            // xUnit builds a new instance for each test, so the GUID gives every test its own data
            // folder and its own account files.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-183a-" + Guid.NewGuid().ToString("N")));
            // Seed rows below go straight into the new account's tables and bypass the services
            // under test.
            db = DBSessionFactory.getDBSession(Wizard.MakeAccount(103, "a103", "pw103", "Member"));
            // Type 1 has isintegral set to 1, so its members earn points, and both members carry
            // its id. The balance rows are inserted by position and give member 1 its 100 points
            // and member 2 none.
            db.executeNonQuery("insert into AA_DR_MemberType (id,code,name,isintegral) values (1,'01','普通',1);" +
                "insert into AA_DR_MemberNew (id,code,name,cardcode,idmembertype,memberstate,effectivedate,ts) values (1,'V01','王一','K01',1,'1636','2026-01-01','t1'),(2,'V02','李二','K02',1,'1636','2026-01-01','t2');" +
                "insert into AA_DR_Member_Integral values (1,100,100,0),(2,0,0,0)");
            // Signing in comes after seeding, so the services see the seeded rows under the
            // signed-in account.
            Wizard.SignIn(103, "a103", "pw103");
        }

        /// <summary>
        /// Resets both statics the sign-in relies on.
        /// </summary>
        public void Dispose() { System.Web.HttpContext.Current = null; TPContext.Current.SetUser(null); }

        [Fact]
        public void J065_the_points_query_names_the_kind_of_each_change()
        {
            // A retail-kind detail of 100 for member 1; the query must report it by kind name, not
            // by the stored code.
            db.executeNonQuery("insert into AA_DR_MemberIntegralDetails (idmember,integral,integraltype,createdate,vouchercode) values (1,100,'1639','2026-12-01','RE-1')");
            IIntegralAdjust adjust = ServiceFactory.getService<IIntegralAdjust>();
            // Adjusts member id "1" by 30; true is expected for success.
            Assert.True(adjust.IntegralAdjust(new[] { "1" }, new IntegralAdjustDTO { AdjustIntegral = 30, AdjustReason = "补录" }));
            // Query's rows are typed only as objects here, so their properties are read by
            // reflection. The earlier 100 is expected before the new adjustment of 30.
            Assert.Equal(new[] { "零售获得积分|100", "调整获得积分|30" }, adjust.Query(new List<MemberDTO> { new MemberDTO { Code = "V01" } }).Cast<object>()
                .Select(r => r.GetType().GetProperty("IntegralType").GetValue(r) + "|" + Convert.ToInt32(r.GetType().GetProperty("Integral").GetValue(r))).ToArray());
        }

        [Fact]
        public void J066_the_clear_of_the_whole_search_clears_every_members_points()
        {
            // the clearing user's marketing organ is the account's first (README)
            db.executeNonQuery("insert into AA_MarketingOrgan (id,code,name) values (1,'01','总部');" +
                "insert into AA_DR_MemberIntegralDetails (idmember,integral,integraltype,createdate) values (1,100,'1639','2026-11-01'),(2,10,'1639','2026-10-01')");
            // Clear date 2026-12-10 falls after both seeded details, so the simple-search clear of
            // all members covers both of them.
            ServiceFactory.getService<IIntegralClear>().IntegralClearAllQuery(new IntegralClearDTO { ClearDate = new DateTime(2026, 12, 10), ClearReason = "年末" }, Ufida.T.EAP.QueryExt.DTO.SearchStyle.Simple);
            // Polls up to 100 times at 100 ms, about ten seconds, until both clear rows exist,
            // because the rows may land after the call returns.
            for (int i = 0; i < 100 && Convert.ToInt32(db.findValue("select count(*) from ME_IntegralClear")) < 2; i++) System.Threading.Thread.Sleep(100);
            // The ordered subquery fixes group_concat's order to member 1, then member 2. Each
            // member's seeded detail amount is expected as its cleared points.
            Assert.Equal("1:100,2:10", db.findValue("select group_concat(idmember||':'||cast(clearintegral as int)) from (select * from ME_IntegralClear order by idmember)"));
        }

        [Fact]
        public void J070_the_upgrade_page_lists_the_accounts_upgrades()
        {
            // Two upgrades exist, U1 for member 1 and U2 for member 2, both to type 1 with new
            // card codes.
            db.executeNonQuery("insert into ME_MemberUpgrade (id,code,idmember,idnewmembertype,newcardcode) values (1,'U1',1,1,'K11'),(2,'U2',2,1,'K12')");
            // FindPage(1, 2) is expected to return only U2, with its member's code resolved
            // through the Member reference.
            Assert.Equal(new[] { "U2|V02|K12" }, ServiceFactory.getService<IMemberUpgrade>().FindPage(1, 2).Cast<MemberUpgradeDTO>().Select(u => u.Code + "|" + u.Member.Code + "|" + u.NewCardCode).ToArray());
        }

        [Fact]
        public void J070_the_upgrade_pages_member_list_answers_the_members_consumption_counts_and_identification_type()
        {
            // V01 gets a consumption count of 3 and an identification type that points at enum
            // 9001. V02 keeps nulls in both columns.
            db.executeNonQuery("insert into eap_enum (id,code,name) values ('9001','01','身份证'); update AA_DR_MemberNew set totalconsumtimes=3, IdentificationType='9001' where id=1");
            int count, pages;
            // Calls the business class directly with a filter on member state code '0002', page 1
            // of 20. Both members are expected to pass it.
            System.Data.DataTable members = new Ufida.T.ME.BP.MemberUpgradeBP().FindPage(out count, out pages, "MemberDTO.MemberState.Code='0002'", 1, 20, null, null).DataTable;
            // Null cells concatenate as empty text, so V02 reads "V02||". Sorting removes any
            // dependence on row order.
            Assert.Equal(new[] { "V01|3|身份证", "V02||" }, members.Rows.Cast<System.Data.DataRow>().Select(r => r["Code"] + "|" + r["TotalConsumTimes"] + "|" + r["IdentificationType_Name"]).OrderBy(r => r).ToArray());
        }

        [Fact]
        public void J076_a_member_type_saved_with_points_rules_gives_a_sale_invoice_and_a_delivery_their_points()
        {
            // by inventory class (the account's item), 3 points for 20 of class 3, 1 for 10 of item 6, else 1 for 10; double on Sundays, 1.5 times on 2026-12-14
            MemberTypeDTO type = new MemberTypeDTO { Code = "02", Name = "金卡", IsIntegral = true, IntegralType = ServiceFactory.getService<IEnumService>().getEnumValue("PromotionMemberType", "00"),
                GeneralAmount = 10, GeneraIIntegral = 1, IsSunday = true, WeekDayInteMulti = 2,
                IntegralDetails = { new IntegralDTO { InventoryClass = new Ufida.T.AA.DTO.InventoryClassDTO { ID = 3 }, IdinventoryClass = 3, Amount = 20, Integral = 3 }, new IntegralDTO { Idinventory = 6, Amount = 10, Integral = 1 } },
                IntegralDoubleDetails = { new IntegralDoubleDetailDTO { StartTime = new DateTime(2026, 12, 14), EndTime = new DateTime(2026, 12, 14, 23, 59, 59), IntegralMulti = 1.5m } } };
            // type.ID is read right after Create, so the test relies on Create writing the new id
            // back into the DTO.
            ServiceFactory.getService<IMemberType>().Create(type);
            // Both calls below use a member that carries only its id and the new type, so the
            // rules come from the saved type.
            IMemberIntegral points = ServiceFactory.getService<IMemberIntegral>();
            MemberDTO member = new MemberDTO { ID = 1, IdmemberType = type.ID };
            // 2026-12-13 is a Sunday. Item 5 is of class 3, whose rule gives 3 points per 20, so
            // 300 gives 15 × 3 = 45, and the Sunday factor of 2 makes 90.
            Assert.Equal(90m, points.CalculateMemberIntergral(new SaleInvoiceDTO { IdMember = 1, Member = member, VoucherDate = new DateTime(2026, 12, 13),
                SaleInvoiceDetails = new List<SaleInvoiceDetailDTO> { new SaleInvoiceDetailDTO { Inventory = new Ufida.T.AA.DTO.InventoryDTO { ID = 5, InventoryClass = new Ufida.T.AA.DTO.InventoryClassDTO { ID = 3 } }, OrigTaxAmount = 300 } } }));
            // 2026-12-14 at 10:00 falls inside the 1.5× window. Item 6's rule gives 1 point per
            // 10, so 200 gives 20, and 20 × 1.5 = 30.
            Assert.Equal(30m, points.CalculateMemberIntergral(new SaleDeliveryDTO { IdMember = 1, Member = member, VoucherDate = new DateTime(2026, 12, 14, 10, 0, 0),
                SaleDeliveryDetails = new List<SaleDeliveryDetailDTO> { new SaleDeliveryDetailDTO { Inventory = new Ufida.T.AA.DTO.InventoryDTO { ID = 6 }, OrigTaxAmount = 200 } } }));
        }

        [Fact]
        public void J072_the_project_checks_row_drills_to_the_rows_members_retail_vouchers()
        {
            // Times-card lines tie member 1 to RE-1 and member 2 to RE-2. The two retail vouchers
            // carry the same members and codes.
            db.executeNonQuery("insert into ME_MemberProjectStorage_TimesCardDetail (id,idmember,VoucherType,VoucherCode) values (1,1,56750,'RE-1'),(2,2,56750,'RE-2');" +
                "insert into AA_DR_MemberRetail (id,code,idMember,VoucherDate,ConsumeType) values ('1','RE-1','1','2026-12-01','56762'),('2','RE-2','2','2026-12-02','56762')");
            // the check's definition: its times-card lines, each joined to its member; the row's member code is its group column
            ReportSqlBuilder.LeftJoinMappings["ME_ProjectStorageCheckAccountSumRpt"] = new Dictionary<int, Dictionary<string, Dictionary<string, string>>> { { 0, new Dictionary<string, Dictionary<string, string>> {
                { "TimesCardDetail", ReportSqlBuilder.GetLeftTableMapping("ME_MemberProjectStorage_TimesCardDetail", " from ", "", "", "True") },
                { "Member", ReportSqlBuilder.GetLeftTableMapping("AA_DR_Member", " left join ", "TimesCardDetail", "Member.id=TimesCardDetail.idmember", "False") } } } };
            // Context for drilling from the check's row into the retail detail report. The query
            // string names the source report and the row's Member_Code, V01, and the group column
            // maps Member_Code to Member.code.
            ReportQueryContext query = new ReportQueryContext { ReportName = "ME_MemberRetailDetailRpt", ReportSearchType = ReportSearchType.fromreport, UrlString = "", SearchPlanInfo = new Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo(),
                ReportSolution = new ReportSolution { ReportTemplate = { MainEntity = "MemberRetailDTO" }, GroupColumnInfoCollection = { GroupColumnInfos = { new GroupColumnInfo { ColumnName = "Member_Code", FieldName = "Member.code" } } } },
                QueryString = { { "SourceReportName", "ME_ProjectStorageCheckAccountSumRpt" }, { "reportname", "ME_MemberRetailDetailRpt" }, { "Member_Code", "V01" } },
                SqlResult = new ReportSqlResult { SelectSql = "MemberRetail.code AS Code", JoinSql = " FROM AA_DR_MemberRetail MemberRetail", WhereSql = " where 1=1" } };
            // Only V01's voucher RE-1 is expected; RE-2 belongs to V02.
            Assert.Equal(new[] { "RE-1" }, ReportEngine.Execute(query).Data.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["Code"]).ToArray());
        }
    }
}
