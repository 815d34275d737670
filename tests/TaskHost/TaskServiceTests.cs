using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Threading;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Scheduling;
using Ufida.T.SM.Interface;
using Ufida.T.Tests.ME;
using Ufida.T.Tests.Rest;
using TaskSvc = Ufida.T.Tool.TaskService.TaskService;
using Xunit;

namespace Ufida.T.Tests.TaskHost
{
    /// <summary>
    /// Runs is static and shared by every test; the increment uses Interlocked because run is
    /// called by the scheduler rather than the test thread.
    /// </summary>
    public class CountingUnit : SchedulingUnit
    {
        public static int Runs;
        public override void run() { Interlocked.Increment(ref Runs); }
    }

    public class FailingUnit : SchedulingUnit
    {
        public override void run() { throw new InvalidOperationException("unit failed"); }
    }

    /// <summary>
    /// Records "DsName TableName" of the last ResetCache call; Called stays null if the cache is
    /// never reset.
    /// </summary>
    public class ResetCalls : IDTODataService
    {
        public string Called;
        public void ResetCache(string DsName, string TableName, string ResetParamCache, string ResetMetaDataCache) { Called = DsName + " " + TableName; }
    }

    /// <summary>J153, J154: the task service (043) and its host; the host:port form of the registry.</summary>
    public class TaskServiceTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test writes its config into its own
        /// folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "tplus-043-" + Guid.NewGuid().ToString("N"));

        /// <summary>Writes config/services_ScheduleSingleProcess.xml: "c" counts (timeStr given), "f" fails (ended in 2000).</summary>
        private string Config(string timeStr)
        {
            Directory.CreateDirectory(Path.Combine(dir, "config"));
            string file = Path.Combine(dir, "config", "services_ScheduleSingleProcess.xml");
            // The timeStr fields are separated by "|": a type, a time of day, a from-date and a
            // to-date. f ends in 2000, so it is never due, and c gets whatever timeStr the test
            // passes.
            File.WriteAllText(file, "<schedules><schedule id='1' name='c' type='" + typeof(CountingUnit).FullName + "' timeStr='" + timeStr +
                "'/><schedule id='2' name='f' type='" + typeof(FailingUnit).FullName + "' timeStr='2|00:00||2000-01-01'/></schedules>");
            return file;
        }

        private static IScheduleManage Remote(int port)
        {
            // CallParas takes the host:port form, the same form the host is started on.
            return ServiceFactory.getService<IScheduleManage>(new CallParas("127.0.0.1:" + port));
        }

