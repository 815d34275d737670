/*
 * Reports a PermissionException by replacing the response with a page that shows a fixed
 * no-permission alert; GetMessage returns the same fixed text.
 */
using System.Web;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.UIP.Base.ExceptionHandler.ExceptionContainer;

namespace Ufida.T.UIP.Base.ExceptionHandler
{
    public class PrivilegeExceptionHandler : IExceptionHandler
    {
        private PermissionException privilegeException;
        public PrivilegeExceptionHandler(PermissionException exc)
        {
            this.privilegeException = exc;
        }

        #region IExceptionHandler 成员

        public string GetMessage()
        {
            return "没有权限";
        }

        public void Handle(object container)
        {
            // Runs at once rather than waiting for the document, relying on MessageBox.js, which
            // HtmlPageBuilder always includes.
            string startupScript = @"
                    (function(){
                        MessageBox.Alert('提示','没有权限');
                    })();
            ";

            new Ufida.T.UIP.Base.ExceptionHandler.HtmlPageBuilder(container as System.Web.UI.Control).Build("", startupScript);
        }
        #endregion
    }
}
