using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Ufida.T.Stubs
{
    /// <summary>
    /// Stand-in of the transport management system (TMS) that the logistics wages (057's TMSHelper, through the retail-account
    /// service) call: serves the JSON files of a folder over HTTP on 127.0.0.1. A request is answered with the file named after
    /// its path ('/' becomes '.'), e.g. POST /tms/distribution/getDistributionPieceworkDetail gets
    /// tms.distribution.getDistributionPieceworkDetail.json; no such file: 404. Requests lists what came in.
    /// </summary>
    public class TmsStandIn : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;
        public readonly int Port;
        public readonly List<string> Requests = new List<string>();

        /// <summary>Serves folder on the port given (0: a free one).</summary>
        public TmsStandIn(string folder, int port)
        {
            this.folder = folder;
            if (port == 0)
            {
                TcpListener free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
            }
            Port = port;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string file = Path.Combine(folder, context.Request.Url.AbsolutePath.Trim('/').Replace('/', '.') + ".json");
                lock (Requests) Requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + (body.Length > 0 ? " " + body : ""));
                byte[] data = File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
                context.Response.StatusCode = File.Exists(file) ? 200 : 404;
                context.Response.ContentType = "application/json;charset=UTF-8";
                context.Response.ContentLength64 = data.Length;
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }
    }
}
