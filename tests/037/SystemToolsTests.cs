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
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "smtools-" + Guid.NewGuid().ToString("N")));
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(1,'演示账套','acc001')");
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "demo", AccountNum = "001", DataSource = "acc001", IsLogin = true, IsAdmin = true, ClientType = "0" });
        }

        private static AjaxActionContext Run(Ufida.T.BAP.Web.Base.ControllerBase c, string action, Dictionary<string, object> data = null)
        {
            return c.RunAjaxAction(action, new AjaxActionContext { RequestData = data ?? new Dictionary<string, object>() });
        }

        [Fact]
        public void J122_task_manage_lists_and_unlocks_the_locks_of_the_mutex_service()
        {
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into eap_mutex(UseLogID,UserID,UserName,FunctionName,State,Acaa_Num,FunctionTag,TaskID,BeginTime) values('u1','1','demo','凭证',0,1,'GL0101','t1','2026-12-13 10:00:00')");
            var ctx = Run(new Ufida.T.SM.UIP.TaskManage.TaskManageController(), "LoadAction", new Dictionary<string, object> { { "Account", "all" } });
            Assert.Equal(1, ((Ufida.T.EAP.Data.UFTable)ctx.ResponseData.Data).Count); // 007's MutexService lists the lock
            Assert.Equal(true, ctx.ResponseData.Infomation["isAdmin"]);
            ctx = Run(new Ufida.T.SM.UIP.TaskManage.TaskManageController(), "UnlockAction", new Dictionary<string, object> { { "Account", "all" }, { "UseLogID", "1;u1" } });
            Assert.Equal(0, ((Ufida.T.EAP.Data.UFTable)ctx.ResponseData.Data).Count);
        }

        [Fact]
        public void J125_the_operation_log_is_searched()
        {
            var ctx = Run(new APILogManageController(), "APILogManageSimpleSearchAction", new Dictionary<string, object> { { "MethodName", "GetToken" } });
            Assert.Null(ctx.ResponseData.Data); // the Open-API log service is a stand-in: no log here
        }

        /// <summary>Runs the action with a task server of the given schedules at the TaskPort.</summary>
        internal static void OnTaskServer(string schedules, Action action)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, schedules);
            int port = Ufida.T.Tests.Rest.RestCallerTests.FreePort(), old = Ufida.T.EAP.Aop.Server.ServerConstants.TaskPort;
            var host = new Ufida.T.EAP.Aop.Server.ServerHost("t", port, file);
            Ufida.T.EAP.Aop.Server.ServerConstants.TaskPort = port;
            host.Start(new string[0]);
            try { action(); }
            finally { host.Stop(); Ufida.T.EAP.Aop.Server.ServerConstants.TaskPort = old; }
        }

        [Fact]
        public void J123_a_schedule_runs_now_on_the_task_server_and_shows_in_its_log()
        {
            OnTaskServer("<schedules><schedule id='1' name='s' type='NoSuchUnit' timeStr='2|00:00||'/></schedules>", () =>
            {
                var sm = new Ufida.T.SM.UIP.ScheduleManage.ScheduleManageController();
                sm.ExecSchedule("s");
                Assert.Contains("NoSuchUnit", sm.GetScheduleLogList("s"));
            });
        }

        [Fact]
        public void J124_the_expiry_link_answers_expired()
        {
            var w = new StringWriter();
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://127.0.0.1/tplus/SM/LinkTplus.aspx", "method=isexprised:browser"), new System.Web.HttpResponse(w));
            try { typeof(LinkTplus).GetMethod("Page_Load", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(new LinkTplus(), new object[] { null, EventArgs.Empty }); }
            finally { System.Web.HttpContext.Current = null; }
            Assert.Equal("True", w.ToString());
        }

        [Fact]
        public void J126_an_app_server_is_registered_and_listed_the_sizing_advised_and_the_cloud_alert_lists_the_reserve_accounts()
        {
            dynamic r = new MaintenanceServerController().Create(new Lanmeria.TP.SM.Cluster.DTO.ServerDTO { Name = "app1", IP = "10.0.0.5" });
            var servers = (Ufida.T.EAP.Data.UFTable)Run(new MaintenanceServerController(), "LoadDataAction").ResponseData.Data;
            Assert.Equal((string)r.GetType().GetProperty("ID").GetValue(r), servers[0]["ID"]);
            Assert.Equal("10.0.0.5", servers[0]["IP"]);
            DBSession sys = DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem");
            sys.executeNonQuery("insert into SM_HdConfig values(10,2,1,'4核','8G','500G'),(50,10,3,'8核','16G','1T')");
            Assert.Equal("同时在线用户20个，其中互联网用户5个，每日单据500张：建议服务器配置 CPU 8核，内存 16G，硬盘 1T。", new TConfigrationControler().Calculate(20, 5, 2, "500"));
            sys.executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,cState,version,IDDBInstance) values(901,'备用1','res901',100,'tplusstd',1),(902,'备用2','res902',100,'tpluspop',2)");
            Assert.Equal(new[] { 901, 902 }, new CloudWatch().GetAccountList().Select(a => a.AccountNum));
            Assert.Equal(new[] { "实例1：1", "实例2：1" }, new CloudWatch().GetDBInstanceInfo());
        }

        [Fact]
        public void The_sizing_advises_the_smallest_size_that_holds_the_load_else_the_largest_and_index_statistics_need_SQL_Server()
        {
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into SM_HdConfig values(50,10,3,'8核','16G','1T'),(10,2,1,'4核','8G','500G')");
            Assert.EndsWith("CPU 4核，内存 8G，硬盘 500G。", new TConfigrationControler().Calculate(10, 2, 1, "100"));
            Assert.EndsWith("CPU 8核，内存 16G，硬盘 1T。", new TConfigrationControler().Calculate(5, 1, 4, "2000"));
            Assert.Contains("sys.dm_db_index_physical_stats", Assert.ThrowsAny<System.Data.Common.DbException>(() => new DefragmentationControler().Analyse("acc001")).Message);
        }

        [Fact]
        public void J127_no_dongle_no_upgrade_the_subscription_is_expired_and_no_newer_patch()
        {
            Assert.False(new TServiceControler().CanUpgrade());
            Assert.Contains("\"serviceType\": 0", new TServiceControler().GetServiceInfo());
            Assert.Contains("\"State\":\"已过期\"", Newtonsoft.Json.JsonConvert.SerializeObject(new ProductStateController().GetProductState()));
            Assert.StartsWith("{\"description\":\"\\u003cli\\u003e1. \\u003c/li\\u003e", new TServiceControler().GetAppInfo());
        }
    }
}
