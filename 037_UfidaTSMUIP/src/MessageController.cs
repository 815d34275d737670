/*
 * Dispatches a request to the view that MessageViewFactory creates for the MenuCode query
 * parameter. A missing or empty MenuCode throws instead.
 */
using Ufida.T.BAP.Web.MVC;
using System;
using Ufida.T.BAP.Web;


namespace Ufida.T.SM.UIP
{
    public class MessageController : ITController
    {
        public void Execute(RequestContext requestContext)
        {
            var menuCode = requestContext.Page.Request.QueryString["MenuCode"];
            if(string.IsNullOrEmpty(menuCode)){
                throw new Exception("url错误，缺少参数MenuCode!");
            }
            MessageViewFactory.CreateInstance(menuCode).Run(requestContext);
        }
    }
}
