/*
 * Formats a single PlatformException the same way business exceptions are formatted. The
 * constructor looks up a localized template by error code, fills its placeholders and writes the
 * result to DetailMessage, which Message later returns. The alert is always single-line and has no
 * callback.
 */
using System;

using System.Web;
using System.Text.RegularExpressions;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.UIP.Base.ExceptionHandler.ExceptionContainer;

namespace Ufida.T.UIP.ExceptionHandler
{
    internal class PlatformExceptionHandler : Ufida.T.UIP.Base.ExceptionHandler.ExceptionHandlerBase
    {
        Ufida.T.EAP.ErrorInfo.PlatformException _platformException;
        internal PlatformExceptionHandler(Ufida.T.EAP.ErrorInfo.PlatformException exc)
        {
            _platformException = exc;
            // Runs in the constructor so DetailMessage is ready before the base class reads
            // Message.
            this.OrganizeBusinessException();
        }
        private void OrganizeBusinessException()
        {
            string productCode = this.GetProductCode(_platformException);
            this.ArrangeExceptionMessage(productCode, _platformException);
        }

        /// <summary>
        /// Example: "SA_20" gives "SA"; "PU300" has no underscore, so its leading non-digits give
        /// "PU". The result selects the global resource class for the lookup.
        /// </summary>
        private string GetProductCode(PlatformException be)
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
        /// Example: template "{0} of {1} is below {2}" with OperatingValue "3", Variables ["5"] and
        /// UserFieldName "Stock" gives "3 of Stock is below 5". A {0} or a {2}-and-up placeholder
        /// with no supplied value stays in the text.
        /// </summary>
        private void ArrangeExceptionMessage(string productCode, PlatformException ex)
        {
            string reString = HttpContext.GetGlobalResourceObject(productCode, ex.ErrorCode).ToString();
            if (ex.OperatingValue != null)
            {
                reString = reString.Replace("{0}", ex.OperatingValue);
            }
            if (ex.Variables != null)
            {
                // Variables fill {2}, {3} and on, because i is incremented before use; {1} is
                // left for the user field name.
                int i = 1;
                foreach (string item in ex.Variables)
                {
                    reString = reString.Replace("{" + (++i).ToString() + "}", item);
                }
            }
            String userFieldName = ex.UserFieldName;
            reString = reString.Replace("{1}", userFieldName);
            ex.DetailMessage = reString;
        }
        protected override string Title
        {
            get { return _platformException.ErrorCode; }
        }

        protected override string Message
        {
            get { return _platformException.DetailMessage; }
        }

        protected override string OptionArgs
        {
            get
            {
                string icon = "Warning";
                // Information also shows the Error icon; unlisted values keep Warning.
                switch (_platformException.ErrorIcon)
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
                string multiLine = "false";
                return @"{Icon:'" + icon + @"',MultiLine:" + multiLine + "}";
            }
        }

        protected override string Func
        {
            get { return "null"; }
        }
    }
}
