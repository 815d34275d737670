/*
 * Runs RestCaller over real HTTP on a loopback listener. Serve forwards each request's raw URL,
 * body and Authorization header to RestTests.Call and writes the returned status and body back,
 * and FreePort picks the port. The test drives two callers for the same user through token,
 * re-login, a service call and logout. It collects each success value or error code in order.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Rest;
using Xunit;

namespace Ufida.T.Tests.Rest
{
    /// <summary>J032: RestCaller over HTTP; the web app's part is a listener on 127.0.0.1 handing each request to 015's REST handler.</summary>
    public class RestCallerTests
    {
        /// <summary>Serves /tplus/api/rest on 127.0.0.1:port until the process ends.</summary>
        internal static void Serve(int port)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // A background thread, so the endless accept loop does not keep the process alive once
            // the tests finish.
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext c = listener.GetContext();
                    // Each request is passed on as POST whatever its verb; Call answers 'status
                    // body', so characters 0 to 2 are the status and the body starts after the
                    // space at index 3.
                    string r = RestTests.Call(c.Request.RawUrl, "POST", new StreamReader(c.Request.InputStream).ReadToEnd(), c.Request.Headers["Authorization"]);
                    c.Response.StatusCode = int.Parse(r.Substring(0, 3));
                    byte[] body = Encoding.UTF8.GetBytes(r.Substring(4));
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        internal static int FreePort()
        {
            // Binding to port 0 lets the operating system choose a free port, which is read back
            // and then released for Serve to bind.
            System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void J032_token_relogin_call_and_logout()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "rest-" + Guid.NewGuid().ToString("N")));
            int port = FreePort();
            Serve(port);
            Func<RestCaller> caller = () => new RestCaller { ApiUrl = "http://127.0.0.1:" + port + "/tplus/api/rest", User = "demo", Password = "pw1", Account = "001", LoginDate = DateTime.Now };
            RestCaller first = caller(), second = caller();
            // The stored password is the caller's own encryption of pw1, so the login made by
            // GetToken matches it.
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password) values('1','demo',@p)", new SqlParameter("@p", first.EncryptPass("pw1")));
            List<string> got = new List<string>();
            // Success records the result's Value and failure its Error.Code, both read through
            // dynamic.
            Action<object> ok = r => got.Add("ok " + ((dynamic)r).Value), error = e => got.Add("error " + ((dynamic)e).Error.Code);
            first.GetToken(ok, error);
            second.GetToken(ok, error); // the user is signed in: EXSM0004, then ReLogin takes over
            Dictionary<string, string> api = new Dictionary<string, string> { { "Api", "{\"MethodName\":\"lanmeria.Tests.Rest.Echo.Add\",\"Args\":{\"a\":1,\"b\":2}}" } };
            second.Rest(api, ok, error, false);
            second.Logout(ok, error);
            second.Rest(api, ok, error, false);
            // Expected order: the first token, the second caller's re-login (True), the Add call
            // (3), logout (True), then the call after logout refused with EXSM0003.
            Assert.Equal(new[] { "ok " + first.Token, "ok True", "ok 3", "ok True", "error EXSM0003" }, got);
            Assert.NotEqual(first.Token, second.Token);
        }
    }
}