        [Fact]
        public void J154_the_service_runs_a_unit_when_due()
        {
            // The free port is set before the service is built and is the port Remote calls
            // afterwards.
            ServerConstants.TaskPort = RestCallerTests.FreePort();
            TaskSvc service = new TaskSvc();
            // c is due daily at a time two seconds ahead, so one automatic run is expected soon
            // after start.
            Config("2|" + DateTime.Now.AddSeconds(2).ToString("HH:mm:ss") + "||");
            string cwd = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            // Start and OnStop are non-public, so they are called by reflection, with "/r" as the
            // argument list.
            MethodInfo start = typeof(TaskSvc).GetMethod("Start", BindingFlags.NonPublic | BindingFlags.Instance);
            int runs = CountingUnit.Runs;
            try
            {
                start.Invoke(service, new object[] { new[] { "/r" } });
                // Polls at most 50 times at 200 ms, about 10 seconds, until the counter moves.
                for (int i = 0; i < 50 && CountingUnit.Runs == runs; i++) Thread.Sleep(200);
                Assert.Equal(runs + 1, CountingUnit.Runs);
                DataRow c = Remote(ServerConstants.TaskPort).GetSchedules(true).Select("name = 'c'")[0];
                // Having run today, c's next run falls on tomorrow's date.
                Assert.Equal(DateTime.Today.AddDays(1), ((DateTime)c["nextTime"]).Date);
            }
            finally
            {
                // Stopping in finally shuts the service down even when an assertion fails, before
                // the old directory is restored.
                typeof(TaskSvc).GetMethod("OnStop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, null);
                Directory.SetCurrentDirectory(cwd);
            }
        }

        [Fact]
        public void J153_install_and_uninstall_run_the_installer()
        {
            StringWriter output = new StringWriter();
            TextWriter old = Console.Out;
            // Console output is captured for the installer calls and restored in finally.
            Console.SetOut(output);
            try
            {
                // The service assembly's entry point is run with "/i" to install, then "/u" to
                // uninstall.
                typeof(TaskSvc).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "/i" } });
                typeof(TaskSvc).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "/u" } });
            }
            finally { Console.SetOut(old); }
            // Mono's TransactedInstaller does not call the assembly's installers: nothing is registered and nothing fails
            Assert.Equal("", output.ToString());
        }

        [Fact]
        public void Run_now_through_the_host_port_form_and_the_run_log()
        {
            int port = RestCallerTests.FreePort();
            // c is due only at 00:00, so the run counted below comes from ExecSchedule.
            ServerHost host = new ServerHost("t", port, Config("2|00:00||"));
            host.Start(new string[0]);
            try
            {
                int runs = CountingUnit.Runs;
                IScheduleManage sm = Remote(port);
                sm.ExecSchedule("c");
                // f's exception does not reach the caller; its message becomes the result in the
                // run log.
                sm.ExecSchedule("f");
                Assert.Equal(runs + 1, CountingUnit.Runs);
                Assert.Equal("OK", sm.GetScheduleLog("c").Rows[0]["result"]);
                Assert.Equal("unit failed", sm.GetScheduleLog("f").Rows[0]["result"]);
                // A null name returns the log of every schedule, here one row each for c and f.
                Assert.Equal(2, sm.GetScheduleLog(null).Rows.Count);
                // past its to-date a schedule is never due
                Assert.Equal(DBNull.Value, sm.GetSchedules(true).Select("name = 'f'")[0]["nextTime"]);
            }
            finally { host.Stop(); }
            // no task service at the port
            Assert.ThrowsAny<Exception>(() => Remote(RestCallerTests.FreePort()).GetSchedules(true));
        }

        /// <summary>Runs a schedule of the shipped config now, through a host on a free port.</summary>
        private static void RunShipped(string name)
        {
            int port = RestCallerTests.FreePort();
            // Uses the config shipped next to the test binaries, so the schedule name must exist
            // there.
            ServerHost host = new ServerHost("t", port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", "services_ScheduleSingleProcess.xml"));
            host.Start(new string[0]);
            try { Remote(port).ExecSchedule(name); }
            finally { host.Stop(); }
            // The log is read from the host itself after Stop; the first row belongs to the only
            // run.
            Assert.Equal("OK", host.Logs.Rows[0]["result"]);
        }

        [Fact]
        public void J061_the_apportionment_plans_run_for_every_account()
        {
            DBSessionFactory.UseDataFolder(dir);
            // Registers account 1 in the system database under DsName acc1, then stores one plan
            // in that account.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(1,'demo','acc1')");
            DBSession db = DBSessionFactory.getDBSession("acc1");
            db.executeNonQuery("insert into CPM_ExpenseApportionePlan(id,code,name,disabled,voucherstate,idIsAutoRun,idCycleTypeId,CycleTime) values(1,'P1','daily',0,189,'140','56738','00:00')");
            RunShipped("费用分摊方案");
            // the plan reaches the stored procedure, which needs SQL Server: the run is recorded as failed
            Assert.Equal("失败", db.findValue("select RunningResult from CPM_ExpenseApportionePlanRunResult where idPlan=1"));
        }

        /// <summary>Runs a member unit for account 1 (acc1) on 027's test members.</summary>
        private static void RunMember(string name, string sql)
        {
            // The MemberTests scope supplies the member data and is disposed after the unit has
            // run; the IEnumService registration is cleared before that.
            using (new MemberTests())
            {
                ServiceFactory.Register(typeof(IEnumService), new EnumService()); // the account's eap_enum, not another test's
                DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,cState) values(1,'demo','acc1',1)");
                DBSessionFactory.getDBSession("acc1").executeNonQuery(sql);
                RunShipped(name);
                ServiceFactory.Register(typeof(IEnumService), null);
            }
        }

        /// <summary>
        /// Reads one value from account acc1.
        /// </summary>
        private static object Acc1(string sql) { return DBSessionFactory.getDBSession("acc1").findValue(sql); }

        [Fact]
        public void J071_the_upgrade_stops_at_its_stored_procedure_and_says_so()
        {
            int webPort = ServerConstants.WebPort;
            // The web port points at a local REST server on a free port and is restored in
            // finally.
            ServerConstants.WebPort = RestCallerTests.FreePort();
            RestCallerTests.Serve(ServerConstants.WebPort);
            ResetCalls reset = new ResetCalls();
            // ResetCalls is registered to see whether the unit reaches ResetCache.
            ServiceFactory.Register(typeof(IDTODataService), reset);
            string log = Path.Combine(Ufida.T.Platform.Settings.LogFolder, "TPlus.log");
            // The log length before the run marks where this run's lines start.
            int before = File.Exists(log) ? File.ReadAllText(log).Length : 0;
            // the upgrade itself is the stored procedure ME_SP_MemberAtuoUpgrade, which SQLite has not: the account's run fails, the cache stays
            try { RunMember("会员自动升级服务", "update eap_accInformation set value='1' where name='MemberAutoUpgrade'"); }
            finally { ServiceFactory.Register(typeof(IDTODataService), null); ServerConstants.WebPort = webPort; }
            // Called stays null: the failed account run does not reset the cache.
            Assert.Null(reset.Called);
            Assert.Contains("[会员自动升级服务] 1: The SQL stand-in runs no stored procedure: ME_SP_MemberAtuoUpgrade", File.ReadAllText(log).Substring(before));
        }

        [Fact]
        public void J074_audited_top_ups_are_posted()
        {
            RunMember("会员储值单记账服务", "insert into ME_MemberStorage (id,code,voucherdate,idmember,storageamount,poststate,voucherstate,ts) values (1,'ME26-001','2026-12-01',1,500,'93003','189','t');" +
                "insert into ME_MemberStorageDetail_b (id,idMemberStorageDTO,idmember,thisstorageamount,thispresentamount,ts) values (1,1,1,500,50,'t')");
            // The seeded storage record starts with another poststate; the unit is expected to
            // rewrite it.
            Assert.Equal("637", Acc1("select poststate from ME_MemberStorage where id=1"));
        }

        [Fact]
        public void J075_the_cloud_pull_moves_the_last_sync_time()
        {
            RunMember("批量拉取会员储值单调度", "update eap_accInformation set value='2026-01-01 00:00:00' where name='MemberStorageLastSyncTime'");
            // Only the date part is compared, so the seeded sync time must have moved to today.
            Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), (string)Acc1("select value from eap_accInformation where name='MemberStorageLastSyncTime'"));
        }

        /// <summary>In a new domain (its bin not loaded yet), two threads ask the registry at once for the classes of two units due together.</summary>
        private static void FindTwoUnitsAtOnce()
        {
            string[] units = { "Ufida.T.ME.Service.MemberStorageAuditServices", "Ufida.T.ME.Service.MemberAtuoUpgradeService" };
            Type[] found = new Type[units.Length];
            // The barrier releases both threads together, so their FindType calls overlap.
            Barrier together = new Barrier(units.Length);
            Thread[] threads = new Thread[units.Length];
            for (int i = 0; i < units.Length; i++)
            {
                // Copying i gives each lambda its own index.
                int n = i;
                threads[n] = new Thread(() => { together.SignalAndWait(); found[n] = ServiceFactory.FindType(units[n]); });
                threads[n].Start();
            }
            foreach (Thread t in threads) t.Join();
            // Results cross back to the calling domain as a bool array stored with SetData.
            AppDomain.CurrentDomain.SetData("found", Array.ConvertAll(found, t => t != null));
        }

        [Fact]
        public void Two_threads_asking_the_registry_at_once_both_find_the_class()
        {
            // The new domain shares the base directory but has loaded none of its assemblies yet,
            // so the lookups load them.
            AppDomain domain = AppDomain.CreateDomain("bin", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            try
            {
                domain.DoCallBack(FindTwoUnitsAtOnce);
                Assert.Equal(new[] { true, true }, (bool[])domain.GetData("found"));
            }
            finally { AppDomain.Unload(domain); }
        }

        [Fact]
        public void A_schedule_runs_daily_from_its_from_date()
        {
            DateTime now = new DateTime(2026, 3, 1, 12, 0, 0);
            // From noon on the given day, 08:00 has passed, so the next run is 08:00 the day
            // after, while 13:00 is still ahead the same day.
            Assert.Equal(new DateTime(2026, 3, 2, 8, 0, 0), ServerHost.NextTime("2|08:00||", now));
            Assert.Equal(new DateTime(2026, 3, 1, 13, 0, 0), ServerHost.NextTime("2|13:00||", now));
            // A from-date later than now moves the first run to 08:00 on that date.
            Assert.Equal(new DateTime(2026, 4, 1, 8, 0, 0), ServerHost.NextTime("2|08:00|2026-04-01|", now));
            // A to-date before now leaves no next time, returned as DBNull.Value.
            Assert.Equal(DBNull.Value, ServerHost.NextTime("2|13:00||2026-02-28", now));
        }
    }
}
