using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ufida.T.IR.DTO;

namespace Ufida.T.BAP.Web.Base.AjaxAction
{
    /// <summary>
    /// The web app's door to a template controller's [AjaxAction]: POST ajaxaction/&lt;controller type&gt;,&lt;assembly&gt;.ashx?action=Name
    /// with the request data as a JSON object; the controller runs the action and its response data is written as JSON.
    /// A tree-card page's target (e.g. 024's PlanOption, menu ARAP0601) takes the posted context and runs the action or service call named.
    /// </summary>
    public class AjaxActionHandler : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            object result;
            try
            {
                object target = Activator.CreateInstance(Type.GetType(Path.GetFileNameWithoutExtension(context.Request.FilePath), true), true);
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                if (target is TreeCardTargetBase)
                    result = ((TreeCardTargetBase)target).RunAction(context.Request["action"], body.Trim().Length > 0 ? JObject.Parse(body) : new JObject());
                else
                {
                    AjaxActionContext ctx = new AjaxActionContext();
                    if (body.Trim().Length > 0) ctx.RequestData = JsonConvert.DeserializeObject<Dictionary<string, object>>(body);
                    // a grid's rows (an array of objects) reach the action as the table it reads
                    foreach (string key in ctx.RequestData.Keys.Where(k => ctx.RequestData[k] is JArray && ((JArray)ctx.RequestData[k]).Count > 0 && ((JArray)ctx.RequestData[k]).All(t => t is JObject)).ToList())
                        ctx.RequestData[key] = ((JArray)ctx.RequestData[key]).ToObject<DataTable>();
                    result = ((ControllerBase)target).RunAjaxAction(context.Request["action"], ctx).ResponseData;
                }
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
