/*
 * Calls a REST service by posting URL-encoded form data, reading the JSON reply into a dynamic
 * object and passing it to success or error callbacks. Every call goes through Request, which
 * authenticates with a basic credential string until Token is set and with that token afterwards.
 * GetToken, Logout and ReLogin each send a one-entry Api field naming a service method. Rest
 * fetches a token first unless the call is marked free. All work is synchronous, so callbacks have
 * run by the time a method returns.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Script.Serialization;
using System.IO;
using System.Net;
using System.Text;

namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// 基于REST接口调用器
    /// </summary>
    public class RestCaller
    {
        /// <summary>
        /// Api地址
        /// </summary>
        public string ApiUrl { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string User { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// 账套号
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// 登录日期
        /// </summary>
        public DateTime LoginDate { get; set; }

        /// <summary>
        /// 令牌信息
        /// </summary>
        public string Token { get; private set; }

        /// <summary>
        /// Cookies
        /// </summary>
        public CookieCollection cookies { get; set; }

        /// <summary>
        /// Builds the credential header used while no token is held. It joins User, the hashed
        /// Password, Account and LoginDate with colons, with the date in the current culture's
        /// short date form. It takes the UTF-8 bytes of that string, Base64-encodes them and
        /// prefixes lowercase 'basic '. For example, User 'u' and Account '001' encode
        /// 'u:&lt;hash&gt;:001:&lt;date&gt;'.
        /// </summary>
        public string AuthStr
        {
            get
            {
                string str = "basic ";
                var ss = System.Text.Encoding.UTF8.GetBytes(User + ":" + EncryptPass(Password) + ":" + Account + ":" + LoginDate.ToShortDateString());
                str += Convert.ToBase64String(ss);
                return str;
            }
        }

        /// <summary>
        /// 获取或刷新令牌信息（getToken）
        /// </summary>
        /// <param name="success">成功回调</param>
        /// <param name="error">失败回调</param>
        public void GetToken(Action<Object> success, Action<Object> error)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            var js = new JavaScriptSerializer();
            var api = new { method = "lanmeria.Authorization.GetToken" };
            data.Add("Api", js.Serialize(api));
            Request(data, delegate(dynamic result)
            {
                // The token is taken from the reply's Value member; once it is set, later requests
                // send it instead of AuthStr.
                Token = result.Value;
                success(result);
            }, delegate(dynamic ex)
            {
                // An EXSM0004 error (RestConsts.EX_SM_0004) carries a token in Error.Data. It is
                // stored first so the ReLogin request authenticates with it, and ReLogin's outcome
                // goes to the caller's callbacks.
                if (ex.Error.Code == "EXSM0004")
                {
                    Token = ex.Error.Data;
                    ReLogin(success, error);
                }
                else
                {
                    error(ex);
                }
            });
        }

        /// <summary>
        /// 退出（logout）
        /// </summary>
        /// <param name="success">成功回调</param>
        /// <param name="error">失败回调</param>
        public void Logout(Action<Object> success, Action<Object> error)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            var js = new JavaScriptSerializer();
            var api = new { method = "lanmeria.Authorization.Logout" };
            data.Add("Api", js.Serialize(api));
            Request(data, delegate(dynamic result)
            {
                success(result);
            }, delegate(dynamic ex)
            {
                error(ex);
            });
        }

        /// <summary>
        /// 重新登录（reLogin）
        /// </summary>
        /// <param name="success">成功回调</param>
        /// <param name="error">失败回调</param>
        public void ReLogin(Action<Object> success, Action<Object> error)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            var js = new JavaScriptSerializer();
            var api = new { method = "lanmeria.Authorization.ReLogin" };
            data.Add("Api", js.Serialize(api));
            Request(data, delegate(dynamic result)
            {
                success(result);
            }, delegate(dynamic ex)
            {
                error(ex);
            });
        }

        /// <summary>
        /// 基于REST接口调用器
        /// </summary>
        /// <param name="data">上传数据Json对象</param>
        /// <param name="success">成功返回回调函数</param>
        /// <param name="error">失败返回回调函数</param>
        public void Rest(Dictionary<string, string> data, Action<Object> success, Action<Object> error ,Boolean isFree)
        {
            // Because Request runs synchronously, GetToken's callbacks have already set this flag
            // by the time it is checked below.
            Boolean isGetTokenOK = false;
            // Free calls skip the token step and go out with whatever Authorization Request
            // chooses, which is basic credentials if no token is held.
            if (isFree)
            {
                isGetTokenOK = true;
            }
            else
            {
                if (string.IsNullOrEmpty(Token))
                {
                    // On failure, the caller's error callback already receives the reason, so Rest
                    // returns without sending data.
                    GetToken(delegate(Object obj) { isGetTokenOK = true; }, delegate(dynamic ex) { isGetTokenOK = false; error(ex); });
                }
                else
                {
                    isGetTokenOK = true;
                }
                if (isGetTokenOK == false)
                {
                    //如果getToken失败，则退出Rest
                    return;
                }
            }
            Request(data, success, error);
        }


        #region Http请求处理
        /// <summary>
        /// 发起Http Request
        /// </summary>
        /// <param name="dataObj">数据Json对象</param> 
        /// <param name="success">成功回调</param>
        /// <param name="error">失败回调</param>
        private void Request(Dictionary<string, string> dataObj, Action<Object> success, Action<Object> error)
        {
            // Each entry is appended as '&key=encodedValue' and the leading '&' is then removed,
            // so A=1 and B=2 give 'A=1&B=2'. dataObj needs at least one entry, since Substring(1)
            // throws on an empty string.
            string paramStr = string.Empty;
            foreach (KeyValuePair<string, string> kvp in dataObj)
            {
                paramStr += "&" + kvp.Key + "=" + HttpUtility.UrlEncode(kvp.Value.ToString());
            }
            paramStr = paramStr.Substring(1);
            var req = WebRequest.Create(ApiUrl) as HttpWebRequest;
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            req.Accept = "application/json, text/javascript";
            // An empty Token means AuthStr credentials are sent; otherwise the header is 'token '
            // plus the stored value.
            if (string.IsNullOrEmpty(Token))
            {
                req.Headers.Add("Authorization", AuthStr);
            }
            else
            {
                req.Headers.Add("Authorization", "token " + Token);
            }
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            req.Accept = "application/json, text/javascript";
            byte[] buf = Encoding.UTF8.GetBytes(paramStr.ToString());
            // ContentLength counts UTF-8 bytes, not characters, so non-ASCII values still match
            // the body written next.
            req.ContentLength = buf.Length;
            using (Stream stream = req.GetRequestStream()) stream.Write(buf, 0, buf.Length);
            try
            {
                using (HttpWebResponse rsp = req.GetResponse() as HttpWebResponse)
                {
                    StreamReader sr = new StreamReader(rsp.GetResponseStream());
                    // The cookies of the latest successful response replace any earlier ones.
                    cookies = rsp.Cookies;
                    var str = sr.ReadToEnd();
                    var jss = new JavaScriptSerializer();
                    // The converter turns the JSON into a dynamic object, so callers can read
                    // members such as Value or Error.Code directly.
                    jss.RegisterConverters(new JsonParser.DynamicJsonConverter[] { new JsonParser.DynamicJsonConverter() });
                    var responseData = jss.Deserialize(str, typeof(object));
                    success(responseData);
                }
            
            }
            catch( WebException wex){
              
                HttpWebResponse response = wex.Response as HttpWebResponse;
                try
                {
                    // The service reports business errors with status 999. HttpStatusCode has no
                    // member for 999, so ToString yields '999', and that body is parsed and sent
                    // to error. Any other WebException, including one with no response, is
                    // rethrown to the caller.
                    if (null != response && response.StatusCode.ToString().Equals("999"))
                    {
                        StreamReader sr = new StreamReader(response.GetResponseStream());
                        var str = sr.ReadToEnd();
                        var jss = new JavaScriptSerializer();
                        jss.RegisterConverters(new JsonParser.DynamicJsonConverter[] { new JsonParser.DynamicJsonConverter() });
                        var responseData = jss.Deserialize(str, typeof(object));
                        error(responseData);
                    }
                    else
                    {
                        throw wex;
                    }
                }finally{
                    // The error response is disposed whether it was parsed or the exception was
                    // rethrown.
                    if( null != response ){
                        ((IDisposable)response).Dispose();
                    }
                }
            }
            catch(Exception e){
                throw e;
            }
        }


        /// <summary>
        /// Copies the cookies of an incoming ASP.NET request into a container for an outgoing
        /// request. Each cookie gets the target host as its domain and keeps its expiry, name,
        /// path, secure flag and value. Returns null when the request has no cookies.
        /// </summary>
        private CookieContainer GetCookieContainer(HttpRequest request, HttpWebRequest targetRequest)
        {
            HttpCookieCollection cookies = request.Cookies;
            if (cookies.Count == 0)
            {
                return null;
            }
            CookieContainer result = new CookieContainer();
            HttpCookieCollection cookies2 = request.Cookies;
            for (int i = 0; i < cookies2.Count; i++)
            {
                HttpCookie httpCookie = cookies2.Get(i);
                Cookie cookie = new Cookie();
                cookie.Domain = targetRequest.RequestUri.Host;
                cookie.Expires = httpCookie.Expires;
                cookie.Name = httpCookie.Name;
                cookie.Path = httpCookie.Path;
                cookie.Secure = httpCookie.Secure;
                cookie.Value = httpCookie.Value;
                result.Add(cookie);
            }
            return result;
        }

        /// <summary>
        /// Hashes the UTF-8 password with MD5 and Base64-encodes the 16-byte digest, always giving
        /// a 24-character string that AuthStr sends in place of the plain password.
        /// </summary>
        public string EncryptPass( string password )
        {
            UTF8Encoding x = new UTF8Encoding( );
            byte[]  data=new byte[0];
            var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            data = md5.ComputeHash(x.GetBytes(password));
            return Convert.ToBase64String( data );
        }
        #endregion
    }
}
