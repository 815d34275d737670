using System;
using System.IO;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.IR.UIP;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.IR
{
    /// <summary>022-024 on an account the wizard makes (J098), with business rows only: the searches, templates and voucher metadata are the program's.</summary>
    public class WizardAccountTests
    {
        [Fact]
        public void J054_J062_on_a_wizard_made_account_a_scheme_saved_and_picked_through_the_panel_gives_the_double_list_its_rows()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "ir-wizard-" + Guid.NewGuid().ToString("N")));
            string ds = Wizard.MakeAccount(62, "n62", "pw62", "GL");
            Wizard.SignIn(62, "n62", "pw62");
            // the business rows (a customer, her bank account, statements and receipts) and a scheme S06 saved through the scheme page
            string rows = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/022/reconciliation.sql"));
            DBSessionFactory.getDBSession(ds).executeNonQuery(rows.Substring(rows.IndexOf("insert into AA_Partner")));
            Assert.DoesNotContain("error", IRTests.PlanPage("save", "{'menuCode':'ARAP0601','mdlCode':'card1','ListTableDic':{'FromVoucherDetails':{},'ToVoucherDetails':{}},'data':" + Newtonsoft.Json.JsonConvert.SerializeObject(IRTests.Card("S06")) + "}"));
            // opened from its menu the double list lists nothing; its panel's 确定 picks S06, and the double list shows both lists of it
            Assert.DoesNotContain("<td>", IRTests.DoubleListPage("Yes"));
            new IRInteReconciliationDoubleListSearchController().logOutFunction();
            IRTests.Pick("S06", "", "");
            Assert.Equal("11,12,13,21,22", string.Join(",", System.Text.RegularExpressions.Regex.Matches(IRTests.DoubleListPage("No"), "<tr><td>(\\d+)</td>").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value)));
        }
    }
}
