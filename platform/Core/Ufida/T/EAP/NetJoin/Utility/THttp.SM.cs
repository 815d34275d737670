// Stand-in (037): the members of THttp that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System;
using Ufida.T.EAP.Logging;

namespace Ufida.T.EAP.NetJoin.Utility
{
    public partial class THttp
    {
        /// <summary>POSTs the data as a form with the headers; answers the body.</summary>
        public string Post(string url, Dictionary<string, string> headers, Dictionary<string, string> data, int timeout)
        {
            HttpWebRequest request = Request(url, headers, timeout);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            byte[] body = Encoding.UTF8.GetBytes(string.Join("&", data.Select(d => Uri.EscapeDataString(d.Key) + "=" + Uri.EscapeDataString(d.Value ?? ""))));
            using (Stream stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
            return Read(request);
        }

        /// <summary>GETs the url with the headers; answers the body.</summary>
        public string Get(string url, Dictionary<string, string> headers, int timeout)
        {
            return Read(Request(url, headers, timeout));
        }

        private static HttpWebRequest Request(string url, Dictionary<string, string> headers, int timeout)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = timeout;
            foreach (KeyValuePair<string, string> h in headers) request.Headers[h.Key] = h.Value;
            return request;
        }
    }
}
