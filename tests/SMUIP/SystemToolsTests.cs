/*
 * Tests the system-tool controllers and pages for tasks, schedules, logs, maintenance and tools.
 * Each test instance gets a fresh temporary data folder, one account and a logged-in admin with
 * client type "0". Most calls go through Run, which hands an AjaxActionContext to the controller's
 * RunAjaxAction so the action is dispatched by name, then read the results from ResponseData.
 * OnTaskServer hosts a task server on a free port with given schedule XML and swaps the shared
 * TaskPort only while its action runs. Link calls the LinkTplus page's non-public Page_Load by
 * reflection under a fake request and returns what it wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.UIP;
using Xunit;

namespace Ufida.T.Tests.SMUIP
{
    /// <summary>J122-J127: 037's task, schedule, log, maintenance and tool pages, called as the web app calls them.</summary>
    public class SystemToolsTests
    {
        public SystemToolsTests()
        {
            // The Guid gives every test instance its own folder, so locks, logs and settings never
            // carry over between tests.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "smtools-" + Guid.NewGuid().ToString("N")));
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(1,'演示账套','acc001')");
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "demo", AccountNum = "001", DataSource = "acc001", IsLogin = true, IsAdmin = true, ClientType = "0" });
        }

        private static AjaxActionContext Run(Ufida.T.BAP.Web.Base.ControllerBase c, string action, Dictionary<string, object> data = null)
        {
            // A missing dictionary becomes an empty one, so actions always find RequestData to
            // read from.
            return c.RunAjaxAction(action, new AjaxActionContext { RequestData = data ?? new Dictionary<string, object>() });
        }

        [Fact]
        public void J122_task_manage_lists_and_unlocks_the_locks_keeps_the_lock_timeout_and_clears_the_locks_past_it()
        {
            // The account version is set to match the locks' Version. The three locks all have
            // state 0 in account 1: u1 began now, u2 two hours ago and u3 ten minutes ago.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("update EAP_Account set version='UFIDA_T_PLUS';insert into eap_mutex(UseLogID,UserID,UserName,FunctionName,State,Acaa_Num,FunctionTag,TaskID,Version,BeginTime) values" +
                "('u1','1','demo','凭证',0,1,'GL0101','t1','UFIDA_T_PLUS',datetime('now','localtime')),('u2','2','li','销货单',0,1,'SA01','t2','UFIDA_T_PLUS',datetime('now','localtime','-2 hours')),('u3','2','li','进货单',0,1,'PU01','t3','UFIDA_T_PLUS',datetime('now','localtime','-10 minutes'))");
            // Account "all" asks for locks across accounts rather than only the current one.
            var ctx = Run(new Ufida.T.SM.UIP.TaskManage.TaskManageController(), "LoadAction", new Dictionary<string, object> { { "Account", "all" } });
            Assert.Equal(3, ((Ufida.T.EAP.Data.UFTable)ctx.ResponseData.Data).Count); // 007's MutexService lists the locks
            // The admin flag comes back in Infomation, taken from the user set in the constructor.
            Assert.Equal(true, ctx.ResponseData.Infomation["isAdmin"]);
            // UseLogID is sent as "1;u1"; afterwards u1 is gone and two locks remain.
            ctx = Run(new Ufida.T.SM.UIP.TaskManage.TaskManageController(), "UnlockAction", new Dictionary<string, object> { { "Account", "all" }, { "UseLogID", "1;u1" } });
            Assert.Equal(2, ((Ufida.T.EAP.Data.UFTable)ctx.ResponseData.Data).Count);
            // A 30-minute timeout saved for all accounts, stored as ScheduleLockTime as the next
            // check reads it.
            Run(new Ufida.T.SM.UIP.TaskManage.TaskManageController(), "SaveAction", new Dictionary<string, object> { { "TimeoutValue", "30" }, { "account", "All" } });
            Assert.Equal("30", DBSessionFactory.getDBSession().findValue("select value from eap_accInformation where name='ScheduleLockTime'"));
            // Clearing uses the saved 30 minutes; u1 is already unlocked.
            ctx = Run(new Ufida.T.SM.UIP.TaskManage.TaskManageController(), "ClearExceptionAction", new Dictionary<string, object> { { "Account", "all" } });
            Assert.Equal("u3", ((Ufida.T.EAP.Data.UFTable)ctx.ResponseData.Data).Rows[0]["UseLogID"]); // u2 began before the 30 minutes
            Assert.Equal(1, ((Ufida.T.EAP.Data.UFTable)ctx.ResponseData.Data).Count);
        }

        // J122: outside the standard deployment the lock timeout is the task service's one setting, which 006's lock time reads
        [Fact]
        public void J122_the_lock_timeout_of_another_deployment_is_kept_as_the_task_setting()
        {
            // Selects the other deployment type, and the finally clears it so other tests use the
            // standard path.
            Environment.SetEnvironmentVariable("TPLUS_DeploymentType", "OnPremises");
            try
            {
                Run(new Ufida.T.SM.UIP.TaskManage.TaskManageController(), "SaveAction", new Dictionary<string, object> { { "TimeoutValue", "45" }, { "account", "All" } });
                // The second save replaces the first, so a single setting is kept rather than one
                // per save.
                Run(new Ufida.T.SM.UIP.TaskManage.TaskManageController(), "SaveAction", new Dictionary<string, object> { { "TimeoutValue", "50" }, { "account", "All" } });
            }
            finally { Environment.SetEnvironmentVariable("TPLUS_DeploymentType", null); }
            // The lock-time setting read back is the latest value saved, 50.
            Assert.Equal("50", new Ufida.T.EAP.Mutex.BE.UseFunctionLogBE().GetLockTimeSetting());
        }

        [Fact]
        public void J125_the_operation_log_written_by_a_task_unlock_and_the_open_api_log_are_searched()
        {
            // An unlock writes an entry to the operation log, which the searches below find.
            Run(new Ufida.T.SM.UIP.TaskManage.TaskManageController(), "UnlockAction", new Dictionary<string, object> { { "Account", "all" }, { "UseLogID", "1;u1" } });
            // Builds a simple-search request: the eight range and text filters empty, plus the
            // module and function to match.
            Func<string, string, Dictionary<string, object>> search = (module, function) => new[] { "StartTime", "EndTime", "MachineName", "UserID", "FunctionStartDate", "FunctionEndDate", "DocNoStart", "DocNoEnd" }
                .ToDictionary(k => k, k => (object)"").Concat(new Dictionary<string, object> { { "ModuleName", module }, { "FunctionName", function } }).ToDictionary(p => p.Key, p => p.Value);
            var ctx = Run(new LogManageController(), "LogManageSimpleSearchAction", search("SYS", "SYS0202"));
            var log = ((Ufida.T.EAP.Data.UFTable)ctx.ResponseData.Data).DataTable;
            // One row: the unlock entry by the demo user.
            Assert.Equal("解锁|demo|1", log.Rows[0]["Operate"] + "|" + log.Rows[0]["UserName"] + "|" + log.Rows.Count);
            // The GL module has no entries, so filtering by module works.
            Assert.Equal(0, ((Ufida.T.EAP.Data.UFTable)Run(new LogManageController(), "LogManageSimpleSearchAction", search("GL", "")).ResponseData.Data).Count);
            // the list's own load (FindPage over the condition the list base hands it in the user's field): the first page, from row 0
            log = ((Ufida.T.EAP.Data.UFTable)Run(new LogManageController(), "LoadDataAction", new Dictionary<string, object> { { "PageIndex", 0 }, { "PageSize", 20 } }).ResponseData.Data).DataTable;
            Assert.Equal("解锁|demo|1", log.Rows[0]["Operate"] + "|" + log.Rows[0]["UserName"] + "|" + log.Rows.Count);
            // Two API log rows with different method names.
            DBSessionFactory.getDBSession().executeNonQuery("insert into EAP_OpenAPILog(CaseID,CallDate,UserID,MethodName) values('c1','2026-12-13 10:00:00','2','GetToken'),('c2','2026-12-13 10:05:00','2','CreateMemberStorage')");
            ctx = Run(new APILogManageController(), "APILogManageSimpleSearchAction", new Dictionary<string, object> { { "MethodName", "GetToken" } });
            // Filtering by method name keeps only c1, the GetToken call.
            Assert.Equal("c1", ((Ufida.T.EAP.Data.UFTable)ctx.ResponseData.Data).DataTable.Rows[0]["CaseID"]);
            Assert.Equal(1, ((Ufida.T.EAP.Data.UFTable)ctx.ResponseData.Data).Count);
        }

        /// <summary>Runs the action with a task server of the given schedules at the TaskPort.</summary>
        internal static void OnTaskServer(string schedules, Action action)
        {
            // The schedule XML goes to a temporary file, which the host reads as its schedule
            // list.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, schedules);
            // Takes a free port and remembers the old TaskPort so it can be restored afterwards.
            int port = Ufida.T.Tests.Rest.RestCallerTests.FreePort(), old = Ufida.T.EAP.Aop.Server.ServerConstants.TaskPort;
            var host = new Ufida.T.EAP.Aop.Server.ServerHost("t", port, file);
            // TaskPort is shared, so setting it lets the schedule controller reach this host.
            Ufida.T.EAP.Aop.Server.ServerConstants.TaskPort = port;
            host.Start(new string[0]);
            try { action(); }
            finally { host.Stop(); Ufida.T.EAP.Aop.Server.ServerConstants.TaskPort = old; }
        }

        [Fact]
        public void J123_a_schedule_is_listed_shown_runs_now_on_the_task_server_and_shows_in_its_log()
        {
            // One schedule, id 1, whose type has no unit behind it; its timeStr starts with 2 and
            // the time 00:00.
            OnTaskServer("<schedules><schedule id='1' name='s' type='NoSuchUnit' timeStr='2|00:00||'/></schedules>", () =>
            {
                var sm = new Ufida.T.SM.UIP.ScheduleManage.ScheduleManageController();
                // Runs now on the task server; the unknown type turns up by name in the schedule's
                // log.
                sm.ExecSchedule("s");
                Assert.Contains("NoSuchUnit", sm.GetScheduleLogList("s"));
                // The timeStr shown to users reads as running daily at 00:00.
                Assert.Contains("\"timeStrFormat\":\"每天的 00:00 运行", sm.GetScheduleList());
                Assert.Contains("\"name\":\"s\"", sm.GetSchedule(1)); // the listed schedule's row, in a table of the list's columns
                // An id with no schedule gives an empty JSON array.
                Assert.Equal("[]", sm.GetSchedule(2));
            });
        }

        /// <summary>The maintenance link (no login) with the method given: its answer.</summary>
        private static string Link(string method)
        {
            // The page's output is collected here and returned as the answer.
            var w = new StringWriter();
            // A request for the link page with the method in its query string and no logged-in
            // user.
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://127.0.0.1/tplus/SM/LinkTplus.aspx", "method=" + method), new System.Web.HttpResponse(w));
            // Page_Load is non-public, so it is invoked by reflection with a null sender.
            try { typeof(LinkTplus).GetMethod("Page_Load", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(new LinkTplus(), new object[] { null, EventArgs.Empty }); }
            finally { System.Web.HttpContext.Current = null; }
            return w.ToString();
        }

        [Fact]
        public void J124_the_links_answer_expired_count_the_tasks_and_clear_the_failed_ones()
        {
            // Three locks: u1 began now, u2 at a fixed time long past, and s1 now under the
            // SYS11001 function tag.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into eap_mutex(UseLogID,UserID,Acaa_Num,FunctionTag,State,Version,BeginTime) values" +
                "('u1','1',1,'GL0101',0,'UFIDA_T_PLUS',datetime('now','localtime')),('u2','2',1,'SA01',0,'UFIDA_T_PLUS','2020-01-01 00:00:00'),('s1','2',1,'SYS11001',0,'UFIDA_T_PLUS',datetime('now','localtime'))");
            // No user is set, because the links answer without a login.
            TPContext.Current.SetUser(null);
            Assert.Equal("True", Link("isexprised:browser"));
            // All three locks count as online tasks.
            Assert.Equal("3", Link("getonlinetasks"));
            // The clearexception link answers True once the failed tasks are cleared.
            Assert.Equal("True", Link("clearexception"));
            Assert.Equal("2", Link("getonlinetasks")); // u2 began before the lock time (120 minutes)
        }

        [Fact]
        public void J126_an_app_server_is_registered_and_listed_the_sizing_advised_and_the_cloud_alert_lists_the_reserve_accounts()
        {
            // Create returns an anonymous-like object whose ID is read by reflection below.
            dynamic r = new MaintenanceServerController().Create(new Lanmeria.TP.SM.Cluster.DTO.ServerDTO { Name = "app1", IP = "10.0.0.5" });
            var servers = (Ufida.T.EAP.Data.UFTable)Run(new MaintenanceServerController(), "LoadDataAction").ResponseData.Data;
            // The listed server has the id that Create returned.
            Assert.Equal((string)r.GetType().GetProperty("ID").GetValue(r), servers[0]["ID"]);
            Assert.Equal("10.0.0.5", servers[0]["IP"]);
            DBSession sys = DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem");
            // Two sizing rows, the smaller first: 10 users with 2 internet users and the larger 50
            // with 10.
            sys.executeNonQuery("insert into SM_HdConfig values(10,2,1,'4核','8G','500G'),(50,10,3,'8核','16G','1T')");
            // Twenty users exceed the first row's 10, so the second row is advised, and the
            // message repeats the inputs.
            Assert.Equal("同时在线用户20个，其中互联网用户5个，每日单据500张：建议服务器配置 CPU 8核，内存 16G，硬盘 1T。", new TConfigrationControler().Calculate(20, 5, 2, "500"));
            // Two accounts in state 100 on database instances 1 and 2.
            sys.executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,cState,version,IDDBInstance) values(901,'备用1','res901',100,'tplusstd',1),(902,'备用2','res902',100,'tpluspop',2)");
            // Both accounts in state 100 are listed, in account number order.
            Assert.Equal(new[] { 901, 902 }, new CloudWatch().GetAccountList().Select(a => a.AccountNum));
            // One entry per instance, each with a count of one account.
            Assert.Equal(new[] { "实例1：1", "实例2：1" }, new CloudWatch().GetDBInstanceInfo());
        }

        [Fact]
        public void J126_the_defragmentation_page_lists_the_accounts_in_use()
        {
            // The existing account is set to state 1 and account 2 is added in state 7; only the
            // state-1 account is listed.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("update EAP_Account set cState=1; insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,cState) values(2,'查询账套','acc002',7)");
            Assert.Equal("1 演示账套 acc001", string.Join(";", new DefragmentationControler().GetAccountInfo().Select(a => a.cAcc_Num + " " + a.cAcc_Name + " " + a.dsName)));
        }

        [Fact]
        public void J126_the_client_check_tool_page_sends_a_zip_of_the_servers_ini_and_the_client_program()
        {
            // Own data folder, a site folder under it, and the web sources found relative to the
            // test binaries.
            string dir = Path.Combine(Path.GetTempPath(), "smtool-" + Guid.NewGuid().ToString("N")), site = Path.Combine(dir, "site"), web = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web");
            DBSessionFactory.UseDataFolder(dir);
            // An admin with a password and account 7956, which the login below uses.
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password,isAdmin) values('9','admin','pwA',1);insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(7956,'演示账套','acc7956')");
            // Starts a web host on the site folder backed by the data folder.
            var host = Ufida.T.Tests.Platform.WebSessionTests.Site.Start(site, dir);
            Directory.CreateDirectory(Path.Combine(site, "SM", "SysManage"));
            Directory.CreateDirectory(Path.Combine(site, "components"));
            Directory.CreateDirectory(Path.Combine(site, "Templates"));
            // Copies only the page under test and the client program it packs.
            File.Copy(Path.Combine(web, "SM", "SysManage", "ClientTool.aspx"), Path.Combine(site, "SM", "SysManage", "ClientTool.aspx"));
            File.Copy(Path.Combine(web, "components", "checkenvclient.exe"), Path.Combine(site, "components", "checkenvclient.exe"));
            // Logs in first, so the tool page's request carries a session.
            host.Send("SM/Login.ashx?userName=admin&password=pwA&accNum=7956&date=2026-12-13");
            Assert.Equal("", host.Send("SM/SysManage/ClientTool.aspx").Trim()); // no referring page: no server address to write
            // With a referring page the answer is a zip: "PK" is the zip signature, and entry
            // names are stored as plain text.
            string zip = host.Send("SM/SysManage/ClientTool.aspx", referer: "http://127.0.0.1/tplus/SM/SysManage/Tools.aspx");
            Assert.StartsWith("PK", zip);
            Assert.Contains("local.ini", zip);
            Assert.Contains("checkenvclient.exe", zip);
            Assert.Empty(Directory.GetFiles(Path.Combine(site, "Templates"))); // the ini and the zip are gone once sent
        }

        [Fact]
        public void The_sizing_advises_the_smallest_size_that_holds_the_load_else_the_largest_and_index_statistics_need_SQL_Server()
        {
            // The larger row is inserted first, so the choice cannot rest on insertion order.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into SM_HdConfig values(50,10,3,'8核','16G','1T'),(10,2,1,'4核','8G','500G')");
            // A load of 10, 2, 1 and 100 fits the smaller row, so 4 cores are advised.
            Assert.EndsWith("CPU 4核，内存 8G，硬盘 500G。", new TConfigrationControler().Calculate(10, 2, 1, "100"));
            // The third value, 4, exceeds both rows' 1 and 3, so no size holds the load and the
            // largest is advised.
            Assert.EndsWith("CPU 8核，内存 16G，硬盘 1T。", new TConfigrationControler().Calculate(5, 1, 4, "2000"));
            // Analyse queries a SQL Server management view that the test store lacks, so the
            // DbException names that view.
            Assert.Contains("sys.dm_db_index_physical_stats", Assert.ThrowsAny<System.Data.Common.DbException>(() => new DefragmentationControler().Analyse("acc001")).Message);
        }

        [Fact]
        public void J127_no_dongle_no_upgrade_the_subscription_is_expired_and_no_newer_patch()
        {
            // With no dongle, CanUpgrade is false.
            Assert.False(new TServiceControler().CanUpgrade());
            Assert.Contains("\"serviceType\": 0", new TServiceControler().GetServiceInfo());
            // The product state shows as expired.
            Assert.Contains("\"State\":\"已过期\"", Newtonsoft.Json.JsonConvert.SerializeObject(new ProductStateController().GetProductState()));
            // The app info description opens with a numbered HTML list item, escaped by the
            // serializer.
            Assert.StartsWith("{\"description\":\"\\u003cli\\u003e1. \\u003c/li\\u003e", new TServiceControler().GetAppInfo());
            // no such patch in the catalogue: its empty notes and date as the code shows them
            Assert.Equal("{\"description\":\"\\u003cli\\u003e1. \\u003c/li\\u003e\\u003cli\\u003e\\u003c/li\\u003e\",\"publishdate\":\"\"}", new TServiceControler().GetTAppInfoByAppNo("T0001"));
        }
    }
}
