/*
 * Each test here starts from Account(), which gives it a fresh, signed-in wizard account, loads
 * business rows with SQL, then drives the scheme page, the double list or the services and checks
 * what they return or write. The first test checks the grid titles and their order on the double
 * list. The second turns matched sale deliveries into receipt lines. The third presses the scheme
 * card's 审核 and 弃审 buttons and reads the audit fields back from the row and the service. The
 * fourth builds a scheme from the card's offered choices and batch-generates a receipt from a
 * statement.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Ufida.T.ARAP.DTO;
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
    /// <summary>022-024 on a wizard-made account (J098) with business rows only: the double list's grid titles, a receipt's lines from matched sale deliveries, the scheme card's panels and choices (a scheme made from them generates).</summary>
    public class WizardIRTitlesLinesAndCardTests
    {
        /// <summary>
        /// The folder name carries a new GUID, so each test's account and rows sit apart from other
        /// runs. The folder is set before the account is made, and the user signs in before any
        /// page or service call. The returned data source name is what the tests pass to
        /// getDBSession.
        /// </summary>
        private static string Account()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "ir-card-" + Guid.NewGuid().ToString("N")));
            string ds = Wizard.MakeAccount(68, "n68", "pw68", "GL");
            Wizard.SignIn(68, "n68", "pw68");
            return ds;
        }

        [Fact]
        public void J054_the_double_list_of_the_bank_to_receipt_scheme_shows_its_vouchers_above_its_grids()
        {
            string ds = Account();
            string rows = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/022/reconciliation.sql"));
            // Only the script text from the AA_Partner insert onward is run. If that text is
            // missing, IndexOf gives -1 and Substring throws, so the test fails here.
            DBSessionFactory.getDBSession(ds).executeNonQuery(rows.Substring(rows.IndexOf("insert into AA_Partner")));
            // Both rule lists are posted empty, and the card is the serialized table of S06. The
            // check only requires that the reply contains no "error".
            Assert.DoesNotContain("error", IRTests.PlanPage("save", "{'menuCode':'ARAP0601','mdlCode':'card1','ListTableDic':{'FromVoucherDetails':{},'ToVoucherDetails':{}},'data':" + Newtonsoft.Json.JsonConvert.SerializeObject(IRTests.Card("S06")) + "}"));
            IRTests.Pick("S06", "", "");
            // (.|\n)* lets the match cross line breaks between the two grids, because . alone
            // stops at \n. The Grid1 table must directly follow the 银行对账单 title, and the Grid2
            // table the 收款单 title, in that order.
            Assert.Matches("<div class=\"gridTitle\">银行对账单</div>\\s*<table id=\"[^\"]*Grid1\">(.|\\n)*<div class=\"gridTitle\">收款单</div>\\s*<table id=\"[^\"]*Grid2\">", IRTests.DoubleListPage("No"));
        }

        [Fact]
        public void J057_a_receipt_against_matched_sale_deliveries_takes_their_open_lines_from_ARAP_Detail_under_the_field_BatchGenVoucher_names()
        {
            string ds = Account();
            // the sale module's delivery type (its metadata) and two open lines of delivery 31, one of 32
            DBSessionFactory.getDBSession(ds).executeNonQuery("insert into SM_VoucherType(id,code,name,VoucherName) values(41,'SA04','销货单','SaleDelivery');" +
                "insert into ARAP_Detail(VoucherCode,VoucherDate,VoucherID,VoucherDetailID,DetailID,IdvoucherType,IdnoSettlePartner,Idcurrency,OrigAmount,origSettleAmount) values('XS-31','2026-12-01',31,311,1,41,1,1,60,0),('XS-31','2026-12-01',31,312,2,41,1,1,40,0),('XS-32','2026-12-02',32,321,1,41,1,1,70,0)");
            // BatchGenVoucher hands the matched ids as TCVouchers (IRInteReconciliationBP); in document mode (CheckMode 0) one line per delivery
            Ufida.T.EAP.Domains.DTO statement = new Ufida.T.EAP.Domains.DTO();
            statement.SetDynamicFieldValue("TCVouchers", "31");
            // GetVoucherType("SA04") resolves the type row inserted above with id 41, the type
            // that the ARAP_Detail lines carry.
            IList<ArapReceivePaymentDetailDTO> lines = ReceivePaymentHelper.ToReceivePaymentDetail(statement, new ArapReceivePaymentDTO(), ReceivePaymentHelper.GetVoucherType("SA04"));
            Assert.NotNull(lines);
            // Delivery 31 has open lines of 60 and 40, which give one line XS-31 of 100. Delivery
            // 32's 70 is left out because only 31 is named. The "0" format drops the decimals.
            Assert.Equal("XS-31 100", string.Join(",", lines.Select(l => l.VoucherCode + " " + l.OrigAmount.Value.ToString("0"))));
            // two deliveries: each line carries its own delivery's total, not the sum of both
            statement.SetDynamicFieldValue("TCVouchers", "31,32");
            lines = ReceivePaymentHelper.ToReceivePaymentDetail(statement, new ArapReceivePaymentDTO(), ReceivePaymentHelper.GetVoucherType("SA04"));
            // With "31,32" the result is XS-31 100 and XS-32 70, read from OrigVoucherAmount. A
            // summed 170 on either line would fail the check.
            Assert.Equal("XS-31 100,XS-32 70", string.Join(",", lines.Select(l => l.VoucherCode + " " + l.OrigVoucherAmount.Value.ToString("0"))));
        }

        [Fact]
        public void J059_弃审_through_the_card_clears_the_schemes_auditor_id_and_audit_date_in_its_row_and_a_second_审核_writes_them_again()
        {
            string ds = Account();
            // the signed-in user's person (eap_user.IdPerson) is the scheme's auditor
            DBSessionFactory.getDBSession(ds).executeNonQuery("insert into AA_Person(id,code,name) values(21,'p21','赵')");
            // The user row is in the system session, not in the account's data source.
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("update eap_user set IdPerson=21 where name='n68'");
            // This sign-in comes after the update, so it runs against the user row already
            // pointing at person 21.
            Wizard.SignIn(68, "n68", "pw68");
            Assert.DoesNotContain("error", IRTests.PlanPage("save", "{'menuCode':'ARAP0601','mdlCode':'card1','ListTableDic':{'FromVoucherDetails':{},'ToVoucherDetails':{}},'data':" + Newtonsoft.Json.JsonConvert.SerializeObject(IRTests.Card("S08")) + "}"));
            IIRReconciliationSchemeService schemes = ServiceFactory.getService<IIRReconciliationSchemeService>();
            IRReconciliationSchemeDTO scheme = schemes.FindByCode("S08");
            // each button posts the card's model with the ts of the card the last answer gave; then the row and the scheme as the card loads it (FindById)
            string ts = scheme.Ts;
            // Each press stores the Ts from the reply's RequestValues.card1, so the next press
            // posts the current one. It returns the row's values, then the loaded DTO's AuditorId
            // and whether it has an AuditDate. ifnull turns nulls into empty text and || joins the
            // parts in SQL. After 弃审 both columns are null, which gives "| |False".
            Func<string, string> press = action =>
            {
                ts = (string)JObject.Parse(IRTests.PlanPage(action, "{'menuCode':'ARAP0601','oprateModels':[{'modelKey':'card1','id':" + scheme.ID + ",'ts':'" + ts + "'}]}"))["RequestValues"]["card1"]["Ts"];
                IRReconciliationSchemeDTO found = schemes.FindById(scheme.ID);
                return DBSessionFactory.getDBSession(ds).findValue("select ifnull(AuditorId,'') || '|' || ifnull(AuditDate,'') from IR_Reconciliation_Scheme where id=" + scheme.ID) + " " + found.AuditorId + "|" + found.AuditDate.HasValue;
            };
            // After 审核 the row holds 21 and a date starting with a four-digit year, and the loaded
            // scheme agrees.
            Assert.Matches("^21\\|\\d{4}-.+ 21\\|True$", press("review"));
            Assert.Equal("| |False", press("unReview"));
            // A second 审核 after the clearing must write both fields again.
            Assert.Matches("^21\\|\\d{4}-.+ 21\\|True$", press("review"));
        }

        [Fact]
        public void J059_the_scheme_card_opens_through_the_door_and_a_scheme_made_from_its_choices_with_生单条件_57674_generates()
        {
            string ds = Account();
            string rows = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/022/reconciliation.sql"));
            DBSessionFactory.getDBSession(ds).executeNonQuery(rows.Substring(rows.IndexOf("insert into AA_Partner")));
            // the card as the door's create builds it: each choice taken from its list
            JObject panels = JObject.Parse(IRTests.PlanPage("create", "{'menuCode':'ARAP0601','mdlCode':'card1'}"));
            // The create reply's top-level properties must be exactly these four panels, in this
            // order.
            Assert.Equal("panel1,panel2,panel3,panel4", string.Join(",", panels.Properties().Select(p => p.Name)));
            JToken dz = panels["panel2"].First(c => (string)c["code"] == "DZVoucher"), xt = panels["panel2"].First(c => (string)c["code"] == "TCVoucher");
            Assert.Equal("对账单据 BankAccountStatement 银行对账单", dz["name"] + " " + dz["data"][0]["code"] + " " + dz["data"][0]["name"]);
            // A count of 1 means 收款单 is the only system voucher offered.
            Assert.Equal("系统单据 ArapReceiveVoucher 收款单 1", xt["name"] + " " + xt["data"][0]["code"] + " " + xt["data"][0]["name"] + " " + xt["data"].Count());
            Func<string, string, JArray> list = (panel, code) => (JArray)panels[panel].First(c => (string)c["code"] == code)["data"];
            // Single fails when a voucher and code pair is offered zero times or more than once.
            Func<JArray, string, string, JToken> field = (fields, voucher, code) => fields.Single(f => (string)f["VoucherCode"] == voucher && (string)f["code"] == code);
            // from is the statement's Amount, and tc is the receipt's OrigAmount on the From side.
            JToken from = field(list("panel2", "FromVoucherDetails"), "BankAccountStatement", "Amount"), tc = field(list("panel2", "FromVoucherDetails"), "ArapReceiveVoucher", "OrigAmount");
            JToken to = field(list("panel3", "ToVoucherDetails"), "ArapReceiveVoucher", "ArapMultiSettleDetails.OrigAmount");   // 原币金额(表体): the receipt's settle line
            System.Data.DataTable card = IRTests.Card("S07");
            // Single checks that 57674 is offered exactly once, and the saved value is that item's
            // own id.
            card.Rows[0]["SuccessCreateFlag"] = (string)list("panel3", "SuccessCreateFlag").Single(i => (string)i["id"] == "57674")["id"];
            // The first offered dimension and the first bill type are taken as they stand.
            card.Rows[0]["ReconciliationDimension"] = (string)list("panel2", "ReconciliationDimension")[0]["id"];
            card.Rows[0]["BillType"] = (string)list("panel4", "BillType")[0]["id"];
            // This is a one-row rule pairing the statement field with the placeholders @f and @n,
            // with IsAmount, IsChecked and Direction set to True. The From side replaces them with
            // tc and the To side with to.
            string rule = "{'columns':[{'fieldName':'FromField'},{'fieldName':'FromName'},{'fieldName':'FromNewName'},{'fieldName':'IsFormula'},{'fieldName':'Formula'},{'fieldName':'FormulaEditing'},{'fieldName':'TCField'},{'fieldName':'TCName'},{'fieldName':'TCNewName'},{'fieldName':'TCIsFormula'},{'fieldName':'TCFormula'},{'fieldName':'TCFormulaEditing'},{'fieldName':'IsAmount'},{'fieldName':'IsChecked'},{'fieldName':'Direction'}]," +
                "'dataArry':[['" + from["code"] + "','" + from["name"] + "','" + from["name"] + "','False','','','@f','@n','@n','False','','','True','True','True']]}";
            Assert.DoesNotContain("error", IRTests.PlanPage("save", "{'menuCode':'ARAP0601','mdlCode':'card1','ListTableDic':{'FromVoucherDetails':" + rule.Replace("@f", (string)tc["code"]).Replace("@n", (string)tc["name"]) +
                ",'ToVoucherDetails':" + rule.Replace("@f", (string)to["code"]).Replace("@n", (string)to["name"]) + "},'data':" + Newtonsoft.Json.JsonConvert.SerializeObject(card) + "}"));
            // the double list on S07: its rule asks generation to succeed; the statements ticked against the receipts by the rule picked, 11 generates a receipt of its partner of its amount (onto the settle line picked)
            IRTests.Pick("S07", "", "");
            IRInteReconciliationDoubleListController page = new IRInteReconciliationDoubleListController { SearchName = "IR_InteRecoDoubleList" };
            // S07's saved generation condition reads back from the page as "checked".
            Assert.Equal("checked", page.GetCreateRuleFromSchemeCode("S07"));
            Assert.Equal("0", page.AutoTick("", "")[0]);
            // The assembly holding CreateVoucherBase is copied into a fresh folder under the name
            // Ufida.T.IR.BP.dll. That folder is exposed through TPLUS_ServerPath only while
            // BatchGenVoucher runs.
            string server = Path.Combine(Path.GetTempPath(), "ir-server-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(server);
            File.Copy(typeof(CreateVoucherBase).Assembly.Location, server + "\\Ufida.T.IR.BP.dll");
            Environment.SetEnvironmentVariable("TPLUS_ServerPath", server);
            ServiceFactory.getService<IIRInteReconciliationSettlementInfoSettingService>().Save(new IRInteReconciliationSettlementInfoSettingDTO { IdSettleStyle = "3", IdBankAccount = "1" }, "S07");
            Dictionary<string, int> result = page.BatchGenVoucher("S07", new[] { "11,3" });
            // The variable is process-wide, so it is cleared right after the call.
            Environment.SetEnvironmentVariable("TPLUS_ServerPath", null);
            // The single entry passed must give one success and no failure.
            Assert.Equal("1|0", result["Success"] + "|" + result["Fail"]);
            // Row 23 must carry partner 1, statement 11 as its source and an amount of 100.0,
            // which is statement 11's amount.
            Assert.Equal("1|11|100.0", DBSessionFactory.getDBSession(ds).findValue("select idpartner || '|' || beiVoucherID || '|' || origAmount from ARAP_ReceivePayment where id=23"));
        }
    }
}
