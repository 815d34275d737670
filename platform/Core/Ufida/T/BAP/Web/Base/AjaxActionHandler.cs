// The template controllers' Ajax actions over HTTP (plainest form): a POST of ajaxaction/<Type full name>,<Assembly>.ashx
// with header X-AjaxAction naming the [AjaxAction] method and a JSON object as the request data runs that action on a new
// controller and writes its response data back as JSON ({"Data": ...}; a UFTable as its rows).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using Newtonsoft.Json;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Data;

namespace Ufida.T.BAP.Web.Base
{
    public class AjaxActionHandlerFactory : IHttpHandlerFactory
    {
        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            return new AjaxActionHandler { Type = Type.GetType(Path.GetFileNameWithoutExtension(context.Request.FilePath), true) };
        }

        public void ReleaseHandler(IHttpHandler handler) { }
    }

    public class AjaxActionHandler : IHttpHandler, IRequiresSessionState
    {
        public Type Type;

        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            MethodInfo method = Type.GetMethod(context.Request.Headers["X-AjaxAction"] ?? "");
            context.Response.ContentType = "application/json; charset=utf-8";
            if (method == null || !method.IsDefined(typeof(AjaxActionAttribute), true))
            {
                context.Response.StatusCode = 404;
                return;
            }
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            AjaxActionContext ctx = new AjaxActionContext { RequestData = JsonConvert.DeserializeObject<Dictionary<string, object>>(string.IsNullOrWhiteSpace(body) ? "{}" : body) };
            try
            {
                method.Invoke(Activator.CreateInstance(Type), new object[] { ctx });
                object data = ctx.ResponseData.Data is UFTable ? ((UFTable)ctx.ResponseData.Data).DataTable : ctx.ResponseData.Data;
                context.Response.Write(JsonConvert.SerializeObject(new { Data = data }));
            }
            catch (TargetInvocationException ex)
            {
                context.Response.StatusCode = 500;
                context.Response.Write(JsonConvert.SerializeObject(new { error = new { Message = ex.InnerException.Message, Type = ex.InnerException.GetType().FullName } }));
            }
        }
    }
}
