/*
 * Carries an error code and an HTTP status, which is 400 unless set otherwise, and builds the body
 * a render writes for the error. GetRenderContent gives a fixed Code/Message/Detail/exDetail
 * object. GetRenderContentV1 gives a dictionary whose keys appear only when they have values. Both
 * show stack traces only for local requests with IsDebug=1, and otherwise strip diagnostic keys
 * from the Data they report. The V1 path also wraps exceptions stored in Data as new
 * RestExceptions and renders them as nested dictionaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using Ufida.T.EAP.ErrorInfo;
namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// Rest处理过程中的业务异常
    /// </summary>
    public class RestException : Exception
    {

        public RestException(string code, string message)
            : this(code, message, null)
        {
            StatusCode = 400;
        }

        public RestException(string code, string message, Exception innerException)
            : base(message, innerException)
        {
            this.Code = code;
            this.StatusCode = 400;
        }

        public string Code { get; private set; }

        public int StatusCode { get; set; }

        public Dictionary<string, object> GetRenderContentV1()
        {
            var renderContent = new Dictionary<string, object>();
            // Debug needs both a local request and IsDebug exactly equal to 1. This reads
            // HttpContext.Current, so the method must run inside a request.
            var isDebug = HttpContext.Current.Request.IsLocal && HttpContext.Current.Request["IsDebug"] != null && HttpContext.Current.Request["IsDebug"].ToString() == "1";

            // An empty code is left out, so a wrapped plain exception renders with only its
            // message.
            if (!string.IsNullOrEmpty(Code))
            {
                renderContent.Add("code", Code);
            }
            renderContent.Add("message", this.Message);
            // Example: outside debug, with only an errorCode entry in Data, the key is removed and
            // GetDataV1 returns null, so the body holds just code and message.
            var data = GetDataV1(isDebug);
            if (data != null)
                renderContent.Add("data", data);
            if (isDebug)
                renderContent.Add("excaption", InnerException != null ? InnerException.StackTrace + "\r\n" + this.StackTrace : this.StackTrace);
            return renderContent;
        }

        public object GetRenderContent()
        {
            object renderContent = null;
            var isDebug = HttpContext.Current.Request.IsLocal && HttpContext.Current.Request["IsDebug"] != null && HttpContext.Current.Request["IsDebug"].ToString() == "1";

            if (isDebug)
            {
                renderContent = new
                {
                    Code = this.Code,
                    Message = this.Message,
                    Detail = GetData(isDebug),
                    exDetail = InnerException != null ? InnerException.StackTrace + "\r\n" + this.StackTrace : this.StackTrace
                };
            }
            else
            {
                renderContent = new
                {
                    Code = this.Code,
                    Message = this.Message,
                    Detail = GetData(),
                    exDetail = ""
                };
            }
            return renderContent;
        }


        /// <summary>
        /// A token entry in Data wins and is returned alone as a string. Otherwise this exception's
        /// Data is used, or the inner exception's when this one has none.
        /// </summary>
        private object GetData(bool isDebug = false)
        {
            IDictionary data = null;
            if (this.Data != null && this.Data.Count > 0)
            {
                if (this.Data.Contains("token"))
                    return Data["token"].ToString();
                data = this.Data;
            }

            else
            {
                if (InnerException != null && InnerException.Data != null && InnerException.Data.Count > 0)
                    data = InnerException.Data;
                
            }
            // Outside debug, the three keys are removed from the exception's own Data dictionary,
            // so they are gone for any later reader.
            if (data != null)
            {
                if (!isDebug && data.Contains("errorCode"))
                    data.Remove("errorCode");
                if (!isDebug && data.Contains("ServiceStackTrace"))
                    data.Remove("ServiceStackTrace");
                if (!isDebug && data.Contains("Variables"))
                    data.Remove("Variables");
            }
            return data;
        }


        private object GetDataV1(bool isDebug = false)
        {
            IDictionary data = null;
            if (this.Data != null && this.Data.Count > 0)
            {
                if (this.Data.Contains("token"))
                    return Data["token"].ToString();
                data = this.Data;
            }

            else
            {
                if (InnerException != null && InnerException.Data != null && InnerException.Data.Count > 0)
                    data = InnerException.Data;
                
            }
            if (data != null)
            {
                if (!isDebug && data.Contains("errorCode"))
                    data.Remove("errorCode");
                if (!isDebug && data.Contains("ServiceStackTrace"))
                    data.Remove("ServiceStackTrace");
                if (!isDebug && data.Contains("Variables"))
                    data.Remove("Variables");
                // Keys are copied to an array first because data[key] is reassigned inside the
                // loop, which would break an enumerator over Keys. Every key must be a string for
                // CopyTo into string[] to succeed.
                if(data.Keys.Count>0)
                {
                    string[] keys = new string[data.Keys.Count];
                    //将字典的所有key导出到key变量中
                    data.Keys.CopyTo(keys, 0);
                    foreach (string key in keys)
                    {
                        var item = data[key];
                        // A BusinessException becomes a RestException with its ErrorCode and a
                        // resource text formatted with Variables, falling back to its own Message.
                        // A non-empty OperatingValue first replaces Variables with a one-item
                        // list. GetRenderContentV1 then reaches the business exception's Data as
                        // the inner exception's.
                        if (item is BusinessException)
                        {
                            var businesse = item as BusinessException;
                            if (!string.IsNullOrEmpty(businesse.OperatingValue))
                            {
                                businesse.Variables = new List<string>();
                                businesse.Variables.Add(businesse.OperatingValue);
                            }
                               
                            var message=ResxHelper.GetResxValue(businesse.ErrorCode, businesse.Variables);
                            if(string.IsNullOrEmpty(message))
                                message = businesse.Message;
                            var exception_re = new RestException(businesse.ErrorCode, message, businesse);
                            data[key] = exception_re.GetRenderContentV1();
                            
                        }
                        else if (item is Exception)
                        {
                            var exception = item as Exception;
                            var exception_re = new RestException("", exception.Message, exception);
                            data[key] = exception_re.GetRenderContentV1();
                        }
                    }
                }
                else
                {
                    // An empty dictionary becomes null, so the caller omits the data key.
                    data = null;
                }
                    
                
            }
            return data;
        }


    }
}
