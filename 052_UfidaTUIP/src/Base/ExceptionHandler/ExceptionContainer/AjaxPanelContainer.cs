/*
 * Container with an empty Show; the alert script it is given is discarded.
 */
using System.Web;

namespace Ufida.T.UIP.Base.ExceptionHandler.ExceptionContainer
{
    internal class AjaxPanelContainer : IContainer
    {
        #region IContainer 成员

        public void Show(string exc)
        {
        }

        #endregion
    }
}
