/*
 * Exercises retail receipts and settlements against a new database for each test instance. The
 * constructor points the data layer at a new temporary folder, signs in a user on the shared
 * context and builds a two-year period calendar with retail enabled. Tests insert rows with raw
 * SQL, call the business objects and helpers, then assert on the error codes thrown or on the
 * values written back to the DTOs and tables. The last test writes the POS port configuration into
 * a temporary site folder named by an environment variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.RE.BE;
using Ufida.T.RE.DTO;
using Ufida.T.SA.DTO;
using Ufida.T.SM.PeriodSetting.Service;
using Xunit;

namespace Ufida.T.Tests.RE
{
    /// <summary>J088-J091: retail receipts, settlements, partner merge and the POS port.</summary>
    public class RetailTests
    {
        /// <summary>
        /// Session opened only after the data folder and user are set, so it reads and writes this
        /// instance's own database.
        /// </summary>
        private readonly DBSession db;

        public RetailTests()
        {
            // A new GUID-named folder for each instance keeps every test's database apart from the
            // others.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-034-" + Guid.NewGuid().ToString("N")));
            // Signs in a user on the shared context, which the business objects and voucher-date
            // checks below read for the data source, login date and year.
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "acc034", IsLogin = true, LoginDate = new DateTime(2026, 12, 13), AccountantYear = 2026 });
            db = DBSessionFactory.getDBSession();
            // retail enabled from 2026-01; a date after the login date is "later than the system date"
            Calendar(db, "Retail");
        }

        /// <summary>The account's months of 2026 and 2027 (SM_Period) and the modules given enabled (eap_accInformation), from the first period of the login year.</summary>
        internal static void Calendar(DBSession db, params string[] modules)
        {
            // Both years get twelve periods running from the first to the last day of the year, so
            // a date in the following year still finds a period.
            foreach (int year in new[] { 2026, 2027 }) PeriodService.Creates(db, new PeriodService().GenerateAccPeriods(year, 12, new DateTime(year, 1, 1), new DateTime(year, 12, 31)));
            // Insert-if-absent followed by an update makes repeated calls harmless: an existing
            // module row is not duplicated, and its value ends up '1' either way.
            foreach (string module in modules) db.executeNonQuery("insert into eap_accInformation (name) select @name where not exists (select 1 from eap_accInformation where name=@name); update eap_accInformation set value='1' where name=@name", new System.Data.SqlClient.SqlParameter("@name", module));
        }

        /// <summary>
        /// Builds an unsaved settlement with one source detail per tax amount, each with amount,
        /// tax amount and settle amount equal to it and no deduction rate; Create later spreads the
        /// write-off amount over these lines.
        /// </summary>
        private static RetailSettleDTO Settle(decimal wipeChange, params decimal[] taxAmounts)
        {
            RetailSettleDTO dto = new RetailSettleDTO { Code = "RS-1", VoucherDate = new DateTime(2026, 12, 13), WipeChange = wipeChange };
            foreach (decimal t in taxAmounts) dto.Details.Add(new RetailSettleDetailDTO { IsSource = true, TaxAmount = t, Amount = t, SettleTaxAmount = t, DeductionRate = 0m });
            return dto;
        }

        [Fact]
        public void J088_retail_is_read_and_its_date_checked_against_the_enabled_periods()
        {
            db.executeNonQuery("insert into RE_Retail (id, code) values (1, 'RE-1')");
            RetailDTO retail = new Retail().FindById(1);
            Assert.Equal("RE-1", retail.Code);
            ValidateHelper.CheckVoucherDate(retail, new DateTime(2026, 12, 13));
            // The year before the calendar has no periods, so the check refuses it with 014.
            Assert.Equal("UA_Common_Biz_Voucher_014", Assert.Throws<BusinessException>(() => ValidateHelper.CheckVoucherDate(retail, new DateTime(2025, 6, 1))).Message);
            // This date has a period but lies after the signed-in user's login date, which gives
            // 017 instead.
            Assert.Equal("UA_Common_Biz_Voucher_017", Assert.Throws<BusinessException>(() => ValidateHelper.CheckVoucherDate(retail, new DateTime(2027, 1, 2))).Message);
        }

        [Fact]
        public void J088_date_before_the_period_retail_is_switched_on_from_is_refused()
        {
            // Moves retail's enable period to the sixth period of the first year, so an earlier
            // date is refused and that period's first day is accepted.
            db.executeNonQuery("update eap_accInformation set idEnablePeriod=(select id from SM_Period where currentyear=2026 and currentperiod=6) where name='Retail'");
            Assert.Equal("UA_Common_Biz_Voucher_014", Assert.Throws<BusinessException>(() => ValidateHelper.CheckVoucherDate(new RetailDTO(), new DateTime(2026, 3, 10))).Message);
            ValidateHelper.CheckVoucherDate(new RetailDTO(), new DateTime(2026, 6, 1));
        }

        [Fact]
        public void J089_settlement_spreads_the_write_off_from_the_smallest_line_and_totals_it()
        {
            RetailSettleDTO dto = Settle(40m, 30m, 50m);
            new RetailSettle().Create(dto);
            Assert.Equal("30 10", dto.Details[0].WipeChange + " " + dto.Details[1].WipeChange);
            Assert.Equal(80m, dto.TotalSettleTaxAmount);
            Assert.Equal(80m, Convert.ToDecimal(db.findValue("select TotalAmount from RE_RetailSettle where code='RS-1'")));
            // A term receipt with 30 credit days gets a maturity 30 days after the voucher date,
            // which here crosses into the next year.
            dto.ReceiveType = SaleReciveType.Term;
            dto.SettleCustomer = new PartnerDTO { SaleCreditDays = 30 };
            Assert.Equal(new DateTime(2027, 1, 12), new GetRecivingMaturityStrategy().GetRecivingMaturity(dto));
        }

        [Fact]
        public void Settlement_due_before_its_date_or_on_a_changed_receipt_is_refused()
        {
            RetailSettleDTO dto = Settle(0m, 10m);
            // A maturity earlier than the voucher date makes Create refuse the settlement with
            // RE_RetailSettle_00007.
            dto.ReceivingMaturity = new DateTime(2026, 12, 1);
            Assert.Equal("RE_RetailSettle_00007", Assert.Throws<BusinessException>(() => new RetailSettle().Create(dto)).Message);
            db.executeNonQuery("insert into RE_Retail (id, code, ts) values (1, 'RE-1', 'ts2')");
            dto = Settle(0m, 10m);
            // The stored receipt carries ts2 while the merged line claims ts1, so Create sees the
            // receipt as changed and throws the concurrency code.
            dto.MergeReails.Add(new RetailDetailMergeDTO { SourceVoucherID = 1, SourceVoucherTs = "ts1" });
            Assert.Equal("BAP_VoucherConcurrency", Assert.Throws<BusinessException>(() => new RetailSettle().Create(dto)).Message);
        }

        [Fact]
        public void J090_merged_partner_is_replaced_in_settlements()
        {
            // Partner 5 is both the settle customer and the customer, so after the merge into 7
            // both columns of the one row must read 7.
            db.executeNonQuery("insert into RE_RetailSettle (id, code, idsettleCustomer, idcustomer) values (1, 'RS-1', 5, 5)");
            ReplacePartnerHelper.ReplacePartners(new PartnerDTO { ID = 5 }, new PartnerDTO { ID = 7 });
            Assert.Equal(1, db.getCount("RE_RetailSettle", "idsettleCustomer=7 and idcustomer=7"));
        }

        [Fact]
        public void J091_pos_port_config_is_written_with_the_virtual_directory()
        {
            // Site folder with an app subfolder, found through TPLUS_SitePath; SetPort writes
            // port.config beneath it.
            string site = Path.Combine(Path.GetTempPath(), "tplus-034-site-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(site, "app"));
            Environment.SetEnvironmentVariable("TPLUS_SitePath", site);
            SyncConfigFactory.GetInstance().SetPort("tplus");
            Assert.Contains("<VirtualDirectory>tplus</VirtualDirectory>", File.ReadAllText(Path.Combine(site, "app/port.config")));
        }
    }
}
