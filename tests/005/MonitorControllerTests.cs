using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using Lanmeria.TP.Web.Http;
using System.Web.SessionState;
using Newtonsoft.Json.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Monitor.Controller;
using Ufida.T.EAP.Monitor.DTO;
using Ufida.T.EAP.Monitor.Interface;
using Xunit;

namespace Ufida.T.EAP.Monitor.Tests
{
    // The monitor services are platform services: the tests name what they answer.
    public class MonitorControllerTests
    {
        class SqlDown : ISqlMonitor
        {
            public MonitorResult Monitor() { return new MonitorResult { Result = false, Message = "db down", Data = new List<object>() }; }
            public MonitorResult MonitorSystem() { return new MonitorResult { Result = true }; }
        }

        class OneLateNode : IMonitor
        {
            public Dictionary<string, List<string>> CheckPublish(DateTime dateTime, string monitorType) { return null; }
            public List<AppRuntimeData> GetAppStatus(string appName) { return new List<AppRuntimeData> { new AppRuntimeData { AppName = "node1", IP = "127.0.0.1", Inteval = 30 } }; }
        }

        class SampleConfig : IConfig
        {
            public ConfigDTO GetDTOByName(string name) { return name == "sample" ? new ConfigDTO { AssemblyName = "Ufida.T.Tests.dll", ClassName = typeof(SampleCheck).FullName } : null; }
        }

        public class SampleCheck
        {
            public static string User;
            public void Execute() { User = Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.UserName; }
        }

        static MonitorControllerTests()
        {
            ServiceFactory.Register(typeof(ISqlMonitor), new SqlDown());
            ServiceFactory.Register(typeof(IMonitor), new OneLateNode());
            ServiceFactory.Register(typeof(IConfig), new SampleConfig());
            typeof(MonitorController).Assembly.GetName(); // Web API finds controllers in the loaded assemblies
        }

        // GET api/{controller}/{action} as the web app routes it, with an ASP.NET session.
        static JToken get(string url)
        {
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/tplus/", ""), new HttpResponse(TextWriter.Null));
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("s005", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpConfiguration config = new HttpConfiguration();
            config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{action}");
            config.Services.Replace(typeof(IHttpControllerSelector), new TApiControllerSelector(config));
            try
            {
                using (HttpClient client = new HttpClient(new HttpServer(config)))
                    return JToken.Parse(client.GetStringAsync("http://127.0.0.1/api/Monitor/" + url).Result);
            }
            finally { HttpContext.Current = null; }
        }

        [Fact]
        public void ProbesReportSqlAndLateAppNodes()
        {
            Assert.Equal("非cloud版本无需测试redis", (string)get("MonitorRedis")["Error"]["Msg"]);
            JToken sql = get("MonitorSql");
            Assert.False((bool)sql["Result"]);
            Assert.Equal("db down;", (string)sql["Error"]["Message"]);
            JToken app = get("GetAppStatus?appName=TaskService");
            Assert.Equal(2, (int)app["Error"]["Code"]);
            Assert.Equal("127.0.0.1", (string)app["Error"]["IP"]);
            Assert.StartsWith("机器:node1 IP:127.0.0.1 超过30分钟没有执行!", (string)app["Error"]["Msg"]);
        }

        [Fact]
        public void ServiceMonitorRunsConfiguredCheckAsMonitorUser()
        {
            AppDomain.CurrentDomain.AppendPrivatePath(Path.GetDirectoryName(typeof(SampleCheck).Assembly.Location));
            Assert.True((bool)get("ServiceMonitor?args=sample")["Result"]);
            Assert.Equal("monitor.user@mail.example", SampleCheck.User);
        }

        [Fact]
        public void ServiceMonitorAnswersNothingForUnknownCheck()
        {
            Assert.Equal(JTokenType.Null, get("ServiceMonitor?args=nosuchcheck").Type);
        }
    }
}
