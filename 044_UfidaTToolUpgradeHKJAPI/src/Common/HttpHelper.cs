/*
 * Sends synchronous HTTP requests and returns the response body read as UTF-8 text. Get, Post and
 * PostByJson differ only in where the data goes and which content type is set, and all three go
 * through Send. Parameters are joined without URL encoding, and the parameter and header
 * dictionaries are enumerated directly, so they must not be null.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Common
{
    /// <summary>
    /// Http请求帮助类。参数按原样拼接（调用方自行编码，如CloudDomainApi的Sign），应答按UTF-8读回
    /// </summary>
    public class HttpHelper
    {
        /// <summary>
        /// GET：参数拼在查询串上
        /// </summary>
        public static string Get(string url, IDictionary<string, string> paramDic, IDictionary<string, string> headerDic)
        {
            // An empty dictionary yields "", so no "?" is appended to the URL.
            string query = GetQuery(paramDic);
            return Send(query == "" ? url : url + "?" + query, "GET", null, null, headerDic);
        }

        /// <summary>
        /// POST：参数作为表单提交
        /// </summary>
        public static string Post(string url, IDictionary<string, string> paramDic, IDictionary<string, string> headerDic)
        {
            // The form body is the same unencoded string GET uses, e.g. {a:1, b:2} gives
            // "a=1&b=2".
            return Send(url, "POST", "application/x-www-form-urlencoded", GetQuery(paramDic), headerDic);
        }

        /// <summary>
        /// POST：提交Json
        /// </summary>
        public static string PostByJson(string url, string json, IDictionary<string, string> headerDic)
        {
            // A null json becomes an empty body, so the request still gets a body and content
            // type, unlike GET.
            return Send(url, "POST", "application/json", json ?? "", headerDic);
        }

        private static string GetQuery(IDictionary<string, string> paramDic)
        {
            return string.Join("&", paramDic.Select(p => p.Key + "=" + p.Value));
        }

        private static string Send(string url, string method, string contentType, string body, IDictionary<string, string> headerDic)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            // Headers and ContentType are set before GetRequestStream, after which HttpWebRequest
            // no longer accepts changes to them.
            foreach (KeyValuePair<string, string> header in headerDic)
            {
                request.Headers[header.Key] = header.Value;
            }
            // GET passes a null body, so no request stream is opened for it.
            if (body != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(body);
                request.ContentType = contentType + ";charset=UTF-8";
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            // GetResponse throws a WebException for error status codes, so only successful
            // responses reach the reader.
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
