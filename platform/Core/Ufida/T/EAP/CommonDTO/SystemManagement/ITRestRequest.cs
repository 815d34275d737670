// Platform types of Ufida.T.EAP.CommonDTO.SystemManagement that 037 calls; only the members it calls.
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Ufida.T.Platform;

namespace Ufida.T.EAP.CommonDTO.SystemManagement
{
    /// <summary>
    /// A request is built from a resource path, a method and named parameters, each marked as query
    /// string, header or body.
    /// </summary>
    public interface ITRestRequest
    {
        string Resource { get; set; }
        void AddParameter(string name, object value, TParameterType type);
        TMethod Method { get; set; }
    }

    public enum TMethod
    {
        GET, POST
    }
    public enum TParameterType
    {
        /// <summary>
        /// For RequestBody, Execute uses the parameter's name as the content type and its value as
        /// the body.
        /// </summary>
        RequestBody, QueryString, HttpHeader
    }

    /// <summary>
    /// 电子发票服务的 REST 客户端（plainest form）: the server is the setting EInvoiceServer (default http://127.0.0.1:8088/);
    /// a request's body is signed with the RSA key of the certificate file (SHA256, Base64, in the header named).
    /// </summary>
    public class TRestClientInvoice
    {
        public ITRestRequest AddSignHeader(ITRestRequest request, string headerName, string data, string certPath, string pin)
        {
            // Opens the certificate file with pin as its password. Its RSA private key signs the
            // UTF-8 bytes of data with SHA-256 and PKCS#1 padding, and the Base64 signature is
            // added as the header headerName.
            RSA key = new X509Certificate2(certPath, pin).GetRSAPrivateKey();
            request.AddParameter(headerName, Convert.ToBase64String(key.SignData(Encoding.UTF8.GetBytes(data), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)), TParameterType.HttpHeader);
            return request;
        }

        public string Execute(ITRestRequest request)
        {
            // Only a TRestRequest works here; any other ITRestRequest fails this cast.
            TRestRequest req = (TRestRequest)request;
            List<string> query = new List<string>();
            string body = null, contentType = null;
            WebClient client = new WebClient { Encoding = Encoding.UTF8 };
            // Query values are URL-escaped, a later body parameter replaces an earlier one, and a
            // header of the same name overwrites the previous one.
            foreach (Tuple<string, object, TParameterType> p in req.Parameters)
            {
                if (p.Item3 == TParameterType.QueryString) query.Add(p.Item1 + "=" + Uri.EscapeDataString(Convert.ToString(p.Item2)));
                else if (p.Item3 == TParameterType.HttpHeader) client.Headers[p.Item1] = Convert.ToString(p.Item2);
                else { contentType = p.Item1; body = Convert.ToString(p.Item2); }
            }
            string url = Settings.Get("EInvoiceServer", "http://127.0.0.1:8088/").TrimEnd('/') + "/" + req.Resource + (query.Count > 0 ? "?" + string.Join("&", query) : "");
            if (req.Method == TMethod.GET)
            {
                // A GET sends no body; any body parameter is ignored.
                return client.DownloadString(url);
            }
            client.Headers[HttpRequestHeader.ContentType] = contentType;
            // Other methods upload the body (empty if none), using the method's name as the HTTP
            // verb.
            return client.UploadString(url, req.Method.ToString(), body ?? "");
        }
    }

    public class TRestRequest : ITRestRequest
    {
        /// <summary>
        /// Parameters keep the order they were added in, and Execute reads them in that order.
        /// </summary>
        public readonly List<Tuple<string, object, TParameterType>> Parameters = new List<Tuple<string, object, TParameterType>>();
        public string Resource { get; set; }
        public TMethod Method { get; set; }
        public void AddParameter(string name, object value, TParameterType type) { Parameters.Add(Tuple.Create(name, value, type)); }
    }
}
