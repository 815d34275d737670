/*
 * Calls the monitor controller through an in-memory Web API server instead of a socket. Each call
 * builds a fresh HttpContext with an in-process session, routes api/{controller}/{action} through
 * the platform's controller selector, and parses the JSON reply. The constructor points the data
 * folder at a new directory and seeds the monitor user and account 7956 in the system data source.
 * Tests cover the SQL probes on a broken account, node and task-port probes, a login probe that
 * replaces an earlier session, and a configured check run under the monitor user.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Web;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using Lanmeria.TP.Web.Http;
using System.Web.SessionState;
using Newtonsoft.Json.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Monitor.Controller;
using Ufida.T.SM.Login.Interface;
using Ufida.T.Tests.Rest;
using Xunit;

namespace Ufida.T.EAP.Monitor.Tests
{
    /// <summary>J011, J012: the monitor's probes on the platform's monitor services, with the monitor user and account 7956 in the system data source.</summary>
    public class MonitorControllerTests
    {
        /// <summary>
        /// A per-instance folder, kept so that a test can reopen the same data after corrupting a
        /// file.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "monitor-" + Guid.NewGuid().ToString("N"));

        public MonitorControllerTests()
        {
            // Every test starts from a new folder.
            DBSessionFactory.UseDataFolder(dir);
            // Seeds the user the monitor runs as and account 7956, whose data source file name is
            // used in the broken-file test.
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password) values('1071','monitor.user@mail.example','PASSWORD_HASH_PLACEHOLDER');"
                + " insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(7956,'监控账套','uftdata190429_007956')");
            // Touching the assembly makes sure it is loaded before routing looks for controllers.
            typeof(MonitorController).Assembly.GetName(); // Web API finds controllers in the loaded assemblies
        }

        /// <summary>
        /// Records the context user's name when the monitor runs it, so a test can see who ran the
        /// check.
        /// </summary>
        public class SampleCheck
        {
            /// <summary>
            /// Static so the value can be read no matter which instance ran Execute.
            /// </summary>
            public static string User;
            public void Execute() { User = Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.UserName; }
        }

        // GET api/{controller}/{action} as the web app routes it, in the given ASP.NET session.
        static JToken get(string url, string session = "s005")
        {
            // A fresh context each call, so session state never carries over between calls.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/tplus/", ""), new HttpResponse(TextWriter.Null));
            // The session id is the parameter, which lets a test act as two different browser
            // sessions.
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer(session, new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpConfiguration config = new HttpConfiguration();
            // Same route shape as the web app, so the URL's action segment selects the method.
            config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{action}");
            // The platform's selector replaces the default so controllers resolve as in the app.
            config.Services.Replace(typeof(IHttpControllerSelector), new TApiControllerSelector(config));
            try
            {
                // HttpServer as the handler keeps the request in process. .Result blocks until the
                // reply arrives.
                using (HttpClient client = new HttpClient(new HttpServer(config)))
                    return JToken.Parse(client.GetStringAsync("http://127.0.0.1/api/Monitor/" + url).Result);
            }
            finally { HttpContext.Current = null; }
        }

        [Fact]
        public void J011_MonitorSql_queries_the_system_and_account_data_sources()
        {
            // With intact files, the combined probe succeeds.
            Assert.True((bool)get("MonitorSql")["Result"]);
            // Re-pointing at the same folder closes the open files, so the account file can be
            // overwritten.
            DBSessionFactory.UseDataFolder(dir); // the files closed, the account's is broken
            // The text is not a database, which makes the account's data source fail to open.
            File.WriteAllText(Path.Combine(dir, "uftdata190429_007956.db"), "not a database file, but long enough to hold a database header");
            JToken sql = get("MonitorSql");
            Assert.False((bool)sql["Result"]);
            // The error message is prefixed with the failing data source's name.
            Assert.StartsWith("uftdata190429_007956: ", (string)sql["Error"]["Message"]);
            // The system-only probe still succeeds while the account file is broken.
            Assert.True((bool)get("MonitorSqlSystem")["Result"]);
        }

        [Fact]
        public void Nodes_answer_when_their_port_is_open_app_status_names_a_task_service_that_does_not()
        {
            // The port is saved and restored in finally so other tests see the normal value.
            int old = ServerConstants.TaskPort;
            // Nothing listens on a freshly found free port, so the task node reads as down.
            ServerConstants.TaskPort = RestCallerTests.FreePort();
            try
            {
                // An unknown node name answers with a text that names the node.
                Assert.Equal("未知节点node1", (string)get("MonitorServer?args=node1"));
                // With the port closed, the reply starts with the address and port probed.
                Assert.StartsWith("127.0.0.1:" + ServerConstants.TaskPort + " ", (string)get("MonitorServer?args=task"));
                JToken app = get("GetAppStatus?appName=TaskService");
                // The task service has no recorded run, so the status answers this error text.
                Assert.Equal("机器:TaskService IP:127.0.0.1 超过0分钟没有执行!", ((string)app["Error"]["Msg"]).Trim());
                // Opening a listener on that port is enough for the probe to answer "True".
                TcpListener listener = new TcpListener(IPAddress.Loopback, ServerConstants.TaskPort);
                listener.Start();
                try { Assert.Equal("True", (string)get("MonitorServer?args=task")); }
                finally { listener.Stop(); }
            }
            finally { ServerConstants.TaskPort = old; }
        }

        [Fact]
        public void J012_a_second_login_probe_pushes_out_the_first_one()
        {
            // A login probe in session "first" succeeds.
            Assert.True((bool)get("ServiceMonitor?args=login", "first")["Result"]);
            // A second login probe from another session also succeeds with "OK".
            JToken again = get("ServiceMonitor?args=login", "second");
            Assert.Equal("OK", (string)again["Error"]["Msg"]);
            Assert.True((bool)again["Result"]);
            // After the second probe, the first session no longer counts as logged in.
            Assert.False(ServiceFactory.getService<ILogin>().IsLogined(null, null, null, null, "first"));
        }

        [Fact]
        public void ServiceMonitor_runs_the_configured_check_as_the_monitor_user_an_unknown_check_answers_a_failure()
        {
            // Adds the base directory to the private path so the check's assembly can be found
            // there.
            AppDomain.CurrentDomain.AppendPrivatePath(AppDomain.CurrentDomain.BaseDirectory); // the program's bin, where the check is looked for
            // Maps check name "sample" to SampleCheck in the test assembly.
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into EAP_MonitorConfig(Name,AssemblyName,ClassName) values('sample','Ufida.T.Tests.dll','" + typeof(SampleCheck).FullName + "')");
            Assert.True((bool)get("ServiceMonitor?args=sample")["Result"]);
            // The check ran as the seeded monitor user.
            Assert.Equal("monitor.user@mail.example", SampleCheck.User);
            JToken unknown = get("ServiceMonitor?args=nosuchcheck");
            Assert.False((bool)unknown["Result"]);
            // A name with no configured check answers a failure with code 1.
            Assert.Equal(1, (int)unknown["Error"]["Code"]);
        }
    }
}
