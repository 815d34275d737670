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
    /// <summary>Issue 182: 055's payroll copy and the detail report's print finder over REST (lanmeria.WA.*) with a token of account 102's administrator; the wizard makes the account with the wage module (wage periods 202611, 202612 are ids 94422, 94423).</summary>
    public class WizardPayrollCopyPrintRestTests : IDisposable
    {
        private readonly DBSession db;
        private readonly string token;

        public WizardPayrollCopyPrintRestTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-055c-" + Guid.NewGuid().ToString("N")));
            db = DBSessionFactory.getDBSession(Wizard.MakeAccount(102, "a102", "pw102", "Wages"));
            TPContext.Current.SetUser(null);
            string got = RestTests.Call("/tplus/api/v1/Authorization/GetToken", "POST", "{\"UserName\":\"a102\",\"Password\":\"pw102\",\"AccountNumber\":\"102\",\"LoginDate\":\"2026-12-13\"}", null, "application/json");
            token = (string)JToken.Parse(got.Substring(4))["Item2"];
        }

        public void Dispose()
        {
            RestTests.Call("/tplus/api/v1/Authorization/Logout", "POST", auth: "token " + token);
            TPContext.Current.SetUser(null);
        }

        private JToken Rest(string method, string args)
        {
            string result = RestTests.Call("/tplus/api/rest", "POST", "Api=" + Uri.EscapeDataString("{\"MethodName\":\"lanmeria.WA.WagesSettleVoucher." + method + "\",\"Args\":" + args + "}"), "token " + token);
            Assert.StartsWith("200", result);
            return JToken.Parse(result.Substring(4))["Value"];
        }

        [Fact]
        public void J200_copy_for_a_new_period_stored_under_its_year_and_month_and_the_range_printed_with_the_persons_lines()
        {
            db.executeNonQuery("insert into WA_WagesSettleVoucher (id,code,idWagesType,WagesPeriodNew,WagesYear,WagesMonth,VoucherState) values (1,'202611001',1,94422,2026,11,181);" +
                "insert into WA_WagesSettleVoucher_b (id,idWagesSettleVoucherDTO,idPerson,WI_1) values (1,1,7,5000),(2,1,8,3000),(3,1,9,4000)");
            Rest("Create", "{\"dto\":" + Rest("CopyPreviewWagesSettleVoucher", "{\"idWagesType\":\"1\",\"wagesPeriod\":\"94423\"}").ToString(Newtonsoft.Json.Formatting.None) + "}");
            Assert.Equal("2026-12", db.findValue("select WagesYear||'-'||WagesMonth from WA_WagesSettleVoucher where WagesPeriodNew=94423"));
            Assert.Equal("11,12", string.Join(",", Rest("GetYearData", "{\"sYear\":\"2026\"}")["DataTable"].Select(r => (string)r["WagesMonth"]).OrderBy(m => m)));
            JToken printed = Rest("GetPrintDTOByWagesSettleDetailRpt", "{\"wagesType\":\"1\",\"wagesPeriodStart\":\"94422\",\"wagesPeriodEnd\":\"94423\",\"idPersons\":[\"7\",\"8\"]}");
            Assert.Equal("94422:7,8 94423:7,8", string.Join(" ", printed.Select(v => v["WagesPeriodNew"]["Id"] + ":" + string.Join(",", v["Details"].Select(d => (string)d["IdPerson"])))));
        }
    }
}
