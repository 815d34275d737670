/*
 * Container whose Show ignores the script it receives, so nothing is rendered.
 */
using System.Web;
using System.Web.UI.HtmlControls;

namespace Ufida.T.UIP.Base.ExceptionHandler.ExceptionContainer
{
    internal class AjaxManagerContainer : IContainer
    {
        #region IContainer 成员

        public void Show(string exception)
        {
        }

        #endregion
    }
}
