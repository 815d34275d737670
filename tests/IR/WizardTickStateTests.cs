using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.SearchControl;
using Ufida.T.IR.UIP;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.IR
{
    /// <summary>022-024 on a wizard-made account (J098): the double list's panel with the shipped tick state (未勾对 as shown) and the other party's boxes.</summary>
    public class WizardTickStateTests
    {
        /// <summary>The double list's panel as the web app renders it, and its 确定 as its script does: the boxes shown, those titled in typed
        /// replaced, become the plan of each style the double list reads; it frees the page's lock; the double list's page then.</summary>
        private static string PanelOK(Dictionary<string, string> typed)
        {
            StringWriter panel = new StringWriter();
            System.Web.HttpContext.Current = new System.Web.HttpContext(new IRTests.SiteRequest(panel, "controller=Ufida.T.IR.UIP.IRInteReconciliationDoubleListSearchController,Ufida.T.IR.UIP&SearchName=IR_InteRecoDoubleList"));
            new Ufida.T.BAP.Web.Voucher.VoucherSearch.VoucherSearchView { AppRelativeVirtualPath = "~/BAPView/VoucherSearch.aspx" }.ProcessRequest(System.Web.HttpContext.Current);
            System.Web.HttpContext.Current.Response.Flush();
            System.Web.HttpContext.Current = null;
            string html = panel.ToString();
            List<SearchItemValue> values = new List<SearchItemValue>();
            foreach (Match box in Regex.Matches(html, "FieldTitle:\"([^\"]*)\".*?BeginControl:document.getElementById\\('([^']*)'\\),itemID:'(\\d+)'"))
            {
                string id = box.Groups[2].Value, title = box.Groups[1].Value;
                Match select = Regex.Match(html, "<select[^>]* id=\"" + id + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline);
                string shown = select.Success ? Regex.Match(select.Groups[1].Value, "<option value=\"([^\"]*)\" selected").Groups[1].Value : Regex.Match(html, "value=\"([^\"]*)\" id=\"" + id + "\"").Groups[1].Value;
                values.Add(new SearchItemValue { itemID = box.Groups[3].Value, B = typed.ContainsKey(title) ? typed[title] : shown, E = "" });
                typed.Remove(title);
            }
            Assert.Empty(typed);
            foreach (string style in new[] { "QueryDefault", "Voucher" })
                AjaxSearchHelp.GetSqlWhere4ClientData(System.Xml.Linq.XElement.Parse(AjaxSearchHelp.GetCurrentSearchPlanXml("IR_InteRecoDoubleList", style, "")).Attribute("ID").Value, values);
            new IRInteReconciliationDoubleListSearchController().logOutFunction();
            return IRTests.DoubleListPage("No");
        }

        /// <summary>The rows of both grids: each one's ID and its tick state as shown</summary>
        private static string Rows(string page)
        {
            return string.Join(",", Regex.Matches(page, "<tr><td>(\\d+)</td>(?:(?!</tr>).)*?<td>(已勾对|未勾对)</td>").Cast<Match>().Select(m => m.Groups[1].Value + " " + m.Groups[2].Value));
        }

        [Fact]
        public void J054_J055_J062_statements_ticked_by_AutoTick_are_listed_as_ticked_and_not_paired_again_and_a_typed_other_party_account_filters_the_list()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "ir-tick-" + Guid.NewGuid().ToString("N")));
            string ds = Wizard.MakeAccount(63, "n63", "pw63", "GL");
            Wizard.SignIn(63, "n63", "pw63");
            // the business rows (statements 11-13, 13 from another account 6333, receipts 21-22) and scheme S06 matching the amount, saved through the scheme page
            DBSession db = DBSessionFactory.getDBSession(ds);
            string rows = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/022/reconciliation.sql"));
            db.executeNonQuery(rows.Substring(rows.IndexOf("insert into AA_Partner")));
            db.executeNonQuery("update BEI_BankAccountStatement set cpAccountNo='6333' where id=13");
            string rule = "{'columns':[{'fieldName':'FromField'},{'fieldName':'FromName'},{'fieldName':'FromNewName'},{'fieldName':'IsFormula'},{'fieldName':'Formula'},{'fieldName':'FormulaEditing'},{'fieldName':'TCField'},{'fieldName':'TCName'},{'fieldName':'TCNewName'},{'fieldName':'TCIsFormula'},{'fieldName':'TCFormula'},{'fieldName':'TCFormulaEditing'},{'fieldName':'IsAmount'},{'fieldName':'IsChecked'},{'fieldName':'Direction'}]," +
                "'dataArry':[['Amount','金额','金额','False','','','OrigAmount','原币金额','原币金额','False','','','True','True','True']]}";
            Assert.DoesNotContain("error", IRTests.PlanPage("save", "{'menuCode':'ARAP0601','mdlCode':'card1','ListTableDic':{'FromVoucherDetails':" + rule + ",'ToVoucherDetails':" + rule + "},'data':" + Newtonsoft.Json.JsonConvert.SerializeObject(IRTests.Card("S06")) + "}"));
            IRTests.DoubleListPage("Yes");
            // the panel shows 未勾对; with S06 typed the double list lists every document, with the other party's account 6333 typed only its statement 13
            Assert.Equal("11 未勾对,12 未勾对,13 未勾对,21 未勾对,22 未勾对", Rows(PanelOK(new Dictionary<string, string> { { "对账方案", "S06" } })));
            Assert.Equal("13 未勾对,21 未勾对,22 未勾对", Rows(PanelOK(new Dictionary<string, string> { { "对账方案", "S06" }, { "对方账号", "6333" } })));
            // 自动勾对 pairs 11-21 and 12-22; pressed again it pairs nothing more, and the list keeps the unticked 13
            PanelOK(new Dictionary<string, string> { { "对账方案", "S06" } });
            IRInteReconciliationDoubleListController page = new IRInteReconciliationDoubleListController { SearchName = "IR_InteRecoDoubleList" };
            string pairs = "select count(*) from IR_OppTcVoucherContrast";
            Assert.Equal("0", page.AutoTick("", "")[0]);
            Assert.Equal(2L, db.findValue(pairs));
            Assert.Equal("0", page.AutoTick("", "")[0]);
            Assert.Equal(2L, db.findValue(pairs));
            Assert.Equal("13 未勾对", Rows(PanelOK(new Dictionary<string, string> { { "对账方案", "S06" } })));
            // 已勾对 picked: the two ticked statements and their receipts, each under 已勾对
            Assert.Equal("11 已勾对,12 已勾对,21 已勾对,22 已勾对", Rows(PanelOK(new Dictionary<string, string> { { "对账方案", "S06" }, { "勾对状态", "601" } })));
        }
    }
}
