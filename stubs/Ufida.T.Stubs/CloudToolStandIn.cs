// Stand-in of the cloud tool (the outside program 037's history-copy jobs call at the system option "tctool"), on
// 127.0.0.1: it writes each request (method, path and query, token header) to its log and answers from it.
// cloudapp/downloadDb?dsName=&downloadTime= and cloudapp/recoverDb?dsName=&recoverTime= start a task and answer its id;
// cloudapp/describeTaskStatus?id=&taskName= answers the task running (status 1) the first time it is asked, done
// (status 2) after that, a download's copy at <tool>/oss/<id>.zip; CloudApp/GetOssToken answers a token made from
// the user asked for. CloudApp/UploadXml (form xmlStr: a backup's additional XML, url-encoded) answers type 1 when it
// reads as XML, else type 3; CloudApp/Restore?cacc_name= (form guid) answers the restore running (type 2) the first
// time a guid is asked, done (type 1) after that. Any other path: type 3 "unknown".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Ufida.T.Stubs
{
    public class CloudToolStandIn : IDisposable
    {
        private readonly HttpListener http = new HttpListener();
        private readonly Dictionary<string, int> asked = new Dictionary<string, int>();
        private readonly string logFile;
        public readonly string Url;

        /// <summary>The requests that came in, as logged.</summary>
        public readonly List<string> Requests = new List<string>();

        public CloudToolStandIn(int port, string logFile)
        {
            Url = "http://127.0.0.1:" + port + "/";
            this.logFile = logFile;
            http.Prefixes.Add(Url);
        }

        public CloudToolStandIn Start()
        {
            http.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            return this;
        }

        private void Serve()
        {
            while (http.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = http.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                string line = ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " token=" + ctx.Request.Headers["token"];
                lock (Requests)
                {
                    Requests.Add(line);
                    if (logFile != null) File.AppendAllText(logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + line + Environment.NewLine);
                }
                byte[] body = Encoding.UTF8.GetBytes(Answer(ctx.Request));
                ctx.Response.ContentType = "application/json";
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        private string Answer(HttpListenerRequest request)
        {
            string path = request.Url.AbsolutePath.ToLowerInvariant();
            string ds = request.QueryString["dsName"];
            if (path.EndsWith("/downloaddb")) return Result("1", "", "{\"content\":" + Text("downloaddb-" + ds + "-" + request.QueryString["downloadTime"]) + "}");
            if (path.EndsWith("/recoverdb")) return Result("1", "", "{\"content\":" + Text("recoverdb-" + ds + "-" + request.QueryString["recoverTime"]) + "}");
            if (path.EndsWith("/describetaskstatus"))
            {
                string id = request.QueryString["id"];
                int times;
                lock (asked)
                {
                    asked.TryGetValue(id, out times);
                    asked[id] = ++times;
                }
                return times == 1 ? Result("1", "running", "{\"status\":\"1\"}")
                    : Result("1", id + " done", "{\"status\":\"2\",\"content\":{\"url\":" + Text(Url + "oss/" + id + ".zip") + "}}");
            }
            if (path.EndsWith("/uploadxml"))
            {
                try
                {
                    new System.Xml.XmlDocument().LoadXml(WebUtility.UrlDecode(Form(request)["xmlStr"] ?? ""));
                    return Result("1", "xml ok", "null");
                }
                catch (System.Xml.XmlException e) { return Result("3", e.Message, "null"); }
            }
            if (path.EndsWith("/restore"))
            {
                string guid = Form(request)["guid"], name = request.QueryString["cacc_name"];
                int times;
                lock (asked)
                {
                    asked.TryGetValue("restore-" + guid, out times);
                    asked["restore-" + guid] = ++times;
                }
                return times == 1 ? Result("2", name + " restoring", "null") : Result("1", name + " restored", "null");
            }
            if (path.EndsWith("/getosstoken")) return Result("1", "", Text("{\"accessKeyId\":\"oss-" + request.QueryString["userid"] + "\",\"securityToken\":\"" + request.QueryString["tplustoken"] + "\"}"));
            return Result("3", "unknown " + request.Url.AbsolutePath, "null");
        }

        /// <summary>The form fields of a POST (application/x-www-form-urlencoded).</summary>
        private static System.Collections.Specialized.NameValueCollection Form(HttpListenerRequest request)
        {
            System.Collections.Specialized.NameValueCollection form = new System.Collections.Specialized.NameValueCollection();
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                foreach (string pair in reader.ReadToEnd().Split('&'))
                {
                    string[] kv = pair.Split(new[] { '=' }, 2);
                    if (kv.Length == 2) form[WebUtility.UrlDecode(kv[0])] = WebUtility.UrlDecode(kv[1]);
                }
            }
            return form;
        }

        private static string Result(string type, string message, string data)
        {
            return "{\"type\":\"" + type + "\",\"message\":" + Text(message) + ",\"resultdata\":" + data + "}";
        }

        private static string Text(string s)
        {
            return "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        public void Dispose()
        {
            http.Close();
        }
    }
}
