// Stand-in for AjaxPro: the handler of ajaxpro/<Type full name>,<Assembly>.ashx. A POST with header X-AjaxPro-Method
// and a JSON object of the arguments by name calls that [AjaxMethod] and writes its result back as JSON. A GET answers
// the type's client proxy: an object named as the type's AjaxNamespace (else its full name) with one function per
// [AjaxMethod], which posts its arguments so; without a callback as its last argument it waits and returns
// { value, error }, with one it calls it back with that answer.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.SessionState;
using Newtonsoft.Json.Linq;

namespace AjaxPro
{
    public class AjaxHandlerFactory : IHttpHandlerFactory
    {
        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            string name = Path.GetFileNameWithoutExtension(context.Request.FilePath);
            return new AjaxHandler { Type = Type.GetType(name, true) };
        }

        public void ReleaseHandler(IHttpHandler handler) { }
    }

    public class AjaxHandler : IHttpHandler, IRequiresSessionState
    {
        public Type Type;

        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            string methodName = context.Request.Headers["X-AjaxPro-Method"];
            if (methodName == null && context.Request.HttpMethod == "GET")
            {
                context.Response.ContentType = "application/x-javascript; charset=utf-8";
                context.Response.Write(Proxy(context.Request.FilePath));
                return;
            }
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            JObject args = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
            // of methods of one name, the one taking the most of the arguments posted (the first declared on a tie)
            MethodInfo method = Type.GetMethods().Where(m => m.Name == methodName && m.IsDefined(typeof(AjaxMethodAttribute), true)).OrderByDescending(m => m.GetParameters().Count(p => args[p.Name] != null)).FirstOrDefault();
            context.Response.ContentType = "application/json; charset=utf-8";
            if (method == null)
            {
                context.Response.StatusCode = 404;
                context.Response.Write(JavaScriptSerializer.Serialize(new { error = new { Message = "No AjaxMethod " + methodName + " on " + Type.FullName } }));
                return;
            }
            object[] values = method.GetParameters().Select(p => args[p.Name] == null ? (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null) : args[p.Name].ToObject(p.ParameterType)).ToArray();
            try
            {
                object result = method.Invoke(method.IsStatic ? null : Activator.CreateInstance(Type), values);
                context.Response.Write(JavaScriptSerializer.Serialize(result));
            }
            catch (TargetInvocationException ex)
            {
                context.Response.StatusCode = 500;
                context.Response.Write(JavaScriptSerializer.Serialize(new { error = new { Message = ex.InnerException.Message, Type = ex.InnerException.GetType().FullName } }));
            }
        }

        /// <summary>The client proxy of the type, posting to url.</summary>
        private string Proxy(string url)
        {
            AjaxNamespaceAttribute ns = (AjaxNamespaceAttribute)Attribute.GetCustomAttribute(Type, typeof(AjaxNamespaceAttribute));
            string name = ns == null ? Type.FullName : ns.ClientNamespace;
            StringBuilder sb = new StringBuilder();
            sb.Append("(function () {\n");
            sb.Append("    var url = " + JavaScriptUtil.QuoteString(url) + ", names = " + JavaScriptUtil.QuoteString(name) + ".split(\".\"), o = window;\n");
            sb.Append("    for (var i = 0; i < names.length - 1; i++) o = o[names[i]] = o[names[i]] || {};\n");
            sb.Append(@"    function invoke(method, params, args) {
        var data = {}, callback = args[params.length], context = args[params.length + 1], xhr = new XMLHttpRequest();
        for (var i = 0; i < params.length; i++) if (args[i] !== undefined) data[params[i]] = args[i];
        if (typeof callback != ""function"") callback = null;
        xhr.open(""POST"", url, callback != null);
        xhr.setRequestHeader(""X-AjaxPro-Method"", method);
        xhr.setRequestHeader(""Content-Type"", ""application/json; charset=utf-8"");
        function answer() {
            var res = { value: null, error: null, context: context, request: xhr }, body = xhr.responseText;
            try { body = JSON.parse(body); } catch (e) { }
            if (xhr.status == 200) res.value = body; else res.error = body && body.error ? body.error : { Message: body || xhr.statusText };
            return res;
        }
        if (callback != null) xhr.onreadystatechange = function () { if (xhr.readyState == 4) callback(answer()); };
        xhr.send(JSON.stringify(data));
        return callback != null ? null : answer();
    }
");
            sb.Append("    o[names[names.length - 1]] = {\n");
            string[] functions = Type.GetMethods().Where(m => m.IsDefined(typeof(AjaxMethodAttribute), true)).GroupBy(m => m.Name).Select(g =>
            {
                string[] ps = g.First().GetParameters().Select(p => p.Name).ToArray();
                return "        " + g.Key + ": function (" + string.Join(", ", ps) + ") { return invoke(" + JavaScriptUtil.QuoteString(g.Key) + ", "
                    + JavaScriptSerializer.Serialize(ps) + ", arguments); }";
            }).ToArray();
            sb.Append(string.Join(",\n", functions));
            sb.Append("\n    };\n})();\n");
            return sb.ToString();
        }
    }
}
