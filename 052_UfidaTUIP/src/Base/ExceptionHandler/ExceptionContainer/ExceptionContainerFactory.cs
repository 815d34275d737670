/*
 * Always wraps the container in a PageContainer; anything that is not a Page becomes a null page,
 * and its Show then does nothing.
 */
using System.Web;
using System.Web.UI.HtmlControls;

namespace Ufida.T.UIP.Base.ExceptionHandler.ExceptionContainer
{
    class ExceptionContainerFactory
    {
        internal static  IContainer GetContainer(object container)
        {
            return new PageContainer(container as System.Web.UI.Page);
        }
    }
}
