/*
 * Hosts the ASP.NET runtime in a new application domain over a folder holding copies of the search
 * filter pages and the test binaries, and serves requests to it in memory. Start lays out the
 * folder and returns a proxy to the SiteHost created in that domain; Send, called through the
 * proxy, runs one request there and returns the text the page wrote. It derives from
 * MarshalByRefObject so the call crosses domains, and the null lifetime keeps the proxy from
 * expiring between requests.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Web;
using System.Web.Hosting;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.Tests.SearchControl
{
    /// <summary>
    /// The web app in this process: an ASP.NET host on a copy of web/'s search pages with the program's
    /// assemblies, /tplus mounted; each request runs for user 1 of account acc1 in one session.
    /// </summary>
    public class SiteHost : MarshalByRefObject
    {
        public static SiteHost Start(string folder)
        {
            string bin = Path.Combine(folder, "bin"), web = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web");
            Directory.CreateDirectory(Path.Combine(folder, "CommonPage", "SearchFilter"));
            Directory.CreateDirectory(bin);
            // Copies overwrite, so Start on the same folder again refreshes the pages.
            foreach (string f in Directory.GetFiles(Path.Combine(web, "CommonPage", "SearchFilter"))) File.Copy(f, Path.Combine(folder, "CommonPage", "SearchFilter", Path.GetFileName(f)), true);
            // Each dll and exe beside the tests, xunit's excepted, goes into bin, where the host
            // domain loads assemblies from.
            foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.*").Where(f => (f.EndsWith(".dll") || f.EndsWith(".exe")) && !Path.GetFileName(f).StartsWith("xunit"))) File.Copy(f, Path.Combine(bin, Path.GetFileName(f)), true);
            Environment.SetEnvironmentVariable("MONO_MANAGED_WATCHER", "disabled"); // no restart watchers (see WebSessionTests.Site.Start)
            return (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/tplus", folder);
        }

        /// <summary>GETs the page (a POST of the form when one is given); the response.</summary>
        public string Send(string page, string query, string form = null)
        {
            // Set on each call in the host's domain: session web and user 1 on acc1.
            CallContext.SetData(SessionManager.SessionSlot, "web");
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "acc1", LoginDate = new DateTime(2026, 3, 18) });
            StringWriter output = new StringWriter();
            HttpRuntime.ProcessRequest(new Request(page, query, form, output));
            return output.ToString();
        }

        public override object InitializeLifetimeService() { return null; }

        private class Request : SimpleWorkerRequest
        {
            private readonly byte[] body;
            private readonly string page;

            public Request(string page, string query, string form, TextWriter output) : base(page, query, output)
            {
                this.page = page;
                // A null form means a GET with no body.
                body = form == null ? null : Encoding.UTF8.GetBytes(form);
            }

            public override string GetUriPath() { return "/tplus/" + page; }
            public override string GetFilePath() { return GetUriPath(); }
            public override string GetPathInfo() { return string.Empty; }
            /// <summary>
            /// Maps the page onto the folder the host was started on.
            /// </summary>
            public override string GetFilePathTranslated() { return Path.Combine(HttpRuntime.AppDomainAppPath, page); }

            public override string GetHttpVerbName() { return body == null ? "GET" : "POST"; }
            public override byte[] GetPreloadedEntityBody() { return body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }

            public override string GetKnownRequestHeader(int index)
            {
                // Only a POST reports a form content type and the body's length.
                if (body != null && index == HeaderContentType) return "application/x-www-form-urlencoded";
                if (body != null && index == HeaderContentLength) return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }
        }
    }
}
