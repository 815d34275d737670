/*
 * Collects the results of one REST request and writes them as the HTTP response in a single step.
 * Begin resets the buffer, and each Write adds either one {key: value} entry or an error entry.
 * End serializes the first entry or, when IsMultil is set, all entries under Ret, wraps the text
 * for JSONP when asked, and ends the response. Begin must run before Write or End, because the
 * entry list is created only there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json.Linq;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// 缺省(非v1)结果展现：成功为{"Value":结果}，失败以状态码999返回{"Error":{Code,Message,Detail,exDetail,Data}}，
    /// 复合结果为{"Ret":[...]}；callback参数为合法函数名时以JSONP输出
    /// </summary>
    public class RestRender : IRestRender
    {
        /// <summary>
        /// One single-key dictionary per Write call, kept in call order.
        /// </summary>
        private ArrayList _contents;
        /// <summary>
        /// Set by any error entry; only then is StatusCode applied to the response.
        /// </summary>
        private bool _hasError = false;

        public string ContentType { get; set; }

        /// <summary>
        /// Set by the request parser when Api holds a JSON array; while false, End writes only the
        /// first entry even if more were added.
        /// </summary>
        public bool IsMultil { get; set; }

        public int StatusCode { get; set; }

        public RestRender()
        {
            this.IsMultil = false;
            this.ContentType = "application/json";
        }

        public void Begin()
        {
            _hasError = false;
            _contents = new ArrayList();
        }

        public void End()
        {
            HttpContext context = HttpContext.Current;
            context.Response.Clear();
            string content = string.Empty;
            // With no entries the body stays empty, but the content type and encoding are still
            // set.
            if (_contents.Count > 0)
            {
                if (_hasError)
                {
                    context.Response.StatusCode = this.StatusCode;
                    // Keeps IIS from replacing the body of the 999 response with its own error
                    // page.
                    context.Response.TrySkipIisCustomErrors = true;
                }
                // Two calls where the second fails give {"Ret":[{"Value":1},{"Error":{...}}]},
                // with status 999 for the whole response.
                content = RestSerializer.Serialize(this.IsMultil ? new { Ret = _contents } : _contents[0]);
                string callback = context.Request["callback"];
                // Only a callback made of identifiers joined by dots, such as app.onData, is used;
                // callback=cb gives cb({...}), and any other value is ignored so plain JSON is
                // written.
                if (callback != null && Regex.IsMatch(callback, @"^[A-Za-z_$][\w$]*(\.[A-Za-z_$][\w$]*)*$"))
                {
                    content = string.Format("{0}({1})", callback, content);
                }
            }
            context.Response.ContentType = this.ContentType;
            context.Response.ContentEncoding = Encoding.UTF8;
            context.Response.Write(content);
            context.Response.End();
        }

        public void Write(object content)
        {
            Write("Value", content);
        }

        public void Write(string key, object content)
        {
            if (content is Exception)
            {
                Write(content as Exception);
                return;
            }
            // --Void is the marker RestServiceRunner returns for void methods, and it is written
            // as a null value.
            if (content != null && content.ToString() == "--Void")
            {
                content = null;
            }
            _contents.Add(new Dictionary<string, object> { { key, content } });
        }

        private void Write(Exception ex)
        {
            // MethodInfo.Invoke wraps exceptions thrown by the service; one level is unwrapped so
            // the service's own exception is reported.
            if (ex is TargetInvocationException && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            RestException restEx = ex as RestException;
            if (restEx == null && ex is BusinessException)
            {
                BusinessException bse = ex as BusinessException;
                // A business exception takes its code from ErrorCode and its message from the
                // resource text filled with its variables, falling back to the exception message
                // when no text is found.
                restEx = new RestException(bse.ErrorCode, ResxHelper.GetResxValue(bse.ErrorCode, bse.Variables) ?? bse.Message, bse);
            }
            else if (restEx == null)
            {
                restEx = new RestException("", ex.Message, ex);
            }
            _hasError = true;
            this.StatusCode = 999;
            // RestCaller读取Error.Code及Error.Data(如EXSM0004的令牌)
            JObject error = JObject.FromObject(restEx.GetRenderContent());
            // Data receives the same content as Detail.
            error["Data"] = error["Detail"];
            _contents.Add(new Dictionary<string, object> { { "Error", error } });
            LogHelper.Error(ex);
        }
    }
}
