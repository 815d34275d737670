/*
 * Runs checks on account 67, made with the wizard, where the test inserts only business rows such
 * as members, stores, inventories and wage items. The settle styles it updates and joins on, and
 * the wage items it calls preset, are rows the wizard made. Each test gets a fresh data folder in
 * the constructor. Wizard.MakeAccount sets HttpContext.Current and the signed-in user on the test
 * thread, so Dispose clears both; otherwise a later test on the same thread would start with this
 * test's context. The tax-rate test makes no account and asks the wizard's controller directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.ME.DTO;
using Ufida.T.ME.DTO.MemberMBDTO;
using Ufida.T.ME.Interface;
using Ufida.T.SM.UIP.SetupAccount;
using Xunit;

namespace Ufida.T.Tests.Platform
{
    /// <summary>On account 67 made with the wizard and business rows only, the settle styles and pay-code rules (J064, J073), the wage item types (J203) and the wizard's tax rates (J098).</summary>
    public class WizardPresetSettleAndPriceTests : IDisposable
    {
        public WizardPresetSettleAndPriceTests()
        {
            // A new folder per instance, so every test starts from an empty system.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-170-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// Clears the HTTP context and user that MakeAccount and SignIn left on this thread.
        /// </summary>
        public void Dispose() { System.Web.HttpContext.Current = null; TPContext.Current.SetUser(null); }

        [Fact]
        public void J064_J073_a_sale_paid_by_a_WeChat_code_is_settled_as_WeChat_an_unknown_code_refused_and_a_top_up_by_an_Alipay_code_stored()
        {
            // MakeAccount answers the account's data source name, whose session is used for the
            // inserts and the reads.
            DBSession db = DBSessionFactory.getDBSession(Wizard.MakeAccount(67, "a67", "pw67", "Member"));
            // the user's rows: a member, a store with the 微信 and 支付宝 settle styles (switched on with their bank accounts), a project of an inventory with its retail price
            db.executeNonQuery("insert into AA_MarketingOrgan (id,code,name) values (1,'01','总部'); insert into AA_Partner (id,code,name,sellcustomer,disabled,idmarketingOrgan) values (9,'C09','零售客户',1,0,1); insert into AA_DR_MemberType (id,code,name,isintegral,isstorage) values (1,'01','普通',1,1); insert into AA_DR_Store (id,code,name,disabled,idmarketingOrgan) values (1,'S01','西湖店',0,1);" +
                "insert into AA_DR_MemberNew (id,code,name,cardcode,idmembertype,memberstate,effectivedate,ts) values (1,'V01','王一','K01',1,'1636','2026-01-01','t1'); insert into AA_DR_Member_Integral values (1,100,100,0);" +
                "insert into AA_Inventory (id,code,name,islaborcost,idunit,idUnitByRetail,idTaxRate) values (5,'SV01','洗车服务',1,1,1,'6'); insert into AA_InventoryPrice (idinventory,idunit,retailPriceNew) values (5,1,35); insert into AA_ServiceProject (id,code,name,idinventory,isintegral) values (1,'P01','洗车',5,1);" +
                "insert into AA_BankAccount (id,code,name) values (1,'01','微信户'),(2,'02','支付宝户'); insert into AA_DR_Store_SettleStyle (id,idstoredto,idsettlestyle,idbankaccount) select id,1,id,case code when '999' then 1 else 2 end from AA_SettleStyle where name in ('微信','支付宝'); update AA_SettleStyle set disabled=0, idbankAccount=case code when '999' then 1 else 2 end where code in ('999','998')");
            // Signs in only after the rows are inserted; the services below then run as account
            // 67's administrator.
            Wizard.SignIn(67, "a67", "pw67");
            IProjectStorage projects = ServiceFactory.getService<IProjectStorage>();
            // Builds a project-storage sale for member 1 at store 1: 10 of project 1 for 300,
            // settled in full under settle code 995. Only the payment code differs between calls.
            Func<string, MbSubCardEntity> sale = code => projects.SaveByPost(new ProjectStorageVoucherDTO { IdMember = 1, IdStore = 1, VoucherDate = new DateTime(2026, 12, 13), StorageAmount = 300,
                Details = new List<ProjectStorageVoucherProjectDetailDTO> { new ProjectStorageVoucherProjectDetailDTO { IdServiceProject = 1, Quantity = 10, Amount = 300 } },
                StorageMutiSettleDetails = new List<ProjectStorageVoucherMutiSettleDetailDTO> { new ProjectStorageVoucherMutiSettleDetailDTO { SettleStyle = new Ufida.T.AA.DTO.SettleStyleDTO { Code = "995" }, PaymentCode = code, StorageAmount = 300 } } });
            // This payment code must be accepted; on failure the assert shows the service's error
            // message.
            MbSubCardEntity paid = sale("134567890123456789");
            Assert.True(paid.IsSucceed, paid.ErrorMsg);
            // A short code is refused with a message containing 不符合.
            Assert.Contains("不符合", sale("9876").ErrorMsg);
            // Both calls send settle code 995, yet the stored style must be named 微信. The SQL
            // joins name and integer amount with "|", giving "微信|300".
            Assert.Equal("微信|300", db.findValue("select s.name||'|'||cast(m.storageamount as int) from ME_ProjectStorage_MutiSettle m join AA_SettleStyle s on s.id=m.idsettleStyle"));
            // A member top-up of 100 for member 1 sends the same settle code with a different
            // payment code.
            ServiceFactory.getService<INewRetailMemberStorage>().Save(new MemberStorageDTO { ExternalCode = "POS1-1", Idstore = 1, VoucherDate = new DateTime(2026, 12, 13), MarketingOrgan = new Ufida.T.AA.DTO.MarketingOrganDTO { Code = "01" },
                StorageDetails = new List<MemberStorageDetailDTO> { new MemberStorageDetailDTO { Idmember = 1, ThisStorageAmount = 100 } },
                StorageMutiSettleDetails = new List<MemberStorageMutiSettleDetailDTO> { new MemberStorageMutiSettleDetailDTO { SettleStyle = new Ufida.T.AA.DTO.SettleStyleDTO { Code = "995" }, PaymentCode = "284567890123456789", StorageAmount = 100 } } });
            // The top-up's stored settle row must name 支付宝, as "支付宝|100".
            Assert.Equal("支付宝|100", db.findValue("select s.name||'|'||cast(m.storageamount as int) from ME_MemberStorage_MutiSettle m join AA_SettleStyle s on s.id=m.idsettleStyle"));
        }

        [Fact]
        public void J203_the_salary_sum_report_orders_a_wage_class_items_columns()
        {
            // The account is made with the Wages module only.
            DBSession db = DBSessionFactory.getDBSession(Wizard.MakeAccount(67, "a67", "pw67", "Wages"));
            // the user's rows: wage class 1 with the preset items 1 应发合计, 2 实发合计 and its own item 3 基本工资 (numeric)
            db.executeNonQuery("insert into AA_WageClass values (1,'01','工资','01',1,1); insert into AA_SalaryItem (id,code,name,fieldType,sequenceNumber,salaryClassCode) values (3,'0102','基本工资',51526,3,'0102');" +
                "insert into AA_Wage values (1,1,1,1),(2,1,2,1),(3,1,3,1)");
            Wizard.SignIn(67, "a67", "pw67");
            SearchPlanInfo plan = new SearchPlanInfo();
            // The search plan limits the report to wage type 1.
            plan.SearchPlanItems.Add(new SearchPlanItem { SearchItem = new SearchItem { FieldName = "WagesSettleVoucher_WagesType.Id" }, RealValue = "1", Selected = true });
            ReportSolution layout = new ReportSolution();
            // Columns go in reversed as WI_3, WI_2, WI_1, then LastWageClassVal, so the assert can
            // see whether the engine reorders them.
            foreach (string field in new[] { "WagesSettleVoucherDetailDTO_WI_3", "WagesSettleVoucherDetailDTO_WI_2", "WagesSettleVoucherDetailDTO_WI_1", "LastWageClassVal" })
            {
                // IDs follow insertion order, 1 to 4.
                layout.TableCols.Add(new Ufida.T.EAP.Report.DTO.ReportTableCol { ID = layout.TableCols.Count + 1, FieldName = field, Title = "" });
            }
            // The report's result rows are not checked; only the order Execute leaves in
            // layout.TableCols is read afterwards.
            ReportEngine.Execute(new ReportQueryContext { ReportName = "WA_SalarySumRpt", ReportType = Ufida.T.EAP.ReportModel.ReportType.SumReport, SearchPlanInfo = plan, ReportSolution = layout,
                SqlResult = new ReportSqlResult { SelectSql = "WagesSettleVoucherDetailDTO.idPerson", JoinSql = " from WA_WagesSettleVoucher WagesSettleVoucher join WA_WagesSettleVoucher_b WagesSettleVoucherDetailDTO on WagesSettleVoucherDetailDTO.idWagesSettleVoucherDTO=WagesSettleVoucher.id",
                    WhereSql = " where WagesSettleVoucher.idWagesType=1", GroupBySql = "WagesSettleVoucherDetailDTO.idPerson" } });
            // The prefix is stripped before comparing. The expected order is WI_1, WI_2, WI_3,
            // with LastWageClassVal kept last.
            Assert.Equal("WI_1,WI_2,WI_3,LastWageClassVal", string.Join(",", layout.TableCols.Select(c => c.FieldName.Replace("WagesSettleVoucherDetailDTO_", ""))));
        }

        [Fact]
        public void J098_the_wizard_answers_the_tax_rates_of_both_kinds_of_taxpayer_on_a_new_system()
        {
            // No account is made here, so the constructor's empty folder is all the system holds.
            // The two kinds must answer 13 and 3.
            Assert.Equal(new[] { 13, 3 }, new[] { new BaseInfoController().GetTaxRate(1), new BaseInfoController().GetTaxRate(2) });
        }
    }
}
