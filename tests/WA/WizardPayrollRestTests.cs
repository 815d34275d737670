/*
 * Drives the payroll services of a newly made account through the REST gateway and checks each
 * answer against the account's own tables. The constructor's steps must run in order: a new data
 * folder, then the account and a session on it, then a token. Each test seeds wage tables with SQL
 * through db, calls Rest, and reads the stored rows back through the same session. Rest sends
 * every call with that one token, and Dispose logs the token out.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.Tests.Platform;
using Ufida.T.Tests.Rest;
using Xunit;

namespace Ufida.T.Tests.WA
{
    /// <summary>055's payroll services over REST (lanmeria.WA.*) with a token of account 70's administrator (a copy's year and month, the detail report's print finder); the wizard makes the account with the wage module (its wage periods 202601-202612, ids 94412-94423).</summary>
    public class WizardPayrollRestTests : IDisposable
    {
        private readonly DBSession db;
        private readonly string token;

        public WizardPayrollRestTests()
        {
            // xUnit builds a new instance for each test, so each test gets its own empty data
            // folder and its own account.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-055r-" + Guid.NewGuid().ToString("N")));
            db = DBSessionFactory.getDBSession(Wizard.MakeAccount(70, "a70", "pw70", "Wages"));
            TPContext.Current.SetUser(null);
            string got = RestTests.Call("/tplus/api/v1/Authorization/GetToken", "POST", "{\"UserName\":\"a70\",\"Password\":\"pw70\",\"AccountNumber\":\"70\",\"LoginDate\":\"2026-12-13\"}", null, "application/json");
            // The answer carries a four-character status prefix before its JSON, the same shape
            // Rest checks for 200; Item2 of that JSON is the token.
            token = (string)JToken.Parse(got.Substring(4))["Item2"];
        }

        public void Dispose()
        {
            RestTests.Call("/tplus/api/v1/Authorization/Logout", "POST", auth: "token " + token);
            TPContext.Current.SetUser(null);
        }

        /// <summary>lanmeria.WA.&lt;service&gt;.&lt;method&gt; with its arguments; answers the result's Value.</summary>
        private JToken Rest(string method, string args)
        {
            // The method name and the raw args JSON are wrapped into one object and URL-escaped as
            // the Api form field; args must already be valid JSON, because it is spliced in as
            // text.
            string result = RestTests.Call("/tplus/api/rest", "POST", "Api=" + Uri.EscapeDataString("{\"MethodName\":\"lanmeria.WA." + method + "\",\"Args\":" + args + "}"), "token " + token);
            Assert.StartsWith("200", result);
            return JToken.Parse(result.Substring(4))["Value"];
        }

        [Fact]
        public void J200_voucher_audited_and_next_voucher_persons_on_it_and_next_period_answered_from_the_account()
        {
            // Two vouchers of wage type 1 sit in consecutive periods, 94422 (2026-11) and 94423
            // (2026-12); persons 7 and 8 are on the first voucher and person 9 only on the second.
            db.executeNonQuery("insert into WA_WagesSettleVoucher (id,code,idWagesType,WagesPeriodNew,WagesYear,WagesMonth,VoucherState) values (1,'2026-11001',1,94422,2026,11,181),(2,'2026-12021',1,94423,2026,12,181);" +
                "insert into WA_WagesSettleVoucher_b (id,idWagesSettleVoucherDTO,idPerson,WI_1) values (1,1,7,5000),(2,1,8,3000),(3,2,9,4000)");
            // Voucher 2 makes a round trip: FindById's answer is serialized back unindented and
            // passed as the dto argument of the audit call.
            Rest("WagesSettleVoucher.CheckAuditForDALREVIK", "{\"dto\":" + Rest("WagesSettleVoucher.FindById", "{\"id\":\"2\"}").ToString(Newtonsoft.Json.Formatting.None) + "}");
            Assert.Equal("a70|189", db.findValue("select auditor||'|'||VoucherState from WA_WagesSettleVoucher where id=2"));
            // Voucher 1 has a later voucher in period 94423 and voucher 2 has none; each bool
            // JValue prints as True or False.
            Assert.Equal("True,False", Rest("WagesSettleVoucher.AjdustHaveNextVoucher", "{\"voucherID\":\"1\"}") + "," + Rest("WagesSettleVoucher.AjdustHaveNextVoucher", "{\"voucherID\":\"2\"}"));
            // Of persons 7, 9 and 8, only those with lines in period 94422 come back, as 7,8;
            // person 9 is on the later voucher.
            Assert.Equal("7,8", (string)Rest("WagesSettleVoucher.GetExistPersonID", "{\"wageType\":\"1\",\"wagePeriod\":\"94422\",\"strPersonID\":\"7,9,8\"}"));
            Assert.Equal("94423 2026.12", (string)Rest("WagesSettleVoucher.GetNewPeriod", "{\"wagesPeriod\":\"94422\",\"Type\":\"\"}").SelectToken("Id") + " " + Rest("WagesSettleVoucher.GetNewPeriod", "{\"wagesPeriod\":\"94422\",\"Type\":\"\"}").SelectToken("Name"));
        }

        [Fact]
        public void J200_copy_for_a_new_period_stored_under_its_year_and_month_and_the_range_printed_with_the_persons_lines()
        {
            db.executeNonQuery("insert into WA_WagesSettleVoucher (id,code,idWagesType,WagesPeriodNew,WagesYear,WagesMonth,VoucherState) values (1,'202611001',1,94422,2026,11,181);" +
                "insert into WA_WagesSettleVoucher_b (id,idWagesSettleVoucherDTO,idPerson,WI_1) values (1,1,7,5000),(2,1,8,3000),(3,1,9,4000)");
            Rest("WagesSettleVoucher.Create", "{\"dto\":" + Rest("WagesSettleVoucher.CopyPreviewWagesSettleVoucher", "{\"idWagesType\":\"1\",\"wagesPeriod\":\"94423\"}").ToString(Newtonsoft.Json.Formatting.None) + "}");
            Assert.Equal("2026-12", db.findValue("select WagesYear||'-'||WagesMonth from WA_WagesSettleVoucher where WagesPeriodNew=94423"));
            // Months are sorted as strings, which puts 11 before 12; the year's data holds the
            // seeded voucher and the created copy.
            Assert.Equal("11,12", string.Join(",", Rest("WagesSettleVoucher.GetYearData", "{\"sYear\":\"2026\"}")["DataTable"].Select(r => (string)r["WagesMonth"]).OrderBy(m => m)));
            JToken printed = Rest("WagesSettleVoucher.GetPrintDTOByWagesSettleDetailRpt", "{\"wagesType\":\"1\",\"wagesPeriodStart\":\"94422\",\"wagesPeriodEnd\":\"94423\",\"idPersons\":[\"7\",\"8\"]}");
            // Both periods print only persons 7 and 8, although period 94422 also holds person 9,
            // so the idPersons filter applies to each period's details.
            Assert.Equal("94422:7,8 94423:7,8", string.Join(" ", printed.Select(v => v["WagesPeriodNew"]["Id"] + ":" + string.Join(",", v["Details"].Select(d => (string)d["IdPerson"])))));
        }

        [Fact]
        public void J201_opening_wage_changed_for_import_is_kept_and_its_named_lines_deleted()
        {
            db.executeNonQuery("insert into WA_InitialWageHead (id,code) values (1,'2026'); insert into WA_InitialWage (id,idInitialWageHeadDTO,IdPerson,CumIncidence) values (1,1,7,60000),(2,1,8,61000)");
            JToken head = Rest("InitialWage.FindById", "{\"id\":\"1\"}");
            head["InitialWage"][1]["CumIncidence"] = 62000;
            // Only the second line is edited and given DTOStatus 2 before the whole head is sent
            // back.
            head["InitialWage"][1]["DTOStatus"] = 2;
            Rest("InitialWage.UpdateForImportExport", "{\"dto\":" + head.ToString(Newtonsoft.Json.Formatting.None) + "}");
            // Rows are joined in id order and the amounts are cast to int, so the unchanged first
            // line and the edited second line read 7:60000,8:62000.
            Assert.Equal("7:60000,8:62000", db.findValue("select group_concat(IdPerson||':'||cast(CumIncidence as int)) from (select * from WA_InitialWage order by id)"));
            Rest("InitialWage.OADeleteDetails", "{\"dto\":" + head.ToString(Newtonsoft.Json.Formatting.None) + ",\"detailName\":\"InitialWage\"}");
            Assert.Equal(0L, db.findValue("select count(*) from WA_InitialWage"));
        }
    }
}
