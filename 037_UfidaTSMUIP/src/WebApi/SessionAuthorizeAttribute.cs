/*
 * Authorization filter that lets an action through when the action or its controller carries
 * AllowAnonymous, and otherwise requires the current context user to be logged in. When the user
 * is not logged in, it throws SessionException rather than returning an unauthorized response.
 * fetchResult is a serializable holder for a type code, a message and a result string.
 */
using Lanmeria.TP.Web.Http;
using System;
using System.Web.Http;
using System.Web.Http.Controllers;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.TPTask.DTO;
using Ufida.T.EAP.TPTask.Interface;
using System.Collections.Concurrent;
 
namespace Ufida.T.SM.UIP.WebApi
{
    [Serializable]
    class fetchResult
    {
        public int type;
        public string message;
        public string resultdata;
    }

    public class SessionAuthorizeAttribute : AuthorizeAttribute
    {
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            // The cast assumes the action descriptor is a ReflectedHttpActionDescriptor; the true
            // flag also finds AllowAnonymous inherited from base methods or classes.
            if (((System.Web.Http.Controllers.ReflectedHttpActionDescriptor)actionContext.ActionDescriptor).MethodInfo.IsDefined(typeof(AllowAnonymousAttribute), true) ||
                actionContext.ActionDescriptor.ControllerDescriptor.ControllerType.IsDefined(typeof(AllowAnonymousAttribute), true))
            {
                return;
            }

            if (!TPContext.Current.User.IsLogin)
            {
                throw new SessionException();
            }
        }
    }
}
