/*
 * Parses version-1 requests, whose path names the resource and the method, into a single call. It
 * reuses the base authorization parsing and SetCallType, and uses RestRenderV1 to write the
 * answer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// v1请求解析器：/api/v1/{资源}[/{方法}]，无方法时取HTTP方法(Get/Post/Put/Delete)；
    /// 参数取自JSON请求体，否则取自表单和查询参数；资源Authorization的GetToken/Logout/ReLogin为授权调用
    /// </summary>
    public class RestRequestParserV1 : RestRequestParser
    {
        /// <summary>
        /// Query and form keys that steer the response rather than serving as method arguments;
        /// they are never passed on.
        /// </summary>
        private static readonly string[] _reservedNames = { "callback", "IsFree", "IsDebug", "_" };

        public RestRequestParserV1(HttpContext context)
            : base(context)
        {
        }

        protected override IRestRender CreateRender()
        {
            return new RestRenderV1();
        }

        protected override List<RestContextCallInfo> ParseCallInfos()
        {
            HttpRequest request = this.Context.Request;
            string path = request.Path;
            // 8 is the length of /api/v1/, and empty segments are dropped, so
            // /api/v1/Orders/Query/ gives Orders and Query.
            string[] parts = path.Substring(path.IndexOf("/api/v1/") + 8).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            RestContextCallInfo callInfo = new RestContextCallInfo { MethodParamValue = path };
            if (parts.Length == 0)
            {
                callInfo.IsConnectTest = true;
                return new List<RestContextCallInfo> { callInfo };
            }
            callInfo.ResourceName = callInfo.InterfaceName = parts[0];
            // Without a method segment, the HTTP verb is used with a leading capital: POST becomes
            // Post.
            callInfo.MethodName = parts.Length > 1 ? parts[1] : request.HttpMethod.Substring(0, 1).ToUpper() + request.HttpMethod.Substring(1).ToLower();
            callInfo.Arguments = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Any content type containing json reads the whole body as one JSON object, and form
            // and query values are then ignored.
            if ((request.ContentType ?? "").Contains("json"))
            {
                foreach (JProperty p in JObject.Parse(new StreamReader(request.InputStream).ReadToEnd()).Properties())
                {
                    callInfo.Arguments[p.Name] = p.Value.ToString(Formatting.None);
                }
            }
            else
            {
                // Form values are read after query values, so a key present in both takes the form
                // value.
                foreach (var values in new[] { request.QueryString, request.Form })
                {
                    foreach (string key in values.AllKeys)
                    {
                        string value = values[key];
                        if (key == null || Array.IndexOf(_reservedNames, key) >= 0) continue;
                        // Values that already look like a JSON object or array pass through
                        // unchanged, and others become JSON strings: 5 is stored as "5". This
                        // matches the JSON-text form the runner deserializes.
                        callInfo.Arguments[key] = value.StartsWith("{") || value.StartsWith("[") ? value : JsonConvert.SerializeObject(value);
                    }
                }
            }
            SetCallType(callInfo, callInfo.ResourceName.Equals("Authorization", StringComparison.OrdinalIgnoreCase));
            return new List<RestContextCallInfo> { callInfo };
        }
    }
}
