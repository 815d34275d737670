/*
 * Builds an account with the wizard in a fresh data folder and adds a voucher type and its default
 * template to it. It then starts the in-process web host, copies in only the pages these requests
 * need, and signs in as the account's administrator. It checks that the log list renders its query
 * panel, and that a voucher rule posted through the card appears in the rule list with its
 * toolbar.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Ufida.T.EAP.Dal;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.SMUIP
{
    /// <summary>J125, J113: the log list and the message centre on an account the wizard makes, its administrator signed in through the web; the
    /// searches, enumerations, menus and functions they read are the account's from its start.</summary>
    public class AccountPresetsTests
    {
        [Fact]
        public void J125_J113_the_log_list_opens_with_its_panel_and_the_voucher_rule_list_shows_a_rule_saved_through_its_card_with_its_buttons()
        {
            // A GUID-named folder gives each run its own data and site, so runs share no database
            // or copied page.
            string dir = Path.Combine(Path.GetTempPath(), "smpreset-" + Guid.NewGuid().ToString("N")), site = Path.Combine(dir, "site");
            DBSessionFactory.UseDataFolder(dir);
            // The returned data source name is what getDBSession takes to reach the new account's
            // database.
            string ds = Wizard.MakeAccount(61, "n61", "pw61", "GL", "Member");
            // README's data of the voucher (its type SA01 and the type's default template), a module not in the repo
            DBSessionFactory.getDBSession(ds).executeNonQuery("insert into SM_VoucherType(id,code,name,VoucherName) values(7,'SA01','销货单','销货单');insert into SM_SMSTemplate(id,MessageObject,Dalrevik,SelectFields) values('t1','7',1,'Code')");
            WebSessionTests.Site web = WebSessionTests.Site.Start(site, dir);
            // The web project sits two levels above the test binaries' base directory.
            string webDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web");
            Directory.CreateDirectory(Path.Combine(site, "BAPView"));
            File.Copy(Path.Combine(webDir, "BAPView", "Template.aspx"), Path.Combine(site, "BAPView", "Template.aspx"));
            Directory.CreateDirectory(Path.Combine(site, "SM", "MessageCenter"));
            foreach (string page in Directory.GetFiles(Path.Combine(webDir, "SM", "MessageCenter"))) File.Copy(page, Path.Combine(site, "SM", "MessageCenter", Path.GetFileName(page)));
            File.Copy(Path.Combine(webDir, "THelp.xml"), Path.Combine(site, "THelp.xml"));
            // Sign-in comes first because the later requests run in the session it opens.
            web.Send("SM/Login.ashx?userName=n61&password=pw61&accNum=61&date=" + DateTime.Today.ToString("yyyy-MM-dd"));

            string log = web.Send("BAPView/Template.aspx?controller=Ufida.T.SM.UIP.LogManageController,Ufida.T.SM.UIP&SearchName=LogManage&MenuCode=SYS0206");
            Assert.DoesNotContain("RuntimeBinderException", log);
            Assert.Contains("<input type=\"button\" id=\"Query\" value=\"查询\" />", log);

            // The same URL is fetched once, and then posted back.
            string card = "SM/MessageCenter/MessageView.aspx?MenuCode=SYS2501&Action=add", open = web.Send(card);
            Assert.Contains("<option value=\"957\" selected=\"selected\">普通</option>", open);
            // The view state is cut from the opened card, and btnOK as event target makes the post
            // act as 确定; message object 7 is the SA01 type inserted above.
            string saved = web.Send(card, "__VIEWSTATE=" + Uri.EscapeDataString(Regex.Match(open, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value) +
                "&__EVENTTARGET=btnOK&txtMessageCode=V1&txtMessageName=r&rcbMessageObject=7&chkInterMessage=on&MessageReceiverData=" + Uri.EscapeDataString("[{\"UserDTO\":{\"ID\":\"1\"}}]"));
            Assert.Contains("PageAlert('MC_SaveSuccess')", saved);
            string list = web.Send("BAPView/Template.aspx?controller=Ufida.T.SM.UIP.VoucherMessageRuleListController,Ufida.T.SM.UIP&MenuCode=SYS2501");
            Assert.Contains("<div id=\"toolbar\"><input type=\"button\" id=\"Add\" value=\"新增\" /><input type=\"button\" id=\"Edit\" value=\"修改\" /><input type=\"button\" id=\"Copy\" value=\"复制\" /><input type=\"button\" id=\"Delete\" value=\"删除\" /></div>", list);
            // The V1 code posted above must appear as a row of the list.
            Assert.Contains("<td>V1</td>", list);
        }
    }
}
