using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using Newtonsoft.Json;

namespace Ufida.T.BAP.Web.Base.AjaxAction
{
    /// <summary>
    /// The web app's door to a template controller's [AjaxAction]: POST ajaxaction/&lt;controller type&gt;,&lt;assembly&gt;.ashx?action=Name
    /// with the request data as a JSON object; the controller runs the action and its response data is written as JSON.
    /// </summary>
    public class AjaxActionHandler : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            object result;
            try
            {
                ControllerBase controller = (ControllerBase)Activator.CreateInstance(Type.GetType(Path.GetFileNameWithoutExtension(context.Request.FilePath), true), true);
                AjaxActionContext ctx = new AjaxActionContext();
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                if (body.Trim().Length > 0) ctx.RequestData = JsonConvert.DeserializeObject<Dictionary<string, object>>(body);
                result = controller.RunAjaxAction(context.Request["action"], ctx).ResponseData;
            }
            catch (Exception ex)
            {
                Exception e = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                result = new { error = new { Message = e.Message, Type = e.GetType().FullName } };
            }
            context.Response.ContentType = "application/json";
            context.Response.Write(JsonConvert.SerializeObject(result));
        }
    }
}
