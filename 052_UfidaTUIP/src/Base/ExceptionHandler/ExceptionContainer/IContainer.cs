/*
 * Output target that receives a finished JavaScript snippet and delivers it to the browser.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Ufida.T.UIP.Base.ExceptionHandler;

namespace Ufida.T.UIP.Base.ExceptionHandler.ExceptionContainer
{
    internal interface IContainer
    {
        void Show(string exception);       
    }

}
