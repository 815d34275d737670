/*
 * Integration tests of the payroll services, each run against its own data folder. The constructor
 * points DBSessionFactory at a temporary folder, sets a current user tied to person 7 and seeds
 * the account options, a wage class with its items, a period enum item, audited settle voucher 1
 * with one line and the person row. Dispose clears the user. Tests reach services through
 * ServiceFactory and check effects with raw SQL through Value. They cover settle vouchers, the
 * to-be-audited list, tax tables and opening wages, the mobile payslip with its password and SMS
 * code, and the salary sum report.
 */
using Ufida.T.BAP.Base.Report;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.PRT.Interface;
using Ufida.T.WA.DTO;
using Ufida.T.WA.Interface;
using Xunit;

namespace Ufida.T.Tests.WA
{
    /// <summary>账套 acc1：工资类别 1 含预置工资项 1 应发合计、2 实发合计和工资项 3 基本工资；2026-12 的结算单 1（已审）有人员 7 的一行；手机查询无需密码。</summary>
    public class PayrollServiceTests : IDisposable
    {
        /// <summary>
        /// The GUID makes each instance's folder distinct; xUnit builds a new instance for every
        /// test, so no test sees another's rows.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "tplus-055-" + Guid.NewGuid().ToString("N"));

        public PayrollServiceTests()
        {
            // Set before the seeding below so the inserts land in this instance's folder.
            DBSessionFactory.UseDataFolder(root);
            // Person 7 matches the idPerson on the seeded voucher line, which the payslip tests
            // read back.
            SetUser(7);
            // Voucher 1 refers to enum item 5 as its period. Its line values 5000/4500/5000 are
            // the figures the payslip and recalculation asserts build on; some tests later update
            // the PieceWage and MBWageQueryConfig rows.
            DBSessionFactory.getDBSession().executeNonQuery("insert into eap_accInformation (name,value,SysID) values ('Wages','1','SM'),('PieceWage','0','SM'),('WarehousingLogisticsWage','0','SM');" +
                "insert into AA_WageClass values (1,'01','工资','01',1,1);" +
                "insert into AA_SalaryItem values (3,'0102','基本工资',51526,3,'0104',0,null,null);" +
                "insert into AA_Wage values (1,1,1,1),(2,1,2,1),(3,1,3,1); insert into eap_EnumItem (id,code,name) values ('5','2026-12','2026-12');" +
                "insert into WA_WagesSettleVoucher (id,code,idWagesType,WagesPeriodNew,WagesYear,WagesMonth,VoucherState,auditor) values (1,'2026-12001',1,5,2026,12,189,'u1');" +
                "insert into WA_WagesSettleVoucher_b (id,idWagesSettleVoucherDTO,idPerson,WI_1,WI_2,WI_3) values (1,1,7,5000,4500,5000);" +
                "insert into AA_Person (id,code,name) values (7,'P07','王芳')");
        }

        public void Dispose() { TPContext.Current.SetUser(null); }

        /// <summary>
        /// Takes object so a test can pass null and query as a user with no person. The session
        /// date is 2026-12-13, in period 12 of 2026, the seeded voucher's period.
        /// </summary>
        private static void SetUser(object personId)
        {
            TPContext.Current.SetUser(new UserInfo("u1", "", "acc1", new DateTime(2026, 12, 13), "1", 2026, 12) { UserID = "1", PersonId = personId });
        }

        /// <summary>
        /// Asserts compare the result with a long, string or decimal, so the expected type must
        /// match what each query yields.
        /// </summary>
        private static object Value(string sql) { return DBSessionFactory.getDBSession().findValue(sql); }

