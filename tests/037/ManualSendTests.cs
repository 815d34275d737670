using System;
using System.IO;
using System.Text.RegularExpressions;
using Ufida.T.EAP.Dal;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.SMUIP
{
    /// <summary>J113, J114: the message cards and send-by-hand pages of web/SM/MessageCenter, run by the web app's host in this process, the administrator of account 7956 signed in.</summary>
    public class ManualSendTests
    {
        private static WebSessionTests.Site MessageCenter()
        {
            string dir = Path.Combine(Path.GetTempPath(), "smsend-" + Guid.NewGuid().ToString("N")), site = Path.Combine(dir, "site");
            DBSessionFactory.UseDataFolder(dir);
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password,isAdmin) values('9','admin','pwA',1);insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(7956,'演示账套','acc7956')");
            WebSessionTests.Site web = WebSessionTests.Site.Start(site, dir);
            Directory.CreateDirectory(Path.Combine(site, "SM", "MessageCenter"));
            foreach (string page in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", "SM", "MessageCenter")))
                File.Copy(page, Path.Combine(site, "SM", "MessageCenter", Path.GetFileName(page)));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", "THelp.xml"), Path.Combine(site, "THelp.xml"));
            web.Send("SM/Login.ashx?userName=admin&password=pwA&accNum=7956&date=2026-12-13");
            return web;
        }

        /// <summary>The card of the menu, posted (btnOK) with a code, the message object, the channel ticked, the associated receiver 928 and users 2 and 3: the page's alert.</summary>
        private static string SaveRule(WebSessionTests.Site web, string menuCode, string code, string messageObject, string channel)
        {
            string url = "SM/MessageCenter/MessageView.aspx?MenuCode=" + menuCode + "&Action=add";
            string state = Regex.Match(web.Send(url), "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
            string page = web.Send(url, "__VIEWSTATE=" + Uri.EscapeDataString(state) + "&__EVENTTARGET=btnOK&txtMessageCode=" + code + "&txtMessageName=r&rcbMessageObject=" + messageObject +
                "&" + Uri.EscapeDataString("chkAssociateReceiver$0") + "=928&" + channel + "=on&txtSendTitle=t&MessageReceiverData=" + Uri.EscapeDataString("[{\"UserDTO\":{\"ID\":\"2\"}},{\"UserDTO\":{\"ID\":\"3\"}}]"));
            return Regex.Match(page, "PageAlert\\('([^']*)'\\)").Groups[1].Value;
        }

        [Fact]
        public void J113_a_rule_is_saved_from_each_card_with_the_default_template_of_its_message_object_and_its_receivers()
        {
            WebSessionTests.Site web = MessageCenter();
            DBSession acc = DBSessionFactory.getDBSession("acc7956");
            acc.executeNonQuery("insert into eap_accInformation(name,value,SysID,OptionType) values('Member','0','SM',1);insert into SM_VoucherType(id,code,name,VoucherName) values(7,'SA01','销货单','销货单');" +
                "insert into eap_enum(id,enumType,code,name) values('928','236','01','客户'),('2441','244','UseStockWarning','库存预警'),('1601','245','GL_Balance','科目余额表'),('2421','242','01','生日');" +
                "insert into SM_SMSTemplate(id,MessageObject,Dalrevik,SelectFields) values('t1','7',1,'Code'),('t3','UseStockWarning',0,'InventoryName'),('t4','1601',0,'Balance')");
            Assert.Equal("MC_SaveSuccess", SaveRule(web, "SYS2501", "V1", "7", "chkInterMessage"));
            Assert.Equal("SM_MC_EmailNoConnectionConfig", SaveRule(web, "SYS2501", "V2", "7", "chkMail")); // mail has no settings here
            Assert.Equal("SM_MC_SMSTemplateIsNotNull", SaveRule(web, "SYS2501", "V3", "7", "chkSMS")); // the voucher type has no SMS template
            Assert.Equal("MC_SaveSuccess", SaveRule(web, "SYS2510", "W1", "2441", "chkInterMessage"));
            Assert.Equal("SM_MC_SMSTemplateIsNotNull", SaveRule(web, "SYS2510", "W2", "", "chkInterMessage"));
            Assert.Equal("MC_SaveSuccess", SaveRule(web, "SYS2515", "S1", "1601", "chkInterMessage"));
            Assert.Equal("MC_SaveSuccess", SaveRule(web, "SYS2520", "I1", "2421", "chkInterMessage"));
            Assert.Equal("V1|7|928;|1", acc.findValue("select group_concat(code||'|'||idMessageObject||'|'||AssociateReceiver||'|'||InternalMessage) from SM_VoucherMessageRule"));
            Assert.Equal("W1|2441", acc.findValue("select group_concat(code||'|'||MessageObject) from SM_WarningMessageRule"));
            Assert.Equal("S1|1601", acc.findValue("select group_concat(code||'|'||MessageObject) from SM_SearchMessageRule"));
            Assert.Equal("I1|2421|t", acc.findValue("select group_concat(code||'|'||MessageObject||'|'||Subject) from SM_IndMessageRule"));
            Assert.Equal("944:2,944:3,945:2,945:3,946:2,946:3,947:2,947:3", acc.findValue("select group_concat(MessageType||':'||IduserDTO) from (select * from SM_MessageReceivers order by MessageType,IduserDTO)"));
        }

        [Fact]
        public void J114_a_message_sent_by_hand_from_the_send_card_reaches_the_receivers_inboxes()
        {
            WebSessionTests.Site web = MessageCenter();
            Assert.Contains("var menuCode='GL0101'", web.Send("SM/MessageCenter/ReportManualSend.aspx?menuCode=GL0101&rptName=" + Uri.EscapeDataString("总账")));
            // the voucher card (the account's member module off): the associated receivers (enumeration 236) that the voucher type SA01 has in use can be ticked
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into eap_accInformation(name,value,SysID,OptionType) values('Member','0','SM',1);insert into SM_VoucherType(id,code,name,VoucherName) values(7,'SA01','销货单','销货单');" +
                "insert into eap_enum(id,enumType,code,name) values('928','236','01','客户'),('932','236','02','业务员');insert into SM_MessageAssociateInfo(messageObject,associatetype,isuse) values('7','928',1),('7','932',0)");
            string card = web.Send("SM/MessageCenter/VoucherManualSend.aspx?menuCode=SA01");
            Assert.DoesNotContain("PageAlert", card);
            Assert.Contains("value=\"928\" /><label for=\"chkAssociateReceiver_0\">客户", card);
            Assert.Contains("value=\"932\" disabled=\"disabled\" />", card);

            string url = "SM/MessageCenter/MessageView.aspx?MenuCode=SYS252501&Action=add";
            string state = Regex.Match(web.Send(url), "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
            string sent = web.Send(url, "__VIEWSTATE=" + Uri.EscapeDataString(state) + "&__EVENTTARGET=btnOK&txtSendTitle=" + Uri.EscapeDataString("销货单 SA-0001") +
                "&txtSendText=x&chkInterMessage=on&MessageReceiverData=" + Uri.EscapeDataString("[{\"UserDTO\":{\"ID\":\"2\"}}]"));
            Assert.Contains("PageAlert('SM_MessageCenter_SendSuccess')", sent);
            Assert.Equal("销货单 SA-0001", DBSessionFactory.getDBSession("acc7956").findValue("select m.Subject from PLT_MessageBox b join PLT_Message m on m.id=b.idMessage where b.UserId='2' and b.direction=1"));
        }
    }
}
