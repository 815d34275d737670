/*
 * Turns an incoming HTTP request into a RestContext holding the render that will write the answer,
 * base flags, the authorization from the Authorization header, and the calls from the Api
 * parameter. Parse must run first. It clears the per-thread session slot and creates the render
 * before parsing the calls, because ParseCallInfos marks the render as multi-result. Subclasses
 * swap the render and the call parsing through the two virtual methods, while reusing
 * authorization parsing and SetCallType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// 缺省请求解析器：表单/查询参数Api为调用JSON {"MethodName":"lanmeria.EAP.Xxx.Method","Args":{...}}（或method），
    /// 数组为批量调用；无Api为连通性测试；lanmeria.Authorization.GetToken/Logout/ReLogin为授权调用。
    /// 授权头：Authorization: basic base64(用户:密码:账套号:登录日期) 或 token 令牌；无授权头而页面会话已登录为本地会话调用
    /// </summary>
    public class RestRequestParser : IRestRequestParser
    {
        /// <summary>
        /// Interface name that marks an authorization call rather than a service call; the
        /// comparison is exact and case-sensitive.
        /// </summary>
        protected const string AuthorizationName = "lanmeria.Authorization";

        public RestRequestParser(HttpContext context)
        {
            this.Context = context;
        }

        public HttpContext Context { get; private set; }

        public RestContext RestContext { get; protected set; }

        public void Parse()
        {
            HttpRequest request = this.Context.Request;
            // 会话号不能沿用本线程上一个请求的
            CallContext.FreeNamedDataSlot("c_u_i_d");
            this.RestContext = new RestContext();
            this.RestContext.RestRender = CreateRender();
            // IsFree and IsDebug are true only for the exact value 1; a call is a local session
            // call only when no Authorization header is sent and the session manager already holds
            // a user.
            this.RestContext.BaseInfo = new RestContextBaseInfo
            {
                IsFree = request["IsFree"] == "1",
                IsDebug = request["IsDebug"] == "1",
                Format = "json",
                FromIP = request.UserHostAddress ?? "",
                IsLocalSessionCall = string.IsNullOrEmpty(request.Headers["Authorization"]) && Ufida.T.EAP.Aop.Session.SessionManager.GetUserInfo() != null
            };
            this.RestContext.AuthorizationInfo = ParseAuthorization(request.Headers["Authorization"]);
            this.RestContext.CallInfos = ParseCallInfos();
        }

        protected virtual IRestRender CreateRender()
        {
            return new RestRender();
        }

        protected virtual List<RestContextCallInfo> ParseCallInfos()
        {
            List<RestContextCallInfo> callInfos = new List<RestContextCallInfo>();
            string api = this.Context.Request["Api"];
            // With no Api value, the request is a connectivity test carrying a single call and no
            // method.
            if (string.IsNullOrEmpty(api))
            {
                callInfos.Add(new RestContextCallInfo { IsConnectTest = true });
                return callInfos;
            }
            JToken token = JToken.Parse(api);
            this.RestContext.RestRender.IsMultil = token is JArray;
            foreach (JObject call in token is JArray ? token.Children<JObject>().ToArray() : new[] { (JObject)token })
            {
                // The name comes from MethodName or, when that is absent, from method, both
                // matched case-insensitively.
                string method = (string)(call.GetValue("MethodName", StringComparison.OrdinalIgnoreCase) ?? call.GetValue("method", StringComparison.OrdinalIgnoreCase));
                // The last dot splits the name, so the name must contain a dot:
                // lanmeria.EAP.Mutex.Lock gives interface and resource lanmeria.EAP.Mutex and
                // method Lock.
                int index = method.LastIndexOf('.');
                RestContextCallInfo callInfo = new RestContextCallInfo
                {
                    MethodParamValue = method,
                    InterfaceName = method.Substring(0, index),
                    ResourceName = method.Substring(0, index),
                    MethodName = method.Substring(index + 1),
                    Arguments = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                };
                // Args that are not a JSON object add no arguments.
                JObject args = call.GetValue("Args", StringComparison.OrdinalIgnoreCase) as JObject;
                if (args != null)
                {
                    foreach (JProperty p in args.Properties())
                    {
                        // Each value is kept as compact JSON text and is deserialized later
                        // against the parameter type, so {"id":"5","n":3} stores "5" with its
                        // quotes and 3 without; names differing only in case share one key, and
                        // the later one wins.
                        callInfo.Arguments[p.Name] = p.Value.ToString(Formatting.None);
                    }
                }
                SetCallType(callInfo, callInfo.InterfaceName == AuthorizationName);
                callInfos.Add(callInfo);
            }
            return callInfos;
        }

        protected void SetCallType(RestContextCallInfo callInfo, bool isAuthorization)
        {
            // A non-authorization call is a service call with every authorization flag false; an
            // authorization call sets at most one of GetToken, Logout and ReLogin, and none for
            // any other method name.
            callInfo.IsRestService = !isAuthorization;
            callInfo.IsGetToken = isAuthorization && callInfo.MethodName.Equals("GetToken", StringComparison.OrdinalIgnoreCase);
            callInfo.IsLogout = isAuthorization && callInfo.MethodName.Equals("Logout", StringComparison.OrdinalIgnoreCase);
            callInfo.IsRelogin = isAuthorization && callInfo.MethodName.Equals("ReLogin", StringComparison.OrdinalIgnoreCase);
        }

        private RestContextAuthorizationInfo ParseAuthorization(string authorization)
        {
            RestContextAuthorizationInfo info = new RestContextAuthorizationInfo { AuthorizationParamValue = authorization };
            // A missing header, or one without a space, leaves only the raw value in the result.
            int index = string.IsNullOrEmpty(authorization) ? -1 : authorization.IndexOf(' ');
            if (index < 0)
            {
                return info;
            }
            // The scheme is compared in lower case, so Token and TOKEN both match.
            string type = authorization.Substring(0, index).ToLower();
            info.AuthorizationContent = authorization.Substring(index + 1).Trim();
            if (type == "token")
            {
                info.AuthorizationToken = info.AuthorizationContent;
            }
            else if (type == "basic")
            {
                // The content is base64 of UTF-8 text, split at colons into user, password,
                // account and login date, and missing parts stay null: u:p:001 leaves LoginDate
                // null. Content that is not valid base64 makes Convert.FromBase64String throw
                // FormatException.
                string[] parts = Encoding.UTF8.GetString(Convert.FromBase64String(info.AuthorizationContent)).Split(':');
                info.User = parts[0];
                info.Password = parts.ElementAtOrDefault(1);
                info.Account = parts.ElementAtOrDefault(2);
                info.LoginDate = parts.ElementAtOrDefault(3);
            }
            return info;
        }
    }
}
