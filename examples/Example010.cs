/*
 * Writes a value into PrintCache.PrintSessionCache on the current thread, reads the same key from
 * a second thread, and prints both results. It then installs an HttpContext whose only header is
 * the given User-Agent and prints TUFOPrintHelper.IsTplusBrowser() for it.
 */
using System;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Ufida.T.EAP.Print.Utils;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 010: print values cached per thread, and the desktop-browser check.
    /// Input: key value userAgent, e.g. `tplId 1001 "Mozilla/5.0 T+Browser/13.0"`.
    /// </summary>
    public static class Example010
    {
        /// <summary>
        /// This minimal hosted request answers the User-Agent header and returns null for every
        /// other known header.
        /// </summary>
        private class Request : SimpleWorkerRequest
        {
            private string userAgent;

            public Request(string userAgent) : base("/tplus", ".", "print.aspx", "", TextWriter.Null) { this.userAgent = userAgent; }

            public override string GetKnownRequestHeader(int index) { return index == HeaderUserAgent ? userAgent : null; }
        }

        public static void Run(string[] input)
        {
            PrintCache.PrintSessionCache[input[0]] = input[1];
            // The "?" initial value tells a thread that never assigned apart from one that read
            // null.
            object other = "?";
            Thread thread = new Thread(() => other = PrintCache.PrintSessionCache[input[0]]);
            thread.Start();
            // Join makes sure the other thread's write to `other` happens before it is printed.
            thread.Join();
            Console.WriteLine("PrintCache[{0}] on this thread: {1}; on another thread: {2}", input[0],
                PrintCache.PrintSessionCache[input[0]] ?? "null", other ?? "null");
            // input[2] is optional. Without it the request has a null user agent.
            HttpContext.Current = new HttpContext(new Request(input.Length > 2 ? input[2] : null));
            Console.WriteLine("IsTplusBrowser(\"{0}\") = {1}", HttpContext.Current.Request.UserAgent, TUFOPrintHelper.IsTplusBrowser());
        }
    }
}
