using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.UIP.EnumControl;
using Ufida.T.SM.UIP.Privilege;
using Ufida.T.Tests.Platform;
using Ufida.T.TUFO.FormReport.BE;
using Ufida.T.TUFO.FormReport.DTO;
using Ufida.T.UIP.Util;
using Xunit;

namespace Ufida.T.Tests.SMUIP
{
    /// <summary>On an account the wizard makes, with the user's rows only, message rules are found by id, enumeration items by name,
    /// report formulas, checks, lists and list settings read the account's tables, and the unit and partner look-ups answer.</summary>
    public class WizardRulesEnumsReportsUnitsTests
    {
        private static DBSession Open(params string[] modules)
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-172-" + Guid.NewGuid().ToString("N")));
            string ds = Wizard.MakeAccount(69, "a69", "pw69", modules);
            Wizard.SignIn(69, "a69", "pw69");
            return DBSessionFactory.getDBSession(ds);
        }

        [Fact] // J119: a voucher (SYS2501), warning (SYS2510) and search rule (SYS2515) saved through their cards get GUID ids: each card opens its rule again
        // with its receiver, the delete button stays enabled for each (SYS2504, SYS2511, SYS2507), not for an id with no rule
        public void J119_CheckDeleteData_finds_the_rules_saved_through_their_cards()
        {
            string dir = Path.Combine(Path.GetTempPath(), "tplus-180-" + Guid.NewGuid().ToString("N")), site = Path.Combine(dir, "site");
            DBSessionFactory.UseDataFolder(dir);
            DBSession db = DBSessionFactory.getDBSession(Wizard.MakeAccount(85, "a85", "pw85", "GL"));
            db.executeNonQuery("insert into SM_SMSTemplate(id,MessageObject,Dalrevik,SelectFields) values('t1','92501',1,'Code')"); // the internal message's content of the voucher type PR0501
            Wizard.SignIn(85, "a85", "pw85");
            WebSessionTests.Site web = WebSessionTests.Site.Start(site, dir);
            Directory.CreateDirectory(Path.Combine(site, "SM", "MessageCenter"));
            foreach (string page in new[] { "SM/MessageCenter/MessageView.aspx", "THelp.xml" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", page), Path.Combine(site, page));
            web.Send("SM/Login.ashx?userName=a85&password=pw85&accNum=85&date=" + DateTime.Today.ToString("yyyy-MM-dd"));
            foreach (string[] rule in new[] { new[] { "SYS2501", "SM_VoucherMessageRule", "92501", "SYS2504" }, new[] { "SYS2510", "SM_WarningMessageRule", "90104", "SYS2511" }, new[] { "SYS2515", "SM_SearchMessageRule", "1565", "SYS2507" } })
            {
                string card = "SM/MessageCenter/MessageView.aspx?MenuCode=" + rule[0] + "&Action=add", open = web.Send(card);
                Assert.Equal("MC_SaveSuccess", Regex.Match(web.Send(card, "__VIEWSTATE=" + Uri.EscapeDataString(Regex.Match(open, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value) +
                    "&__EVENTTARGET=btnOK&txtMessageCode=R05&txtMessageName=r&rcbMessageObject=" + rule[2] + "&chkInterMessage=on&MessageReceiverData=" + Uri.EscapeDataString("[{\"UserDTO\":{\"ID\":\"1\"}}]")), "PageAlert\\('([^']*)'\\)").Groups[1].Value);
                string id = Convert.ToString(db.findValue("select id from " + rule[1] + " where code='R05'"));
                string saved = web.Send("SM/MessageCenter/MessageView.aspx?MenuCode=" + rule[0] + "&Action=edit&ID=" + id);
                Assert.Contains("\"IduserDTO\":\"1\"", System.Web.HttpUtility.HtmlDecode(Regex.Match(saved, "name=\"MessageReceiverData\"[^>]*? value=\"([^\"]*)\"").Groups[1].Value));
                Assert.False(PreviligeControl.CheckDeleteData(id, rule[3]), rule[1] + " " + id);
            }
            Assert.True(PreviligeControl.CheckDeleteData(Guid.NewGuid().ToString(), "SYS2511"));
        }

        [Fact] // J121: an item name is taken in the preset 优先级 (239: 紧急), not one it lacks; the item itself may keep its name
        public void J121_IsExistValue_finds_an_item_of_the_enumeration_by_name()
        {
            Open("GL");
            var page = new EnumListController();
            Assert.True(page.IsExistValue("紧急", "239"));
            Assert.False(page.IsExistValue("不急", "239"));
            Assert.True(page.IsExistItemValue("紧急", "239", "957"));
            Assert.False(page.IsExistItemValue("紧急", "239", "956"));
        }

        [Fact] // J163: the visible reference formulas, a formula check updated and deleted by its ID, a report listed by its template (months ordered), the user's list settings, a finance key
        public void J163_report_formulas_checks_lists_and_settings_read_the_account()
        {
            DBSession db = Open("TUFO");
            db.executeNonQuery("insert into TUFO_ReportFormula(Id,TypeID,FormulaCode,FormulaName,IsVisible) values('f1','t1','QC','期初',1),('f2','t1','QM','期末',0);" +
                "insert into TUFO_ReportBasic(ID,ReportCode,TemplateId,ReportName,SubSysId) values(1,'R1',7,'资产负债表','GL'),(2,'R2',7,'资产负债表','GL');" +
                "insert into TUFO_ReportKeyWordsData(ID,ReportID,KeyDataType,KeyName,KeyValue) values('k1','1',1,'KeyYear','2026'),('k2','1',1,'KeyMonth','2'),('k3','2',1,'KeyYear','2026'),('k4','2',1,'KeyMonth','11');" +
                "insert into TUFO_FinanceDataKeyConfig(dataType,datakey) values('BS','cash:1001|1002')");
            Assert.Equal("QC", Assert.Single(new ReportFormula().GetRefFormulas()).FormulaCode);

            var check = new ReportFormulaCheck();
            Assert.True(check.CreateBaseFormulaCheck(new ReportFormulaCheckDTO { TemplateID = "7", CheckName = "c", Formulas = "a1+b1=c1", ErrDescript = "e" }));
            ReportFormulaCheckDTO saved = Assert.Single(check.GetBaseFormulaCheck("7"));
            saved.Formulas = "a1=c1";
            Assert.True(check.Update(saved));
            Assert.Equal("a1=c1", Assert.Single(check.GetBaseFormulaCheck("7")).Formulas);
            Assert.True(check.Delete(saved.ID));
            Assert.Empty(check.GetBaseFormulaCheck("7"));

            Assert.Equal("R2,R1", string.Join(",", new ReportBasic().GetReportBasicListWhere(0, "7", "", false).DataTable.Rows.Cast<System.Data.DataRow>().Select(r => r["ReportCode"])));
            new ReportBasic().UpdateReportBasicListSetting("Period,auxAccDepartment");
            new ReportBasic().UpdateReportBasicListSetting("Period");
            System.Data.DataRow setting = new ReportBasic().GetReportBasicListSetting().Rows.Cast<System.Data.DataRow>().Single();
            Assert.Equal("1|0|0", setting["Period"] + "|" + setting["auxAccDepartment"] + "|" + setting["ReportTemplateType"]);
            Assert.Equal(new[] { "1001", "1002" }, new ReportData().GetFinanceKeyValue("BS")["cash"]);
        }

        [Fact] // J193: an inventory in unit group 箱 ×12 / 瓶 answers its secondary unit's change type (01 固定换算: fixable); partner 华东商贸's default and named addresses are found
        public void J193_unit_change_type_and_partner_addresses_are_looked_up()
        {
            DBSession db = Open("GL");
            db.executeNonQuery("insert into AA_Unit(id,code,name,idunitGroup,IsMainUnit,ChangeRate,ChangeType) values(71,'X','箱',7,0,12,(select id from eap_enum where enumType='ChangeType' and code='01')),(72,'P','瓶',7,1,1,null);" +
                "insert into AA_Inventory(id,code,name,idunitGroup) values(5,'I05','啤酒',7);insert into AA_Partner(id,code,name) values(41,'C41','华东商贸');" +
                "insert into AA_PartnerAddress(id,idpartner,isDefaultAddress,shipmentAddress) values(1,41,1,'上海路1号'),(2,41,0,'南京路2号')");
            Assert.Equal("01", new GetAAData().GetUnitChangeType(5));
            Assert.True(new GetAAData().IsFixable(5));
            Assert.Equal("上海路1号", GetAAData.GetDefaultPartnerAddressDTO(41).ShipmentAddress);
            Assert.Equal(2, Convert.ToInt32(GetAAData.GetPartnerAddressDTO(41, "南京路2号").ID));
        }
    }
}
