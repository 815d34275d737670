/*
 * Drives the message-centre and print-centre views and controllers the way their pages and the
 * platform call them: directly, through reflection for non-public members, or under a faked
 * HttpContext when the code reads the request or the session. The constructor points
 * DBSessionFactory at a new temp folder and logs in an administrator with user id "1". Each test
 * seeds only the rows it asserts on, through Sql or a named session. Tests that check rights
 * switch IsAdmin off on the shared TPContext user, so that privilege rows keyed to actor "1"
 * decide the result. Inbox and ReadOnlyCard replay a page's setup, so their answers come from the
 * page path rather than from a bare service call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ufida.T.EAP.AppBase;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.MessageCenter.DTO;
using Ufida.T.EAP.MessageCenter.Interface;
using Ufida.T.SM.UIP;
using Ufida.T.SM.DTO.MessageCenter;
using Ufida.T.SM.MessageCenter.DTO;
using Newtonsoft.Json;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Xunit;

namespace Ufida.T.Tests.SMUIP
{
    /// <summary>J113-J118: 037's message centre and print centre, called as the web app and the platform call them.</summary>
    public class MessageCenterTests : IDisposable
    {
        public MessageCenterTests()
        {
            // A new GUID in the folder name keeps each test's data apart; xUnit creates a new
            // instance of the class for every test, so this runs before each one.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "smmsg-" + Guid.NewGuid().ToString("N")));
            // Privilege rows later use idactor '1' to match this user, and the tests turn IsAdmin
            // off so that those rows matter.
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "demo", AccountNum = "001", DataSource = "acc001", IsLogin = true, IsAdmin = true, ClientType = "0" });
        }

        /// <summary>
        /// Resets the shared TPContext user after each test.
        /// </summary>
        public void Dispose() { TPContext.Current.SetUser(null); }

        /// <summary>
        /// Runs a statement on the account's session; the tests join several statements with ';' in
        /// one call.
        /// </summary>
        private static void Sql(string sql) { DBSessionFactory.getDBSession().executeNonQuery(sql); }

        /// <summary>The message card of a menu as its page sets it up (MessageViewBase.InitPrivilege): read-only or not.</summary>
        private static bool ReadOnlyCard(string menuCode)
        {
            // The factory returns the view for the menu. Its privilege code reads a private
            // menuCode field that the page normally fills, so that field is set by reflection
            // before InitPrivilege is called.
            object view = MessageViewFactory.CreateInstance(menuCode);
            Type t = view.GetType();
            // GetField with NonPublic|Instance does not return private fields declared on base
            // classes. The loop therefore walks up the base types to the one that declares
            // menuCode, and InitPrivilege and IsReadOnly are looked up on that same type.
            System.Reflection.BindingFlags own = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            while (t.GetField("menuCode", own) == null) t = t.BaseType;
            t.GetField("menuCode", own).SetValue(view, menuCode);
            // InitPrivilege takes no arguments and sets IsReadOnly from the current user's rights
            // on the menu.
            t.GetMethod("InitPrivilege", own).Invoke(view, null);
            return (bool)t.GetProperty("IsReadOnly", own).GetValue(view);
        }

        [Fact]
        public void J113_excel_receiver_lists_are_checked_and_counted_and_subscription_seats_refuse_over_the_limit()
        {
            // Builds a one-sheet .xls with NPOI, one string cell per entry, where row i of the
            // array becomes sheet row i; returns the file's temp path.
            Func<string, string[][], string> xls = (name, rows) =>
            {
                var wb = new NPOI.HSSF.UserModel.HSSFWorkbook(); var sh = wb.CreateSheet("S");
                for (int i = 0; i < rows.Length; i++) for (int j = 0; j < rows[i].Length; j++) sh.CreateRow(i).CreateCell(j).SetCellValue(rows[i][j]);
                string f = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + name); using (var fs = File.Create(f)) wb.Write(fs); return f;
            };
            // The good file has a phone-number header and three numbers, one of them repeated. The
            // bad file's only column is a name, which the validation rejects.
            string good = xls("a.xls", new[] { new[] { "手机号" }, new[] { "13800000001" }, new[] { "13800000002" }, new[] { "13800000001" } });
            string bad = xls("b.xls", new[] { new[] { "姓名" }, new[] { "张三" } });
            // Both attachments share the key SYS2515_1_-1, the key the view is asked about later;
            // the last column holds each file's path.
            DBSessionFactory.getDBSession().executeNonQuery("insert into EAP_Attachment values('1','SYS2515_1_-1','a.xls',@g),('2','SYS2515_1_-1','b.xls',@b)", new System.Data.SqlClient.SqlParameter("@g", good), new System.Data.SqlClient.SqlParameter("@b", bad));
            // With IsAdmin off, the card stays read-only until actor 1 holds the Add right on
            // SYS2515.
            TPContext.Current.User.IsAdmin = false;
            Assert.True(ReadOnlyCard("SYS2515"));
            Sql("insert into EAP_HoldFunctionAuth(menucode,name,idactor) values('SYS2515','Add','1')");
            Assert.False(ReadOnlyCard("SYS2515"));
            var view = new SearchMessageEditView();
            // Only the bad file yields a message, made of its file name followed by the
            // missing-column text.
            Assert.Equal(new[] { "b.xls没有email或手机号列" }, view.ValidateReciversAttachments("SYS2515_1_-1"));
            // Counts 2: the repeated number in the good file counts once, and the bad file adds
            // none.
            Assert.Equal(2, view.GetReceievrsCountsFromAttachments("SYS2515_1_-1"));

            // Two users are inserted into the system database; both count as holding the right
            // when seats are compared.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password) values('1','demo','pw'),('2','li','pw')");
            Assert.Equal(0, view.IsBuyCountMoreThanFunctionAuth()); // not bought: the code lets the save on
            // BoughtSeats is static on the service, so the finally block restores 0 for later
            // tests.
            Ufida.T.SM.MessageCenter.Service.SearchMessageRuleService.BoughtSeats = 1;
            try { Assert.Equal(3, view.IsBuyCountMoreThanFunctionAuth()); } // 2 users hold the right, 1 seat bought: the save is refused
            finally { Ufida.T.SM.MessageCenter.Service.SearchMessageRuleService.BoughtSeats = 0; }
        }

        [Fact]
        public void J113_the_voucher_card_lists_its_voucher_types_print_templates_and_a_picked_template_is_read()
        {
            // Print directory 1 has the same name as voucher type 7. Template 2 has templateType
            // 3, and template 4 sits under the other directory, so only templates 1 and 3 are
            // expected.
            Sql("insert into SM_VoucherType(id,code,name,VoucherName) values(7,'SA01','销货单','销货单');insert into eap_printdir(id,name) values(1,'销货单'),(2,'进货单');" +
                "insert into eap_printtemplate(id,title,IdPrintDir,templateType) values(1,'样式一',1,'1'),(2,'合计联',1,'3'),(3,'样式二',1,'1'),(4,'进货单样式',2,'1');" +
                "insert into SM_SMSTemplate(id,MessageObject,SelectFields) values('t1','7','Code')");
            Assert.Equal(new[] { "1:样式一", "3:样式二" }, new VoucherMessageEditView().GetPrintTemplateByMessageObjectId("7").Select(t => t.Id + ":" + t.Name)); // not the total template
            var card = new Ufida.T.UIP.SM.MessageCenter.CardHelper();
            // GetMessageTemplate takes a selection XML and reads the SM_SMSTemplate row whose id
            // is the row's ID attribute; an id with no row gives null.
            Assert.Equal("7|Code", card.GetMessageTemplate("<selection><row ID='t1'/></selection>").MessageObject + "|" + card.GetMessageTemplate("<selection><row ID='t1'/></selection>").SelectFields);
            Assert.Null(card.GetMessageTemplate("<selection><row ID='t9'/></selection>"));
            // the card's code check, the object's associated receivers and the voucher type's operations
            Sql("insert into SM_VoucherMessageRule(id,code,name) values('1','V1','规则');" +
                "insert into SM_MessageAssociateInfo(messageObject,associatetype,isuse) values('7','928',1),('7','932',0);insert into EAP_FunctionAuth(menucode,name,issystem) values('SA01','Add',0),('SA01','Audit',0)");
            var view = new VoucherMessageEditView();
            // True means no rule uses the code yet: V1 is taken by the inserted rule, and V2 is
            // free.
            Assert.Equal("False|True", view.CheckMessageCodeOnly("V1") + "|" + view.CheckMessageCodeOnly("V2"));
            // Only associations with isuse 1 come back, keyed by a display name, so 932 is absent.
            Assert.Equal(new Dictionary<string, string> { { "客户", "928" } }, view.GetAccReceiversByMsgObjId("7"));
            // Both lookups give the same result for the same message object.
            Assert.Equal(view.GetAccReceiversByMessageObject("7"), view.GetAccReceiversByMsgObjId("7"));
            // Voucher type 7's code SA01 is the menu whose function rights are read; Add and Audit
            // come back as save and audit.
            Assert.Equal("save,audit", view.GetFunctionCode("7"));
        }

        // J113: the cards' person look-ups: a user's person by the user's name, the persons of ids, with the menu only those the user holds rows of
        [Fact]
        public void J113_the_cards_find_a_users_person_and_the_persons_the_user_may_see()
        {
            // User names lead to persons through IdPerson: demo to person 3, and li.ming to person
            // 1.
            Sql("insert into AA_Person(id,code,name) values(1,'P1','李明'),(3,'P3','张三');insert into eap_user(id,name,IdPerson) values('1','demo',3),('2','li.ming',1)");
            var card = new Ufida.T.UIP.SM.MessageCenter.CardHelper();
            Assert.Equal("张三", card.GetPersonInfo("demo").Name);
            Assert.Equal("李明", new SendMessageEditView().GetPersonInfo("li.ming").Name);
            // GetPersonDTOs takes a comma-separated id list; here the persons come back as 1 and
            // then 3.
            Assert.Equal(new[] { "李明", "张三" }, card.GetPersonDTOs("1,3").Select(p => p.Name));
            Assert.Equal(new[] { "李明", "张三" }, card.GetPersonDTOs("1,3", "SYS2501").Select(p => p.Name)); // the administrator sees all
            TPContext.Current.User.IsAdmin = false;
            // With IsAdmin off, the menu-filtered list keeps only the persons named in the user's
            // PersonDTO row rights, here id 3.
            Sql("insert into EAP_HoldRowAuth(idactor,ArchivesID,DTOName,RowObjectId) values('1','96','PersonDTO','3')");
            Assert.Equal(new[] { "张三" }, card.GetPersonDTOs("1,3", "SYS2501").Select(p => p.Name));
        }

        [Fact]
        public void The_send_card_is_read_only_without_the_message_right_and_mail_has_no_settings()
        {
            TPContext.Current.User.IsAdmin = false;
            // The send card SYS252501 is opened for editing by the Message right held on SYS2525,
            // not by a right on its own code.
            Assert.True(ReadOnlyCard("SYS252501"));
            Sql("insert into EAP_HoldFunctionAuth(menucode,name,idactor) values('SYS2525','Message','1')");
            Assert.False(ReadOnlyCard("SYS252501"));
            var view = new SendMessageEditView();
            // No mail settings are stored in the new data folder, so chkMail fails, while
            // chkInternal passes.
            Assert.False(view.CheckSettings("chkMail"));
            Assert.True(view.CheckSettings("chkInternal"));
        }

        [Fact]
        public void J115_a_subscription_is_saved_and_a_push_is_taken_only_with_its_signature()
        {
            // The controller type is looked up by name in the UIP assembly and created with
            // nonPublic set to true; its methods are then invoked by name.
            var c = (System.Web.Http.ApiController)Activator.CreateInstance(typeof(MessageViewFactory).Assembly.GetType("Ufida.T.SM.UIP.MessageCenter.DevVoucherMessageSetController"), true);
            Func<string, object[], object> call = (m, a) => c.GetType().GetMethod(m).Invoke(c, a);
            // The subscription names the account's data source, the voucher menu and the action
            // that triggers a push; IsExist is asked about the same JSON.
            string sub = "{\"DsName\":\"acc001\",\"MenuCode\":\"SA0101\",\"SendAction\":\"Audit\"}";
            call("Save", new object[] { sub });
            Assert.Equal(true, ((ResultBase)call("IsExist", new object[] { sub })).Data);
            // Post reads the pushed voucher from the request body, so a request must be attached
            // before it is called.
            c.Request = new System.Net.Http.HttpRequestMessage { Content = new System.Net.Http.StringContent("{\"VoucherCode\":\"SA-0001\"}") };
            // Serializes the Content of the returned result. As the two asserts show, code 1 means
            // the signature was refused and code 0 means it was accepted.
            Func<string, string> post = sig => JsonConvert.SerializeObject(((dynamic)call("Post", new object[] { "n1", "1765600000", "tk", sig })).Content);
            Assert.Contains("\"code\":\"1\"", post("bad"));
            // DevVoucherMessageSet.Sign over the same three values gives the signature that Post
            // accepts.
            Assert.Contains("\"code\":\"0\"", post(DevVoucherMessageSet.Sign("n1", "1765600000", "tk")));

            // the pickers: the accounts, the account's modules (first-level menus), the module's vouchers (its last-level menus) and a voucher's actions
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(1,'演示账套','acc001')");
            // SA has a grade-2 node with the end-grade voucher SA0101 under it, while PU's voucher
            // hangs directly below its module. GetVoucher for SA returns only SA0101.
            Sql("insert into eap_menu(Code,Name,SupMenuID,ShowIndex,Grade,EndGrade) values('SA','销售管理','',1,1,0),('SA01','销售','SA',1,2,0),('SA0101','销货单','SA01',1,3,1),('PU','采购管理','',2,1,0),('PU0201','进货单','PU',1,2,1);" +
                "insert into EAP_FunctionAuth(menucode,name,title,tabindex) values('SA0101','Add','新增',1),('SA0101','Audit','审核',2),('PU0201','Add','新增',1)");
            // Serializing Data compares the whole shape of each result, property names included.
            Func<string, object[], string> data = (m, a) => JsonConvert.SerializeObject(((ResultBase)call(m, a)).Data);
            Assert.Equal("[{\"DsName\":\"acc001\",\"Code\":1,\"Name\":\"演示账套\"}]", data("GetAccount", new object[0]));
            Assert.Equal("[{\"Code\":\"SA\",\"Name\":\"销售管理\"},{\"Code\":\"PU\",\"Name\":\"采购管理\"}]", data("GetModule", new object[] { "acc001" }));
            Assert.Equal("[{\"Code\":\"SA0101\",\"Name\":\"销货单\"}]", data("GetVoucher", new object[] { "acc001", "SA" }));
            // Only SA0101's actions are listed, as code and title; PU0201's Add is not included.
            Assert.Equal("[{\"Code\":\"Add\",\"Name\":\"新增\"},{\"Code\":\"Audit\",\"Name\":\"审核\"}]", data("GetSendActionByMenu", new object[] { "acc001", "SA0101" }));
        }

        /// <summary>The inbox list as its page (MenuCode SYS2525) loads it.</summary>
        private static System.Data.DataTable Inbox()
        {
            // The list controller is given a request whose query holds MenuCode=SYS2525. It is set
            // as HttpContext.Current and cleared in finally, so later tests see no context.
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://127.0.0.1/tplus/SM/MessageCenter/InternalMessageList.aspx", "MenuCode=SYS2525"), new System.Web.HttpResponse(TextWriter.Null));
            try
            {
                // Asks for the first page of 20 rows; the action's data is a UFTable whose
                // DataTable holds the inbox rows.
                var ctx = new Ufida.T.BAP.Web.Base.AjaxAction.AjaxActionContext { RequestData = new Dictionary<string, object> { { "PageIndex", 0 }, { "PageSize", 20 } } };
                return ((Ufida.T.EAP.Data.UFTable)new InternalMessageListController().RunAjaxAction("LoadDataAction", ctx).ResponseData.Data).DataTable;
            }
            finally { System.Web.HttpContext.Current = null; }
        }

        [Fact]
        public void J116_an_internal_message_is_listed_read_then_deleted_from_the_inbox()
        {
            // The message goes from user 2 to user 1, the logged-in user, so it appears in this
            // user's inbox.
            var msg = new UFMessage { Subject = "盘点", Body = "<b>明天</b>盘点", Category = "系统消息", Type = MessageType.Internal, Priority = MessagePriority.Low, From = new MessageAddress { UserId = "2" } };
            msg.To.Add(new MessageAddress { UserId = "1" });
            ServiceFactory.getService<IMessageCenterService>().SendMessage(msg);
            var box = Inbox();
            // The listed Body has its HTML tags stripped, and isUnread starts at 1.
            Assert.Equal("明天盘点|1", box.Rows[0]["Body"] + "|" + box.Rows[0]["isUnread"]);
            string id = (string)box.Rows[0]["idInBox"];
            var list = new InternalMessageListController();
            list.ReadMessage(id);
            // isUnread is compared as a long, the type the list returns for it.
            Assert.Equal(0L, Inbox().Rows[0]["isUnread"]);
            // Delete takes the inbox entry id and the message id, with 1 as the last argument; the
            // inbox is empty afterwards.
            list.Delete(id, (string)box.Rows[0]["MessageId"], 1);
            Assert.Equal(0, Inbox().Rows.Count);
            // a report message's link: its report solution exists or not
            Sql("insert into eap_reportsolution(id,ideap_reporttemplate) values(31,1)");
            // True only when an eap_reportsolution row with that id exists.
            Assert.True(list.IsExistsReportSolution(31));
            Assert.False(list.IsExistsReportSolution(32));
            // a voucher message's tab: the voucher type of that name
            Sql("insert into SM_VoucherType(id,code,name,disabled) values(7,'SA01','销货单',0)");
            // HasAuth finds the voucher type by its name and reports its code along with the
            // message type.
            Assert.Equal("{\"hasAuth\":true,\"messageType\":\"voucher\",\"realCode\":\"SA01\"}", JsonConvert.SerializeObject(list.HasAuth("销货单")));
        }

        [Fact]
        public void J117_the_print_solution_tree_a_report_preview_and_the_print_control_of_a_voucher_type()
        {
            // Type 1 is a root (empty IdParent), and type 2 is its leaf child. The print control's
            // Password is 'old', so the test can later check what happens when the masked value is
            // submitted.
            Sql("insert into SM_PrintSolutionType(id,name,IsLeaf,IdParent,InId) values('1','财务报表',0,'',1),('2','总账',1,'1',1);" +
                "insert into eap_PrintControl(id,supMenuName,voucherInfoid,voucherInfoName,title,iscontrol,maxPrintNum,Password) values('7','销售','SA01','销货单','销货单',1,0,'old')");
            // 'root' lists the top-level types; a type id lists that type's children.
            var tree = new Ufida.T.SM.UIP.PrintCenter.PrintCenterController().GetPrinttypeList("root");
            Assert.Equal("财务报表", tree[0].Text);
            Assert.Equal("总账", new Ufida.T.SM.UIP.PrintCenter.PrintCenterController().GetPrinttypeList("1")[0].Text);
            // a print solution type renamed, copied (with its solution) and the copy deleted
            Sql("insert into SM_PrintSolution(id,code,name,ObjectName,PrintSolutionType,idPrintSolutionType) values('11','P01','总账方案','GL_GeneralLedger',2,'1567')");
            var edit = new Ufida.T.SM.UIP.Base.PrintSolutionTypeEdit();
            // An empty string is the success result for both the rename and the copy.
            Assert.Equal("", edit.UpdatePrintSolutionTypeDTO("2", "总分类账"));
            Assert.Equal("", edit.CopySolutionType("2", "总账副本"));
            // The copy becomes type 3 under the same parent, next to the renamed type 2.
            Assert.Equal("2:总分类账,3:总账副本", string.Join(",", new Ufida.T.SM.UIP.PrintCenter.PrintCenterController().GetPrinttypeList("1").Select(n => n.Value + ":" + n.Text)));
            var copied = new Ufida.T.EAP.PrintSetting.Service.PrintSolutionService().FindBySolutionTypeID(3);
            Assert.Equal("GL_GeneralLedger|1567", copied.ObjectName + "|" + copied.PrintSolutionType.Id);
            // Deleting the copied type also removes its copied solution, so only the original
            // solution remains.
            new Ufida.T.SM.UIP.PrintCenter.PrintCenterController().DeletePrintSolutionTypeDTO("3");
            Assert.Null(edit.GetPrintSolutionObjectById("3"));
            Assert.Equal(1L, DBSessionFactory.getDBSession().findValue("select count(*) from SM_PrintSolution"));
            var page = new Ufida.T.SM.UIP.PrintSetting.PrintSettingController();
            // '******' is the masked password; the row keeps 'old' while MaxPrintNum becomes 3.
            Assert.True(page.SubmitData("[{\"ID\":\"7\",\"voucherInfoID\":\"SA01\",\"Title\":\"销货单\",\"isControl\":true,\"PassWord\":\"******\",\"MaxPrintNum\":3}]"));
            // The query concatenates the two columns with '|' to check both in one value.
            Assert.Equal("3|old", Convert.ToString(DBSessionFactory.getDBSession().findValue("select maxPrintNum||'|'||Password from eap_PrintControl")));
            var context = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://127.0.0.1/tplus/SM/PrintCenter/PrintCenter.aspx", ""), new System.Web.HttpResponse(TextWriter.Null));
            // The print event uses the session, so an in-process session container is attached to
            // the context before it becomes current.
            System.Web.SessionState.SessionStateUtility.AddHttpSessionStateToContext(context, new System.Web.SessionState.HttpSessionStateContainer("s1", new System.Web.SessionState.SessionStateItemCollection(),
                new System.Web.HttpStaticObjectsCollection(), 20, true, System.Web.HttpCookieMode.UseCookies, System.Web.SessionState.SessionStateMode.InProc, false));
            System.Web.HttpContext.Current = context;
            try
            {
                // Type 2's solution gives the report name GL_GeneralLedger. With 2 as the last
                // argument, the script opens the preview and carries the given report URL,
                // URL-encoded, in the url parameter.
                string preview = new Ufida.T.SM.UIP.PrintCenter.PrintCenterController().BtnPrintOrPrintViewEvent("2", "/tplus/report.aspx?taskSessionID=t1", 2);
                Assert.StartsWith("window.open('CommonPage/Print/ReportPrint.aspx?printType=report&status=printpreview&reportName=GL_GeneralLedger&", preview);
                Assert.Contains("url=%2ftplus%2freport.aspx%3ftaskSessionID%3dt1", preview);
            }
            finally { System.Web.HttpContext.Current = null; }
        }

        [Fact]
        public void J118_the_delete_event_of_a_print_template_that_a_message_rule_sends_sets_AllowDelete()
        {
            // The rule sends template tpl-1, which puts that template in use.
            Sql("insert into SM_VoucherMessageRule(id,code,name,template) values('1','01','销货单审核','tpl-1')");
            // as the print-template designer (example 037's host part) raises it: the template's id only
            Func<string, Dictionary<string, object>> raise = id => AppEventBus.Raise(this, new AppEventArgs { Data = new Dictionary<string, object> { { "PrintTemplateID", id } } }).Data;
            Assert.Equal(false, raise("tpl-1")["AllowDelete"]);
            Assert.False(raise("tpl-2").ContainsKey("AllowDelete"));
        }
    }
}