        [Fact]
        public void J200_last_voucher_copied_into_a_new_period_given_out_and_listed_to_audit()
        {
            IWagesSettleVoucher service = ServiceFactory.getService<IWagesSettleVoucher>();
            // "1" is the wage type id of the seeded voucher.
            WagesSettleVoucherDTO last = service.FindLastedWagesSettleVoucher("1");
            Assert.Equal("2026-12001", last.Code);
            // The copy for period "6" carries the single line over and gets its own code, 6001.
            WagesSettleVoucherDTO copy = service.CopyPreviewWagesSettleVoucher("1", "6");
            Assert.Equal("6001", copy.Code);
            Assert.Single(copy.Details);
            service.Create(copy);
            Assert.Equal("6001", service.DoHaveVoucher("6", "1"));
            // Create stored the copy as voucher 2 with the copied line for person 7.
            Assert.Equal(7L, Value("select idPerson from WA_WagesSettleVoucher_b where idWagesSettleVoucherDTO=2"));
            service.GiveOut(last);
            // GiveOut writes the checked value into voucher 1's IsGiveOut column.
            Assert.Equal(56371L, Value("select IsGiveOut from WA_WagesSettleVoucher where id=1"));
            // the to-be-audited list as REST asks it: the registry's to-be-audited service hands WA08 to the payroll module
            Assert.Contains("from WA_WagesSettleVoucher as WagesSettleVoucherDTO", ServiceFactory.getService<IToBeAudit>().Execute(new ToBeAuditQuery { ToBeAuditName = "WA08" }).DataRecordSql);
            // An unknown to-be-audited name yields null rather than an exception.
            Assert.Null(ServiceFactory.getService<IToBeAudit>().Execute(new ToBeAuditQuery { ToBeAuditName = "ZZ01" }));
            // recalculation: the voucher's 应发合计 / 实发合计 are its lines' items 010150 / 010195
            DBSessionFactory.getDBSession().executeNonQuery("insert into WA_WagesSettleVoucher_b (id,idWagesSettleVoucherDTO,idPerson,WI_1,WI_2,WI_3) values (9,1,8,3000,2800,3000)");
            Assert.Equal("", service.ReCalculate("1"));
            Assert.Equal("8000.0|7300.0", Value("select ShouldGiveOutTotal||'|'||ActualGiveOutTotal from WA_WagesSettleVoucher where id=1"));
        }

        [Fact]
        public void J200_voucher_saved_again_writes_each_line_by_its_state()
        {
            DBSessionFactory.getDBSession().executeNonQuery("insert into WA_WagesSettleVoucher_b (id,idWagesSettleVoucherDTO,idPerson,WI_1,WI_2,WI_3) values (2,1,8,3000,2800,3000)");
            IWagesSettleVoucher service = ServiceFactory.getService<IWagesSettleVoucher>();
            WagesSettleVoucherDTO dto = service.FindById(1);
            dto.Details[0].WI_3 = 5100;
            dto.Details[1].DTOStatus = DTOStatus.Deleted;
            dto.Details.Add(new WagesSettleVoucherDetailDTO { IdPerson = 9, WI_3 = 2000, DTOStatus = DTOStatus.New });
            service.Update(dto);
            Assert.Equal("7:5100,9:2000", Value("select group_concat(idPerson||':'||cast(WI_3 as int)) from (select * from WA_WagesSettleVoucher_b where idWagesSettleVoucherDTO=1 order by id)"));
        }

        [Fact]
        public void J200_to_be_audited_list_keeps_where_workflow_runs_the_vouchers_waiting_on_the_user()
        {
            // Task 1 waits on user "1" for voucher 2, task 2 belongs to user 5, and task 3 has
            // TaskStatus 1. Without workflow the SQL only ends in " and 1=1"; once IsNeedWorkFlow
            // is set, only entity 2 is kept.
            DBSessionFactory.getDBSession().executeNonQuery("insert into eap_WFTask (id,BizCode,EntityID,UserID,AuditorType,TaskStatus) values (1,'WA08','2','1',0,0),(2,'WA08','3','5',0,0),(3,'WA08','4','1',0,1)");
            IToBeAudit list = ServiceFactory.getService<IToBeAudit>();
            Assert.EndsWith(" and 1=1", list.Execute(new ToBeAuditQuery { ToBeAuditName = "WA08" }).DataRecordSql);
            DBSessionFactory.getDBSession().executeNonQuery("update SM_VoucherType set IsNeedWorkFlow=1");
            Assert.EndsWith(" and 1=1 and WagesSettleVoucherDTO.id in (N'2')", list.Execute(new ToBeAuditQuery { ToBeAuditName = "WA08" }).DataRecordSql);
        }

