/*
 * Holds local web-server connection details and an HTTP helper. The Get overloads fetch text
 * through HttpWebRequest. Request rewrites a relayed raw HTTP request so that it targets the local
 * server, then sends it over a bare TCP socket. The result is every byte the server writes until
 * it closes the connection, headers included, in one array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Ufida.T.EAP.Logging;

namespace Ufida.T.EAP.NetJoin.Utility
{
    /// <summary>本地 Web 服务器：主机、端口、应用名</summary>
    public class THttpConnectionInfo
    {
        public THttpConnectionInfo(string host, int port, string appName, bool isDebug)
        {
            Host = host;
            Port = port;
            AppName = appName;
            IsDebug = isDebug;
        }

        public string Host { get; set; }
        public int Port { get; set; }
        public string AppName { get; set; }
        public bool IsDebug { get; set; }
    }

    /// <summary>经通道转来的 HTTP 请求报文</summary>
    public class HttpRequestPackage
    {
        public byte[] Package { get; set; }
    }

    /// <summary>HTTP 访问：GET 取文本；Request 把转来的请求报文交给本地 Web 服务器并取回应答报文</summary>
    public partial class THttp
    {
        public enum Method { GET, POST }

        private ILog log;

        public THttp() : this("THttp") { }

        public THttp(string flag)
        {
            // The log name joins "NetJoin", the flag and ".log", so the default constructor logs
            // to "NetJoinTHttp.log".
            log = LogManager.GetLogger("NetJoin" + flag + ".log", "THttp");
        }

        public string Get(string url, int timeout)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = timeout;
            return Read(request);
        }

        public string Get(string url, Dictionary<string, string> headers)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            foreach (KeyValuePair<string, string> h in headers)
            {
                request.Headers[h.Key] = h.Value;
            }
            return Read(request);
        }

        /// <summary>
        /// Text comes back only on success; GetResponse throws WebException for error statuses, and
        /// that exception reaches the caller.
        /// </summary>
        private static string Read(HttpWebRequest request)
        {
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// 报文的路径相对于应用（如 "GET /api/rest HTTP/1.1"），发往本地服务器时前加 "/应用名"；
        /// 以 Connection: close 发出，读到连接关闭为止即整条应答。没有请求行时按 method 发往应用根。
        /// </summary>
        public byte[] Request(THttpConnectionInfo info, HttpRequestPackage package, Method method)
        {
            string text = Encoding.UTF8.GetString(package.Package);
            int headEnd = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            // When the package has no blank line ending a head, the whole package becomes the body
            // and a request line is built from method, for example "POST / HTTP/1.1".
            string head = headEnd < 0 ? method + " / HTTP/1.1" : text.Substring(0, headEnd);
            // Content-Length below uses the length of this re-encoded array, not the original byte
            // count.
            byte[] body = headEnd < 0 ? package.Package : Encoding.UTF8.GetBytes(text.Substring(headEnd + 4));
            string[] lines = head.Split(new[] { "\r\n" }, StringSplitOptions.None);
            string[] first = lines[0].Split(' ');
            string prefix = string.IsNullOrEmpty(info.AppName) ? "" : "/" + info.AppName;
            // Example: with AppName "tplus", "/api/rest" becomes "/tplus/api/rest", while
            // "/TPlus/api" stays as it is because the comparison ignores case.
            if (!first[1].StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase)) first[1] = prefix + first[1];
            StringBuilder sb = new StringBuilder(string.Join(" ", first)).Append("\r\n");
            for (int i = 1; i < lines.Length; i++)
            {
                // Host, Connection and Content-Length are dropped from the relayed head because
                // they are written anew below for the local server.
                string name = lines[i].Split(':')[0].Trim().ToLower();
                if (name != "host" && name != "connection" && name != "content-length") sb.Append(lines[i]).Append("\r\n");
            }
            // Connection: close makes the server end the stream after replying, which is what lets
            // CopyTo below finish.
            sb.Append("Host: ").Append(info.Host).Append(":").Append(info.Port).Append("\r\nConnection: close\r\nContent-Length: ").Append(body.Length).Append("\r\n\r\n");
            if (info.IsDebug) log.Warn("Request:" + sb);
            using (TcpClient client = new TcpClient(info.Host, info.Port))
            using (NetworkStream stream = client.GetStream())
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] headBytes = Encoding.UTF8.GetBytes(sb.ToString());
                stream.Write(headBytes, 0, headBytes.Length);
                stream.Write(body, 0, body.Length);
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
