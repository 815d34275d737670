/*
 * Makes a wage-module account with one unaudited payroll voucher, signs in its user, and runs the
 * SQL that the to-be-audited service returns for WA08 against the default session, expecting
 * exactly that voucher back. Dispose clears the HTTP context and the current user.
 */
using System;
using System.IO;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.PRT.Interface;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.WA
{
    /// <summary>An account the wizard makes with the wage module, an unaudited payroll voucher its only row.</summary>
    public class WizardToBeAuditTests : IDisposable
    {
        public void Dispose() { System.Web.HttpContext.Current = null; TPContext.Current.SetUser(null); }

        [Fact]
        public void J200_to_be_audited_payroll_vouchers_listed_by_their_sql_on_a_wizard_made_account()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-055w-" + Guid.NewGuid().ToString("N")));
            string ds = Wizard.MakeAccount(92, "a92", "pw92", "Wages");
            DBSessionFactory.getDBSession(ds).executeNonQuery("insert into WA_WagesSettleVoucher (id,code,idWagesType,VoucherDate,maker) values (1,'2026-12001',1,'2026-12-13','a92')");
            Wizard.SignIn(92, "a92", "pw92");
            // The service answers only SQL text; the test runs that SQL itself and reads the Code
            // and BusiCode columns of each row.
            string sql = ServiceFactory.getService<IToBeAudit>().Execute(new ToBeAuditQuery { ToBeAuditName = "WA08" }).DataRecordSql;
            Assert.Equal("2026-12001|WA08", string.Join(",", DBSessionFactory.getDBSession().findDataTable(sql).Rows.Cast<System.Data.DataRow>().Select(r => r["Code"] + "|" + r["BusiCode"])));
        }
    }
}
