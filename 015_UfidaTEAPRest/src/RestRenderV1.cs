/*
 * Turns the results of one REST call into a single HTTP response. Begin resets the buffered state,
 * each Write call adds one item to the buffer, and End serializes the buffer, optionally wraps it
 * in a callback call, writes it and ends the response, so calls must run in that order. An
 * exception passed to Write is converted into a RestException, which supplies both the status code
 * and the error item. A byte array skips the buffer and is streamed to the output directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Web;
using System.Reflection;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// 根据输出约定进行结果展现
    /// </summary>
    public class RestRenderV1 : IRestRender
    {
        /// <summary>
        /// Captured when the instance is built, so a renderer is bound to the request that was
        /// current at that moment.
        /// </summary>
        private HttpContext _context = HttpContext.Current;
        /// <summary>
        /// Rendered items in the order Write added them; it is created only by Begin, so Write and
        /// End need Begin first.
        /// </summary>
        private ArrayList _contents;
        /// <summary>
        /// The last converted error, kept apart so that multi-result output can also expose it as
        /// the Error member.
        /// </summary>
        private object _lastErrorContent;
        private bool _hasError = false;

        #region 属性

        /// <summary>
        /// 获取或设置输出的ContentType
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// 获取或设置是否输出的内容是复合结果（多个结果）。
        /// 根据此属性决定是直接发送content对象出去，还是封装到Response对象后面发送
        /// </summary>
        public bool IsMultil { get; set; }

        /// <summary>
        /// 获取或设置HttpResponse的状态码
        /// </summary>
        public int StatusCode { get; set; }
        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public RestRenderV1()
        {
            this.IsMultil = false;
            this.ContentType = "application/json";
        }
        #endregion

        #region IRestRender成员

        /// <summary>
        /// 开始处理结果进行展现
        /// </summary>
        public void Begin()
        {
            _hasError = false;
            _lastErrorContent = null;
            _contents = new ArrayList();
        }

        /// <summary>
        /// 结束处理，展现处理结果
        /// </summary>
        public void End()
        {
            _context.Response.Clear();

            // With an empty buffer this empty string is still written, with the content type set,
            // before the response ends.
            string content = string.Empty;
            if (_contents.Count > 0)
            {
                // The status code is applied only when an error was recorded; otherwise the
                // response keeps whatever status it already had.
                if (_hasError)
                {
                    HttpContext.Current.Response.StatusCode = this.StatusCode;
                    HttpContext.Current.Response.TrySkipIisCustomErrors = true;
                }
                object result = null;
                if (!this.IsMultil)
                {
                    // In single mode only the first buffered item is serialized and any later
                    // items are left out.
                    result = _contents[0];
                }
                else
                {
                    if (_hasError)
                    {
                        result = new
                        {
                            Ret = _contents,
                            Error = _lastErrorContent
                        };
                    }
                    else
                    {
                        result = new
                        {
                            Ret = _contents
                        };
                    }
                }

                content = RestSerializer.Serialize(result);
                
                // Example: callback "app.cb" with status 500 gives
                // app.cb({status:500,responseText:X}), where X is the already serialized result
                // serialized a second time.
                string callback = _context.Request["callback"];
                // Names that fail the identifier check are ignored, and the plain serialized
                // result is sent instead.
                if (callback != null && IsCallbackName(callback))
                {
                    content = string.Format("status:{0},responseText:{1}", _context.Response.StatusCode, RestSerializer.Serialize(content));
                    content = "{" + content + "}";
                    content = string.Format("{0}({1})", callback, content);
                }
            }
            _context.Response.ContentType = this.ContentType;
            _context.Response.ContentEncoding = Encoding.UTF8;
            _context.Response.Write(content);
            _context.Response.End();
        }

        public void Write(object content)
        {
            // An empty key means the item is added as it is, without a named wrapper.
            Write("", content);
        }
       
        public void Write(string key, object content)
        {
            // Byte arrays go straight to the output stream and never enter the buffer, so End
            // later clears them along with the rest of the response.
            if (content != null && content is byte[])
            {
                RenderBytes(content as byte[]);
                return;
            }
            if (content is Exception)
            {
                Write(content as Exception);
                return;
            }
            // Any content whose text form equals this marker produces no output.
            if (content != null && content.ToString() == "--Void")
            {
                return;
            }

            if (string.IsNullOrEmpty(key))
            {
                _contents.Add(content);
            }
            else
            {
                // A named item becomes a one-entry dictionary; for example, Write("count", 5) adds
                // {"count": 5}.
                _contents.Add(new Dictionary<string, object> { { key, content } });
            }
        }

        /// <summary>
        /// Maps each supported exception shape to a RestException, checking the branches in order,
        /// and then records its status code and render content. The first matching branch wins, so
        /// a RestException that wraps a BusinessException is used as it is.
        /// </summary>
        private void Write(Exception ex)
        {
            _hasError = true;
            RestException foundException = null;
            if (ex is BusinessException)
            {
                BusinessException bse = ex as BusinessException;
                // A non-empty OperatingValue replaces any existing Variables with a one-item list,
                // which then fills the resource message.
                if (!string.IsNullOrEmpty(bse.OperatingValue))
                {
                    bse.Variables = new List<string>();
                    bse.Variables.Add(bse.OperatingValue);
                }
                foundException = new RestException(bse.ErrorCode, ResxHelper.GetResxValue(bse.ErrorCode, bse.Variables), bse);
            }
            else if (ex is ThreadAbortException)
            {
                //线程终止异常
                _hasError = _lastErrorContent != null;
                return;
            }
            else if (ex is SessionException)
            {
                foundException = new RestException("EXSM0005", "会话过期请重新登录");
            }
            else if (ex is TargetInvocationException)
            {
                #region TargetInvocationException
                TargetInvocationException target = ex as TargetInvocationException;
                // A TargetInvocationException usually wraps the real failure, so the inner
                // exception is used when it is present.
                Exception exception = target.InnerException == null ? target : target.InnerException;

                if (exception is BusinessException)
                {
                    BusinessException bse = exception as BusinessException;
                    if (!string.IsNullOrEmpty(bse.OperatingValue))
                    {
                        bse.Variables = new List<string>();
                        bse.Variables.Add(bse.OperatingValue);
                    }
                    string errorMsg = ResxHelper.GetResxValue(bse.ErrorCode, bse.Variables);
                    // When no resource text is found for the error code, the exception's own
                    // message is used instead.
                    if (string.IsNullOrEmpty(errorMsg))
                    {
                        errorMsg = bse.Message;//内错误信息更准确
                    }
                    foundException = new RestException(bse.ErrorCode, errorMsg, bse);
                }
                else
                {
                    foundException = new RestException("", exception.Message, exception);
                }
                #endregion
            }
            else if (ex is RestException)
            {
                foundException = ex as RestException;
            }
            else if (ex.InnerException is BusinessException)
            {
                BusinessException bse = ex.InnerException as BusinessException;
                if (!string.IsNullOrEmpty(bse.OperatingValue))
                {
                    bse.Variables = new List<string>();
                    bse.Variables.Add(bse.OperatingValue);
                }
                foundException = new RestException(bse.ErrorCode, ResxHelper.GetResxValue(bse.ErrorCode, bse.Variables), bse);
            }
            else //其他异常
            {
                foundException = new RestException("", ex.Message, ex.InnerException);
            }

            // The status code is saved here so that End can apply it to the response.
            this.StatusCode = foundException.StatusCode;
            _lastErrorContent = foundException.GetRenderContentV1();
            // The error also goes into the result list, so in single mode it is the output only if
            // nothing was written before it.
            _contents.Add(_lastErrorContent);

            LogHelper.Error(ex);
        }

        private static bool IsCallbackName(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            // Each dot-separated part must be non-empty, made of letters, '_' or '$', and may
            // contain digits only after its first character; "app.cb1" passes, while "1cb" and
            // "a..b" fail.
            foreach (string part in name.Split('.'))
            {
                if (part.Length == 0) return false;
                for (int i = 0; i < part.Length; i++)
                {
                    char c = part[i];
                    bool ok = char.IsLetter(c) || c == '_' || c == '$' || (i > 0 && char.IsDigit(c));
                    if (!ok) return false;
                }
            }
            return true;
        }

        private void RenderBytes(byte[] data)
        {
            try
            {
                _context.Response.ClearContent();
                _context.Response.ContentType = "application/octet-stream";
                _context.Response.OutputStream.Write(data, 0, data.Length);
                _context.Response.Flush();
            }
            catch (Exception)
            {
            }
        }
        #endregion

    }
}
