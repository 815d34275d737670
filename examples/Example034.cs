/*
 * Runs one of four retail jobs, chosen by the first input word, against the account database of
 * the user set up first. The jobs read back a receipt and check voucher dates, create a retail
 * settlement from line amounts and derive its maturity, replace a merged partner's id in
 * settlement rows, or write the POS port into the site's config. Run sets the user and calls
 * Calendar before the switch in every case, so each job sees the account's periods and the enabled
 * retail module. Example030 calls the same Calendar with other module names.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.RE.BE;
using Ufida.T.RE.DTO;
using Ufida.T.SA.DTO;
using Ufida.T.SM.PeriodSetting.Service;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 034: retail receipts read back (J088), a retail settlement saved with its write-off spread,
    /// totals and maturity (J089), a merged partner replaced in settlements (J090), the POS port (J091).
    /// Input: retail | settle &lt;wipeChange&gt; &lt;line tax amounts...&gt; | replace &lt;from&gt; &lt;to&gt; | port &lt;site dir&gt; &lt;virtual directory&gt;
    /// </summary>
    public static class Example034
    {
        public static void Run(string[] input)
        {
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "DS034", IsLogin = true, LoginDate = new DateTime(2026, 12, 13), AccountantYear = 2026 });
            DBSession db = DBSessionFactory.getDBSession();
            // retail enabled in 2026
            Calendar(db, "Retail");
            // An unknown first word matches no case, so Run ends after the setup without printing
            // anything.
            switch (input[0])
            {
                case "retail":
                    // Deleting every RE_Retail row first leaves the inserted row as the only
                    // receipt, so FindById(1) reads it and repeated runs give the same output.
                    db.executeNonQuery("delete from RE_Retail; insert into RE_Retail (id, code) values (1, 'RE-0001')");
                    RetailDTO retail = new Retail().FindById(1);
                    Console.WriteLine("J088 retail " + retail.Code + " storage rows " + retail.RetailStorageDetails.Count);
                    ValidateHelper.CheckVoucherDate(retail, new DateTime(2026, 12, 13));
                    Console.WriteLine("J088 voucher date 2026-12-13 checked");
                    // The second date lies before the year whose periods Calendar creates; a
                    // BusinessException from this check is printed instead of ending the run.
                    try { ValidateHelper.CheckVoucherDate(retail, new DateTime(2025, 6, 1)); }
                    catch (Ufida.T.EAP.ErrorInfo.BusinessException e) { Console.WriteLine("J088 voucher date 2025-06-01 refused: " + e.Message); }
                    break;
                case "settle":
                    // The detail, merge and multi-settle lists start empty so that the loop and
                    // Create can add to them; WipeChange is the amount to be written off across
                    // the lines.
                    RetailSettleDTO settle = new RetailSettleDTO { Code = "RS-0001", VoucherDate = new DateTime(2026, 12, 13), WipeChange = decimal.Parse(input[1]), Details = new List<RetailSettleDetailDTO>(), MergeReails = new List<RetailDetailMergeDTO>(), MutiSettleDetails = new List<RetailMutiSettleDetailDTO>() };
                    // Each argument after the write-off becomes one source line with equal tax
                    // amount, amount and settle tax amount and no deduction, so `settle 0.3 10 20`
                    // gives two lines of 10 and 20.
                    for (int i = 2; i < input.Length; i++)
                        settle.Details.Add(new RetailSettleDetailDTO { IsSource = true, TaxAmount = decimal.Parse(input[i]), Amount = decimal.Parse(input[i]), SettleTaxAmount = decimal.Parse(input[i]), DeductionRate = 0m });
                    // The lines below print what Create leaves in each line's WipeChange, in the
                    // totals and in the settlement's ID.
                    new RetailSettle().Create(settle);
                    foreach (RetailSettleDetailDTO d in settle.Details) Console.WriteLine("J089 line " + d.TaxAmount + " write-off " + d.WipeChange);
                    Console.WriteLine("J089 total " + settle.TotalAmount + " settle tax amount " + settle.TotalSettleTaxAmount + " id " + settle.ID);
                    // A term receipt with 30 credit days on the settle customer is what the
                    // maturity strategy gets, together with the voucher date set above.
                    settle.ReceiveType = SaleReciveType.Term;
                    settle.SettleCustomer = new PartnerDTO { SaleCreditDays = 30 };
                    Console.WriteLine("J089 maturity " + new GetRecivingMaturityStrategy().GetRecivingMaturity(settle).ToString("yyyy-MM-dd"));
                    break;
                case "replace":
                    // int.Parse limits the text concatenated into the SQL to a number, and both
                    // customer columns start as the from partner, so the printout shows whether
                    // each one was replaced.
                    db.executeNonQuery("delete from RE_RetailSettle; insert into RE_RetailSettle (id, code, idsettleCustomer, idcustomer) values (1, 'RS-1', " + int.Parse(input[1]) + ", " + int.Parse(input[1]) + ")");
                    ReplacePartnerHelper.ReplacePartners(new PartnerDTO { ID = input[1] }, new PartnerDTO { ID = input[2] });
                    Console.WriteLine("J090 settle customer " + db.findValue("select idsettleCustomer from RE_RetailSettle where id=1") + " customer " + db.findValue("select idcustomer from RE_RetailSettle where id=1"));
                    break;
                case "port":
                    // SetPort is expected to write app/port.config under this site path, so the
                    // app folder is created first and the file is read back afterwards.
                    Environment.SetEnvironmentVariable("TPLUS_SitePath", input[1]);
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(input[1], "app"));
                    SyncConfigFactory.GetInstance().SetPort(input[2]);
                    Console.WriteLine("J091 " + System.IO.File.ReadAllText(System.IO.Path.Combine(input[1], "app/port.config")));
                    break;
            }
        }

        /// <summary>The account's calendar: the months of 2026 (SM_Period) and the modules given enabled (eap_accInformation), from the
        /// first period of the login year as the platform's function enable answers.</summary>
        internal static void Calendar(DBSession db, params string[] modules)
        {
            // Periods are generated only when none exist for that year, so repeated runs keep the
            // existing ones; the twelve generated periods span the whole year.
            if (db.getCount("SM_Period", "currentyear=2026") == 0) PeriodService.Creates(db, new PeriodService().GenerateAccPeriods(2026, 12, new DateTime(2026, 1, 1), new DateTime(2026, 12, 31)));
            // Each module's row is deleted and then inserted again with value '1', so a name
            // appears only once however often Calendar runs.
            foreach (string module in modules)
                db.executeNonQuery("delete from eap_accInformation where name=@name; insert into eap_accInformation (name, value) values (@name, '1')", new System.Data.SqlClient.SqlParameter("@name", module));
        }
    }
}
