/*
 * Opens a listener on a loopback port the system picks (read back through Port) and starts one
 * background thread that takes connections one at a time, so a slow client holds up the next one.
 * Each connection gets a TLS handshake with the certificate built at construction, then one
 * request read up to its Content-Length, then one reply sent with Connection: close, and then it
 * is closed. An IO or handshake failure drops only that connection, and Dispose stops the
 * listener, which ends the thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

namespace Ufida.T.Stubs
{
    /// <summary>
    /// Stand-in of the cloud accounting service (the HKJ part 044 calls): serves the JSON files of a folder over HTTPS on
    /// 127.0.0.1 (a free port), with a self-signed certificate made at start. A request is answered with the file named after
    /// its path ('/' becomes '.') and the values it carries (query, form or JSON body) of types, page, pageIndex, pageCount,
    /// e.g. GET /accounting/hkj1/0/custom/assistant/list?types=004&amp;page=1 gets accounting.hkj1.0.custom.assistant.list.004.1.json;
    /// no such file: 404. Requests lists what came in.
    /// </summary>
    public class HkjStandIn : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string folder;
        public readonly X509Certificate2 Certificate = makeCertificate();
        public readonly List<string> Requests = new List<string>();

        public HkjStandIn(string folder)
        {
            this.folder = folder;
            listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>This process's HTTPS clients accept the stand-in's own certificate (and only that one besides valid ones).</summary>
        public void Trust()
        {
            ServicePointManager.ServerCertificateValidationCallback = (s, c, chain, e) => e == SslPolicyErrors.None || c.GetCertHashString() == Certificate.GetCertHashString();
        }

        public void Dispose()
        {
            listener.Stop();
        }

        private void serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                using (client)
                {
                    try { answer(client); }
                    catch (IOException) { }
                    catch (AuthenticationException) { }
                }
            }
        }

        private void answer(TcpClient client)
        {
            SslStream ssl = new SslStream(client.GetStream());
            ssl.AuthenticateAsServer(Certificate);
            StreamReader reader = new StreamReader(ssl, Encoding.UTF8);
            string[] first = reader.ReadLine().Split(' ');
            string line, auth = "";
            int length = 0;
            while ((line = reader.ReadLine()) != "")
            {
                string[] header = line.Split(new[] { ':' }, 2);
                string name = header[0].ToLower();
                if (name == "content-length") length = int.Parse(header[1]);
                if (name == "authorization") auth = " [" + header[1].Trim() + "]";
                if (name == "expect") write(ssl, "HTTP/1.1 100 Continue\r\n\r\n", new byte[0]);
            }
            StringBuilder body = new StringBuilder();
            while (Encoding.UTF8.GetByteCount(body.ToString()) < length) body.Append((char)reader.Read());
            string[] url = first[1].Split(new[] { '?' }, 2);
            NameValueCollection values = HttpUtility.ParseQueryString(url.Length > 1 ? url[1] : "");
            JObject json = body.ToString().StartsWith("{") ? JObject.Parse(body.ToString()) : null;
            if (json == null) values.Add(HttpUtility.ParseQueryString(body.ToString()));
            string file = url[0].Trim('/').Replace('/', '.');
            foreach (string key in new[] { "types", "page", "pageIndex", "pageCount" })
            {
                string value = values[key] ?? (json == null ? null : (string)json[key]);
                if (value != null) file += "." + value;
            }
            file = Path.Combine(folder, file + ".json");
            lock (Requests) Requests.Add(first[0] + " " + first[1] + auth + (body.Length > 0 ? " " + body : ""));
            bool found = File.Exists(file);
            byte[] data = found ? File.ReadAllBytes(file) : new byte[0];
            write(ssl, string.Format("HTTP/1.1 {0}\r\nContent-Type: application/json;charset=UTF-8\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n",
                found ? "200 OK" : "404 Not Found", data.Length), data);
        }

        private static void write(Stream stream, string head, byte[] data)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(head);
            stream.Write(bytes, 0, bytes.Length);
            stream.Write(data, 0, data.Length);
            stream.Flush();
        }

        private static X509Certificate2 makeCertificate()
        {
            RSA rsa;
            RSAParameters key;
            do // a key part that begins with a zero byte is written by Mono.Security in a form the TLS library refuses (no private key: the handshake fails)
            {
                rsa = new RSACryptoServiceProvider(2048);
                key = rsa.ExportParameters(true);
            } while (key.D[0] == 0 || key.P[0] == 0 || key.Q[0] == 0 || key.DP[0] == 0 || key.DQ[0] == 0 || key.InverseQ[0] == 0);
            Mono.Security.X509.X509CertificateBuilder builder = new Mono.Security.X509.X509CertificateBuilder(3);
            builder.SerialNumber = new byte[] { 1 };
            builder.IssuerName = builder.SubjectName = "CN=127.0.0.1";
            builder.NotBefore = DateTime.Now.AddDays(-1);
            builder.NotAfter = DateTime.Now.AddDays(30);
            builder.SubjectPublicKey = rsa;
            builder.Hash = "SHA256";
            Mono.Security.X509.PKCS12 p12 = new Mono.Security.X509.PKCS12();
            p12.Password = "standin";
            p12.AddCertificate(new Mono.Security.X509.X509Certificate(builder.Sign(rsa)));
            p12.AddPkcs8ShroudedKeyBag(rsa, new Hashtable());
            return new X509Certificate2(p12.GetBytes(), "standin");
        }
    }
}