        [Fact]
        public void J201_downloaded_tax_table_replaces_its_name_and_opening_wages_are_kept()
        {
            // Two brackets: 0 to 3000 at 3, and 3000 to open at 10 with deduction 210.
            CloudTaxRateDTO cloud = new CloudTaxRateDTO { Name = "个税", UpdateDate = "2026-01-01", BaseLine = "5000" };
            cloud.TaxRates.Add(new CloudTaxRateDetailsDTO { Code = "1", Start = "0", End = "3000", RateValue = "3", RateDel = "0" });
            cloud.TaxRates.Add(new CloudTaxRateDetailsDTO { Code = "2", Start = "3000", End = "", RateValue = "10", RateDel = "210" });
            ITaxRate taxRate = ServiceFactory.getService<ITaxRate>();
            taxRate.SetDefaultTaxRate(cloud);
            // The repeated call and the call with a closed top bracket still leave one header and
            // two lines, so a table with the same name is replaced, not added. The max MaxLine
            // stays 3000.0, so the 9000 bound was not written.
            taxRate.SetDefaultTaxRate(cloud);
            cloud.TaxRates[1].End = "9000";
            taxRate.SetDefaultTaxRate(cloud);
            Assert.Equal("1|2|3000.0", Value("select (select count(*) from WA_TaxRate)||'|'||count(*)||'|'||max(MaxLine) from WA_TaxRate_b"));
            IInitialWage initial = ServiceFactory.getService<IInitialWage>();
            InitialWageHeadDTO head = new InitialWageHeadDTO { Code = "2026", DTOStatus = DTOStatus.New };
            head.InitialWage.Add(new InitialWageDTO { IdPerson = 7, CumIncidence = 60000 });
            initial.Save(head);
            int total, pages;
            // The saved 60000 is read back from the first returned row; the total and page outputs
            // are not checked.
            Assert.Equal(60000m, Convert.ToDecimal(initial.GetInitialWage(1, 10, "", "", "", out total, out pages).DataTable.Rows[0]["CumIncidence"]));
            Assert.True(initial.ExistBackVoucher());
        }

        [Fact]
        public void J202_payslip_shows_the_persons_audited_wages_sums_first_and_checks_the_sms_code()
        {
            IMBWeiXinService wx = ServiceFactory.getService<IMBWeiXinService>();
            // With no query password configured, the only page type offered is the payslip page.
            Assert.Equal(PageShowTypeEnum.QueryWagePageOfWA, Assert.Single(wx.GetWXShowPageType().PageShowType));
            MbWinXinResponseEntity detail = wx.QueryWageDetail("{\"WageClassID\":\"1\"}");
            // The two preset sum items come before item 3, with values from the seeded line.
            Assert.Equal("应发合计:5000,实发合计:4500,基本工资:5000", string.Join(",", detail.Data.Detail.Single().WageDetails.Select(w => w.WageName + ":" + w.WageValue)));
            Assert.True(wx.SenMobileCode("{\"UserMobileNum\":\"13800000000\"}").IsSucceed);
            // Sending a code succeeds; the wrong code "x" is refused with 1008.
            Assert.Equal(1008, wx.VerifyMobileCode("{\"PwdCode\":\"x\"}").ErrorMsg.Code);
            SetUser(null);
            // With no person on the user, the query fails with 1000.
            Assert.Equal(1000, ServiceFactory.getService<IMBWeiXinService>().QueryWageDetail("{}").ErrorMsg.Code);
        }

        [Fact]
        public void J202_query_password_is_kept_and_checked_and_a_disabled_employee_is_refused()
        {
            // Sets the query option and links user "1" to a mobile in the system session. After a
            // password is stored, the page type becomes the password page.
            DBSessionFactory.getDBSession().executeNonQuery("update eap_accInformation set value='56191' where name='MBWageQueryConfig'");
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user (id,name,mobile,UserID,cAcc_Num) values ('1','u1','13800000000','1',1)");
            IMBWeiXinService wx = ServiceFactory.getService<IMBWeiXinService>();
            Assert.True(wx.SetWagePwd("{\"WagePwd\":\"MTIzNA==\"}").IsSucceed);
            Assert.Equal(PageShowTypeEnum.InputPwdPage, Assert.Single(wx.GetWXShowPageType().PageShowType));
            Assert.True(wx.CheckWagePwd("{\"WagePwd\":\"MTIzNA==\"}").IsSucceed);
            // A different password gives 1003; once person 7 is disabled, the query gives 1006.
            Assert.Equal(1003, wx.CheckWagePwd("{\"WagePwd\":\"OTk5OQ==\"}").ErrorMsg.Code);
            DBSessionFactory.getDBSession().executeNonQuery("update AA_Person set disabled=1 where id=7");
            Assert.Equal(1006, ServiceFactory.getService<IMBWeiXinService>().QueryWageDetail("{\"WageClassID\":\"1\"}").ErrorMsg.Code);
        }

        [Fact]
        public void J202_query_password_set_while_the_query_option_is_unset_is_reported_failed()
        {
            // With the option empty, storing a password fails with 1001.
            DBSessionFactory.getDBSession().executeNonQuery("update eap_accInformation set value='' where name='MBWageQueryConfig'");
            MbWinXinResponseEntity set = ServiceFactory.getService<IMBWeiXinService>().SetWagePwd("{\"WagePwd\":\"MTIzNA==\"}");
            Assert.False(set.IsSucceed);
            Assert.Equal(1001, set.ErrorMsg.Code);
        }

