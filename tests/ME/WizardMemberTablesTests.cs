/*
 * Covers member module tables and services on a wizard-made account in its own temporary folder.
 * The constructor seeds a marketing organ, a retail customer, two member types, a store, member
 * V01 with points and a service item priced at 35. It then signs in. Tests cover gift settings per
 * member type and service packages, project sales and till top-ups paid by a scanned code, and the
 * reconciliation marking of top-ups. They also cover refusal of a reused external code and the
 * drills from use and stored-value sums into retail lines. Each test seeds extra rows by SQL and
 * asserts on service results or stored rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.ME.DTO;
using Ufida.T.ME.Interface;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.ME
{
    /// <summary>The member module's tables that no schema made, on an account made with the wizard (member type 01, member V01 of it with 100 points, item 5, store 1 of organ 1).</summary>
    public class WizardMemberTablesTests : IDisposable
    {
        /// <summary>
        /// Session on the new account, for seeding and for reading back stored rows.
        /// </summary>
        private readonly DBSession db;

        public WizardMemberTablesTests()
        {
            // A GUID-named folder gives each test instance its own account files.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-166a-" + Guid.NewGuid().ToString("N")));
            // Opens the session on the account the wizard just created.
            db = DBSessionFactory.getDBSession(Wizard.MakeAccount(96, "a96", "pw96", "Member"));
            // Both types allow points and storage. Store 1 and the customer belong to organ 1.
            // Item 5 is flagged as labor cost with retail price 35, which the package test later
            // expects as its unit price.
            db.executeNonQuery("insert into AA_MarketingOrgan (id,code,name) values (1,'01','总部'); insert into AA_Partner (id,code,name,sellcustomer,disabled,idmarketingOrgan) values (9,'C09','零售客户',1,0,1);" +
                "insert into AA_DR_MemberType (id,code,name,isintegral,isstorage) values (1,'01','普通',1,1),(2,'02','金卡',1,1); insert into AA_DR_Store (id,code,name,disabled,idmarketingOrgan) values (1,'S01','西湖店',0,1);" +
                "insert into AA_DR_MemberNew (id,code,name,cardcode,idmembertype,memberstate,effectivedate,ts) values (1,'V01','王一','K01',1,'1636','2026-01-01','t1'); insert into AA_DR_Member_Integral values (1,100,100,0);" +
                "insert into AA_Inventory (id,code,name,islaborcost,idunit,idUnitByRetail,idTaxRate) values (5,'SV01','洗车服务',1,1,1,'6'); insert into AA_InventoryPrice (idinventory,idunit,retailPriceNew) values (5,1,35)");
            // Signing in after seeding makes later service calls run as this account's user.
            Wizard.SignIn(96, "a96", "pw96");
        }

        /// <summary>
        /// Clears the static web context and the context user.
        /// </summary>
        public void Dispose() { System.Web.HttpContext.Current = null; TPContext.Current.SetUser(null); }

        [Fact]
        public void J069_J067_a_gift_setting_for_a_member_type_refuses_a_second_and_keeps_its_gift_on_a_copy_for_that_type_only()
        {
            // All gift-setting calls in this test go through this service.
            IIntegralForGiftSetting settings = ServiceFactory.getService<IIntegralForGiftSetting>();
            // Builds a setting on item 5 valid through 2026 under the given code. The member-type
            // string names type 1, which the link table is expected to record.
            Func<string, IntegralForGiftSettingDTO> setting = code => new IntegralForGiftSettingDTO { Code = code, Idinventory = 5, Inventory = new Ufida.T.AA.DTO.InventoryDTO { ID = 5 },
                ExchangeBeginDate = new DateTime(2026, 1, 1), ExchangeEndDate = new DateTime(2026, 12, 31), MemberType = "普通:1,01" };
            // G1 must store a link row to member type 1.
            settings.Create(setting("G1"));
            // The link table joins back to the setting through its idIntegralForGiftSettingDTO
            // column.
            Assert.Equal("G1|1", db.findValue("select s.code||'|'||t.idmembertype from ME_IntegralForGiftSetting s join ME_IntegralForGiftSetting_MemberType t on t.idIntegralForGiftSettingDTO=s.id"));
            // A second setting for the same type is refused, and the message carries that error
            // code.
            Assert.Contains("ME_IntegralForGiftSetting_00001", Assert.Throws<BusinessException>(() => settings.Create(setting("G2"))).Message);
            // Copies a gift voucher for the given member type, with a member holding 100 points
            // and one gift line needing 10. The result is the number of gift lines left on the
            // copy.
            Func<int, int> giftsOfACopy = type => new Ufida.T.ME.BP.IntegralForGiftBP().Copy(new IntegralForGiftDTO { IdmemberType = type, VoucherDate = new DateTime(2026, 6, 1), ThisTotalIntegral = 10,
                Member = new Ufida.T.AA.DR.DTO.MemberDTO { ID = 1, BalanceIntegral = 100, MemberState = new Ufida.T.EAP.Domains.EnumItem { Id = "1636" } },
                Details = new List<IntegralForGiftDetailDTO> { new IntegralForGiftDetailDTO { Idinventory = 5, Inventory = new Ufida.T.AA.DTO.InventoryDTO { ID = 5 }, Quantity = 1, NeedTotalIntegral = 10 } } }).Details.Count;
            // Type 1 keeps its gift; type 2, which has no setting, gets none.
            Assert.Equal(new[] { 1, 0 }, new[] { giftsOfACopy(1), giftsOfACopy(2) });
        }

        [Fact]
        public void J064_J073_J063_the_packages_list_their_projects_sales_paid_by_a_scanned_code_are_settled_by_its_pay_code_rule_and_checked_top_ups_are_marked()
        {
            // Project P01 sells item 5, and package B01 holds 10 of project 1 through a positional
            // row. Store 1 is given settle style 999 with bank account 1, and style 999 is enabled
            // with that account.
            db.executeNonQuery("insert into AA_ServiceProject (id,code,name,idinventory,isintegral) values (1,'P01','洗车',5,1); insert into AA_ServiceProjectPackage (id,code,name) values (1,'B01','洗车套餐'); insert into AA_ServiceProjectPackage_b values (1,1,10);" +
                "insert into AA_BankAccount (id,code,name) values (1,'01','微信户'); insert into AA_DR_Store_SettleStyle (id,idstoredto,idsettlestyle,idbankaccount) values (1,1,999,1); update AA_SettleStyle set disabled=0, idbankAccount=1 where code='999'");
            IProjectStorage projects = ServiceFactory.getService<IProjectStorage>();
            // Asks for the available packages, with "1" as the third argument.
            var packages = projects.GetServiceProjectPackageAndDetail(DataRangeEnum.可用, null, "1");
            // Passing ErrorMsg makes a failure report the service's own message.
            Assert.True(packages.IsSucceed, packages.ErrorMsg);
            ServiceProjectPackage package = Assert.Single((IList<ServiceProjectPackage>)packages.Data);
            // Quantity 10 comes from the package row, and unit price 35 from item 5's retail
            // price.
            Assert.Equal("B01|P01|10|35", package.Code + "|" + string.Join(",", package.ServiceProjectDetail.Select(p => p.Code + "|" + p.Quantity + "|" + p.UnitPrice)));
            // a package stored as limited (IsLimit 1) is listed as limited
            db.executeNonQuery("update AA_ServiceProjectPackage set IsLimit=1 where id=1");
            // Once IsLimit is set in the table, the package is expected to come back limited.
            Assert.True(Assert.Single((IList<ServiceProjectPackage>)projects.GetServiceProjectPackageAndDetail(DataRangeEnum.可用, null, "1").Data).IsLimit);
            // The request names settle style 995 together with a scanned payment code.
            var result = projects.SaveByPost(new ProjectStorageVoucherDTO { IdMember = 1, IdStore = 1, VoucherDate = new DateTime(2026, 12, 13), StorageAmount = 300,
                Details = new List<ProjectStorageVoucherProjectDetailDTO> { new ProjectStorageVoucherProjectDetailDTO { IdServiceProject = 1, Quantity = 10, Amount = 300 } },
                StorageMutiSettleDetails = new List<ProjectStorageVoucherMutiSettleDetailDTO> { new ProjectStorageVoucherMutiSettleDetailDTO { SettleStyle = new Ufida.T.AA.DTO.SettleStyleDTO { Code = "995" }, PaymentCode = "134567890123456789", StorageAmount = 300 } } });
            Assert.True(result.IsSucceed, result.ErrorMsg);
            // The stored settle line holds style 999, the one set up for store 1, not the 995 that
            // was sent.
            Assert.Equal("999|300", db.findValue("select idsettleStyle||'|'||cast(storageamount as int) from ME_ProjectStorage_MutiSettle"));
            // J073: a till's top-up paid by a scanned code likewise
            ServiceFactory.getService<INewRetailMemberStorage>().Save(new MemberStorageDTO { ExternalCode = "POS1-1", Idstore = 1, VoucherDate = new DateTime(2026, 12, 13), MarketingOrgan = new Ufida.T.AA.DTO.MarketingOrganDTO { Code = "01" },
                StorageDetails = new List<MemberStorageDetailDTO> { new MemberStorageDetailDTO { Idmember = 1, ThisStorageAmount = 100 } },
                StorageMutiSettleDetails = new List<MemberStorageMutiSettleDetailDTO> { new MemberStorageMutiSettleDetailDTO { SettleStyle = new Ufida.T.AA.DTO.SettleStyleDTO { Code = "995" }, PaymentCode = "134567890123456789", StorageAmount = 100 } } });
            // The till top-up, saved by its external code and organ code, likewise stores 999 for
            // the 995 it was sent.
            Assert.Equal("999|100", db.findValue("select idsettleStyle||'|'||cast(storageamount as int) from ME_MemberStorage_MutiSettle"));
            // J063: the top-ups the user's retail receipts checked take the checked state
            db.executeNonQuery("insert into ME_MemberStorage (id,code,reconciliationstatus) values (11,'ME26-1','602'),(12,'ME26-2','602'); insert into RE_ReceiveByRetailMemberStorage values (11,'" + TPContext.Current.User.UserID + "','MemberStorage')");
            // Takes no arguments, so it works from the current user's receipt links.
            ServiceFactory.getService<IMemberStorage>().SetMemberStoragePostStates();
            // Only the linked top-up moves to state 601.
            Assert.Equal("ME26-1", db.findValue("select group_concat(code) from ME_MemberStorage where reconciliationstatus='601'"));
        }

        [Fact]
        public void J064_a_tills_project_sale_is_stored_once_by_its_external_code()
        {
            // Seeds the project and an enabled cash settle style 01, used by id in the sale below.
            db.executeNonQuery("insert into AA_ServiceProject (id,code,name,idinventory,isintegral) values (1,'P01','洗车',5,1); insert into AA_SettleStyle (id,code,name,disabled) values (1,'01','现金',0)");
            // Each call posts the same till sale, with external code PX-1, POS code and shift
            // code.
            Func<Ufida.T.ME.DTO.MemberMBDTO.MbSubCardEntity> sale = () => ServiceFactory.getService<IProjectStorage>().SaveByPost(new ProjectStorageVoucherDTO { IdMember = 1, IdStore = 1, VoucherDate = new DateTime(2026, 12, 13), StorageAmount = 35,
                DataSource = new Ufida.T.EAP.Domains.EnumItem { Id = "51205" }, PosCode = "P1", ShiftVoucherCode = "SH-1", ExternalCode = "PX-1",
                Details = new List<ProjectStorageVoucherProjectDetailDTO> { new ProjectStorageVoucherProjectDetailDTO { IdServiceProject = 1, Quantity = 1, Amount = 35 } },
                StorageMutiSettleDetails = new List<ProjectStorageVoucherMutiSettleDetailDTO> { new ProjectStorageVoucherMutiSettleDetailDTO { IdsettleStyle = 1, SettleStyle = new Ufida.T.AA.DTO.SettleStyleDTO { ID = 1, Code = "01" }, StorageAmount = 35 } } });
            // The first post must succeed.
            var first = sale();
            Assert.True(first.IsSucceed, first.ErrorMsg);
            // Posting the same external code again is refused with this message.
            Assert.Equal("外部系统单据编码(ExternalCode):PX-1已使用", sale().ErrorMsg);
            // One stored row proves the refused post wrote nothing, and the till fields are kept.
            Assert.Equal("P1|SH-1|PX-1", db.findValue("select group_concat(poscode||'|'||shiftvouchercode||'|'||externalcode) from ME_ProjectStorage"));
        }

        [Fact]
        public void J072_the_use_and_stored_value_change_sums_drill_through_to_the_accounts_retail_lines()
        {
            // V01 has RE-1 in December and RE-3 in November; V02 has RE-2 in December and RE-4 in
            // November. Each voucher has one line on item 5 and a payment row. One stored-value
            // detail of kind 2124 ties V01 to RE-1 for -35.
            db.executeNonQuery("insert into AA_DR_MemberNew (id,code,name,cardcode,idmembertype,memberstate,effectivedate,ts) values (2,'V02','王二','K02',1,'1636','2026-01-01','t2');" +
                "insert into AA_DR_MemberRetail (id,code,idMember,VoucherDate,ConsumeType) values ('1','RE-1','1','2026-12-01','2128'),('2','RE-2','2','2026-12-02','2128'),('3','RE-3','1','2026-11-30','2128'),('4','RE-4','2','2026-11-02','2128');" +
                "insert into AA_DR_MemberRetail_b (id,idMemberRetailDTO,idinventory,retailamount) values (1,'1',5,35),(2,'2',5,20),(3,'3',5,15),(4,'4',5,10); insert into AA_DR_MemberRetail_Payment values ('1',99),('2',99),('3',99),('4',99);" +
                "insert into AA_DR_MemberStorageDetails (id,idmember,storagetype,vouchercode,storage) values (1,1,'2124','RE-1',-35)");
            // Runs the retail detail report as drilled from the named source report. The query
            // string sets the given column to "1" and storagetype to 2124, the plan is passed in,
            // and each line comes back as code|amount, sorted.
            Func<string, string, SearchPlanInfo, string[]> drill = (source, column, plan) =>
            {
                ReportQueryContext query = new ReportQueryContext { ReportName = "ME_MemberRetailDetailRpt", ReportSearchType = ReportSearchType.fromreport, UrlString = "", ReportSolution = new ReportSolution { ReportTemplate = { MainEntity = "MemberRetailDTO" } },
                    SearchPlanInfo = plan, QueryString = { { "SourceReportName", source }, { "reportname", "ME_MemberRetailDetailRpt" }, { "storagetype", "2124" }, { column, "1" } },
                    SqlResult = new ReportSqlResult { SelectSql = "MemberRetail.code AS Code, MemberRetailDetailsDTO.retailamount AS Amount", WhereSql = " where 1=1",
                        JoinSql = " FROM AA_DR_MemberRetail_b MemberRetailDetailsDTO left join AA_DR_MemberRetail MemberRetail on MemberRetail.id=MemberRetailDetailsDTO.idMemberRetailDTO" } };
                return ReportEngine.Execute(query).Data.Rows.Cast<System.Data.DataRow>().Select(r => r["Code"] + "|" + Convert.ToInt32(r["Amount"])).OrderBy(r => r).ToArray();
            };
            // the plan's member V01 and December: V01's December receipt only
            SearchPlanInfo v01InDecember = new SearchPlanInfo { SearchPlanItems = { new SearchPlanItem { SearchItem = new SearchItem { FieldName = "Member.code" }, BeginValue = "V01", EndValue = "V01" },
                new SearchPlanItem { SearchItem = new SearchItem { FieldName = "MemberRetailDTO.VoucherDate" }, BeginValue = "2026-12-01", EndValue = "2026-12-31" } } };
            // The plan keeps V01 and December, which leaves only RE-1. RE-3 is in November, and
            // RE-2 and RE-4 belong to V02.
            Assert.Equal(new[] { "RE-1|35" }, drill("ME_MemberUseSumRpt", "MemberRetailDTO_steadCashAmount", v01InDecember));
            // With an empty plan, the stored-value change drill still yields only RE-1, the
            // voucher of the 2124 detail.
            Assert.Equal(new[] { "RE-1|35" }, drill("ME_MemberStorageChangeSumRpt", "storagesettleamount", new SearchPlanInfo()));
        }
    }
}
