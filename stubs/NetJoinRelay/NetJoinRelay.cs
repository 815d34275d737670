// Stand-in of the NetJoin cloud relay on 127.0.0.1, for the examples and tests of 008. It answers the
// BossService (the relay's address), receives the reported server addresses (IPReciver /host and
// IPReciver2 /direct), takes a tunnel channel's registration on its TCP port and passes requests to it
// (Relay). Any other HTTP path answers as a plain local web site would: "site: <method> <path> <body>".
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace NetJoinRelay
{
    public class Relay : IDisposable
    {
        private readonly HttpListener http = new HttpListener();
        private readonly TcpListener tunnel;
        private readonly BlockingCollection<byte[]> replies = new BlockingCollection<byte[]>();
        private NetworkStream channel;
        public readonly int HttpPort, TunnelPort;

        /// <summary>The registration command the channel sent, and the tplusserver headers reported.</summary>
        public string AuthCommand;
        public readonly List<string> Reported = new List<string>();

        public Relay(int httpPort, int tunnelPort)
        {
            HttpPort = httpPort;
            TunnelPort = tunnelPort;
            http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
            tunnel = new TcpListener(IPAddress.Loopback, tunnelPort);
        }

        public Relay Start()
        {
            http.Start();
            tunnel.Start();
            new Thread(ServeHttp) { IsBackground = true }.Start();
            new Thread(ServeTunnel) { IsBackground = true }.Start();
            return this;
        }

        private void ServeHttp()
        {
            while (http.IsListening)
            {
                HttpListenerContext c;
                try { c = http.GetContext(); } catch (Exception) { return; }
                string path = c.Request.Url.AbsolutePath, reply;
                if (path == "/boss") reply = "{\"ip\":\"127.0.0.1\",\"port\":\"" + TunnelPort + "\"}";
                else if (path == "/host" || path == "/direct")
                {
                    lock (Reported) Reported.Add(c.Request.Headers["tplusserver"]);
                    reply = c.Request.Headers["authInfo"] == null ? "false" : "true";
                }
                else reply = "site: " + c.Request.HttpMethod + " " + c.Request.Url.PathAndQuery + " " + new StreamReader(c.Request.InputStream).ReadToEnd();
                byte[] data = Encoding.UTF8.GetBytes(reply);
                c.Response.OutputStream.Write(data, 0, data.Length);
                c.Response.Close();
            }
        }

        private void ServeTunnel()
        {
            while (true)
            {
                TcpClient client;
                try { client = tunnel.AcceptTcpClient(); } catch (Exception) { return; }
                new Thread(() => ServeChannel(client)) { IsBackground = true }.Start();
            }
        }

        /// <summary>One channel's connection (each channel on its own thread, so a stale one holds up no other).</summary>
        private void ServeChannel(TcpClient client)
        {
            byte[] buffer = new byte[65536];
            NetworkStream stream = client.GetStream();
            try
            {
                int n;
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    string text = Encoding.UTF8.GetString(buffer, 0, n);
                    if (text.StartsWith("0001{"))
                    {
                        AuthCommand = text;
                        Write(stream, Frame("AUTH_OK"));
                        channel = stream;
                    }
                    else if (text == Encoding.UTF8.GetString(Frame("PING"))) Write(stream, Frame("PONG"));
                    else replies.Add(Copy(buffer, 0, n));
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        /// <summary>Passes a raw HTTP request through the channel and returns the raw response it sends back.</summary>
        public string Pass(string request, int timeoutMs = 30000)
        {
            string id = Guid.NewGuid().ToString();
            byte[] body = Encoding.UTF8.GetBytes("HTTP" + id + request);
            Write(channel, Frame(body));
            MemoryStream ms = new MemoryStream();
            byte[] part;
            if (!replies.TryTake(out part, timeoutMs)) return null;
            do ms.Write(part, 0, part.Length); while (replies.TryTake(out part, 500));
            string reply = Encoding.UTF8.GetString(ms.ToArray());
            return reply.Substring(4, 36) == id ? reply.Substring(40) : null;
        }

        private static void Write(NetworkStream stream, byte[] data)
        {
            lock (stream) stream.Write(data, 0, data.Length);
        }

        private static byte[] Frame(string text)
        {
            return Frame(Encoding.UTF8.GetBytes(text));
        }

        private static byte[] Frame(byte[] body)
        {
            byte[] data = new byte[body.Length + 4];
            byte[] len = BitConverter.GetBytes(body.Length);
            Array.Reverse(len);
            Buffer.BlockCopy(len, 0, data, 0, 4);
            Buffer.BlockCopy(body, 0, data, 4, body.Length);
            return data;
        }

        private static byte[] Copy(byte[] buffer, int offset, int n)
        {
            byte[] data = new byte[n];
            Buffer.BlockCopy(buffer, offset, data, 0, n);
            return data;
        }

        public void Dispose()
        {
            http.Close();
            tunnel.Stop();
        }
    }
}
