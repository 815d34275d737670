/*
 * Tests the settings controllers against a fresh temporary data folder per test instance. The
 * constructor points the session factory at that folder, seeds one account row and sets a
 * logged-in admin on the current context. Each test then calls the controllers directly and checks
 * what they return. Serve stands up a local HTTP listener wherever a controller calls out over the
 * network. InSite wraps a call in an HttpContext whose worker request maps ~/ and /tplus paths
 * into the folder. Body turns a result, or its Content property when it has one, into JSON text
 * for substring assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using System.Web.Http;
using Newtonsoft.Json;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.TPTask.BE;
using Ufida.T.EAP.TPTask.DTO;
using Ufida.T.SM.DTO;
using Ufida.T.SM.DTO.CustomLogo;
using Ufida.T.SM.Service;
using Ufida.T.SM.UIP;
using Ufida.T.SM.UIP.UA;
using Ufida.T.SM.UIP.WebApi;
using Xunit;

namespace Ufida.T.Tests.SMUIP
{
    /// <summary>J128-J136: 037's settings, logos, boards, TOP apps, chart preview, retail user, POS, finance and task pages, called as the web app calls them.</summary>
    public class SettingsApiTests
    {
        /// <summary>
        /// The Guid makes each folder unique, and xUnit builds a new instance for every test, so no
        /// two tests share a store or image folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "smset-" + Guid.NewGuid().ToString("N"));

        public SettingsApiTests()
        {
            // Runs before anything else so that the insert below and the sessions opened later
            // work in this instance's folder.
            DBSessionFactory.UseDataFolder(folder);
            // Account 1 carries a tax number, cloud state 1 and an organization id, and its DsName
            // matches the DataSource set for the user below.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,CompanyTax,OpenCloudAppState,CloudOrganizationID) values(1,'演示账套','acc001','91110000X',1,'org-1')");
            // An admin who is logged in, so the controllers act for account 001 on data source
            // acc001 without any login step.
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "admin", AccountNum = "001", DataSource = "acc001", IsLogin = true, IsAdmin = true });
            // The logo test expects its saved image files here; the paths mapped by Site resolve
            // into this folder.
            Directory.CreateDirectory(Path.Combine(folder, "UserImages"));
            // The e-invoice tests look for the copied certificate, named with the app id in front,
            // under this folder.
            Directory.CreateDirectory(Path.Combine(folder, "UserFiles"));
        }

        /// <summary>A site on 127.0.0.1 answering each request with answer(request).</summary>
        private static HttpListener Serve(string prefix, Func<HttpListenerRequest, string> answer)
        {
            // The prefix decides which host names and port the listener accepts; "+" accepts any
            // host on that port.
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            // Started before returning, so the controller's first request finds the port open.
            listener.Start();
            // The serving loop runs on a pool thread so the test can go on calling the controller
            // while requests are answered.
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    // Blocks until a request arrives, then builds the body from the caller's
                    // delegate.
                    HttpListenerContext ctx = listener.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes(answer(ctx.Request));
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    // Closing the response ends the body, so the client's read completes.
                    ctx.Response.Close();
                }
            });
            // Callers wrap the listener in using, and disposing it stops the listener.
            return listener;
        }

        /// <summary>Runs a call as a request of the site in the test's folder (the calls map ~/ paths).</summary>
        private T InSite<T>(Func<T> call)
        {
            // Site's folder becomes the application root, so MapPath calls made during the call
            // land in the test folder; the finally clears the context again so later code runs
            // without one.
            HttpContext.Current = new HttpContext(new Site(folder));
            try { return call(); }
            finally { HttpContext.Current = null; }
        }

        /// <summary>
        /// Worker request for the virtual application /tplus rooted at the test folder, with output
        /// discarded.
        /// </summary>
        private class Site : SimpleWorkerRequest
        {
            private readonly string folder;

            public Site(string folder) : base("/tplus", folder, "x.aspx", "", TextWriter.Null) { this.folder = folder; }

            /// <summary>
            /// Strips /tplus and leading ~ or / so Path.Combine gets a relative part, for example
            /// "~/UserImages/a.png" becomes folder\UserImages/a.png; a rooted second part would
            /// make Path.Combine drop the folder.
            /// </summary>
            public override string MapPath(string path) { return Path.Combine(folder, path.Replace("/tplus", "").TrimStart('~', '/')); }
        }

        private static string Body(object result)
        {
            // Results that expose Content, such as Web API content results, are unwrapped so the
            // JSON is the payload itself; other objects are serialized whole.
            return JsonConvert.SerializeObject(result.GetType().GetProperty("Content") == null ? result : result.GetType().GetProperty("Content").GetValue(result));
        }

        [Fact]
        public void J128_the_site_address_is_saved_and_tested_and_the_e_invoice_server_answers_a_signed_test()
        {
            // Answers the test-connection path with a JSON code only when the request carries a
            // sign header and appid=app1, so the controller gets that reply only if it signed the
            // request; every other path gets "site".
            using (Serve("http://+:18228/", r => r.Url.AbsolutePath == "/invoiceclient-web/api/base/testconnection" && r.Headers["sign"] != null && r.QueryString["appid"] == "app1" ? "{\"code\":\"0000\",\"msg\":\"ok\"}" : "site"))
            {
                AddressSettingController address = new AddressSettingController();
                // Saves the site address and the local address; the answer's result flag must be
                // true.
                Assert.Contains("\"result\":true", Body(address.Save("localhost:18228", "127.0.0.1:18228", false, false)));
                Assert.Equal("http://localhost:18228/tplus/", new SystemOptionService().GetValue("tplussite"));
                // Testing through localhost succeeds because the listener answers there.
                Assert.Contains("\"result\":true", Body(address.TestConnnect("localhost:18228")));
                // The IP form gets an error key in its answer even though the listener accepts any
                // host on this port.
                Assert.Contains("localiperror", Body(address.TestConnnect("127.0.0.1:18228")));
                // The certificate is placed under the name the controller builds, the app id plus
                // "_" plus the file name, as the save test below also shows.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "tests", "data", "037", "einvoice.pfx"), Path.Combine(folder, "UserFiles", "app1_cert.pfx"));
                // Sends the e-invoice controller to the listener; the finally clears the variable
                // so other tests see no server set.
                Environment.SetEnvironmentVariable("TPLUS_EInvoiceServer", "http://localhost:18228/");
                // Runs inside InSite because the certificate path is mapped through the site; the
                // code returned is compared as it stands.
                try { Assert.Equal("SM_EInvoice_002", InSite(() => new EInvoiceSettingController().TestConnect("app1", "", "cert.pfx", "pin1"))); }
                finally { Environment.SetEnvironmentVariable("TPLUS_EInvoiceServer", null); }
            }
        }

        [Fact]
        public void J128_the_e_invoice_connection_is_kept_for_the_account()
        {
            // Save maps the UserFiles path, so it needs the site context.
            Assert.True(InSite(() => new EInvoiceSettingController().Save("app1", "cert.pfx", "pin1")));
            // Load reads what was kept and needs no site context.
            Dictionary<string, object> kept = new EInvoiceSettingController().Load();
            Assert.Equal("app1", kept["AppID"]);
            // The certificate file is kept as a full path under UserFiles with the app id prefix.
            Assert.Equal(Path.Combine(folder, "UserFiles", "app1_cert.pfx"), kept["CertFile"]);
            // The pin is not kept in the form it was given.
            Assert.NotEqual("pin1", kept["Pin"]);
        }

        [Fact]
        public void J129_custom_logos_are_saved_as_image_files_and_read_back()
        {
            var controller = new Ufida.T.SM.UIP.CustomLogo.CustomLogoController();
            // A PNG data URI; the controller has to decode it into an image file.
            string png = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==";
            // Code 0 is the success answer for both saves.
            Assert.Equal(0, InSite(() => controller.saveLoginLogo(new loginLogoInfor { browserTitle = "我的T+", imgUrl = png, isCustomLogo = true })).Code);
            Assert.Equal(0, InSite(() => controller.savePortalLogoList(new PortalLogoInforRet { accounts = new List<string> { "000001" }, imgUrl = png, browserTitle = "账套" })).Code);
            // getLogo returns the stored file name, which is checked on disk below.
            loginLogoInfor logo = InSite(() => controller.getLogo()).Data;
            Assert.Equal("我的T+", logo.browserTitle);
            // The saved logo exists as a file under UserImages, so the data URI was written out as
            // an image.
            Assert.True(File.Exists(Path.Combine(folder, "UserImages", logo.loginLogo)));
        }

        [Fact]
        public void J130_boards_keep_their_reports_users_and_screens()
        {
            BoardController board = new BoardController();
            // Id 0 creates a board; the first board in a fresh store gets id 1, which the calls
            // below use. A type of "1" means success.
            Assert.Equal("1", board.SaveBoard(new BoardValue { id = 0, name = "销售看板", timer = 30 }).type);
            Assert.Equal("1", board.SaveBoardReport(new BoardReportItem { IdBoard = 1, Reports = new List<Ufida.T.EAP.Aop.BoardReport> { new Ufida.T.EAP.Aop.BoardReport { ReportName = "销售日报" } } }).type);
            // User 2 appears twice, yet the board lists authUserNum 2, so repeated rows count
            // once: users 2 and 3.
            Assert.Equal("1", board.SaveBoardAuth(new List<BoardAuth> { new BoardAuth { IdBoard = 1, IdUser = "2" }, new BoardAuth { IdBoard = 1, IdUser = "2" }, new BoardAuth { IdBoard = 1, IdUser = "3" } }).type);
            Assert.Equal("1", board.SaveBoardScreen(new List<ScreenLocation> { new ScreenLocation { ScreenName = "s1", IdBoard = 1, Location = "0,0" } }).type);
            // Board ids come back as strings, and itemName carries the report saved for the board.
            Assert.Equal("[{\"id\":\"1\",\"name\":\"销售看板\",\"itemName\":\"销售日报\",\"authUserNum\":2}]", JsonConvert.SerializeObject(board.GetAllBoards().resultdata));
            Assert.Equal("s1", ((IList<Ufida.T.EAP.Aop.BoardScreen>)board.GetAllBoardScreen().resultdata)[0].ScreenName);
        }

        // J130: the users offered for the boards' rights, each with his group and boards; a user's boards changed are kept, and he sees only those
        [Fact]
        public void J130_a_boards_users_and_rights_are_listed_and_kept_and_a_screen_takes_its_settings()
        {
            // Users 2 and 3 are ordinary users (ActorType 0), id 5 is a group (ActorType 1), and
            // user 2 belongs to group 5. The settings give screen s1 a font size and add two stay
            // times, 30 first and then 10.
            DBSessionFactory.getDBSession().executeNonQuery("insert into eap_user(id,code,name,mobile,ActorType) values('2','u2','李四',null,0),('3','','王五','13800000003',0),('5','G5','主管组',null,1);" +
                "insert into EAP_UserGroupRelation values('2','5'); insert into SM_BoardSetting(type,name,value) values('fontsize','s1','24px'),('staytime','30','30'),('staytime','10','10')");
            BoardController board = new BoardController();
            // The two boards get ids 1 and 2 in save order.
            board.SaveBoard(new BoardValue { id = 0, name = "销售看板", timer = 30 });
            board.SaveBoard(new BoardValue { id = 0, name = "财务看板", timer = 60 });
            // User 2 gets boards 1 and 2, and user 3 gets board 2.
            Assert.Equal("1", board.UpdateBoardAuth(new List<BoardAuthInfo> { new BoardAuthInfo { userId = "2", userBoards = "1,2" }, new BoardAuthInfo { userId = "3", userBoards = "2" } }).type);
            // A second update for user 2 lists only board 1, and the checks below show it replaces
            // his earlier boards.
            board.UpdateBoardAuth(new List<BoardAuthInfo> { new BoardAuthInfo { userId = "2", userBoards = "1" } });
            // User 2 shows his code "u2", his group's name and board 1. User 3 has an empty code,
            // so his mobile stands in; he has no group, which leaves the double space. The group
            // row itself is not listed.
            Assert.Equal("2 u2 主管组 1;3 13800000003  2", string.Join(";", ((IList<Ufida.T.EAP.Aop.BoardUser>)board.GetBoardUsers().resultdata).Select(u => u.userId + " " + u.userName + " " + u.userGroup + " " + u.userBoards)));
            // User 3 holds board 2 only.
            Assert.Equal("财务看板", ((IList<Ufida.T.EAP.Aop.ReturnBoard>)board.GetBoardAuthByUserId("3").resultdata).Single().name);
            // After the replacement, board 1 is held only by user 2.
            Assert.Equal("2", ((IList<Ufida.T.EAP.Aop.BoardUser>)board.GetBoardUsersByBoardId("1").resultdata).Single().userId);
            Assert.Equal("{\"fontsize\":\"24px\"}", JsonConvert.SerializeObject(board.GetFontSizeByScreenName("s1").resultdata));
            // Stay times come back ascending, 10 and then 30, although they were inserted as 30
            // and then 10.
            Assert.Equal(new[] { 10, 30 }, (IList<int>)board.GetStayTime().resultdata);
        }

        [Fact]
        public void A_board_with_an_id_is_updated_and_deleting_it_drops_its_users()
        {
            BoardController board = new BoardController();
            // Creates board 1.
            board.SaveBoard(new BoardValue { id = 0, name = "a", timer = 30 });
            // A nonzero id updates board 1 in place, changing its name and timer.
            board.SaveBoard(new BoardValue { id = 1, name = "b", timer = 60 });
            board.SaveBoardAuth(new List<BoardAuth> { new BoardAuth { IdBoard = 1, IdUser = "2" } });
            Assert.Equal("b", ((Ufida.T.EAP.Aop.BoardDTO)board.GetBoardById("1").resultdata).name);
            // Deleting the board also removes its user rows, as the empty auth list below shows.
            board.DelBoardById("1");
            Assert.Empty((IList<Ufida.T.EAP.Aop.ReturnBoard>)board.GetAllBoards().resultdata);
            Assert.Empty((IList<BoardAuth>)board.GetAuthUsersByBoardId("1").resultdata);
        }

        [Fact]
        public void J131_an_app_of_the_open_platform_is_added_listed_and_hidden()
        {
            // A single open-platform app, app-1, exists in the system store.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into EAP_TopApp values('app-1','6f1c2d3e-0000-4000-8000-0000000000a1','进销存助手','库存提醒')");
            TopAppController top = new TopAppController();
            // An empty body is refused with the message for a missing app ID.
            Assert.Contains("应用ID不能为空", Body(top.AddTopApp(new TopAppController.Body())));
            // An id not in the app table gets code 500, and the message names the id.
            Assert.Contains("{\"code\":\"500\",\"message\":\"开放平台没有应用app-2\"}", Body(top.AddTopApp(new TopAppController.Body { appID = "app-2" })));
            Assert.Contains("\"code\":\"200\"", Body(top.AddTopApp(new TopAppController.Body { appID = "app-1" })));
            Assert.Contains("\"appName\":\"进销存助手\"", Body(top.GetTopAppInfos()));
            // Hiding the app takes it out of the list, leaving an empty data array.
            top.HideTopApp("app-1");
            Assert.Contains("\"data\":[]", Body(top.GetTopAppInfos()));
        }

        [Fact]
        public void J132_an_industry_chart_of_accounts_is_previewed_as_a_sorted_tree()
        {
            // The industry catalogue lives in the center store, not in the account's store.
            DBSession center = DBSessionFactory.getUserCtrlTranSession("CALVERIXCenter");
            center.executeNonQuery("insert into Eap_IndustryType(Code,Name,Disabled) values('01','工业企业',0)");
            center.executeNonQuery("insert into Eap_IndustrySubjectClass values('01','1','资产')");
            // Subject 1002 is inserted before 1001 to show that the tree sorts by code.
            center.executeNonQuery("insert into Eap_IndustrySubject values('01','1','1002','银行存款'),('01','1','1001','库存现金')");
            // The tree goes root industry, then subject class, then subjects, and each subject
            // title is "code name".
            Node root = new PreviewAccountController().Get("01")[0];
            Assert.Equal("工业企业", root.title);
            Assert.Equal("1001 库存现金", root.children[0].children[0].title);
            // A code containing quotes and an or-condition yields an empty list rather than every
            // industry.
            Assert.Empty(new PreviewAccountController().Get("1' or '1'='1"));
        }

        [Fact]
        public void J133_the_open_user_is_changed_to_a_user_of_the_system_only()
        {
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password) values('2','user2','pw2')");
            SMNortaRixntroller retail = new SMNortaRixntroller();
            // An unknown user name is refused with data false.
            Assert.Contains("\"data\":false", Body(retail.ChangeOpenUser("nosuch")));
            // An existing user of the system is accepted and is read back by GetOpenUser.
            Assert.Contains("\"data\":true", Body(retail.ChangeOpenUser("user2")));
            Assert.Contains("\"data\":\"user2\"", Body(retail.GetOpenUser()));
        }

        [Fact]
        public void J134_pos_terminals_are_listed_and_logged_off()
        {
            // Clears any site context, so the POS actions run without one.
            HttpContext.Current = null;
            // Three terminals: two in store 1 and one in store 2, all in account 1.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into SM_Pos(AccountNum,StoreId,StoreCode,StoreName,PosCode,State) values(1,1,'01','一号店','POS01','Encrypted'),(1,1,'01','一号店','POS02','Encrypted'),(1,2,'02','二号店','POS03','Encrypted')");
            var pos = new Ufida.T.SM.UIP.PosManage.PosManageController();
            AjaxActionContext ctx = new AjaxActionContext();
            // LoadAction puts every terminal of the account into ResponseData, here 3.
            pos.LoadAction(ctx);
            Assert.Equal(3, ((Ufida.T.EAP.Data.UFTable)ctx.ResponseData.Data).Count);
            // Ids "1,2" select the first two inserted terminals, and Status gives the state to
            // set.
            ctx = new AjaxActionContext { RequestData = new Dictionary<string, object> { { "Ids", "1,2" }, { "Status", "Logoffed" } } };
            pos.LogoffAction(ctx);
            Ufida.T.EAP.Data.UFTable off = (Ufida.T.EAP.Data.UFTable)ctx.ResponseData.Data;
            // The answer lists only the terminals logged off, in id order.
            Assert.Equal(new object[] { "POS01", "POS02" }, off.Rows.Cast<System.Data.DataRow>().Select(r => r["PosCode"]));
            // The status column holds the displayed text, not the Logoffed code sent.
            Assert.Equal("已注销", off[0]["Status"]);
        }

        [Fact]
        public void J135_a_loan_application_without_a_dongle_is_refused()
        {
            // The listener answers "site" to any request, so the network check sees a live server.
            using (Serve("http://127.0.0.1:18135/", r => "site"))
            {
                // Points the network check at the listener; the finally clears the variable again.
                Environment.SetEnvironmentVariable("TPLUS_NetCheckUrl", "http://127.0.0.1:18135/tplus/");
                try
                {
                                        string ret = Body(new FinanceController().GetParameters());
                    Assert.Contains("\"isNetWork\":true", ret);
                    // isFinanceSupervisor is a string, not a boolean, and it comes with the
                    // message refusing the loan application.
                    Assert.Contains("\"isFinanceSupervisor\":\"false\",\"message\":\"请先购买T+,只有正式账套才能申请贷款！\"", ret);
                }
                finally { Environment.SetEnvironmentVariable("TPLUS_NetCheckUrl", null); }
            }
            // Records the given code after the listener is gone and returns true.
            Assert.True(new FinanceController().BuryingPoint("00580029900122"));
        }

        [Fact]
        public void J136_an_async_task_and_its_latest_progress_are_reported()
        {
            // A running task keyed by request id req-1, which GetTask looks up below.
            TaskInfo task = new TaskInfo { TaskId = Guid.NewGuid(), RequestId = "req-1", FunctionCode = "GL0101", Status = TPTaskStatus.Running, CreatedTime = DateTime.Now, TraceId = "t", SId = "s" };
            TaskInfoBE.Add(task);
            // Two progress rows, 10 and then 60.
            TaskProcessInfoBE.Add(new TaskProcessInfo { TaskId = task.TaskId, Percent = "10", Text = "begun", Tag = "a" });
            TaskProcessInfoBE.Add(new TaskProcessInfo { TaskId = task.TaskId, Percent = "60", Text = "halfway", Tag = "b" });
            TaskApiController api = new TaskApiController();
            Assert.Contains(task.TaskId.ToString(), Body(api.GetTask("req-1")));
            // An unknown request id answers Data "-1" instead of failing.
            Assert.Contains("\"Data\":\"-1\"", Body(api.GetTask("req-2")));
            // Progress reports the latest row, 60, not the first.
            Assert.Contains("\"Percent\":\"60\"", Body(api.GetProgress(task.TaskId)));
        }
    }
}
