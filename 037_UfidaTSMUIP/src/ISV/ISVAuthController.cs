/*
 * Exposes session-scoped HTTP actions for listing, saving and deleting ISV authorization records,
 * and for reading ISV infos and REST function lists, each delegating to the cloud service. Every
 * action returns an anonymous object whose success field is 1 with an optional list, or 0 with a
 * text message. Exceptions are logged and turned into that failure shape instead of propagating.
 * The org-scoped actions take the org id from the current user context and return failure with
 * empty text, without calling the service, when it is missing.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using Lanmeria.TP.EAP.Cloud.Interface;
using Lanmeria.TP.Web.Http;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SM.DTO.ISV;
using Ufida.T.SM.Login.UIP.controller;

namespace Ufida.T.SM.UIP.ISV
{
    [SessionAuthorize]
    public class ISVAuthController : TApiControllerBase
    {
        private readonly ICloudService cloudSrv;
        private readonly IUserService userSrv;
        private EAP.Logging.ILog log = EAP.Logging.LogManager.GetLogger("privilege.log", "UserController");

        /// <summary>
        /// Both services are resolved from the service factory each time a controller instance is
        /// constructed, so the actions never see null fields.
        /// </summary>
        public ISVAuthController()
        {
            this.cloudSrv = EAP.Aop.ServiceFactory.getService<ICloudService>();
            this.userSrv = EAP.Aop.ServiceFactory.getService<IUserService>();
        }
        [HttpGet]
        public object GetAuthedList()
        {
            // Casting through object with as yields null, not an exception, when the context user
            // is not a UserInfo; the null-conditional below then makes orgid null.
            UserInfo user = ((object)TPContext.Current.User)
                 as UserInfo;

            string orgid = user?.OrgId;

            // Null, empty and whitespace-only org ids all count as missing.
            if (string.IsNullOrWhiteSpace(orgid))
            {
                return new
                {
                    success = 0,
                    text = ""
                };
            }
            try
            {
                var list = cloudSrv.GetISVAuthedInfos(orgid);
                return new
                {
                    success = 1,
                    list = list
                };
            }
            catch (Exception e)
            {
                // The exception message is both logged and sent back to the client as text.
                log.Error(e.Message, e);
                return new
                {
                    success = 0,
                    text = e.Message
                };
            }
        }
        [HttpPost]
        public object DeleteAuthedInfo(string id)
        {
            try
            {
                // Success 1 is returned only when DeleteISVAuth completes without throwing; the id
                // is passed through as bound from the request.
                cloudSrv.DeleteISVAuth(id);
                return new
                {
                    success = 1
                };
            }
            catch (Exception e)
            {
                log.Error(e.Message, e);
                return new
                {
                    success = 0,
                    text = e.Message
                };
            }
        }
        [HttpGet]
        public object GetISVInfos(string isv)
        {
            try
            {
                // The isv argument goes to the service unchanged and is null if the request omits
                // it.
                var list = cloudSrv.GetISVInfos(isv);
                return new
                {
                    success = 1,
                    list = list
                };
            }
            catch (Exception e)
            {
                log.Error(e.Message, e);
                return new
                {
                    success = 0,
                    text = e.Message
                };
            }
        }
        [HttpGet]
        public object GetUsers()
        {
            try
            {
                List<object> list = new List<object>();
                return new
                {
                    success = 1,
                    list = list
                };
            }
            catch (Exception e)
            {
                log.Error(e.Message, e);
                return new
                {
                    success = 0,
                    text = e.Message
                };
            }
        }

        [HttpGet]
        public object GetFunctions()
        {
            try
            {
                // The list takes no user or org input and is returned exactly as the service gives
                // it.
                var list = cloudSrv.GetRestFunctions();
              
                return new
                {
                    success = 1,
                    list = list
                };
            }
            catch (Exception e)
            {
                log.Error(e.Message, e);
                return new
                {
                    success = 0,
                    text = e.Message
                };
            }
        }
        [HttpPost]
        public object SaveAuth([FromBody] ISVAuthedInfo info)
        {
            UserInfo user = ((object)TPContext.Current.User)
                    as UserInfo;

            string orgid = user?.OrgId;

            if (string.IsNullOrWhiteSpace(orgid))
            {
                return new
                {
                    success = 0,
                    text = ""
                };
            }
            try
            {
                // The org id from the session overwrites whatever the client sent; a null body
                // throws here and comes back as success 0.
                info.OrgId = orgid;
                // A blank User leaves UserName, Mobile, Email and CloudUserId as posted by the
                // client.
                if (!string.IsNullOrWhiteSpace(info.User))
                {
                    // The lookup matches info.User by name, mobile or email in the session user's
                    // data source; a null result would throw when reading Name, so nothing would
                    // be saved.
                    var  u = userSrv.FindByNameMobileEmail(TPContext.Current.User.DataSource,info.User);
                    info.UserName = u.Name;
                    info.Mobile = u.Mobile;
                    info.Email = u.Email;
                    info.CloudUserId = u.CloudUserId;
                }
                // Saving happens only after the org id and any looked-up user details have been
                // applied to info.
                cloudSrv.SaveISVAuth(info);
                return new
                {
                    success = 1
                };
            }
            catch (Exception e)
            {
                log.Error(e.Message, e);
                return new
                {
                    success = 0,
                    text = e.Message
                };
            }
        }
    }
}
