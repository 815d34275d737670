/*
 * Exposes three GET endpoints that pass calls to the retail service obtained from ServiceFactory
 * and wrap each answer in an SMRetailResult envelope. On success, code is "0", data holds the
 * service's return value and message is empty. Any exception becomes code "-1" with the exception
 * text, and it is still returned as an ordinary JSON result, so callers must read code rather than
 * the HTTP status.
 */
using Lanmeria.TP.Web.Http;
using System;
using System.Web.Http;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Logging;
using Ufida.T.SM.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.Aop;

namespace Ufida.T.SM.UIP.WebApi
{
    public class SMNortaRixntroller : TApiControllerBase
    {
        /// <summary>
        /// 获取开放用户
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public IHttpActionResult GetOpenUser()
        {
            // The result object is created before the try so that both the success path and the
            // catch path fill and return the same envelope.
            SMRetailResult result = new SMRetailResult();
            try
            {
                var openUser = ServiceFactory.getService<ISMRetailService>().GetOpenUser();
                result.code = "0";
                result.data = openUser;
                result.message = string.Empty;

                return Json(result);
            }
            catch(Exception e)
            {
                // Only code and message are set on failure; data is not assigned here, so the
                // client learns what went wrong only from the exception message.
                result.code = "-1";
                result.message = e.Message;

                return Json(result);
            }
        }

        /// <summary>
        /// 获取可切换用户
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public IHttpActionResult GetChangeUsers()
        {
            SMRetailResult result = new SMRetailResult();
            try
            {
                var openUserList = ServiceFactory.getService<ISMRetailService>().GetChangeUsers();
                result.code = "0";
                result.data = openUserList;
                result.message = string.Empty;

                return Json(result);
            }
            catch (Exception e)
            {
                result.code = "-1";
                result.message = e.Message;

                return Json(result);
            }
        }

        /// <summary>
        /// 切换开放用户
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        [HttpGet]
        public IHttpActionResult ChangeOpenUser(string userName)
        {
            SMRetailResult result = new SMRetailResult();
            try
            {
                // userName goes to the service without any check here, so a null or empty name
                // reaches the service as given.
                var openUserList = ServiceFactory.getService<ISMRetailService>().ChangeOpenUser(userName);
                result.code = "0";
                result.data = openUserList;
                result.message = string.Empty;

                return Json(result);
            }
            catch (Exception e)
            {
                result.code = "-1";
                result.message = e.Message;

                return Json(result);
            }
        }
    }
}
