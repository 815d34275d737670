/*
 * Drives the web app's list and card pages end to end and checks what they render and answer. Each
 * test seeds a fresh data folder through DBSessionFactory and copies a fixed set of .aspx pages
 * into a temporary site with Site. It signs in through the login handler, then asserts on the
 * HTML, on ajaxaction and ajaxpro answers, and on the rows those calls change. JoinsButtons reads
 * the page scripts straight from the web/ folder and checks that they bind buttons by id and post
 * through the shared SMPage.js. A few tests call services directly, relying on TPContext.Current
 * set by a sign-in or set by hand.
 */
using System;
using System.IO;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.SMUIP
{
    /// <summary>
    /// J098, J100, J101, J103, J109, J110, J112, J117, J119, J122, J125, J126, J134, J058, J054-J056: list and card pages of 037 and 024 opened on the web app's own pipeline (web/BAPView/Template.aspx and the
    /// pages' markup), the administrator of account 7956 signed in; each view is built by its controller from the account's data.
    /// J109, J122, J125: the members those views reach.
    /// </summary>
    public class TemplateViewTests
    {
        /// <summary>
        /// Each test gets its own uniquely named folder under the temp path, because xUnit builds a
        /// new instance of the class for every test. Data seeded in one test therefore never shows
        /// up in another.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "smview-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Seeds rows that several tests assert on exactly: one admin user with id 9, account 7956
        /// whose DsName acc7956 names the data source the account tests open, one lock row held by
        /// user id 4 under function tag SA01, and two POS rows for stores 1 and 2 in states
        /// Encrypted and Logoffed. The J054 test, for example, expects the lock table to hold only
        /// SA01 after anonymous page views.
        /// </summary>
        public TemplateViewTests()
        {
            // This has to run before any getDBSession call, so that the system session opened
            // below and every later session resolve inside this test's folder.
            DBSessionFactory.UseDataFolder(dir);
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password,isAdmin) values('9','admin','pwA',1);" +
                "insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,version) values(7956,'演示账套','acc7956','UFIDA_T_PLUS');" +
                "insert into eap_mutex(UseLogID,UserID,UserName,FunctionName,State,Acaa_Num,FunctionTag,TaskID,Version,BeginTime) values('u1','4','zhang','销货单',0,7956,'SA01','t1','UFIDA_T_PLUS',datetime('now','localtime'));" +
                "insert into SM_Pos(AccountNum,StoreId,StoreCode,StoreName,PosCode,State) values(7956,1,'01','一号店','POS01','Encrypted'),(7956,2,'02','二号店','POS02','Logoffed')");
        }

        /// <summary>The web app on a copy of web/'s pages, the administrator signed in (unless not asked).</summary>
        private WebSessionTests.Site Site(bool signIn = true)
        {
            // The site lives under the test's folder. The page sources come from the web/ folder
            // two levels above the test binaries' base directory, which is also where JoinsButtons
            // and several tests read scripts.
            string site = Path.Combine(dir, "site"), web = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web");
            // The site is given both its page folder and the data folder, so requests it serves
            // read the same databases the test seeds.
            WebSessionTests.Site host = WebSessionTests.Site.Start(site, dir);
            // Only these pages are copied. Every controller-driven list goes through
            // BAPView/Template.aspx, so one copy serves them all. Scripts are not copied, because
            // the tests read them from web/ and never through the site.
            foreach (string page in new[] { "BAPView/Template.aspx", "SM/RunManage/TaskManage.aspx", "SM/PosManage/PosManage.aspx", "FI/IR/IRInteReconciliation/IRInteReconciliationSettlementInfoSetting.aspx", "SM/PrintCenter/SolutionControlDetails.aspx", "BAPView/DoubleList.aspx", "BAPView/VoucherSearch.aspx",
                "SM/SetupAccount/AccountDurationEdit.aspx", "SM/SetupAccount/CreateAccount/CreateAccountDurationEdit.aspx", "SM/SetupAccount/SetupAccountFunctionEnabledSet.aspx", "CommonPage/SetupAccount/FunctionEnabledSet.aspx", "SM/AuxiliaryAccounting/AuxiliaryAccountingList.aspx" })
            {
                // Nested folders are created before copying. File.Copy without overwrite throws if
                // the target exists, so Site is called once per test.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(site, page)));
                // Copies one listed page from web/ into the site folder at the same relative path.
                File.Copy(Path.Combine(web, page), Path.Combine(site, page));
            }
            // Signs in as the seeded admin on account 7956 with a fixed login date. Passing false
            // leaves the session anonymous, which the J054 test uses to reach the session-timeout
            // alert.
            if (signIn) host.Send("SM/Login.ashx?userName=admin&password=pwA&accNum=7956&date=2026-12-13");
            return host;
        }

        [Fact]
        public void J122_J134_the_task_and_pos_lists_open_with_the_accounts_users_stores_and_lock_time_of_the_data()
        {
            // The task page reads the lock time from the account's own data source, so 45 must
            // appear in its timeout box.
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into eap_accInformation(name,value) values('ScheduleLockTime','45')");
            WebSessionTests.Site web = Site();
            string tasks = web.Send("SM/RunManage/TaskManage.aspx?MenuCode=SYS0202");
            // The Replace call removes each newline together with the indentation around it, so
            // the combo's options, rendered on separate lines, compare as one string. The box
            // offers a blank choice, All, then each account by number and name.
            Assert.Contains("<select name=\"account\" id=\"account\" onchange=\"ComboClick()\"><option value=\"\" selected=\"selected\"></option><option value=\"All\">全部</option><option value=\"7956\">演示账套</option></select>", System.Text.RegularExpressions.Regex.Replace(tasks, "\\s*\\n\\s*", ""));
            // The user box lists the user of the seeded lock row.
            Assert.Contains("<option value=\"zhang\">", tasks);
            Assert.Contains("<input type=\"text\" name=\"TimeoutTextBox\" value=\"45\" id=\"TimeoutTextBox\" />", tasks);
            Assert.Contains("<input type=\"button\" id=\"Unlock\"", tasks);
            // A pattern is used because the row's data-id is not fixed by the seed. The account
            // number 7956 is shown padded to six digits as 007956.
            Assert.Matches("<tr data-id=\"[^\"]*\"><td>007956</td><td>演示账套</td><td></td><td>zhang</td><td></td><td>销货单</td>", tasks);
            string pos = web.Send("SM/PosManage/PosManage.aspx");
            // The store combo is built from the SM_Pos rows of the signed-in account, with StoreId
            // as the value and StoreName as the text.
            Assert.Contains("<select name=\"store\" id=\"store\"><option value=\"\" selected=\"selected\"></option><option value=\"1\">一号店</option><option value=\"2\">二号店</option></select>", System.Text.RegularExpressions.Regex.Replace(pos, "\\s*\\n\\s*", ""));
            Assert.Contains("<th>POS编码</th>", pos);
            Assert.Contains("<input type=\"button\" id=\"Logoff\" value=\"注销\" />", pos);
            // The stored state Encrypted is shown as its display caption, not as the raw value.
            Assert.Contains("<td>一号店</td><td>POS01</td><td>已加密</td>", pos);
        }

        [Fact]
        public void J122_the_task_lists_account_box_runs_ComboClick_which_shows_the_lock_time_and_users_of_the_account_picked()
        {
            // A second account, with its own data source acc7957, holds a different lock time
            // (60). This proves that GetTimeOut follows the account passed to it and not the
            // signed-in one.
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,version) values(7957,'分公司账套','acc7957','UFIDA_T_PLUS')");
            DBSessionFactory.getDBSession("acc7957").executeNonQuery("insert into eap_accInformation(name,value) values('ScheduleLockTime','60')");
            WebSessionTests.Site web = Site();
            string ajax = "ajaxpro/Ufida.T.SM.UIP.TaskManage.TaskManageController,Ufida.T.SM.UIP.ashx";
            // A null join skips the per-button check. Only the ComboClick body and the
            // shared-script include are required in the task page's script.
            JoinsButtons(web.Send("SM/RunManage/TaskManage.aspx"), null, "function ComboClick()", "timeout.value = ctl.GetTimeOut(account).value;", "ctl.GetAccountUserByAccountNum(account).value");
            // ajaxpro calls name the method separately from the URL. The body's cacc_num picks the
            // account whose lock time is answered.
            Assert.Equal("60", web.Send(ajax, "{\"cacc_num\":\"7957\"}", ajaxMethod: "GetTimeOut"));
            // The answer is a JSON array with one entry per user holding a lock in account 7956,
            // each name followed by a semicolon. Here that is the single user of the seeded lock
            // row.
            Assert.Equal("[\"zhang;\"]", web.Send(ajax, "{\"acc_num\":\"7956\"}", ajaxMethod: "GetAccountUserByAccountNum"));
        }

        [Fact]
        public void J134_picking_an_account_on_the_pos_list_lists_its_stores()
        {
            // Store 3 belongs to account 7957 only, so the stores answer for 7957 must include it
            // and exclude 7956's stores.
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into SM_Pos(AccountNum,StoreId,StoreCode,StoreName,PosCode,State) values(7957,3,'03','三号店','POS04','Encrypted')");
            WebSessionTests.Site web = Site();
            // The account box's onchange handler must post GetStoresAction with the picked
            // account.
            JoinsButtons(web.Send("SM/PosManage/PosManage.aspx"), null, "document.getElementById(\"account\").onchange = function () {", "l.post(\"GetStoresAction\", { Account: l.value(\"account\") })");
            // An ajaxaction call names the controller type and assembly in the path and the action
            // in the query string. The JSON body carries the Account argument.
            string stores = web.Send("ajaxaction/Ufida.T.SM.UIP.PosManage.PosManageController,Ufida.T.SM.UIP.ashx?action=GetStoresAction", "{\"Account\":\"7957\"}");
            Assert.Contains("三号店", stores);
            Assert.DoesNotContain("一号店", stores);
        }

        [Fact]
        public void J125_the_log_list_opens_with_a_search_panel_of_the_logs_users_functions_and_machines()
        {
            // The menu row supplies the caption for code SYS0202. The two log rows come from users
            // 9 and 4 on different machines, so each filter list gets two distinct entries.
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into eap_menu(Code,Name) values('SYS0202','任务管理');" +
                "insert into EAP_OperationLog(OperateType,ModuleName,FunctionName,Operate,UserID,UserName,MachineName,[Time]) values(1,'SYS','SYS0202','解锁','9','admin','host1','2026-12-13 10:00:00.000'),(1,'SYS','SYS0202','解锁','4','zhang','host2','2026-12-13 11:00:00.000')");
            string page = Site().Send("BAPView/Template.aspx?controller=Ufida.T.SM.UIP.LogManageController,Ufida.T.SM.UIP&SearchName=LogManage");
            Assert.Contains("<th>Operate</th>", page); // the first page of a log shorter than a page: its rows and columns
            // Counting rows whose data-id is numeric pins the list to exactly the two seeded log
            // rows.
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(page, "<tr data-id=\"\\d+\"><td>[^<]*</td>").Count);
            // User options render as id(name), in the order asserted here.
            Assert.Contains("<option value=\"9\">9(admin)</option><option value=\"4\">4(zhang)</option>", page);
            Assert.Contains("<option value=\"SYS0202\">任务管理</option>", page);
            Assert.Contains("<option value=\"host2\">host2</option>", page);
            // The join argument is a regular expression, so the dot in l.click is escaped. Every
            // button on the page except Exit and Export must be bound as l.click("Id" in the
            // script.
            JoinsButtons(page, "l\\.click", "\"LogManageSimpleSearchAction\"", "\"LoadDataAction\"", "\"StartTime\"");
            // not an administrator: the categories of his own log rows
            TPContext.Current.SetUser(new UserInfo { UserID = "4", UserName = "zhang", DataSource = "acc7956", IsLogin = true });
            System.Data.DataSet own = new Ufida.T.SM.Service.OperationLogService().GetFilterAllCategory(false);
            // With that user, the UserCategory table must list only id 4, even though the log also
            // holds rows from user 9.
            Assert.Equal("4", string.Join(",", own.Tables["UserCategory"].Rows.Cast<System.Data.DataRow>().Select(r => r["UserID"])));
        }

        [Fact]
        public void J058_the_settlement_card_opens_with_the_users_settle_style_and_bank_account_of_the_scheme_and_its_OK_keeps_those_typed()
        {
            // Scheme 5 has two settlement rows, one for user 9 (style 3, bank account 1) and one
            // for user 4 (style 7, bank account 2). The card must show user 9's names, since the
            // admin who signs in is user 9.
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into IR_Reconciliation_Scheme(id,code,name) values(5,'S05','银行对账');" +
                "insert into IR_SettlementInfoSetting(id,SchemeID,UserId,idSettleStyle,idBankAccount) values(1,5,9,'3','1'),(2,5,4,'7','2');" +
                "insert into AA_SettleStyle(id,code,name) values (3,'03','电汇'),(4,'04','现金'); insert into AA_BankAccount(id,code,name) values (1,'BA1','基本户'),(2,'BA2','一般户')");
            WebSessionTests.Site web = Site();
            // The scheme is picked by its code in the query string, and not by its id.
            string card = web.Send("FI/IR/IRInteReconciliation/IRInteReconciliationSettlementInfoSetting.aspx?schemeCode=S05");
            Assert.Contains("结算方式: <span id=\"SettleStyle\">电汇</span>", card);
            Assert.Contains("银行账户: <span id=\"BankAccount\">基本户</span>", card);
            // its scripts are the repo's: the boxes of SettleStyle and BankAccount open to typing, 确定 keeps them through the controller's AjaxPro Save, 取消 closes the card
            string webDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web"), script = "";
            // Every script the card includes under /tplus/ is read from web/ and concatenated in
            // page order. The asserts below then search all of them together.
            foreach (System.Text.RegularExpressions.Match js in System.Text.RegularExpressions.Regex.Matches(card, "src=\"/tplus/([^\"]*\\.js)\"")) script += File.ReadAllText(Path.Combine(webDir, js.Groups[1].Value));
            // The box shows the style's name, carries its id 3 in data-id, and is read-only until
            // the script opens it for typing.
            Assert.Contains("name=\"WebVoucher1$SettleStyle\" value=\"电汇\" data-id=\"3\" readonly=\"readonly\"", card);
            Assert.Contains("Voucher.Edit(\"WebVoucher1\", [\"SettleStyle\", \"BankAccount\"]);", script);
            Assert.Contains("card.Save({ IdSettleStyle: Voucher.Value(\"WebVoucher1\", \"SettleStyle\"), IdBankAccount: Voucher.Value(\"WebVoucher1\", \"BankAccount\") },", script);
            Assert.Contains("document.getElementById(\"btnCancle\").onclick = function () { window.close(); return false; };", script);
            // Saves style 4 and bank account 2 through the controller's ajaxpro Save method for
            // scheme S05. Reopening the card shows style 4's name, which proves the save was
            // stored for the signed-in user.
            Assert.Equal("true", web.Send("ajaxpro/Ufida.T.IR.UIP.IRInteReconciliationSettlementInfoSettingController,Ufida.T.IR.UIP.ashx", "{\"dto\":{\"IdSettleStyle\":\"4\",\"IdBankAccount\":\"2\"},\"schemeCode\":\"S05\"}", ajaxMethod: "Save"));
            Assert.Contains("结算方式: <span id=\"SettleStyle\">现金</span>", web.Send("FI/IR/IRInteReconciliation/IRInteReconciliationSettlementInfoSetting.aspx?schemeCode=S05"));
        }

        [Fact]
        public void J058_on_the_reconciliation_data_the_card_shows_the_names_of_the_settle_style_and_bank_account_saved_and_its_Load_answers_them()
        {
            // Loads the reconciliation data from a SQL file beside the test binaries. The asserts
            // below require it to hold scheme S05, settle style 3 and bank account 1 with the
            // names checked.
            DBSessionFactory.getDBSession("acc7956").executeNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/022/reconciliation.sql")));
            WebSessionTests.Site web = Site();
            // The card shows only what Save stored, so ids 3 and 1 are saved first.
            web.Send("ajaxpro/Ufida.T.IR.UIP.IRInteReconciliationSettlementInfoSettingController,Ufida.T.IR.UIP.ashx", "{\"dto\":{\"IdSettleStyle\":\"3\",\"IdBankAccount\":\"1\"},\"schemeCode\":\"S05\"}", ajaxMethod: "Save");
            string card = web.Send("FI/IR/IRInteReconciliation/IRInteReconciliationSettlementInfoSetting.aspx?schemeCode=S05");
            Assert.Contains("结算方式: <span id=\"SettleStyle\">电汇</span>", card);
            Assert.Contains("name=\"WebVoucher1$BankAccount\" value=\"基本户\" data-id=\"1\"", card);
            // The part [^{}]* keeps ID 3 inside the SettleStyle object's own braces. The later .*
            // lets other fields sit between that object and BankAccount.
            Assert.Matches("\"SettleStyle\":\\{[^{}]*\"ID\":3,\"Name\":\"电汇\".*\"BankAccount\":\\{.*\"ID\":1,\"Name\":\"基本户\"",
                web.Send("ajaxaction/Ufida.T.IR.UIP.IRInteReconciliationSettlementInfoSettingController,Ufida.T.IR.UIP.ashx?action=Load", "{\"SchemeCode\":\"S05\"}"));
        }

        [Fact]
        public void J054_J055_J056_the_double_list_search_panel_and_settlement_card_without_a_sign_in_show_the_session_alert_and_take_no_lock()
        {
            // No sign-in here, so each page meets an empty session.
            WebSessionTests.Site web = Site(false);
            foreach (string page in new[] { "BAPView/DoubleList.aspx?controller=Ufida.T.IR.UIP.IRInteReconciliationDoubleListController,Ufida.T.IR.UIP&SearchName=IR_InteRecoDoubleList&IsFirst=No",
                "BAPView/VoucherSearch.aspx?controller=Ufida.T.IR.UIP.IRUnTickSearchController,Ufida.T.IR.UIP&SearchName=IR_UnTick", "FI/IR/IRInteReconciliation/IRInteReconciliationSettlementInfoSetting.aspx?schemeCode=S05" })
            {
                string html = web.Send(page);
                // Each page must show the session-timeout alert instead of failing with a null
                // reference.
                Assert.Contains("会话超时，请重新登录", html);
                Assert.DoesNotContain("NullReferenceException", html);
            }
            // group_concat over the lock table yields SA01 only if the seeded lock is the single
            // row. Any lock taken by these anonymous views would add a tag.
            Assert.Equal("SA01", DBSessionFactory.getDBSession("CALVERIXSystem").findValue("select group_concat(FunctionTag) from eap_mutex"));
        }

        [Fact]
        public void J113_a_message_rule_list_shows_the_functions_of_its_menu_the_user_holds_and_a_column_per_field_of_its_rows()
        {
            // The rule carries a Subject value, so the list must grow a Subject column next to its
            // id, code and name.
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into SM_IndMessageRule(id,code,name,Subject) values('1','I1','生日祝福','生日快乐')");
            string list = Site().Send("BAPView/Template.aspx?controller=Ufida.T.SM.UIP.IndMessageRuleListController,Ufida.T.SM.UIP&MenuCode=SYS2520");
            // The admin holds every function of menu SYS2520, so the toolbar shows all four
            // buttons in this order.
            Assert.Contains("<div id=\"toolbar\"><input type=\"button\" id=\"Add\" value=\"新增\" /><input type=\"button\" id=\"Edit\" value=\"修改\" /><input type=\"button\" id=\"Copy\" value=\"复制\" /><input type=\"button\" id=\"Delete\" value=\"删除\" /></div>", list);
            Assert.Contains("<th>Subject</th>", list);
            Assert.Contains("<tr data-id=\"1\"><td>1</td><td>I1</td><td>生日祝福</td>", list);
        }

        [Fact]
        public void J113_a_rule_ticked_on_its_list_is_deleted_by_the_lists_delete()
        {
            // Rule 2 has one receiver row (IdmessageRule 2). Deleting the rule has to take that
            // receiver with it.
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into SM_IndMessageRule(id,code,name) values('1','I1','生日祝福'),('2','I2','节日祝福');" +
                "insert into SM_MessageReceivers(id,IdmessageRule,MessageType,IduserDTO) values('101','2','945','3')");
            WebSessionTests.Site web = Site();
            // The list page must carry the DeleteAction URL, rooted at /tplus/.
            Assert.Contains("/tplus/ajaxaction/Ufida.T.SM.UIP.IndMessageRuleListController,Ufida.T.SM.UIP.ashx?action=DeleteAction", web.Send("BAPView/Template.aspx?controller=Ufida.T.SM.UIP.IndMessageRuleListController,Ufida.T.SM.UIP&MenuCode=SYS2520"));
            // The ticked ids travel as the IDs array, and MenuCode rides in the query string.
            web.Send("ajaxaction/Ufida.T.SM.UIP.IndMessageRuleListController,Ufida.T.SM.UIP.ashx?action=DeleteAction&MenuCode=SYS2520", "{\"IDs\":[\"2\"]}");
            // This yields the remaining rule codes joined by commas, then a bar, then the receiver
            // count. I1|0 means rule 2 and its receiver are both gone.
            Assert.Equal("I1|0", DBSessionFactory.getDBSession("acc7956").findValue("select group_concat(code) || '|' || (select count(*) from SM_MessageReceivers) from SM_IndMessageRule"));
        }

        // J119: the user list deletes a user ticked through its service, and a group clicked on its tree (its script's AjaxClickEvent) answers the group's users
        [Fact]
        public void J119_the_user_lists_delete_removes_the_user_and_a_group_clicked_answers_its_users()
        {
            // Users 1, 2 and 3 and group 5 (ActorType 1) share the eap_user table. Users 1 and 3
            // belong to group 5.
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into eap_user(id,code,name,ActorType) values('1','01','admin',0),('2','02','li',0),('3','03','wang',0),('5','G5','主管组',1);" +
                "insert into EAP_UserGroupRelation(userid,groupid) values('1','5'),('3','5')");
            WebSessionTests.Site web = Site();
            string list = "ajaxaction/Ufida.T.SM.UIP.Privilege.UserList,Ufida.T.SM.UIP.ashx?MenuCode=SYS0201&action=";
            // The list page must include the user-list script that holds the tree click.
            Assert.Contains("src=\"/tplus/BaseInfo/Js/UserList.js\"", web.Send("BAPView/Template.aspx?controller=Ufida.T.SM.UIP.Privilege.UserList,Ufida.T.SM.UIP&MenuCode=SYS0201"));
            // The click's URL is checked in the script file in web/, because it is not in the
            // rendered page.
            Assert.Contains("Privilege.UserList,Ufida.T.SM.UIP.ashx?action=AjaxClickEvent", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", "BaseInfo", "Js", "UserList.js")));
            // User 3 is deleted before the group is clicked, so the group's answer can hold only
            // user 1.
            web.Send(list + "DeleteAction", "{\"IDs\":[\"3\"]}");
            // The group row 5 survives, and group_concat lists the remaining ids.
            Assert.Equal("1,2,5", DBSessionFactory.getDBSession("acc7956").findValue("select group_concat(id) from eap_user"));
            // The answer's rows sit under Data.DataTable. Page 0 of size 20 covers every member.
            Newtonsoft.Json.Linq.JToken rows = Newtonsoft.Json.Linq.JObject.Parse(web.Send(list + "AjaxClickEvent", "{\"Id\":\"5\",\"PageIndex\":0,\"PageSize\":20}"))["Data"]["DataTable"];
            Assert.Equal("admin", string.Join(",", rows.Select(r => (string)r["name"])));
        }

        [Fact]
        public void J113_a_user_holding_no_function_of_the_voucher_rules_gets_no_button()
        {
            // A second user, not an administrator, is added to the system database.
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password,isAdmin) values('3','wang','pw3',0)");
            // This function row adds a fifth button, ReceiversUpdates, to the SYS2501 toolbar for
            // users who hold it.
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into EAP_FunctionAuth(menucode,name,title,tabindex) values('SYS2501','ReceiversUpdates','批改接收人',5)");
            WebSessionTests.Site web = Site();
            string url = "BAPView/Template.aspx?controller=Ufida.T.SM.UIP.VoucherMessageRuleListController,Ufida.T.SM.UIP&MenuCode=SYS2501";
            // The admin sees the four standard buttons plus ReceiversUpdates.
            Assert.Contains("<div id=\"toolbar\"><input type=\"button\" id=\"Add\" value=\"新增\" /><input type=\"button\" id=\"Edit\" value=\"修改\" /><input type=\"button\" id=\"Copy\" value=\"复制\" /><input type=\"button\" id=\"Delete\" value=\"删除\" /><input type=\"button\" id=\"ReceiversUpdates\" value=\"批改接收人\" /></div>", web.Send(url));
            // Signing in again on the same site replaces the session's user with the second user.
            web.Send("SM/Login.ashx?userName=wang&password=pw3&accNum=7956&date=2026-12-13");
            // That user holds no function of the menu, so the toolbar renders empty.
            Assert.Contains("<div id=\"toolbar\"></div>", web.Send(url));
        }

        [Fact]
        public void J113_J116_the_rule_lists_and_the_inbox_include_scripts_whose_buttons_open_the_cards()
        {
            WebSessionTests.Site web = Site();
            string js = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", "SM", "MessageCenter", "Js");
            // Each pair is a controller name prefix and the menu code its list opens with.
            foreach (string[] l in new[] { new[] { "VoucherMessageRuleList", "SYS2501" }, new[] { "IndMessageRuleList", "SYS2520" }, new[] { "InternalMessageList", "SYS2525" } })
            {
                string page = web.Send("BAPView/Template.aspx?controller=Ufida.T.SM.UIP." + l[0] + "Controller,Ufida.T.SM.UIP&MenuCode=" + l[1]);
                // If the page lacks the expected script src, the captured group is empty. Reading
                // the bare folder path then throws, which fails the test.
                string script = File.ReadAllText(Path.Combine(js, System.Text.RegularExpressions.Regex.Match(page, "src=\"/tplus/SM/MessageCenter/Js/(" + l[0] + ".js)\"").Groups[1].Value));
                // Finds the first quoted plain name ending in .js. A path with slashes does not
                // match.
                System.Text.RegularExpressions.Match load = System.Text.RegularExpressions.Regex.Match(script, "\"(\\w+\\.js)\"");
                if (load.Success) script = File.ReadAllText(Path.Combine(js, load.Groups[1].Value)); // the rule lists' script that the list's own loads
                // The inbox opens a fixed add card. The rule lists build the card URL from the
                // page's own MenuCode, which the script reads with a regular expression.
                Assert.Contains("MessageView.aspx?MenuCode=" + (l[1] == "SYS2525" ? "SYS252501&Action=add\"" : "\" + /[?&]MenuCode="), script); // the card beside the script's folder, of the page's menu
                // The inbox binds its send button to the card. The rule lists bind Add, Edit and
                // Copy, and the true flag is passed for Edit and Copy.
                Assert.Contains(l[1] == "SYS2525" ? "msg.onclick = function () { window.open(sendCard); }" : "join(\"Add\", \"add\"); join(\"Edit\", \"edit\", true); join(\"Copy\", \"copy\", true);", script);
            }
        }

        [Fact]
        public void J098_J103_J109_J110_J112_the_system_pages_include_scripts_whose_buttons_run_their_controllers_actions()
        {
            // A 2026 period row lets the period edit page for that year load.
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into SM_Period(id,currentyear,currentperiod,begindate,enddate) values(1,2026,1,'2026-01-01','2026-12-31')");
            WebSessionTests.Site web = Site();
            // In each array, the first entry is the page URL and the rest are fragments that its
            // script must contain. No per-button join pattern is checked.
            foreach (string[] l in new[] { new[] { "SM/SetupAccount/AccountDurationEdit.aspx?EditYear=2026", "SMPage.post(ctl, \"SaveAction\"", "function AfterGridLoad() {", "SMPage.post(ctl, \"LoadDataAction\"",
                    "[\"year\", \"period\", \"startDate\", \"endDate\"].forEach(function (id) { box(id).value = r.Infomation[id]; });", "function BodyValueChanged(row, date) { post(\"PeriodChangedAction\", { PeriodRowNumber: row, EndPeriodDate: date }); }",
                    "box(\"period\").onchange = function () { post(\"PeriodListChangedAction\", {}); };", "box(\"endDate\").onchange = function () { post(\"YearEndDateChangedAction\", {}); };" },
                new[] { "BAPView/Template.aspx?controller=Ufida.T.SM.UIP.SetupAccount.AccountDurationListController,Ufida.T.SM.UIP", "SMPage.post(ctl, \"AjaxClickEvent\", { Year: year })",
                    "SMPage.click(\"Edit\", function () { if (year) window.open(edit + \"?EditYear=\" + year); });", "SMPage.post(ctl, \"DeleteNodeAction\", { Value: year, Level: 1 })" },
                new[] { "SM/SetupAccount/CreateAccount/CreateAccountDurationEdit.aspx", "SMPage.post(ctl, \"NextStepAction\", values({}))", "post(\"LoadDataAction\");", "post(\"PeriodChangedAction\");", "post(\"YearChangedAction\");",
                    "box(\"startDate\").onchange = box(\"endDate\").onchange = function () { post(\"YearDateChangedAction\"); };", "post(\"EnablePeriodChangedAction\");",
                    "function BodyValueChanged(row, date) { post(\"PeriodChangedNewAction\", { CurrentRow: row, RowEndDate: date }); }" },
                new[] { "SM/SetupAccount/SetupAccountFunctionEnabledSet.aspx", "\"SetupAccount.CreateAccount.SetupAccountFunctionEnabledSetController\", \"NextStepAction\"" },
                new[] { "CommonPage/SetupAccount/FunctionEnabledSet.aspx", "SMPage.post(ctl, \"SaveAction\", { DataList:", "\"#\" + grid.GridRows[r.rowIndex - 1].PeriodID", "function loadOperationPeriod(box, row) {",
                    "ctl.GetAllFunctionPeriod2(status,", "function ComboClicked(box, row) { row.PeriodID = box.value; }" },
                new[] { "SM/AuxiliaryAccounting/AuxiliaryAccountingList.aspx", "SMPage.post(\"AuxiliaryAccountingListController\", \"SaveAction\", { saveData: grid().GridRows })", "function AfterGridLoad() {",
                    "function LoadDropDownData(box, row) {", "archives = load.Infomation.DropDownSource", "function OnRefChanged(box, row) {",
                    "if (!grid().CheckNull(function (row) { return row.isapply; })) return;" },
                new[] { "BAPView/Template.aspx?controller=Ufida.T.SM.UIP.MultiCompanyController,Ufida.T.SM.UIP", "MultiCompanySettingController.Save(acc.id, ids.join(\",\"))" },
                new[] { "BAPView/Template.aspx?controller=Ufida.T.SM.UIP.DataBackUpPlanListController,Ufida.T.SM.UIP", "Ufida.T.SM.UIP.DataBackUpPlanListController.Delete(r.getAttribute(\"data-id\"))" } })
                JoinsButtons(web.Send(l[0]), null, l.Skip(1).ToArray());
        }

        [Fact]
        public void J122_J126_J134_the_task_server_and_pos_lists_include_scripts_that_join_each_button_to_its_action()
        {
            WebSessionTests.Site web = Site();
            // The task, POS and server lists bind every button, except Exit and Export, with
            // l.click("Id". Each names its controller relative to the shared namespace.
            JoinsButtons(web.Send("SM/RunManage/TaskManage.aspx"), "l\\.click", "SMPage.list(\"TaskManage.TaskManageController\"", "\"SearchAction\"", "\"RefreshAction\"", "\"UnlockAction\"", "\"ClearExceptionAction\"", "\"SaveAction\"");
            JoinsButtons(web.Send("SM/PosManage/PosManage.aspx"), "l\\.click", "SMPage.list(\"PosManage.PosManageController\"", "\"SearchAction\"", "\"LoadAction\"", "\"LogoffAction\"");
            JoinsButtons(web.Send("BAPView/Template.aspx?controller=Ufida.T.SM.UIP.MaintenanceServerController,Ufida.T.SM.UIP"), "l\\.click", "ctl.Create(", "ctl.Update(", "\"DeleteAction\"", "\"LoadDataAction\"");
        }

        /// <summary>The page's own script (web/SM/**/js; the organisation's account list: the one beside it that it loads) loads the system pages' shared
        /// SM/js/SMPage.js, which posts the ajaxaction of the page's controller and closes the page by its exit or cancel button; the page's script joins each
        /// other button (but a log's export) by its id (join: the call's pattern) and holds the fragments given.</summary>
        private static void JoinsButtons(string page, string join, params string[] fragments)
        {
            // Takes the first script under /tplus/SM/. If none matches, the path is empty and
            // File.ReadAllText fails on the folder.
            string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web"), src = System.Text.RegularExpressions.Regex.Match(page, "src=\"/tplus/(SM/[\\w/]+\\.js)\"").Groups[1].Value;
            string script = File.ReadAllText(Path.Combine(root, src));
            // A quoted plain sibling name, such as a list's own loader pointing at a shared list
            // script, replaces the script with that file from the same folder. The quoted shared
            // include never matches because of its slashes.
            System.Text.RegularExpressions.Match load = System.Text.RegularExpressions.Regex.Match(script, "\"(\\w+\\.js)\"");
            if (load.Success) script = File.ReadAllText(Path.Combine(root, Path.GetDirectoryName(src), load.Groups[1].Value));
            // Captures each button id, allowing a value attribute before it.
            if (join != null) foreach (System.Text.RegularExpressions.Match b in System.Text.RegularExpressions.Regex.Matches(page, "<input type=\"button\" (?:value=\"[^\"]*\" )?id=\"(\\w+)\""))
                if (b.Groups[1].Value != "Exit" && b.Groups[1].Value != "Export") Assert.Matches(join + "\\(\"" + b.Groups[1].Value + "\"", script);
            // Whichever script was kept, the page's own or the sibling it loads, must include the
            // shared SMPage.js.
            foreach (string f in fragments.Concat(new[] { "\"SM/js/SMPage.js\"" })) Assert.Contains(f, script);
            string shared = File.ReadAllText(Path.Combine(root, "SM", "js", "SMPage.js"));
            // The shared script prefixes the controller with the common namespace. So a script
            // passing TaskManage.TaskManageController posts to that controller's full type.
            Assert.Contains("x.open(\"POST\", SMPage.root + \"ajaxaction/Ufida.T.SM.UIP.\" + controller + \",Ufida.T.SM.UIP.ashx?action=\" + action", shared);
            // Exit and cancel buttons are bound to CancelButton by the shared script, and only
            // when the page's script left their onclick empty.
            if (page.Contains("id=\"Exit\"") || page.Contains("id=\"cancel\""))
                Assert.Contains("[\"Exit\", \"cancel\"].forEach(function (id) { var b = document.getElementById(id); if (b && !b.onclick) b.onclick = CancelButton; });", shared);
        }

        [Fact]
        public void J116_the_inbox_shows_its_tree_of_message_kinds_and_its_messages()
        {
            // One message with one inbox entry for user 9, unread and with direction 1, so the
            // admin's inbox has exactly one row.
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into PLT_Message(id,Subject,Body,Category,Priority,SenderId,SendTime) values('m1','盘点通知','明天盘点','系统消息',0,'2','2026-12-13 09:00:00');" +
                "insert into PLT_MessageBox(id,idMessage,UserId,isUnread,isDelete,direction) values('b1','m1','9',1,0,1)");
            WebSessionTests.Site web = Site();
            string inbox = web.Send("BAPView/Template.aspx?controller=Ufida.T.SM.UIP.InternalMessageListController,Ufida.T.SM.UIP&MenuCode=SYS2525");
            // The kinds tree is fixed: a root under the raw key MC_InterMessage, with six kinds in
            // this order.
            Assert.Contains("<li data-value=\"root\">MC_InterMessage<ul><li data-value=\"VoucherMessage\">单据信息</li><li data-value=\"AuditMessage\">审核通知</li><li data-value=\"SearchMessage\">查询消息</li><li data-value=\"AlarmMessage\">预警消息</li><li data-value=\"CustomMessage\">个性化消息</li><li data-value=\"SysMessage\">系统消息</li></ul></li>", inbox);
            Assert.Contains("<th>Subject</th>", inbox);
            // The row is keyed by the inbox entry id b1. Its cells start with that id and the
            // message id.
            Assert.Contains("<tr data-id=\"b1\"><td>b1</td><td>m1</td>", inbox);
            // An empty argument object loads the first page. One entry gives a total of 1 and a
            // single page.
            Assert.Contains("\"PagePara\":{\"TotalCount\":1,\"TotalPageNum\":1}", web.Send("ajaxaction/Ufida.T.SM.UIP.InternalMessageListController,Ufida.T.SM.UIP.ashx?action=LoadDataAction&MenuCode=SYS2525", "{}"));
        }

        [Fact]
        public void J125_the_open_api_log_list_shows_the_columns_of_its_stored_column_set()
        {
            // The column set is found by the controller's name. Its two columns give the captions
            // and their order.
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into eap_ColumnSetSolution(ID,Name) values(1,'APILogManageController');" +
                "insert into Eap_ColumnSet(ID,SolutionID,Field,Caption) values(1,1,'CallDate','调用时间'),(2,1,'MethodName','方法')");
            string list = Site().Send("BAPView/Template.aspx?controller=Ufida.T.SM.UIP.APILogManageController,Ufida.T.SM.UIP&SearchName=APILogManage");
            // The header row must hold exactly these two captions, and nothing else.
            Assert.Contains("<tr><th>调用时间</th><th>方法</th></tr>", list);
            JoinsButtons(list, "l\\.click", "\"APILogManageSimpleSearchAction\"", "\"LoadDataAction\"");
        }

        [Fact]
        public void J117_the_print_centre_detail_shows_the_report_plan_of_a_report_solution_and_the_voucher_plan_of_a_voucher_one()
        {
            // Solution type 2 is a report and type 3 a voucher. Each points at a search with one
            // system plan, 1 and 2, with search styles 1 and 17.
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into SM_PrintSolution(id,code,name,ObjectName,IdQuerySolution,PrintSolutionType,idPrintSolutionType) values('11','P01','总账方案','GL_GeneralLedger','1',2,'1567'),('12','P02','销货单方案','SA_SaleDelivery','2',3,'1566');" +
                "insert into EAP_SearchInfo_Ext(Id,Code,Name,Title,SearchType) values(1,'GL01','GL_GeneralLedger','总账',0),(2,'SA01','SA_SaleDelivery','销货单',0);" +
                "insert into EAP_SearchPlanInfo_Ext(Id,SearchId,SearchName,PlanName,SearchStyle,IsDefault,IsSystem) values(1,1,'GL_GeneralLedger','系统',1,0,1),(2,2,'SA_SaleDelivery','系统',17,0,1)");
            WebSessionTests.Site web = Site();
            // typeId picks the solution by its PrintSolutionType.
            string report = web.Send("SM/PrintCenter/SolutionControlDetails.aspx?typeId=2"), voucher = web.Send("SM/PrintCenter/SolutionControlDetails.aspx?typeId=3");
            Assert.Contains("<div id=\"reportQueryPlan\">", report);
            Assert.Contains("PlanId=\"1\"", report);
            Assert.DoesNotContain("voucherQueryPlan", report);
            Assert.Contains("<div id=\"voucherQueryPlan\"", voucher);
            Assert.Contains("PlanId=\"2\"", voucher);
            Assert.DoesNotContain("reportQueryPlan", voucher);
            // Only the voucher page tells the parent frame that its search control has loaded.
            Assert.Contains("parent.IsSearchControlLoaded=true;", voucher);
            // in the print centre (its script SM/PrintCenter/js/PrintCenter.js shows the page in its frame and prints on HandlerSqlWhere): 打印 posts the
            // condition as the page's script does (ReadySqlWhere, the box changed); the answer hands the changed condition and the operation to the print centre
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into EAP_SearchItem_Ext(Id,SearchId,FieldName,ColumnName,FieldTitle,IsBetween,CompareSign,CanFilterSearch,BeginDefault) values(11,1,'Code','Code','科目',0,'=',1,'1001');" +
                "insert into EAP_SearchItemCtrlInfo_Ext(Id,ItemId,ControlType,PrefixCheckCtrlStyle,GroupLayoutStyle) values(11,11,'TextBox',0,'Horizion');insert into EAP_SearchPlanItem_Ext(Id,PlanId,SearchItemId,OrderNum,BeginValue) values(11,1,11,1,'1001')");
            // The report page is reloaded so it renders the new filter box.
            report = web.Send("SM/PrintCenter/SolutionControlDetails.aspx?typeId=2");
            // The field pattern is a format string: the hidden field's id is put in, and the
            // capture is its value.
            string web0 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", "SM", "PrintCenter", "js"), field = "id=\"{0}\" value=\"([^\"]*)\"";
            Assert.Contains("src=\"/tplus/SM/PrintCenter/js/PrintCenterDetail.js\"", report);
            Assert.Contains("document.getElementById(\"__EVENTTARGET\").value = \"btnReadySqlWhere\";", File.ReadAllText(Path.Combine(web0, "PrintCenterDetail.js")));
            Assert.Contains("function HandlerSqlWhere(sql, paras) { printType(+paras); }", File.ReadAllText(Path.Combine(web0, "PrintCenter.js")));
            // The postback echoes the page's own view state and event validation. It finds the
            // generated name of the box holding 1001 and posts 1002 in its place, with txtParas 1
            // and the ReadySqlWhere event target. Names and values are escaped, because the
            // generated box names contain dollar signs.
            string answer = web.Send("SM/PrintCenter/SolutionControlDetails.aspx?typeId=2", string.Join("&", new[] { "__VIEWSTATE", "__EVENTVALIDATION" }.Select(n => n + "=" + Uri.EscapeDataString(System.Text.RegularExpressions.Regex.Match(report, string.Format(field, n)).Groups[1].Value)))
                + "&" + Uri.EscapeDataString(System.Text.RegularExpressions.Regex.Match(report, "name=\"(spc\\$fc\\d+c)\" value=\"1001\"").Groups[1].Value) + "=1002&txtParas=1&__EVENTTARGET=btnReadySqlWhere");
            Assert.Contains("parent.HandlerSqlWhere(\"Code=N\\u00271002\\u0027\",\"1\")", answer);
        }

        [Fact]
        public void J109_a_year_is_referred_to_by_the_signed_in_users_and_the_functions_enabled_in_it()
        {
            // Years 2026 and 2027 are period ids 1 and 13. GL is enabled in period 1, which
            // belongs to 2026 only.
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into SM_Period(id,currentyear,currentperiod) values(1,2026,1),(13,2027,1);" +
                "insert into eap_accInformation(name,value,OptionType,idEnablePeriod) values('GL','1',1,1)");
            // Signs in through the login service under session s109 and does not go through the
            // site.
            Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.SM.Login.Interface.ILogin>().SimulationLoginByAccNum("admin", "pwA", "7956", "browser", "s109", new DateTime(2026, 12, 13));
            // the signed-in users are the process's: an administrator another test signed in to another account may be among them
            Assert.Contains(TPContext.Current.User.Account + "|2026-12-13", Ufida.T.EAP.Aop.UserOnlineStatusHelp.GetAllUserOnlineInf().Rows.Cast<System.Data.DataRow>()
                .Where(r => (string)r["UserName"] == "admin").Select(r => r["AccountName"] + "|" + ((DateTime)r["LoginTime"]).ToString("yyyy-MM-dd")));
            // 2026 is referred to because GL's enable period lies in it. 2027 has no function
            // enabled.
            Assert.True(new Ufida.T.SM.AccountOption.AccountOptionService().HasFunctionRef(2026));
            Assert.False(new Ufida.T.SM.AccountOption.AccountOptionService().HasFunctionRef(2027));
            // Removes session s109 from the signed-in users.
            Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.SM.Login.Interface.ILogin>().UnRegister("s109", "browser");
        }

        [Fact]
        public void J109_the_years_list_deletes_the_year_clicked_and_refuses_a_year_in_use()
        {
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into SM_Period(id,currentyear,currentperiod,begindate,enddate) values(1,2026,1,'2026-01-01','2026-12-31'),(2,2027,1,'2027-01-01','2027-12-31')");
            WebSessionTests.Site web = Site();
            string list = "ajaxaction/Ufida.T.SM.UIP.SetupAccount.AccountDurationListController,Ufida.T.SM.UIP.ashx?action=";
            // Clicking a year answers its edit and delete rights.
            Assert.Contains("\"Infomation\":{\"CanDelete\":false,\"CanEdit\":true}", web.Send(list + "AjaxClickEvent", "{\"Year\":\"2026\"}")); // the year the user signed in to
            // Deleting the signed-in year is refused with the in-use message.
            Assert.Contains("当前期间已被使用，不能删除！", web.Send(list + "DeleteNodeAction", "{\"Value\":\"2026\",\"Level\":1}"));
            Assert.Contains("\"CanDelete\":true", web.Send(list + "AjaxClickEvent", "{\"Year\":\"2027\"}"));
            // 2027 is neither signed in nor in use, so it can be deleted.
            web.Send(list + "DeleteNodeAction", "{\"Value\":\"2027\",\"Level\":1}");
            // distinct folds 2026's period rows into one value, so only 2026 may remain.
            Assert.Equal("2026", DBSessionFactory.getDBSession("acc7956").findValue("select group_concat(distinct currentyear) from SM_Period"));
        }

        [Fact]
        public void J100_J101_the_account_lists_include_the_script_joining_each_button_to_a_method_of_the_pages_proxy()
        {
            WebSessionTests.Site web = Site();
            foreach (string list in new[] { "OrgMaintenanceAccountController", "MaintenanceAccountController" })
            {
                // Both lists share the delete and search methods. Names starting with O take the
                // org list's backup and restore methods; the other list takes the real backup and
                // user sync.
                string[] methods = { "DeleteAccount", "SetSearchAccount", list[0] == 'O' ? "BackAccount" : "BackAccountForReal", list[0] == 'O' ? "RecoverDeleteAccount" : "SyncAccountUserToSysDB" };
                // Each button, except Exit and Export, must be bound through each("Id" or on("Id".
                // Every method must be called as ctl.Method( in the script.
                JoinsButtons(web.Send("BAPView/Template.aspx?controller=Ufida.T.SM.UIP." + list + ",Ufida.T.SM.UIP"), "(each|on)", methods.Select(m => "ctl." + m + "(").ToArray());
                // Fetching the controller's ajaxpro URL returns its proxy script, which must
                // declare each method.
                string proxy = web.Send("ajaxpro/Ufida.T.SM.UIP." + list + ",Ufida.T.SM.UIP.ashx");
                foreach (string method in methods) Assert.Contains(method + ": function", proxy);
            }
            // the Dec line's toolbar adds 开通云组织 (CreateCloudOrg): joined too, its call posted as the script posts it
            Environment.SetEnvironmentVariable("TPLUS_ProductLine", "Dec");
            try
            {
                string dec = web.Send("BAPView/Template.aspx?controller=Ufida.T.SM.UIP.MaintenanceAccountController,Ufida.T.SM.UIP");
                Assert.Contains("id=\"CreateCloudOrg\"", dec);
                JoinsButtons(dec, "(each|on)", "ctl.CreateCloudOrg(u, p, \"\", a.DsName)");
                // Opening the cloud organisation for acc7956 through ajaxpro answers true.
                Assert.Equal("true", web.Send("ajaxpro/Ufida.T.SM.UIP.MaintenanceAccountController,Ufida.T.SM.UIP.ashx", "{\"CloudUserName\":\"u1\",\"CloudPassword\":\"pw\",\"CloudUserId\":\"\",\"dsName\":\"acc7956\"}", ajaxMethod: "CreateCloudOrg"));
            }
            finally { Environment.SetEnvironmentVariable("TPLUS_ProductLine", null); }
        }

        [Fact]
        public void J100_J101_J103_J110_J112_J126_the_account_backup_plan_server_module_and_auxiliary_item_lists_open_with_their_rows()
        {
            // A second account, 8001, carries the version number shown in the account lists.
            // Backup plan p1 is a plain plan; p3 names a store. Both are linked to account 7956,
            // and one server is added.
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,cState,iYear,version,VersionNo,AccountID,IDDBInstance) values(8001,'第二账套','acc8001',1,2026,'30','13.0','a8001',1);" +
                "insert into EAP_BackupPlan(plan_ID,ShowIndex,plan_Name,scheduleType,planPeriod,startday,starttime,state) values('p1',1,'每日','Account1057','Account1058','2026-12-01','2026-12-01 02:00:00',1);" +
                "insert into EAP_BackupPlan(plan_ID,ShowIndex,plan_Name,scheduleType,planPeriod,startday,starttime,state,StoreNames) values('p3',3,'门店每日','Account1057','Account1058','2026-12-01','2026-12-01 23:00:00',1,'一号店');" +
                "insert into EAP_BackupPlanAccount(plan_ID,cAcc_Num) values('p1',7956),('p3',7956); insert into SM_Server(ID,Name,IP) values('sv1','app1','10.0.0.5')");
            // Account 7956 gets a 2026 period, GL enabled in it, and one applied auxiliary item
            // (department), for the function and auxiliary pages.
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into SM_Period(id,currentyear,currentperiod,begindate,enddate) values(1,2026,1,'2026-01-01','2026-12-31');" +
                "insert into eap_accInformation(name,value,OptionType,Caption,SysID,idEnablePeriod) values('GL','1',1,'总账','GL',1);" +
                "insert into SM_AuxiliaryAccounting(id,aatype,name,title,recordtitle,indexorder,isapply,Visible) values('1',0,'AuxAccDepartment','部门','部门',1,1,1)");
            WebSessionTests.Site web = Site();
            // Account rows show the number padded to six digits, then the name and the version
            // number.
            string account = "<td>008001</td><td>第二账套</td><td>13.0</td>", list = "BAPView/Template.aspx?controller=Ufida.T.SM.UIP.";
            // Each pair is a page and a fragment it must render. The function page is listed twice
            // so that its row and its carry-over flag are checked separately.
            foreach (string[] l in new[] { new[] { list + "OrgMaintenanceAccountController,Ufida.T.SM.UIP", account }, new[] { list + "MaintenanceAccountController,Ufida.T.SM.UIP", account },
                new[] { list + "MultiCompanyController,Ufida.T.SM.UIP", account }, new[] { list + "DataBackUpPlanListController,Ufida.T.SM.UIP", "<tr data-id=\"p1\"><td>1</td><td>每日</td>" },
                new[] { list + "POSDataBackUpPlanListController,Ufida.T.SM.UIP", "<tr data-id=\"p3\"><td>3</td><td>门店每日</td>" }, new[] { list + "MaintenanceServerController,Ufida.T.SM.UIP", "<tr data-id=\"sv1\"><td>app1</td><td>10.0.0.5</td>" },
                new[] { "CommonPage/SetupAccount/FunctionEnabledSet.aspx", "<tr data-id=\"GL\"><td>总账</td><td>True</td><td><select" }, new[] { "CommonPage/SetupAccount/FunctionEnabledSet.aspx", "var IsCarryPerioded=false;" }, new[] { "SM/AuxiliaryAccounting/AuxiliaryAccountingList.aspx", "<tr data-id=\"1\"><td>True</td><td><input type=\"text\" data-field=\"title\"" } })
                Assert.Contains(l[1], web.Send(l[0]));
        }

        [Fact]
        public void J110_the_functions_period_and_an_auxiliary_items_name_and_archive_are_boxes_that_the_page_scripts_fill_and_follow()
        {
            // GL is enabled in period 1. The second function has no enable period and its row is
            // not asserted.
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into SM_Period(id,currentyear,currentperiod,begindate,enddate) values(1,2026,1,'2026-01-01','2026-12-31');" +
                "insert into eap_accInformation(name,value,OptionType,Caption,SysID,idEnablePeriod) values('GL','1',1,'总账','GL',1),('StdAccount','0',1,'标准账','StdAccount',null)");
            WebSessionTests.Site web = Site();
            // The period box is named after the function's id. Its single option is the 2026
            // period, formed as the year and the period number padded to two digits, so period 1
            // gives 2026.01.
            Assert.Matches("<tr data-id=\"GL\"><td>总账</td><td>True</td><td><select data-field=\"DropDownListPeriodID\" id=\"\\w+_GL_DropDownListPeriodID\" BeforeDataLoad=\"loadOperationPeriod\" AutoLoadData=\"true\" " +
                "OnRefChanged=\"ComboClicked\"><option value=\"2026.01\" selected=\"selected\">2026.01</option></select></td></tr>", web.Send("CommonPage/SetupAccount/FunctionEnabledSet.aspx"));
            // the function's PeriodStatusValidate, for the periods its list offers (GetAllFunctionPeriod2)
            Assert.Contains("\\\"Name\\\":\\\"GL\\\"", web.Send("ajaxpro/Ufida.T.SM.UIP.SetupAccount.FunctionEnabledSetController,Ufida.T.SM.UIP.ashx", "{}", ajaxMethod: "GetFunctionSetList"));
            // an archive not yet used: a new extended item that may be named (at most 30 characters) and given it, neither left empty (CheckNull, run by 保存)
            string aux = web.Send("SM/AuxiliaryAccounting/AuxiliaryAccountingList.aspx");
            // An unused archive slot renders as item 98001 with a default name, at most 30
            // characters, and an empty archive box. Neither field allows null.
            Assert.Matches("<tr data-id=\"98001\"><td>False</td><td><input type=\"text\" data-field=\"title\" id=\"\\w+_98001_title\" data-allownull=\"false\" maxlength=\"30\" value=\"ExtandAuxiliaryAccounting1\" /></td><td><select data-field=\"recordtitle\" " +
                "id=\"\\w+_98001_recordtitle\" data-allownull=\"false\" BeforeDataLoad=\"LoadDropDownData\" AutoLoadData=\"true\" OnRefChanged=\"OnRefChanged\"><option value=\"\" selected=\"selected\"></option></select></td></tr>", aux);
            Assert.Contains("grid.CheckNull = function (use) {", aux);
        }

        [Fact]
        public void J109_the_period_page_of_a_year_shows_its_periods_dates_under_their_headers()
        {
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into SM_Period(id,currentyear,currentperiod,begindate,enddate) values(1,2026,1,'2026-01-01','2026-01-31'),(2,2026,2,'2026-02-01','2026-12-31');" +
                "insert into eap_accInformation(name,value) values('EnableYear','2026'),('EnablePeriod','1')");
            // The headers are raw caption keys. Each period of the year is a row keyed by its
            // number, with its start and end dates, in period order.
            Assert.Contains("<tr><th>Account2022</th><th>Account2025</th><th>Account2026</th></tr><tr data-id=\"1\"><td>1</td><td>2026-01-01</td><td>2026-01-31</td></tr><tr data-id=\"2\"><td>2</td><td>2026-02-01</td><td>2026-12-31</td></tr>",
                Site().Send("SM/SetupAccount/AccountDurationEdit.aspx?EditYear=2026"));
        }

        [Fact]
        public void J098_the_wizards_module_and_period_steps_show_the_functions_and_the_periods_and_dates_of_the_year_and_count_shown()
        {
            // One function row, GL, is enough for the wizard's module step to list it.
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into eap_accInformation(name,value,OptionType,Caption,SysID) values('GL','1',1,'总账','GL')");
            WebSessionTests.Site web = Site();
            Assert.Contains("<tr data-id=\"GL\"><td>总账</td>", web.Send("SM/SetupAccount/SetupAccountFunctionEnabledSet.aspx"));
            // With no year chosen, the wizard's period step defaults to the current calendar year,
            // so the expected values are built from it.
            string periods = web.Send("SM/SetupAccount/CreateAccount/CreateAccountDurationEdit.aspx"), y = DateTime.Now.Year.ToString();
            Assert.Contains("<option value=\"" + y + "\" selected=\"selected\"", periods);
            // The twelfth period covers the whole last month of that year.
            Assert.Contains("<tr data-id=\"12\"><td>12</td><td>" + y + "-12-01</td><td>" + y + "-12-31</td></tr>", periods);
            // The year's start and end boxes span the full calendar year.
            Assert.Contains("<input type=\"text\" name=\"startDate\" value=\"" + y + "-01-01\" id=\"startDate\" /><span id=\"endDateLabel\">Account20262</span><input type=\"text\" name=\"endDate\" value=\"" + y + "-12-31\" id=\"endDate\" />", periods);
        }

        [Fact]
        public void J122_the_centre_lock_time_off_the_standard_deployment_is_its_setting_else_120()
        {
            // With no task setting row in the uftcenter data source, the lock time falls back to
            // 120.
            Assert.Equal("120", new Ufida.T.SM.Service.TaskService().GetLockTimeSetting());
            // A single stored row of 60 then becomes the answer.
            DBSessionFactory.getDBSession("uftcenter").executeNonQuery("insert into Eap_TaskSetting(Locktime) values(60)");
            Assert.Equal("60", new Ufida.T.SM.Service.TaskService().GetLockTimeSetting());
        }
    }
}
