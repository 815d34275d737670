using System;
using System.IO;
using System.Linq;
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

        /// <summary>The card of the menu, posted (btnOK) with a code, the message object, the channel ticked, the associated receiver 928, users 2 and 3 and the fields given: the page's alert.</summary>
        private static string SaveRule(WebSessionTests.Site web, string menuCode, string code, string messageObject, string channel, string fields = "")
        {
            string url = "SM/MessageCenter/MessageView.aspx?MenuCode=" + menuCode + "&Action=add";
            string state = Regex.Match(web.Send(url), "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
            string page = web.Send(url, "__VIEWSTATE=" + Uri.EscapeDataString(state) + "&__EVENTTARGET=btnOK&txtMessageCode=" + code + "&txtMessageName=r&rcbMessageObject=" + messageObject +
                "&" + Uri.EscapeDataString("chkAssociateReceiver$0") + "=928&" + channel + "=on&txtSendTitle=t&MessageReceiverData=" + Uri.EscapeDataString("[{\"UserDTO\":{\"ID\":\"2\"}},{\"UserDTO\":{\"ID\":\"3\"}}]") + fields);
            return Regex.Match(page, "PageAlert\\('([^']*)'\\)").Groups[1].Value;
        }

        /// <summary>The account of the cards: member module off, voucher type SA01 (id 7), associated receiver 928, a warning item, a report, a personal message object and their default templates.</summary>
        private static DBSession Rules()
        {
            DBSession acc = DBSessionFactory.getDBSession("acc7956");
            acc.executeNonQuery("update eap_accInformation set OptionType=1 where name='Member';insert into SM_VoucherType(id,code,name,VoucherName) values(7,'SA01','销货单','销货单');" +
                "insert into eap_enum(id,enumType,code,name) values('1601','245','GL_Balance','科目余额表');" +
                "insert into SM_SMSTemplate(id,MessageObject,Dalrevik,SelectFields) values('t1','7',1,'Code'),('t4','1601',0,'Balance')");
            return acc;
        }

        /// <summary>The value of the page's form field of that name (a list's: the item picked).</summary>
        private static string Field(string page, string name)
        {
            Match list = Regex.Match(page, "<select name=\"" + Regex.Escape(name) + "\"[^>]*>(?:(?!</select>)[\\s\\S])*?<option value=\"([^\"]*)\" selected=\"selected\"");
            return System.Web.HttpUtility.HtmlDecode(list.Success ? list.Groups[1].Value : Regex.Match(page, "name=\"" + Regex.Escape(name) + "\"[^>]*? value=\"([^\"]*)\"").Groups[1].Value);
        }

        /// <summary>The page without the line breaks and indents its lists are written with.</summary>
        private static string Flat(string page) { return Regex.Replace(page, "\\s*\\n\\s*", ""); }

        /// <summary>The users of the receiver rows the card gives the browser.</summary>
        private static string Receivers(string page)
        {
            return string.Join(",", Newtonsoft.Json.Linq.JArray.Parse(Field(page, "MessageReceiverData")).Select(r => (string)r["IduserDTO"]));
        }

        [Fact]
        public void J113_a_rule_is_saved_from_each_card_with_the_default_template_of_its_message_object_and_its_receivers()
        {
            WebSessionTests.Site web = MessageCenter();
            DBSession acc = Rules();
            Assert.Equal("MC_SaveSuccess", SaveRule(web, "SYS2501", "V1", "7", "chkInterMessage"));
            Assert.Equal("SM_MC_EmailNoConnectionConfig", SaveRule(web, "SYS2501", "V2", "7", "chkMail")); // mail has no settings here
            Assert.Equal("SM_MC_SMSTemplateIsNotNull", SaveRule(web, "SYS2501", "V3", "7", "chkSMS")); // the voucher type has no SMS template
            Assert.Equal("MC_SaveSuccess", SaveRule(web, "SYS2510", "W1", "90104", "chkInterMessage"));
            Assert.Equal("SM_MC_SMSTemplateIsNotNull", SaveRule(web, "SYS2510", "W2", "", "chkInterMessage"));
            Assert.Equal("MC_SaveSuccess", SaveRule(web, "SYS2515", "S1", "1601", "chkInterMessage"));
            Assert.Equal("MC_SaveSuccess", SaveRule(web, "SYS2520", "I1", "970", "chkInterMessage"));
            Assert.Equal("V1|7|928;|1", acc.findValue("select group_concat(code||'|'||idMessageObject||'|'||AssociateReceiver||'|'||InternalMessage) from SM_VoucherMessageRule"));
            Assert.Equal("W1|90104", acc.findValue("select group_concat(code||'|'||MessageObject) from SM_WarningMessageRule"));
            Assert.Equal("S1|1601", acc.findValue("select group_concat(code||'|'||MessageObject) from SM_SearchMessageRule"));
            Assert.Equal("I1|970|t", acc.findValue("select group_concat(code||'|'||MessageObject||'|'||Subject) from SM_IndMessageRule"));
            Assert.Equal("944:2,944:3,945:2,945:3,946:2,946:3,947:2,947:3", acc.findValue("select group_concat(MessageType||':'||IduserDTO) from (select * from SM_MessageReceivers order by MessageType,IduserDTO)"));
            // the voucher rule list (its plan's conditions, the voucher types shown in the message centre) lists the rule the card saved
            Assert.Contains("\"code\":\"V1\"", web.Send("ajaxaction/Ufida.T.SM.UIP.VoucherMessageRuleListController,Ufida.T.SM.UIP.ashx?action=LoadDataAction", "{\"PageIndex\":0,\"PageSize\":20}"));
        }

        [Fact]
        public void J113_a_saved_rule_opens_again_with_its_receivers_channel_text_and_send_times_and_copies()
        {
            WebSessionTests.Site web = MessageCenter();
            DBSession acc = Rules();
            Assert.Equal("MC_SaveSuccess", SaveRule(web, "SYS2501", "V1", "7", "chkInterMessage", "&" + Uri.EscapeDataString("rdoSendTime$1") + "=on"));
            SaveRule(web, "SYS2510", "W1", "90104", "chkInterMessage", "&rcbPriority=956");
            SaveRule(web, "SYS2515", "S1", "1601", "chkInterMessage", "&rcbPriority=956");
            SaveRule(web, "SYS2520", "I1", "970", "chkInterMessage", "&rcbPriority=956&txtSendText=" + Uri.EscapeDataString("请查收"));
            // a new rule's id is a GUID (J119): V1, W1, S1, I1
            string[] ids = new[] { "SM_VoucherMessageRule", "SM_WarningMessageRule", "SM_SearchMessageRule", "SM_IndMessageRule" }.Select(t => Convert.ToString(acc.findValue("select id from " + t))).ToArray();
            foreach (string menuCode in new[] { "SYS2501", "SYS2510", "SYS2515", "SYS2520" })
            {
                string card = web.Send("SM/MessageCenter/MessageView.aspx?MenuCode=" + menuCode + "&Action=edit&ID=" + ids[Array.IndexOf(new[] { "SYS2501", "SYS2510", "SYS2515", "SYS2520" }, menuCode)]);
                Assert.DoesNotContain("PageAlert", card);
                Assert.Contains("name=\"chkInterMessage\" checked=\"checked\"", card);
                Assert.Equal("2,3", Receivers(card));
                Assert.Equal(menuCode == "SYS2501" ? "957" : "956", Field(card, "rcbPriority"));
            }
            // the rule cards of the template views show the rule's code, name, type, channel, the priority of its internal message and its own receivers
            foreach (string page in new[] { "WarningMessageRuleEdit.aspx|946|" + ids[1] + "|W1", "SearchMessageRuleEdit.aspx|947|" + ids[2] + "|S1", "IndMessageRuleEdit.aspx|945|" + ids[3] + "|I1" })
            {
                string card = web.Send("SM/MessageCenter/" + page.Split('|')[0] + "?Action=edit&ID=" + page.Split('|')[2]);
                Assert.DoesNotContain("PageAlert", card);
                Assert.Equal(page.Split('|')[1] + "|956|" + page.Split('|')[3] + "|r", Field(card, "rcbMessageType") + "|" + Field(card, "rcbPriority") + "|" + Field(card, "txtMessageCode") + "|" + Field(card, "txtMessageName"));
                Assert.Contains("name=\"chkInterMessage\" checked=\"checked\"", card);
                Assert.DoesNotContain("name=\"chkMail\" checked", card);
                Assert.Equal("2,3", Receivers(card));
            }
            string voucher = web.Send("SM/MessageCenter/MessageView.aspx?MenuCode=SYS2501&Action=edit&ID=" + ids[0]);
            Assert.Contains("value=\"1517\" checked=\"checked\"", voucher);
            Assert.Contains("var messageRuleId='" + ids[0] + "';", voucher); // J113: the card's script knows the rule it edits
            Assert.DoesNotContain("value=\"1516\" checked", voucher);
            Assert.Equal("请查收", Field(web.Send("SM/MessageCenter/MessageView.aspx?MenuCode=SYS2520&Action=edit&ID=" + ids[3]), "txtSendText"));

            // the copy posted back as the browser posts its form, under a new code: a second rule with the receivers and send time
            string url = "SM/MessageCenter/MessageView.aspx?MenuCode=SYS2501&Action=copy&ID=" + ids[0], copy = web.Send(url);
            Assert.Equal("", Field(copy, "txtMessageCode"));
            web.Send(url, "__VIEWSTATE=" + Uri.EscapeDataString(Field(copy, "__VIEWSTATE")) + "&__EVENTTARGET=btnOK&txtMessageCode=V2&txtMessageName=r&rcbMessageObject=7&chkInterMessage=on&" +
                Uri.EscapeDataString("rdoSendTime$1") + "=on&MessageReceiverData=" + Uri.EscapeDataString(Field(copy, "MessageReceiverData")));
            Assert.Equal("1517|2,3", acc.findValue("select t.SendTime||'|'||(select group_concat(IduserDTO) from SM_MessageReceivers where IdmessageRule=r.id and MessageType='944') " +
                "from SM_VoucherMessageRule r join VoucherMessageSendTime t on t.IdSM_VoucherMessageRule=r.id where r.code='V2' and r.id<>'" + ids[0] + "'"));
        }

        [Fact]
        public void J114_a_message_sent_by_hand_from_the_send_card_reaches_the_receivers_inboxes()
        {
            WebSessionTests.Site web = MessageCenter();
            // the administrator's saved send settings of the report (receivers of type 949) come back with the card
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into SM_ReportManualSendRule(id,code,name,iduser) values('1','GL0101','总账','9');" +
                "insert into SM_MessageReceivers(id,IdmessageRule,MessageType,IduserDTO) values('r1','1','949','2'),('r2','1','949','3'),('r3','1','947','4')");
            string report = web.Send("SM/MessageCenter/ReportManualSend.aspx?menuCode=GL0101&rptName=" + Uri.EscapeDataString("总账"));
            Assert.Contains("var menuCode='GL0101'", report);
            Assert.Equal("2,3", Receivers(report));
            // the voucher card (the account's member module off): the associated receivers (enumeration 236) that the voucher type SA01 has in use can be ticked
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("update eap_accInformation set OptionType=1 where name='Member';insert into SM_VoucherType(id,code,name,VoucherName) values(7,'SA01','销货单','销货单');" +
                "insert into SM_MessageAssociateInfo(messageObject,associatetype,isuse) values('7','928',1),('7','932',0)");
            string card = web.Send("SM/MessageCenter/VoucherManualSend.aspx?menuCode=SA01");
            Assert.DoesNotContain("PageAlert", card);
            Assert.Contains("value=\"928\" /><label for=\"chkAssociateReceiver_0\">客户", card);
            Assert.Contains("value=\"932\" disabled=\"disabled\" />", card);

            string url = "SM/MessageCenter/MessageView.aspx?MenuCode=SYS252501&Action=add", open = web.Send(url);
            string state = Regex.Match(open, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
            // the cards' script (every MenuCode's) posts the card back as btnOK, as below
            Assert.Contains("target.name = \"__EVENTTARGET\"; target.value = ok.id;", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", Regex.Match(open, "src=\"[^\"]*/(SM/MessageCenter/Js/Card/MessageViewBase.js)\"").Groups[1].Value)));
            string sent = web.Send(url, "__VIEWSTATE=" + Uri.EscapeDataString(state) + "&__EVENTTARGET=btnOK&txtSendTitle=" + Uri.EscapeDataString("销货单 SA-0001") +
                "&txtSendText=x&chkInterMessage=on&MessageReceiverData=" + Uri.EscapeDataString("[{\"UserDTO\":{\"ID\":\"2\"}}]"));
            Assert.Contains("PageAlert('SM_MessageCenter_SendSuccess')", sent);
            Assert.Equal("销货单 SA-0001", DBSessionFactory.getDBSession("acc7956").findValue("select m.Subject from PLT_MessageBox b join PLT_Message m on m.id=b.idMessage where b.UserId='2' and b.direction=1"));

            // 全部用户 (associated receiver 1006) reaches every user of the account who is neither system nor stopped
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into AA_Person(id,code,name) values(1,'P1','李明');" +
                "insert into eap_user(id,name,IdPerson,IsSystem,isStoped) values('9','admin',null,0,0),('2','li.ming',1,0,0),('5','sys',null,1,0),('6','stop',null,0,1)");
            sent = web.Send(url, "__VIEWSTATE=" + Uri.EscapeDataString(Field(web.Send(url), "__VIEWSTATE")) + "&__EVENTTARGET=btnOK&txtSendTitle=all&chkInterMessage=on&" + Uri.EscapeDataString("chkAssociateReceiver$0") + "=1006&MessageReceiverData=[]");
            Assert.Contains("PageAlert('SM_MessageCenter_SendSuccess')", sent);
            Assert.Equal("2,9", DBSessionFactory.getDBSession("acc7956").findValue("select group_concat(UserId) from (select b.UserId from PLT_MessageBox b join PLT_Message m on m.id=b.idMessage where m.Subject='all' and b.direction=1 order by b.UserId)"));
        }

        // J113 J114: the cards' answers (PageAlert) are shown by the site's message box, which the cards' pages include
        [Fact]
        public void J113_J114_the_cards_answers_are_shown_by_the_message_box_their_pages_include()
        {
            WebSessionTests.Site web = MessageCenter();
            foreach (string card in new[] { "MessageView.aspx?MenuCode=SYS252501&Action=add", "WarningMessageRuleEdit.aspx?Action=add" })
            {
                string src = Regex.Match(web.Send("SM/MessageCenter/" + card), "src=\"(\\.\\./\\.\\./JS/MessageBox.js)\"").Groups[1].Value;
                string box = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", "SM", "MessageCenter", src));
                Assert.Contains("function PageAlert(message) {", box);
                Assert.Contains("MessageBox.Alert(\"\", message);", box);
            }
        }

        [Fact]
        public void J113_J114_J116_a_new_card_lists_the_accounts_users_and_members_in_its_receivers_grid_and_the_rows_picked_are_sent_and_saved()
        {
            WebSessionTests.Site web = MessageCenter();
            DBSession acc = Rules();
            acc.executeNonQuery("insert into AA_Person(id,code,name) values(1,'P1','李明');insert into eap_user(id,name,IdPerson) values('9','admin',null),('2','li.ming',1);" +
                "insert into AA_DR_MemberNew(id,code,name,cardcode) values(5,'M05','会员甲','C005')");
            string url = "SM/MessageCenter/MessageView.aspx?MenuCode=SYS252501&Action=add", open = web.Send(url);
            Assert.Contains("<select id=\"MessageReceiver_0_UserDTO\" data-ref=\"UserDTO\" onchange=\"GridHelper_Pick(this, 'MessageReceiverData'); if (window.OnGridRowValueChangeHandler) OnGridRowValueChangeHandler(this)\">", open);
            Assert.Contains("<option value=\"2\" data-name=\"li.ming\" data-personname=\"李明\">li.ming</option>", open);
            Assert.Equal("[]", Field(open, "MessageReceiverData"));
            // 确定 posts the grid's field as its script writes it when li.ming is picked in the second row
            string sent = web.Send(url, "__VIEWSTATE=" + Uri.EscapeDataString(Field(open, "__VIEWSTATE")) + "&__EVENTTARGET=btnOK&txtSendTitle=t&chkInterMessage=on&MessageReceiverData=" +
                Uri.EscapeDataString("[{},{\"UserDTO\":{\"ID\":\"2\",\"Name\":\"li.ming\",\"PersonName\":\"李明\"}}]"));
            Assert.Contains("PageAlert('SM_MessageCenter_SendSuccess')", sent);
            Assert.Equal("2", acc.findValue("select group_concat(UserId) from PLT_MessageBox where direction=1"));

            // with the member module on, the voucher card's grid lists the members too; a rule saved with one opens again with it picked
            acc.executeNonQuery("update eap_accInformation set value='1' where name='Member'");
            url = "SM/MessageCenter/MessageView.aspx?MenuCode=SYS2501&Action=add";
            open = web.Send(url);
            Assert.Contains("<option value=\"5\" data-name=\"会员甲\" data-cardcode=\"C005\">会员甲</option>", open);
            Assert.Contains("PageAlert('MC_SaveSuccess')", web.Send(url, "__VIEWSTATE=" + Uri.EscapeDataString(Field(open, "__VIEWSTATE")) + "&__EVENTTARGET=btnOK&txtMessageCode=V1&txtMessageName=r&rcbMessageObject=7&chkInterMessage=on&MessageReceiverData=" +
                Uri.EscapeDataString("[{\"MemberDTO\":{\"ID\":\"5\",\"Name\":\"会员甲\",\"CardCode\":\"C005\"}}]")));
            Assert.Contains("<option value=\"5\" selected=\"selected\" data-name=\"会员甲\" data-cardcode=\"C005\">会员甲</option></select></td><td data-field=\"MemberDTO_CardCode\">C005</td>",
                web.Send("SM/MessageCenter/MessageView.aspx?MenuCode=SYS2501&Action=edit&ID=" + acc.findValue("select id from SM_VoucherMessageRule where code='V1'")));
        }

        // J113 J114 J116: a card's boxes are lists of their items by name that post the id picked (still listed once the card is
        // posted), its buttons show their captions, and the scripts it includes are served: every card's code check and 取消, the voucher
        // card's templates of the object picked, the report card's users who hold the report's right (its user lists call the card's handler)
        [Fact]
        public void J113_J114_J116_the_cards_list_their_boxes_items_by_name_show_their_captions_and_include_their_scripts()
        {
            WebSessionTests.Site web = MessageCenter();
            DBSession acc = Rules();
            acc.executeNonQuery("insert into eap_user(id,name) values('9','admin'),('5','zhao');" +
                "insert into eap_printdir(id,name) values(1,'销货单');insert into eap_printtemplate(id,title,IdPrintDir,templateType) values(1,'样式一',1,'1'),(2,'合计联',1,'3')");
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web");
            foreach (string menuCode in new[] { "SYS2501", "SYS2510", "SYS2515", "SYS2520", "SYS252501" })
            {
                string card = Flat(web.Send("SM/MessageCenter/MessageView.aspx?MenuCode=" + menuCode + "&Action=add"));
                foreach (Match src in Regex.Matches(card, "src=\"/tplus/((BAPView|CommonPage|SM)/[^\"]*)\"")) Assert.True(File.Exists(Path.Combine(dir, src.Groups[1].Value)), src.Value);
                Assert.Contains("<select name=\"rcbPriority\" id=\"rcbPriority\"><option value=\"957\" selected=\"selected\">普通</option><option value=\"956\">紧急</option><option value=\"955\">非常紧急</option></select>", card);
                Assert.Contains("value=\"确定\" id=\"btnOK\"", card);
                Assert.Contains("value=\"取消\" id=\"btn_Cancel\"", card);
            }
            string url = "SM/MessageCenter/MessageView.aspx?MenuCode=SYS2501&Action=add", open = web.Send(url);
            Assert.Contains("<select name=\"rcbMessageObject\" id=\"rcbMessageObject\"><option value=\"\" selected=\"selected\"></option>", Flat(open));
            Assert.Contains("<option value=\"7\">销货单</option>", Flat(open));
            string saved = web.Send(url, "__VIEWSTATE=" + Uri.EscapeDataString(Field(open, "__VIEWSTATE")) + "&__EVENTTARGET=btnOK&txtMessageCode=V1&txtMessageName=r&rcbMessageObject=7&rcbSentTemplate=1&chkInterMessage=on&MessageReceiverData=" +
                Uri.EscapeDataString("[{\"UserDTO\":{\"ID\":\"2\"}}]"));
            Assert.Contains("PageAlert('MC_SaveSuccess')", saved);
            Assert.Contains("<option value=\"7\" selected=\"selected\">销货单</option>", saved);
            Assert.Equal("7|1", acc.findValue("select idMessageObject||'|'||template from SM_VoucherMessageRule where code='V1'"));
            // the scripts' calls: a taken code, the templates of the object picked (not the total one), the holders of the report's right (the system's users)
            string ajax = "ajaxpro/Ufida.T.SM.UIP.VoucherMessageEditView,Ufida.T.SM.UIP.ashx";
            Assert.Equal("true|false", web.Send(ajax, "{\"messageCode\":\"V1\"}", ajaxMethod: "IsExitMessageCode") + "|" + web.Send(ajax, "{\"messageCode\":\"V2\"}", ajaxMethod: "IsExitMessageCode"));
            Assert.Contains("MessageTemplate.IsExitMessageCode(code.value)", File.ReadAllText(Path.Combine(dir, "SM", "MessageCenter", "Js", "Card", "MessageViewBase.js")));
            string templates = web.Send(ajax, "{\"idMessageObject\":\"7\"}", ajaxMethod: "GetPrintTemplateByMessageObjectId");
            Assert.Contains("\"Id\":\"1\",", templates);
            Assert.DoesNotContain("合计联", templates);
            Assert.Contains("MessageTemplate.GetPrintTemplateByMessageObjectId(obj.value)", File.ReadAllText(Path.Combine(dir, "SM", "MessageCenter", "Js", "Card", "VoucherMessageEditView.js")));
            string report = web.Send("SM/MessageCenter/MessageView.aspx?MenuCode=SYS2515&Action=add");
            Assert.Contains("<select id=\"MessageReceiver_0_UserDTO\" data-ref=\"UserDTO\" onchange=\"GridHelper_Pick(this, 'MessageReceiverData'); if (window.OnGridRowValueChangeHandler) OnGridRowValueChangeHandler(this)\" onfocus=\"if (window.OnUserBeforeDropDown) OnUserBeforeDropDown(this)\"", report);
            Assert.Contains("<option value=\"5\" data-name=\"zhao\"", report);
            Assert.Equal("\"'9'\"", web.Send("ajaxpro/Ufida.T.SM.UIP.SearchMessageEditView,Ufida.T.SM.UIP.ashx", "{}", ajaxMethod: "GetUserIdsByFunctionAuth"));
            Assert.Contains("function OnUserBeforeDropDown(list) {", File.ReadAllText(Path.Combine(dir, "SM", "MessageCenter", "Js", "Card", "SearchMessageEditView.js")));
        }

        [Fact]
        public void J001_a_workbook_uploaded_for_the_personal_rule_is_checked_and_counted_and_the_rule_saved_with_it_opens_again_with_its_count()
        {
            WebSessionTests.Site web = MessageCenter();
            Rules();
            string url = "SM/MessageCenter/MessageView.aspx?MenuCode=SYS2520&Action=add", open = web.Send(url);
            Assert.Contains("src=\"/tplus/SM/MessageCenter/Js/Card/IndMessageEditView.js\"", open); // the card's own script; every script it includes is served
            foreach (Match src in Regex.Matches(open, "src=\"/tplus/((BAPView|CommonPage|SM)/[^\"]*)\"")) Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", src.Groups[1].Value)), src.Value);
            var wb = new NPOI.HSSF.UserModel.HSSFWorkbook();
            var sheet = wb.CreateSheet("S");
            string[] rows = { "手机号", "13800000001", "13800000002", "13800000001" };
            for (int i = 0; i < rows.Length; i++) sheet.CreateRow(i).CreateCell(0).SetCellValue(rows[i]);
            MemoryStream xls = new MemoryStream();
            wb.Write(xls);
            Assert.Contains("\"FileName\":\"a.xls\"", web.Upload("attachment/upload.ashx", "a.xls", xls.ToArray(), "associateId=r1"));
            string ajax = "ajaxpro/Ufida.T.SM.UIP.IndMessageEditView,Ufida.T.SM.UIP.ashx", id = "{\"receiversAttachemntId\":\"r1\"}";
            Assert.Equal("null", web.Send(ajax, id, ajaxMethod: "ValidateReciversAttachments"));
            Assert.Equal("2", web.Send(ajax, id, ajaxMethod: "GetReceievrsCountsFromAttachments"));
            // 确定 with the box ticked and no receiver: the rule keeps the workbook's id, and opens again with its count
            web.Send(url, "__VIEWSTATE=" + Uri.EscapeDataString(Field(open, "__VIEWSTATE")) + "&__EVENTTARGET=btnOK&txtMessageCode=I1&txtMessageName=r&rcbMessageObject=970&chkInterMessage=on&chkReceiversAttachments=on&receiversAttachmentsId=r1");
            string card = web.Send("SM/MessageCenter/MessageView.aspx?MenuCode=SYS2520&Action=edit&ID=" + DBSessionFactory.getDBSession("acc7956").findValue("select id from SM_IndMessageRule where ReceiversAttachmentId='r1'"));
            Assert.Equal("r1", Field(card, "receiversAttachmentsId"));
            Assert.Contains("<span id=\"lbReceiversAttachmentCounter\">2</span>", card);
        }
    }
}
