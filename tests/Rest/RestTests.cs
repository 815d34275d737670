/*
 * Runs REST requests in-process. Request is a hand-built worker request that answers the URL,
 * verb, body and the authorization, content-type and content-length headers. Call wraps it in an
 * HttpContext with a fresh in-memory session, runs the handler from RestHandlerFactory and returns
 * the status code with the written output. EchoService is a service the registry finds in this
 * assembly, and Mutex calls the mutex service as a newly created user. Tests cover resource and
 * Api-form calls, token login, re-login and logout, service description, locator rules, JSONP and
 * refused logins.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Newtonsoft.Json.Linq;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Rest;
using Xunit;

namespace Ufida.T.Tests.Rest
{
    /// <summary>
    /// The idl description lists these methods in the order they are declared here.
    /// </summary>
    public interface IEchoService
    {
        string Echo(string text);
        string GetEcho();
        int Add(int a, int b);
    }

    /// <summary>A service of the test assembly that the registry finds: lanmeria.Tests.Rest.Echo.</summary>
    public class EchoService : IEchoService
    {
        public string Echo(string text) { return text; }
        /// <summary>
        /// Returns 'anonymous' when no user is set or the user is not logged in, so a call shows
        /// whose context it ran in.
        /// </summary>
        public string GetEcho() { return TPContext.Current.User == null || !TPContext.Current.User.IsLogin ? "anonymous" : TPContext.Current.User.UserName; }
        public int Add(int a, int b) { return a + b; }
    }

    /// <summary>J029-J031: REST requests built in-process and run by RestHandlerFactory's handlers; user demo/pw1 in eap_user.</summary>
    public class RestTests
    {
        /// <summary>
        /// {0} is filled by plain Replace rather than string.Format, since the JSON braces would
        /// make Format throw.
        /// </summary>
        private const string GetTokenBody = "{\"UserName\":\"demo\",\"Password\":\"{0}\",\"AccountNumber\":\"001\",\"LoginDate\":\"2026-12-13\"}";

        public RestTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "rest-" + Guid.NewGuid().ToString("N")));
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password) values('1','demo',@p)", new SqlParameter("@p", "pw1"));
        }

        /// <summary>
        /// Minimal hosting request under /tplus; the query string is everything after the first
        /// '?', or empty if there is none.
        /// </summary>
        private class Request : SimpleWorkerRequest
        {
            private readonly string url, verb, body, auth, contentType;

            public Request(string url, string verb, string body, string auth, string contentType, TextWriter output)
                : base("/tplus", "/tmp", "api", url.Contains("?") ? url.Substring(url.IndexOf('?') + 1) : "", output)
            {
                this.url = url; this.verb = verb; this.body = body; this.auth = auth; this.contentType = contentType;
            }

            public override string GetRawUrl() { return url; }
            public override string GetUriPath() { return url.Split('?')[0]; }
            public override string GetHttpVerbName() { return verb; }
            public override string GetRemoteAddress() { return "127.0.0.1"; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
            /// <summary>
            /// The body is reported as fully preloaded, so the runtime takes it from here as UTF-8
            /// bytes.
            /// </summary>
            public override byte[] GetPreloadedEntityBody() { return body == null ? null : Encoding.UTF8.GetBytes(body); }

            public override string GetKnownRequestHeader(int index)
            {
                if (index == HeaderAuthorization) return auth;
                // Content type and length are reported only when a body exists, and the length
                // counts UTF-8 bytes rather than characters.
                if (index == HeaderContentType) return body == null ? null : contentType;
                if (index == HeaderContentLength) return body == null ? null : Encoding.UTF8.GetByteCount(body).ToString();
                return null;
            }
        }

        /// <summary>Runs one request; returns "status body".</summary>
        internal static string Call(string url, string verb = "GET", string body = null, string auth = null, string contentType = "application/x-www-form-urlencoded", string session = null)
        {
            StringWriter output = new StringWriter();
            HttpContext context = new HttpContext(new Request(url, verb, body, auth, contentType, output));
            // Each call gets a new session id unless one is given, so GetToken calls with
            // different ids count as separate logins.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer(session ?? Guid.NewGuid().ToString(), new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // The current context and the session slot in CallContext are reset on every call, so
            // no session or user carries over from the previous request on this thread.
            HttpContext.Current = context;
            CallContext.FreeNamedDataSlot(SessionManager.SessionSlot);
            new RestHandlerFactory().GetHandler(context, verb, url, null).ProcessRequest(context);
            // Flush pushes the response into the StringWriter before the output is read.
            context.Response.Flush();
            HttpContext.Current = null;
            return context.Response.StatusCode + " " + output;
        }

        private static string GetToken(string password, string session)
        {
            return Call("/tplus/api/v1/Authorization/GetToken", "POST", GetTokenBody.Replace("{0}", password), null, "application/json", session);
        }

        private static JToken Json(string result)
        {
            // Skips the three-digit status and the space that follows it.
            return JToken.Parse(result.Substring(4));
        }

        [Fact]
        public void J029_v1_resource_and_Api_form_run_the_registered_service()
        {
            Assert.Equal("200 \"hi\"", Call("/tplus/api/v1/Echo/Echo?IsFree=1&text=hi"));
            string api = "{\"MethodName\":\"lanmeria.Tests.Rest.Echo.Add\",\"Args\":{\"a\":1,\"b\":2}}";
            // The Api form posts the method name and arguments URL-encoded in field Api; IsFree=1
            // lets the call run without a token.
            Assert.Equal("200 {\"Value\":3}", Call("/tplus/api/rest?IsFree=1", "POST", "Api=" + Uri.EscapeDataString(api)));
        }

        /// <summary>Calls a method of the mutex service (007) with the Api form, signed in as a user of its own.</summary>
        private static string Mutex(string user, string method, string args)
        {
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password) values(@u,@u,'pw1')", new SqlParameter("@u", user));
            // Each call signs in as its own new user, so no earlier login of the same user has to
            // be taken over; the token is Item2 of the result.
            string token = (string)Json(Call("/tplus/api/v1/Authorization/GetToken", "POST", GetTokenBody.Replace("demo", user).Replace("{0}", "pw1"), null, "application/json"))["Item2"];
            return Call("/tplus/api/rest", "POST", "Api=" + Uri.EscapeDataString("{\"MethodName\":\"lanmeria.EAP.Mutex.Mutex." + method + "\",\"Args\":" + args + "}"), "token " + token);
        }

        [Fact]
        public void J016_functions_and_mutex_rules_are_updated_listed_and_deleted_over_REST()
        {
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into EAP_FunctionList(ID,FunctionCode,MenuCode,Description) values('f1','GL0301','GL0301','结账');"
                + " insert into EAP_MutexContent(ID,FunctionTag,MutexFunction,MutexType,State) values('m1','GL0301','GL0101',1,0)");
            Assert.Equal("200 {\"Value\":true}", Mutex("u16a", "UpateFunction", "{\"fDto\":{\"ID\":\"f1\",\"FunctionCode\":\"GL0301\",\"MenuCode\":\"GL03\",\"Description\":\"期末结账\"}}"));
            Assert.Equal("GL03 期末结账", DBSessionFactory.getDBSession("CALVERIXSystem").findValue("select MenuCode||' '||Description from EAP_FunctionList where ID='f1'"));
            Assert.Contains("\"ItemArray\":[\"m1\",\"GL0301\",\"GL0101\",1,0]", Mutex("u16b", "GetMutexContent", "{}"));
            Assert.Equal("200 {\"Value\":true}", Mutex("u16c", "DeleteFunction", "{\"flID\":\"f1\"}"));
            Assert.Equal(0L, DBSessionFactory.getDBSession("CALVERIXSystem").findValue("select count(*) from EAP_FunctionList"));
        }

        [Fact]
        public void Of_the_overloads_whose_arguments_are_all_given_the_one_taking_the_most_runs()
        {
            // All five arguments are given, and the stored Acaa_Num, TaskID and Description show
            // that the overload taking all of them ran; it returns null.
            Assert.Equal("200 {\"Value\":null}", Mutex("u29", "RegisterFunction", "{\"url\":\"PU/Order.aspx\",\"acaaNum\":\"7956\",\"functionTag\":\"PU0101\",\"taskID\":\"t29\",\"description\":\"own task\"}"));
            Assert.Equal("7956 t29 own task", DBSessionFactory.getDBSession("CALVERIXSystem").findValue("select Acaa_Num||' '||TaskID||' '||Description from eap_mutex where FunctionTag='PU0101'"));
        }

        [Fact]
        public void J030_GetToken_calls_as_the_user_ReLogin_takes_over_Logout_ends()
        {
            string token = (string)Json(GetToken("pw1", "s1"))["Item2"];
            Assert.Equal("200 \"demo\"", Call("/tplus/api/v1/Echo", auth: "token " + token));
            // A second login of the same user in another session answers EXSM0004 and puts a new
            // token in data.
            JToken logined = Json(GetToken("pw1", "s2"));
            Assert.Equal("EXSM0004", (string)logined["code"]);
            string token2 = (string)logined["data"];
            // ReLogin with the new token takes over and returns it as Item2.
            Assert.Equal("200 {\"Item1\":true,\"Item2\":\"" + token2 + "\"}", Call("/tplus/api/v1/Authorization/ReLogin", "POST", auth: "token " + token2));
            // Once taken over, the first token is refused with EXSM0003.
            Assert.StartsWith("400 {\"code\":\"EXSM0003\"", Call("/tplus/api/v1/Echo", auth: "token " + token));
            Assert.Equal("200 true", Call("/tplus/api/v1/Authorization/Logout", "POST", auth: "token " + token2));
            Assert.StartsWith("400 {\"code\":\"EXSM0003\"", Call("/tplus/api/v1/Echo", auth: "token " + token2));
        }

        [Fact]
        public void J031_dl_and_idl_describe_the_service_without_login()
        {
            // dl describes one method by its full name, mapping each argument to its CLR type
            // name, with neither a token nor IsFree.
            JToken dl = Json(Call("/tplus/api/rest?dl&Method=lanmeria.Tests.Rest.Echo.Add"))["Value"];
            Assert.Equal("lanmeria.Tests.Rest.Echo", (string)dl["Name"]);
            Assert.Equal("System.Int32", (string)dl["Methods"][0]["Args"]["b"]);
            JToken idl = Json(Call("/tplus/api/rest?idl&Interface=lanmeria.Tests.Rest.Echo"))["Value"];
            Assert.Equal(new[] { "Echo", "GetEcho", "Add" }, idl["Methods"].Select(m => (string)m["Name"]));
        }

        [Fact]
        public void Locator_takes_A_B_C_as_A_dot_B_dot_C_and_tries_method_plus_resource()
        {
            // Underscores in the resource segment are read as dots, naming the service in full.
            Assert.Equal("200 \"a\"", Call("/tplus/api/v1/lanmeria_Tests_Rest_Echo/Echo?IsFree=1&text=a"));
            // A GET on the resource with no method segment reaches GetEcho.
            Assert.Equal("200 \"anonymous\"", Call("/tplus/api/v1/Echo?IsFree=1"));
            // An unknown method gives status 400 with EXSV0001.
            Assert.StartsWith("400 {\"code\":\"EXSV0001\"", Call("/tplus/api/v1/Echo/Nope?IsFree=1"));
        }

        [Fact]
        public void Jsonp_wraps_status_and_text_only_for_a_callback_name()
        {
            // A callback name wraps the status and the escaped response text in a call to it; a
            // value that is not a plain name, such as one with parentheses, is ignored and the
            // plain result comes back.
            Assert.Equal("200 cb({status:200,responseText:\"\\\"hi\\\"\"})", Call("/tplus/api/v1/Echo/Echo?IsFree=1&text=hi&callback=cb"));
            Assert.Equal("200 \"hi\"", Call("/tplus/api/v1/Echo/Echo?IsFree=1&text=hi&callback=alert(1)"));
        }

        [Fact]
        public void Wrong_password_and_missing_token_are_refused()
        {
            // A wrong password gives Login1002, and a call with neither a token nor IsFree gives
            // EXSM0003.
            Assert.StartsWith("400 {\"code\":\"Login1002\"", GetToken("bad", "s3"));
            Assert.StartsWith("400 {\"code\":\"EXSM0003\"", Call("/tplus/api/v1/Echo/Echo?text=hi"));
        }
    }
}