        [Fact]
        public void J202_payslip_and_its_switch_behind_a_query_password_wait_for_the_password_checked()
        {
            // A fresh session slot means no earlier password check carries over; the user is then
            // set again.
            CallContext.SetData(SessionManager.SessionSlot, Guid.NewGuid().ToString()); // a new session
            SetUser(7);
            DBSessionFactory.getDBSession().executeNonQuery("update eap_accInformation set value='56191' where name='MBWageQueryConfig'");
            IMBWeiXinService wx = ServiceFactory.getService<IMBWeiXinService>();
            Assert.True(wx.SetWagePwd("{\"WagePwd\":\"MTIzNA==\"}").IsSucceed);
            // A query before the check gives 1003, and changing the option with a wrong password
            // gives 1004. After the correct check the query succeeds, so the check is kept for the
            // session.
            Assert.Equal(1003, wx.QueryWageDetail("{\"WageClassID\":\"1\"}").ErrorMsg.Code);
            Assert.Equal(1004, wx.SetWageQueryConfig("{\"IsSelected\":true,\"WagePwd\":\"OTk5OQ==\"}").ErrorMsg.Code);
            Assert.True(wx.CheckWagePwd("{\"WagePwd\":\"MTIzNA==\"}").IsSucceed);
            Assert.True(wx.QueryWageDetail("{\"WageClassID\":\"1\"}").IsSucceed);
        }

        [Fact]
        public void J202_page_types_start_the_piece_wage_years_with_its_enable_period()
        {
            // the account's year 2026 begins 2025-12-26; piece wage is on from that period
            DBSessionFactory.getDBSession().executeNonQuery("update eap_accInformation set value='1',idEnablePeriod=1 where name='PieceWage';" +
                "insert into SM_Period (id,currentyear,currentperiod,begindate,enddate) values (1,2026,1,'2025-12-26','2026-01-25')");
            Assert.Equal("2025", ServiceFactory.getService<IMBWeiXinService>().GetWXShowPageType().Data.PWCanStartYaer);
        }

        [Fact]
        public void J203_salary_sum_report_runs_through_the_report_dispatch_by_name_grouped_as_its_definition_is_a_sum()
        {
            // Adds 900 to person 7's 4500, giving 5400, and a 2800 line for person 8.
            DBSessionFactory.getDBSession().executeNonQuery("insert into WA_WagesSettleVoucher_b (id,idWagesSettleVoucherDTO,idPerson,WI_1,WI_2,WI_3) values (2,1,7,1000,900,1000),(3,1,8,3000,2800,3000)");
            SearchPlanInfo plan = new SearchPlanInfo();
            plan.SearchPlanItems.Add(new SearchPlanItem { SearchItem = new SearchItem { FieldName = "WagesSettleVoucher_WagesType.Id" }, RealValue = "1", Selected = true });
            ReportQueryResult result = ReportEngine.Execute(new ReportQueryContext
            {
                ReportName = "WA_SalarySumRpt",
                ReportType = Ufida.T.EAP.ReportModel.ReportType.SumReport,
                SearchPlanInfo = plan,
                SqlResult = new ReportSqlResult
                {
                    SelectSql = "WagesSettleVoucherDetailDTO.idPerson, sum(WagesSettleVoucherDetailDTO.WI_2) as WI_2",
                    JoinSql = " from WA_WagesSettleVoucher WagesSettleVoucher join WA_WagesSettleVoucher_b WagesSettleVoucherDetailDTO on WagesSettleVoucherDetailDTO.idWagesSettleVoucherDTO=WagesSettleVoucher.id",
                    WhereSql = " where WagesSettleVoucher.idWagesType=1",
                    GroupBySql = "WagesSettleVoucherDetailDTO.idPerson"
                }
            });
            // Rows come back grouped by person, 7 before 8.
            Assert.Equal("7:5400, 8:2800", string.Join(", ", result.Data.Rows.Cast<System.Data.DataRow>().Select(r => r["idPerson"] + ":" + r["WI_2"])));
            // A report name with no dispatch target throws BusinessException.
            Assert.Throws<Ufida.T.EAP.ErrorInfo.BusinessException>(() => ReportEngine.Execute(new ReportQueryContext { ReportName = "WA_NoSuchRpt" }));
        }
    }
}
