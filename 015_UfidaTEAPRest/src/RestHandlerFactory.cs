/*
 * Picks a handler per request from substrings of the raw URL, checked in order. ?dl gives the
 * method describer, ?idl the interface describer, /api/v1/ the v1 rest handler, and anything else
 * the default handler.
 */
using System;
using System.Web;
using System.Web.SessionState;

namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// Rest处理器工厂，主要用于决定使用哪种RestHandler
    /// </summary>
    public class RestHandlerFactory : IHttpHandlerFactory, IRequiresSessionState
    {
        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            var rawUrl = context.Request.RawUrl;
           
            //如果是测试文档请求
            if (rawUrl.IndexOf("?dl") > 0)
            {
                return new RestDLHandler();
            }
            else if (rawUrl.IndexOf("?idl") > 0)
            {
                return new RestIDLHandler();
            }
            else if (rawUrl.IndexOf("/api/v1/") > 0)
            {
                return new RestHandler("v1");
            }
            return new RestHandler();
        }

        /// <summary>
        /// Nothing to release; every handler returned here is created new per request.
        /// </summary>
        public void ReleaseHandler(IHttpHandler handler)
        {
        }
    }
}
