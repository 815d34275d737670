// Stand-in for AjaxPro: the handler of ajaxpro/<Type full name>,<Assembly>.ashx. A POST with header X-AjaxPro-Method
// and a JSON object of the arguments by name calls that [AjaxMethod] and writes its result back as JSON.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
            MethodInfo method = Type.GetMethods().FirstOrDefault(m => m.Name == methodName && m.IsDefined(typeof(AjaxMethodAttribute), true));
            context.Response.ContentType = "application/json; charset=utf-8";
            if (method == null)
            {
                context.Response.StatusCode = 404;
                context.Response.Write(JavaScriptSerializer.Serialize(new { error = new { Message = "No AjaxMethod " + methodName + " on " + Type.FullName } }));
                return;
            }
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            JObject args = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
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
    }
}
