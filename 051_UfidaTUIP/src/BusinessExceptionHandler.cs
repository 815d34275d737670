/*
 * Turns a caught exception into localized messages and shows them in the browser. The constructor
 * stores the exception and sets the thread's UI culture from the session "language" value, so
 * later global resource lookups read that culture. For a BusinessException, the resource class
 * comes from its error code. Its message template and those of its nested business exceptions have
 * their placeholders filled and are stored in DetailMessage. Any other exception gets a message
 * from its Data["ErrorCode"]. ShowMessageBox ties these together by registering one
 * LoadErrorMessageBox startup call on the page.
 */
using System;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.DataStruct.Context;
using System.Collections.Generic;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Text;
using System.Globalization;
using System.Threading;


namespace Ufida.T.UIP
{
    /// <summary>
    /// 异常类
    /// </summary>
    public sealed class BusinessExceptionHandler
    {
        Exception exec = null;

        private BusinessExceptionHandler() { }

        /// <summary>
        ///构造方法
        ///</summary>
        ///<param name="exception">异常</param>
        public BusinessExceptionHandler(Exception exception)
        {
            exec = exception;
            InitializeCulture();
        }

        /// <summary>
        ///获取业务异常类
        /// </summary>
        public BusinessException GetBusinessException()
        {
            // Stays null when the wrapped exception is not a BusinessException, which
            // ShowMessageBox uses to choose the general path.
            BusinessException exception = null;
            if (exec is BusinessException)
            {
                exception = (BusinessException)exec;
                string detailMessage;
                string systemId = string.Empty;
                // systemId collects the letters of the error code, upper case 65..90 and lower
                // case 97..122.
                char[] codeChars = exception.ErrorCode.ToCharArray();
                string code = exception.ErrorCode;
                // A code containing "UA" anywhere uses "UA" as the resource class outright and
                // skips the letter scan.
                if (code.Contains("UA"))
                {//如果包含UA， 字符串不能作自然数递增，替换掉
                    systemId = "UA";
                }
                else
                {
                    // For "AB1_C2" the scan gives "ABC"; digits and the underscore are dropped.
                    for (int i = 0; i < codeChars.Length; i++)
                    {
                        int charCode = Convert.ToInt32(codeChars[i]);
                        if ((charCode >= 65 && charCode <= 90) || (charCode >= 97 && charCode <= 122))
                        {
                            systemId = systemId + Convert.ToChar(charCode);
                        }
                    }
                }
                // Equality means the code held only letters and so has no "_", and the split
                // returns the whole code, e.g. "ABC" stays "ABC".
                if (systemId == code)
                {
                    systemId = code.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries)[0];
                }
                if (exception.BusinessExceptions != null && exception.BusinessExceptions.Count > 0)
                {
                    foreach (BusinessException be in exception.BusinessExceptions)
                    {
                        try
                        {
                            // Nested messages are looked up under the same resource class, each
                            // with the nested exception's own code.
                            detailMessage = HttpContext.GetGlobalResourceObject(systemId, be.ErrorCode).ToString();
                        }
                        catch
                        {
                            // If the lookup throws, the class falls back to the code's text before
                            // its first "_", e.g. "AB1" for "AB1_C2". The new value stays in
                            // systemId for the remaining nested exceptions and for the outer
                            // lookup. A second failure is not caught.
                            systemId = code.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries)[0];
                            detailMessage = HttpContext.GetGlobalResourceObject(systemId, be.ErrorCode).ToString();
                        }
                        if (be.OperatingValue != null)
                        {
                            // {0} is filled from OperatingValue. Variables begin at {2}, because
                            // tagValue starts at 1 and is incremented before use; {1} is left for
                            // the user field name.
                            detailMessage = detailMessage.Replace("{0}", be.OperatingValue);
                        }
                        if (be.Variables != null)
                        {
                            int tagValue = 1;
                            foreach (string str in be.Variables)
                            {
                                // With variables "x" and "y", the template "{2} to {3}" becomes "x
                                // to y".
                                detailMessage = detailMessage.Replace("{" + (++tagValue).ToString() + "}", str);
                            }
                        }
                        string fName = be.UserFieldName;
                        // {1} is replaced after {0} and the variables, so any "{1}" inside text
                        // inserted earlier is replaced as well.
                        detailMessage = detailMessage.Replace("{1}", fName);
                        be.DetailMessage = detailMessage;
                    }
                }
                try
                {
                    // The outer exception's own template goes through the same lookup, fallback
                    // and placeholder steps as the nested ones.
                    detailMessage = HttpContext.GetGlobalResourceObject(systemId, exception.ErrorCode).ToString();
                }
                catch 
                {
                    systemId = code.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    detailMessage = HttpContext.GetGlobalResourceObject(systemId, exception.ErrorCode).ToString();
                }
                if (exception.OperatingValue != null)
                {
                    detailMessage = detailMessage.Replace("{0}", exception.OperatingValue);
                }
                if (exception.Variables != null)
                {
                    int tagValue = 1;
                    foreach (string str in exception.Variables)
                    {
                        detailMessage = detailMessage.Replace("{" + (++tagValue).ToString() + "}", str);
                    }
                }
                string fieldName = exception.UserFieldName;
                detailMessage = detailMessage.Replace("{1}", fieldName);
                exception.DetailMessage = detailMessage;
            }
            return exception;
        }

        /// <summary>
        ///获取通用异常类
        ///</summary>
        public Exception GetGeneralException()
        {
            // The first three characters of the code name the resource class, e.g. "ABC0001" is
            // read from class "ABC". A code shorter than three characters makes Substring throw.
            if (exec.Data["ErrorCode"] != null)
            {
                string code = exec.Data["ErrorCode"].ToString();
                string detailMessage = HttpContext.GetGlobalResourceObject(code.Substring(0, 3), code).ToString();
                // An existing non-null entry is overwritten, otherwise one is added; the exception
                // itself is returned either way.
                if (exec.Data["detailMessage"] != null)
                {
                    exec.Data["detailMessage"] = detailMessage;
                }
                else
                {
                    exec.Data.Add("detailMessage", detailMessage);
                }
                return exec;
            }
            return exec;
        }

        private void InitializeCulture()
        {
            // Appending string.Empty turns a missing session value into "", so the culture is left
            // unchanged when no language is stored.
            if ((TPContext.Current.Session["language"] + string.Empty) != string.Empty)
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(TPContext.Current.Session["language"].ToString());
            }
        }

        public void ShowMessageBox(System.Web.UI.Page p)
        {
            BusinessException ex = this.GetBusinessException();
            StringBuilder sb = new StringBuilder();
            // A null result means a non-business exception, which is shown under the fixed title
            // "系统异常" with its Message.
            if (ex != null)
            {
                sb.Append(this.GetClientScriptString(ex.ErrorCode, ex.DetailMessage, ex.BusinessExceptions));
            }
            else
            {
                Exception e = this.GetGeneralException();
                sb.Append(this.GetClientScriptString("系统异常", e.Message, null));
            }
            // Only the first script registered on a page under "error_js" is kept; later calls in
            // the same request add nothing.
            if (!p.ClientScript.IsStartupScriptRegistered("error_js"))
            {
                p.ClientScript.RegisterStartupScript(typeof(Page), "error_js", sb.ToString(), true);
            }
        }

        private string GetClientScriptString(string code, string detail, IList<BusinessException> excs)
        {
            // Produces a call such as LoadErrorMessageBox("E1","main$sub1$sub2",true). Nested
            // detail messages follow the main one, each after a "$", and the last argument is true
            // only when nested exceptions exist.
            string script = @"LoadErrorMessageBox(""{0}"",""{1}"",{2});";
            Boolean isShowMore = false;
            System.Text.StringBuilder detailstr = new System.Text.StringBuilder();

            detailstr.Append(detail);
            if (excs != null && excs.Count > 0)
            {
                isShowMore = true;
                foreach (BusinessException be in excs)
                {
                    detailstr.Append("$");
                    detailstr.Append(be.DetailMessage);
                }
            }
            // Both strings are JavaScript-encoded so quotes in messages cannot end the literal,
            // and the boolean is lower-cased to form a script literal.
            return string.Format(script, HttpUtility.JavaScriptStringEncode(code), HttpUtility.JavaScriptStringEncode(detailstr.ToString()), isShowMore.ToString().ToLower());
        }


    }
}
