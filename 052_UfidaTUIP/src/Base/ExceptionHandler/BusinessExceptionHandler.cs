/*
 * Turns a BusinessException, and any child exceptions it carries, into a localized alert. The
 * constructor looks up each exception's text in a global resource chosen by its error code, fills
 * in the placeholders and stores the result back in DetailMessage. The properties the base class
 * reads later then join those messages and pick the icon. All message work happens once, in the
 * constructor, before the base class asks for Title or Message.
 */
using System;
using Ufida.T.EAP.ErrorInfo;
using System.Web;
using System.Text.RegularExpressions;
using System.Text;

namespace Ufida.T.UIP.Base.ExceptionHandler
{
    internal class BusinessExceptionHandler : ExceptionHandlerBase
    {
        private BusinessException businessException;
        /// <summary>
        /// True when the exception carries a non-empty BusinessExceptions list; it adds the child
        /// lines to Message and makes OptionArgs report MultiLine:true.
        /// </summary>
        private bool isMultiException = false;

        internal BusinessExceptionHandler(BusinessException _exc)
        {
            this.businessException = _exc;
            // This flag must be set before OrganizeBusinessException runs, because that method
            // reads it to decide whether to format the children.
            if (businessException.BusinessExceptions != null && businessException.BusinessExceptions.Count > 0)
            {
                isMultiException = true;
            }
            OrganizeBusinessException();
        }

        #region 方法

        /// <summary>
        /// The parent is formatted first and then each child in list order, and Message later joins
        /// them in that same order.
        /// </summary>
        private void OrganizeBusinessException()
        {
            string productCode = this.GetProductCode(businessException);
            this.ArrangeExceptionMessage(productCode, businessException);
            if (isMultiException)
            {
                foreach (BusinessException be in businessException.BusinessExceptions)
                {
                    string childProductCode = this.GetProductCode(be);
                    this.ArrangeExceptionMessage(childProductCode, be);
                }
            }
        }

        /// <summary>
        /// Takes the text before the first underscore, e.g. "UA_001" gives "UA". When there is no
        /// underscore past position zero, it uses the leading run of non-digits, e.g. "GL1001"
        /// gives "GL". The result names the global resource class to search.
        /// </summary>
        private string GetProductCode(BusinessException be)
        {
            int index = be.ErrorCode.IndexOf("_");
            if (index > 0)
            {
                return be.ErrorCode.Substring(0, index);
            }
            Regex r = new Regex(@"\D*");
            return r.Match(be.ErrorCode).Value;
        }

        /// <summary>
        /// Looks up the template under the product class, using the full error code as the key.
        /// Example: template "{1} {0} must not exceed {2}" with OperatingValue "5", Variables
        /// ["10"] and UserFieldName "Qty" gives "Qty 5 must not exceed 10".
        /// </summary>
        private void ArrangeExceptionMessage(string productCode, BusinessException ex)
        {
            string reString = HttpContext.GetGlobalResourceObject(productCode, ex.ErrorCode).ToString();
            if (ex.OperatingValue != null)
            {
                reString = reString.Replace("{0}", ex.OperatingValue);
            }
            if (ex.Variables != null)
            {
                // Variables fill {2} onward, because of the pre-increment; {1} is left for
                // the user field name.
                int i = 1;
                foreach (string item in ex.Variables)
                {
                    reString = reString.Replace("{" + (++i).ToString() + "}", item);
                }
            }
            String userFieldName = ex.UserFieldName;
            // This runs last, so any "{1}" inside an operating value or variable is replaced too;
            // a null user field name removes the placeholder.
            reString = reString.Replace("{1}", userFieldName);
            ex.DetailMessage = reString;
        } 
        #endregion
        protected override string Title
        {
            get { return businessException.ErrorCode; }
        }

        protected override string Message
        {
            get {
                if (isMultiException)
                {
                    // Children follow the parent. Each is preceded by the verbatim two characters
                    // backslash and n, not by a newline character.
                    StringBuilder result = new StringBuilder();
                    result.Append(businessException.DetailMessage);
                    foreach (BusinessException be in businessException.BusinessExceptions)
                    {
                        result.Append(@"\n");
                        result.Append(be.DetailMessage);
                    }
                    return result.ToString();
                }
                else
                {
                    return businessException.DetailMessage;
                }
                 }
        }

        protected override string OptionArgs
        {
            get
            {
                string icon = "Warning";
                // Warning stays Warning, Information and Error both show Error, and any other
                // value keeps the Warning default.
                switch (businessException.ErrorIcon)
                {
                    case ErrorIcon.Warning:
                        icon = "Warning";
                        break;
                    case ErrorIcon.Information:
                    case ErrorIcon.Error:
                        icon = "Error";
                        break;
                    default:
                        break;
                }
                // Lowercased so it forms a JavaScript true/false literal; the whole object text is
                // put into the alert call unescaped.
                string multiLine = isMultiException.ToString().ToLower();
                return @"{Icon:'" + icon + @"',MultiLine:" + multiLine + "}";
            }
        }

        protected override string Func
        {
            // The JavaScript literal null, so the alert gets no callback.
            get { return "null"; }
        }
    }
}
