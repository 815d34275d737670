using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.IR.BP;
using Ufida.T.IR.DTO;
using Ufida.T.IR.Interface;
using Ufida.T.IR.UIP;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.IR
{
    /// <summary>022-024 on a wizard-made account (J098) with business rows only: the scheme card's choices are the account's own.</summary>
    public class WizardIRSchemeCardChoicesTests
    {
        [Fact]
        public void J059_a_scheme_made_from_the_cards_choices_with_生单条件_57674_generates_in_the_double_list()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "ir-choices-" + Guid.NewGuid().ToString("N")));
            string ds = Wizard.MakeAccount(82, "a82", "pw82", "GL");
            Wizard.SignIn(82, "a82", "pw82");
            string rows = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/022/reconciliation.sql"));
            DBSessionFactory.getDBSession(ds).executeNonQuery(rows.Substring(rows.IndexOf("insert into AA_Partner")));
            // the card as the door's create builds it: each choice taken from its list
            JObject panels = JObject.Parse(IRTests.PlanPage("create", "{'menuCode':'ARAP0601','mdlCode':'card1'}"));
            Func<string, string, JArray> list = (panel, code) => (JArray)panels[panel].First(c => (string)c["code"] == code)["data"];
            Func<JArray, string, string, JToken> field = (fields, voucher, code) => fields.Single(f => (string)f["VoucherCode"] == voucher && (string)f["code"] == code);
            JToken from = field(list("panel2", "FromVoucherDetails"), "BankAccountStatement", "Amount"), tc = field(list("panel2", "FromVoucherDetails"), "ArapReceiveVoucher", "OrigAmount");
            JToken to = field(list("panel3", "ToVoucherDetails"), "ArapReceiveVoucher", "ArapMultiSettleDetails.OrigAmount");   // 原币金额(表体): the receipt's settle line
            System.Data.DataTable card = IRTests.Card("S07");
            card.Rows[0]["SuccessCreateFlag"] = (string)list("panel3", "SuccessCreateFlag").Single(i => (string)i["id"] == "57674")["id"];
            card.Rows[0]["ReconciliationDimension"] = (string)list("panel2", "ReconciliationDimension")[0]["id"];
            card.Rows[0]["BillType"] = (string)list("panel4", "BillType")[0]["id"];
            string rule = "{'columns':[{'fieldName':'FromField'},{'fieldName':'FromName'},{'fieldName':'FromNewName'},{'fieldName':'IsFormula'},{'fieldName':'Formula'},{'fieldName':'FormulaEditing'},{'fieldName':'TCField'},{'fieldName':'TCName'},{'fieldName':'TCNewName'},{'fieldName':'TCIsFormula'},{'fieldName':'TCFormula'},{'fieldName':'TCFormulaEditing'},{'fieldName':'IsAmount'},{'fieldName':'IsChecked'},{'fieldName':'Direction'}]," +
                "'dataArry':[['" + from["code"] + "','" + from["name"] + "','" + from["name"] + "','False','','','@f','@n','@n','False','','','True','True','True']]}";
            Assert.DoesNotContain("error", IRTests.PlanPage("save", "{'menuCode':'ARAP0601','mdlCode':'card1','ListTableDic':{'FromVoucherDetails':" + rule.Replace("@f", (string)tc["code"]).Replace("@n", (string)tc["name"]) +
                ",'ToVoucherDetails':" + rule.Replace("@f", (string)to["code"]).Replace("@n", (string)to["name"]) + "},'data':" + Newtonsoft.Json.JsonConvert.SerializeObject(card) + "}"));
            // the double list on S07: its rule asks generation to succeed; the statements ticked against the receipts by the rule picked, 11 generates a receipt of its partner of its amount (onto the settle line picked)
            IRTests.Pick("S07", "", "");
            IRInteReconciliationDoubleListController page = new IRInteReconciliationDoubleListController { SearchName = "IR_InteRecoDoubleList" };
            Assert.Equal("checked", page.GetCreateRuleFromSchemeCode("S07"));
            Assert.Equal("0", page.AutoTick("", "")[0]);
            string server = Path.Combine(Path.GetTempPath(), "ir-server-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(server);
            File.Copy(typeof(CreateVoucherBase).Assembly.Location, server + "\\Ufida.T.IR.BP.dll");
            Environment.SetEnvironmentVariable("TPLUS_ServerPath", server);
            ServiceFactory.getService<IIRInteReconciliationSettlementInfoSettingService>().Save(new IRInteReconciliationSettlementInfoSettingDTO { IdSettleStyle = "3", IdBankAccount = "1" }, "S07");
            Dictionary<string, int> result = page.BatchGenVoucher("S07", new[] { "11,3" });
            Environment.SetEnvironmentVariable("TPLUS_ServerPath", null);
            Assert.Equal("1|0", result["Success"] + "|" + result["Fail"]);
            Assert.Equal("1|11|100.0", DBSessionFactory.getDBSession(ds).findValue("select idpartner || '|' || beiVoucherID || '|' || origAmount from ARAP_ReceivePayment where id=23"));
        }
    }
}
