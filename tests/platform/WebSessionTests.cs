using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Newtonsoft.Json.Linq;
using Ufida.T.EAP.Dal;
using Xunit;

namespace Ufida.T.Tests.Platform
{
    /// <summary>
    /// J030, J116, J168 (J084, J085, J180 rest on the same rules): the web app as its host runs it (web/Global.asax, web.config,
    /// the sign-in stand-in web/SM/Login.ashx) in this process. A browser signs the administrator in to account 7956; its
    /// requests run on the test's thread after a REST sign-in of user demo (account 1) there, as a pooled thread serves them.
    /// </summary>
    public class WebSessionTests
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "websession-" + Guid.NewGuid().ToString("N"));
        private readonly Site site;

        public WebSessionTests()
        {
            DBSessionFactory.UseDataFolder(dir);
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password,isAdmin) values('9','admin','pwA',1),('1','demo','pw1',0);" +
                "insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(7956,'演示账套','acc7956'),(1,'demo','acc1')");
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into PLT_MessageBox(id,idMessage,UserId,isUnread,isDelete,direction) values('b1','m1','9',1,0,1);" +
                "insert into DR_Token(id,MallType) values(1,'51807')");
            // a new host has once answered its first request with Mono's error page (CI, after 2:49; not seen here): then a second host; a failure shows the page
            string signIn = null;
            for (int i = 0; i < 2 && (signIn == null || !signIn.StartsWith("{")); i++)
                signIn = (site = Site.Start(Path.Combine(dir, "site" + i), dir)).Send("SM/Login.ashx?userName=admin&password=pwA&accNum=7956&date=2026-12-13");
            Assert.True(signIn.Contains("\"IsAdmin\":true"), signIn);
        }

        [Fact]
        public void J030_J116_a_request_runs_as_its_own_sessions_user_after_a_REST_sign_in_on_its_thread()
        {
            string token = site.Send("api/rest", "Api=" + Uri.EscapeDataString("{\"method\":\"lanmeria.Authorization.GetToken\"}"),
                auth: "basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("demo:pw1:1:2026-12-13")), browser: false);
            Assert.Contains("\"Value\"", token);
            site.Send("ajaxpro/Ufida.T.SM.UIP.InternalMessageListController,Ufida.T.SM.UIP.ashx", "{\"idInBox\":\"b1\"}", ajaxMethod: "ReadMessage");
            Assert.Equal(0L, DBSessionFactory.getDBSession("acc7956").findValue("select isUnread from PLT_MessageBox where id='b1'"));
        }

        // J117, J191: a request whose thread holds a slot another call left (put there here while its handler is made, after BeginRequest,
        // as a thread it reaches the session on may hold one) runs as its own session's user
        [Fact]
        public void J117_J191_a_request_runs_as_its_own_sessions_user_whatever_slot_its_thread_holds()
        {
            File.WriteAllText(Path.Combine(Directory.GetDirectories(dir, "site*").Max(), "Left.ashx"), "<%@ WebHandler Language=\"C#\" Class=\"Left\" %>\n" +
                "public class Left : System.Web.IHttpHandler, System.Web.SessionState.IRequiresSessionState { public Left() { System.Runtime.Remoting.Messaging.CallContext.SetData(\"c_u_i_d\", \"left\"); }\n" +
                "public bool IsReusable { get { return false; } } public void ProcessRequest(System.Web.HttpContext c) { c.Response.Write(Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.UserName); } }");
            Assert.Equal("admin", site.Send("Left.ashx"));
        }

        [Fact]
        public void J168_the_option_pages_worker_threads_read_the_signed_in_account()
        {
            DBSessionFactory.getDBSession("acc7956").executeNonQuery(string.Concat(Enumerable.Repeat("insert into eap_accInformation(name,value,OptionType,Caption) values('UMember','0',0,'U会员');", 40)));
            JObject page = JObject.Parse(site.Send("api/OptionSettingApi/GetAccInfos"));
            var models = page["Models"].Where(m => (string)m["Name"] == "UMember").ToList();
            Assert.Equal(41, models.Count); // the 40 and the account's own from its start
            Assert.All(models, m => Assert.True((bool)m["Tag"]["HasRecodes"]));
        }

        /// <summary>The site in its own application domain; keeps the browser's session cookie.</summary>
        public class Site : MarshalByRefObject
        {
            private string cookie;

            public static Site Start(string folder, string data)
            {
                string web = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web"), bin = Path.Combine(folder, "bin");
                Directory.CreateDirectory(Path.Combine(folder, "SM"));
                Directory.CreateDirectory(bin);
                File.Copy(Path.Combine(web, "Global.asax"), Path.Combine(folder, "Global.asax"));
                File.Copy(Path.Combine(web, "SM", "Login.ashx"), Path.Combine(folder, "SM", "Login.ashx"));
                File.WriteAllText(Path.Combine(folder, "web.config"), System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(Path.Combine(web, "web.config")),
                    "key=\"DataFolder\" value=\"[^\"]*\"", "key=\"DataFolder\" value=\"" + data + "\""));
                foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(f => (f.EndsWith(".dll") || f.EndsWith(".exe")) && !Path.GetFileName(f).StartsWith("xunit"))) File.Copy(f, Path.Combine(bin, Path.GetFileName(f)));
                // Each site is an application domain that stays for the run, and Mono's file watchers of its restart take inotify instances
                // (128 a user): past that, a watcher starting in a site's first request could throw, which answered an error page and never
                // ended the request. No test changes a site's files to restart it: its watchers are off.
                Environment.SetEnvironmentVariable("MONO_MANAGED_WATCHER", "disabled");
                return (Site)ApplicationHost.CreateApplicationHost(typeof(Site), "/tplus", folder);
            }

            /// <summary>Runs the request (a POST when a body is given) on this thread; the answer's body.</summary>
            public string Send(string path, string body = null, string auth = null, string ajaxMethod = null, bool browser = true, string referer = null)
            {
                StringWriter output = new StringWriter();
                Request request = new Request(path, body, output) { Cookie = browser ? cookie : null, Auth = auth, AjaxMethod = ajaxMethod, Referer = referer };
                HttpRuntime.ProcessRequest(request);
                request.Done.WaitOne(60000);
                if (browser && request.SetCookie != null) cookie = request.SetCookie.Split(';')[0];
                return output.ToString();
            }

            /// <summary>Posts a file as a form's file box sends it (multipart, field "file") with the form fields given; the answer's body.</summary>
            public string Upload(string path, string fileName, byte[] content, params string[] fields)
            {
                MemoryStream body = new MemoryStream();
                Action<string> put = t => { byte[] b = Encoding.UTF8.GetBytes(t); body.Write(b, 0, b.Length); };
                foreach (string f in fields) put("--b\r\nContent-Disposition: form-data; name=\"" + f.Split('=')[0] + "\"\r\n\r\n" + f.Substring(f.IndexOf('=') + 1) + "\r\n");
                put("--b\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                body.Write(content, 0, content.Length);
                put("\r\n--b--\r\n");
                StringWriter output = new StringWriter();
                Request request = new Request(path, null, output) { Cookie = cookie, Body = body.ToArray(), ContentType = "multipart/form-data; boundary=b" };
                HttpRuntime.ProcessRequest(request);
                request.Done.WaitOne(60000);
                return output.ToString();
            }

            public override object InitializeLifetimeService() { return null; }
        }

        private class Request : SimpleWorkerRequest
        {
            private readonly string path, query;
            private byte[] body;
            public string Cookie, Auth, AjaxMethod, SetCookie, Referer, ContentType;
            public byte[] Body { set { body = value; } }
            public readonly ManualResetEvent Done = new ManualResetEvent(false);

            public Request(string page, string body, TextWriter output) : base(page.Split('?')[0], page.Contains("?") ? page.Substring(page.IndexOf('?') + 1) : "", output)
            {
                path = page.Split('?')[0];
                query = page.Contains("?") ? page.Substring(page.IndexOf('?') + 1) : "";
                this.body = body == null ? null : Encoding.UTF8.GetBytes(body);
            }

            public override string GetUriPath() { return "/tplus/" + path; }
            public override string GetFilePath() { return GetUriPath(); }
            public override string GetPathInfo() { return string.Empty; }
            public override string GetRawUrl() { return GetUriPath() + (query == "" ? "" : "?" + query); }
            public override string GetFilePathTranslated() { return Path.Combine(HttpRuntime.AppDomainAppPath, path); }
            public override string GetRemoteAddress() { return "127.0.0.1"; }
            public override string GetHttpVerbName() { return body == null ? "GET" : "POST"; }
            public override byte[] GetPreloadedEntityBody() { return body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }

            public override string GetKnownRequestHeader(int index)
            {
                if (index == HeaderCookie) return Cookie;
                if (index == HeaderAuthorization) return Auth;
                if (index == HeaderReferer) return Referer;
                if (body != null && index == HeaderContentType) return ContentType ?? (AjaxMethod == null ? "application/x-www-form-urlencoded" : "application/json");
                if (body != null && index == HeaderContentLength) return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }

            public override string GetUnknownRequestHeader(string name) { return name == "X-AjaxPro-Method" ? AjaxMethod : null; }

            public override string[][] GetUnknownRequestHeaders() { return AjaxMethod == null ? new string[0][] : new[] { new[] { "X-AjaxPro-Method", AjaxMethod } }; }

            public override void SendKnownResponseHeader(int index, string value) { if (index == HeaderSetCookie) SetCookie = value; }

            public override void SendUnknownResponseHeader(string name, string value) { if (name == "Set-Cookie") SetCookie = value; }

            public override void EndOfRequest() { Done.Set(); }
        }
    }
}
