/*
 * Checks two print helpers: that PrintSessionCache keeps a separate value per thread, and that
 * IsTplusBrowser reads the User-Agent of HttpContext.Current. Request is a minimal worker request
 * that answers only the user-agent header, so a context can be built without a web server.
 */
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Ufida.T.EAP.Print.Utils;
using Xunit;

namespace Ufida.T.Tests.EAP.Print.Utils
{
    public class PrintUtilsTests
    {
        private class Request : SimpleWorkerRequest
        {
            private string userAgent;

            public Request(string userAgent) : base("/tplus", ".", "print.aspx", "", TextWriter.Null) { this.userAgent = userAgent; }

            /// <summary>
            /// Every header other than User-Agent is answered with null.
            /// </summary>
            public override string GetKnownRequestHeader(int index) { return index == HeaderUserAgent ? userAgent : null; }
        }

        // J021: 打印缓存按线程保存
        [Fact]
        public void PrintCacheKeepsValuePerThread()
        {
            PrintCache.PrintSessionCache["PrintUtilsTests"] = "1001";
            object other = "?";
            // A second thread reads the same key and sees null, while this thread still sees its
            // own value.
            Thread thread = new Thread(() => other = PrintCache.PrintSessionCache["PrintUtilsTests"]);
            thread.Start();
            thread.Join();
            Assert.Equal("1001", PrintCache.PrintSessionCache["PrintUtilsTests"]);
            Assert.Null(other);
        }

        // J021: 按 User-Agent 判断自有桌面浏览器（不分大小写）
        [Fact]
        public void IsTplusBrowserReadsUserAgent()
        {
            // Matching ignores case, so the lower-case browser token still counts.
            HttpContext.Current = new HttpContext(new Request("Mozilla/5.0 t+browser/13.0"));
            Assert.True(TUFOPrintHelper.IsTplusBrowser());
            HttpContext.Current = new HttpContext(new Request(null));
            Assert.False(TUFOPrintHelper.IsTplusBrowser());
            // Clears the static context so later tests do not inherit it.
            HttpContext.Current = null;
        }
    }
}
