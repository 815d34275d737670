using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Ufida.T.ARAP.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.IR.BP;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.IR
{
    /// <summary>022-024 on a wizard-made account (J098) with business rows only: the double list's grid titles, a receipt's lines from matched sale deliveries, the scheme card's panels.</summary>
    public class WizardIRTitlesLinesAndCardTests
    {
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
            DBSessionFactory.getDBSession(ds).executeNonQuery(rows.Substring(rows.IndexOf("insert into AA_Partner")));
            Assert.DoesNotContain("error", IRTests.PlanPage("save", "{'menuCode':'ARAP0601','mdlCode':'card1','ListTableDic':{'FromVoucherDetails':{},'ToVoucherDetails':{}},'data':" + Newtonsoft.Json.JsonConvert.SerializeObject(IRTests.Card("S06")) + "}"));
            IRTests.Pick("S06", "", "");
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
            IList<ArapReceivePaymentDetailDTO> lines = ReceivePaymentHelper.ToReceivePaymentDetail(statement, new ArapReceivePaymentDTO(), ReceivePaymentHelper.GetVoucherType("SA04"));
            Assert.NotNull(lines);
            Assert.Equal("XS-31 100", string.Join(",", lines.Select(l => l.VoucherCode + " " + l.OrigAmount.Value.ToString("0"))));
        }

        [Fact]
        public void J059_the_scheme_card_opens_through_the_door_with_its_panels_and_the_statement_and_system_vouchers_to_pick()
        {
            Account();
            JObject panels = JObject.Parse(IRTests.PlanPage("create", "{'menuCode':'ARAP0601','mdlCode':'card1'}"));
            Assert.Equal("panel1,panel2,panel3,panel4", string.Join(",", panels.Properties().Select(p => p.Name)));
            JToken from = panels["panel2"].First(c => (string)c["code"] == "DZVoucher"), tc = panels["panel2"].First(c => (string)c["code"] == "TCVoucher");
            Assert.Equal("对账单据 BankAccountStatement 银行对账单", from["name"] + " " + from["data"][0]["code"] + " " + from["data"][0]["name"]);
            Assert.Equal("系统单据 ArapReceiveVoucher 收款单 1", tc["name"] + " " + tc["data"][0]["code"] + " " + tc["data"][0]["name"] + " " + tc["data"].Count());
        }
    }
}
