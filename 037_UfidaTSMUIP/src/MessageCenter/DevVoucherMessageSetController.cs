/*
 * Exposes the settings service behind voucher-message subscriptions as Web API actions, and also
 * serves as the endpoint that receives those messages. Each settings action resolves
 * IDevVoucherMessageSet from ServiceFactory on every call and passes its arguments straight
 * through. It wraps the reply in a ResultBase. A thrown exception becomes an error code plus the
 * exception message, instead of an HTTP failure. Get and Post form the receiving side: both first
 * check the nonce, timestamp, token and signature through CheckSignature. Get answers the URL
 * handshake, and Post accepts a pushed message body and writes it to a log file.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Logging;
using Ufida.T.SM.DTO.MessageCenter;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.SM.Upgrade.Interface;
using System;
using System.Collections.Generic;
using System.Web.Http;
using Lanmeria.TP.Web.Http;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Net.Http;

namespace Ufida.T.SM.UIP.MessageCenter
{
    internal class DevVoucherMessageSetController: TApiControllerBase
    {
        /// <summary>
        /// Logger bound to a relative log path; Post writes each accepted message body here, and no
        /// other action uses it.
        /// </summary>
        private ILog logRecDevVouMsg = LogManager.GetLogger(@"..\logs\devvouchermsg.log", "DevVoucherMessageSetController");

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="jsonStr"></param>
        /// <returns></returns>
        [HttpPost]
        public ResultBase Save([FromBody]string jsonStr)
        {
            // Only the catch block changes this object's code, so a normal return carries whatever
            // ResultBase holds by default.
            ResultBase result = new ResultBase();
            try
            {
                // Malformed JSON throws here, before the service is resolved, and is reported
                // through the catch like any service error.
                DevVoucherMessageSetVM dvvmsVM = JsonConvert.DeserializeObject<DevVoucherMessageSetVM>(jsonStr);
                IDevVoucherMessageSet dvvms = ServiceFactory.getService<IDevVoucherMessageSet>();
                dvvms.Save(dvvmsVM);
            }
            catch (Exception e)
            {
                // Only the message text reaches the caller; the stack trace is dropped and nothing
                // is logged.
                result.SetCodeType(ResultCode.Error, MsgType.ErrorMsg, e.Message);

            }
            return result;
        }

        /// <summary>
        /// 保存前，判断是否存在
        /// </summary>
        /// <param name="jsonStr"></param>
        /// <returns></returns>
        [HttpPost]
        public ResultBase IsExist([FromBody]string jsonStr)
        {
            ResultBase result = new ResultBase();
            try
            {
                DevVoucherMessageSetVM dvvmsVM = JsonConvert.DeserializeObject<DevVoucherMessageSetVM>(jsonStr);
                IDevVoucherMessageSet dvvms = ServiceFactory.getService<IDevVoucherMessageSet>();
                // Data carries the service's answer unchanged, so the client decides what to do
                // before calling Save.
                result.Data = dvvms.IsExist(dvvmsVM);
            }
            catch (Exception e)
            {
                result.SetCodeType(ResultCode.Error, MsgType.ErrorMsg, e.Message);

            }
            return result;
        }

        /// <summary>
        /// Deletion is exposed as a GET that takes the record id from the query string.
        /// </summary>
        [HttpGet]
        public ResultBase Delete(string id)
        {
            ResultBase result = new ResultBase();
            try
            {
                IDevVoucherMessageSet dvvms = ServiceFactory.getService<IDevVoucherMessageSet>();
                dvvms.Delete(id);
            }
            catch (Exception e)
            {
                result.SetCodeType(ResultCode.Error, MsgType.ErrorMsg, e.Message);

            }
            return result;
        }

        /// <summary>
        /// 验证URL
        /// </summary>
        /// <param name="url"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public ResultBase VerifyUrl(string url, string token)
        {
            ResultBase result = new ResultBase();
            try
            {
                IDevVoucherMessageSet dvvms = ServiceFactory.getService<IDevVoucherMessageSet>();
                result.Data = dvvms.VerifyUrl(url, token);
            }
            catch(Exception)
            {
                // Any failure, including a service error, comes back as Data = false with no error
                // code, so the caller cannot tell an exception from a failed check.
                result.Data = false;
            }
            return result;
        }

        /// <summary>
        /// 验证Url成功后，才会进行保存回调信息
        /// </summary>
        /// <param name="url"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public ResultBase SaveCallbackInfo(string url, string token)
        {
            ResultBase result = new ResultBase();
            try
            {
                IDevVoucherMessageSet dvvms = ServiceFactory.getService<IDevVoucherMessageSet>();
                // Data holds whatever SaveCallbackInfo returns; callers are expected to have
                // passed VerifyUrl with the same url and token first.
                result.Data = dvvms.SaveCallbackInfo(url, token);
            }
            catch (Exception e)
            {
                result.SetCodeType(ResultCode.Error, MsgType.ErrorMsg, e.Message);

            }
            return result;
        }

        /// <summary>
        /// 清除“回调相关配置”
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ResultBase ClearCallBackInfo(string id)
        {
            ResultBase result = new ResultBase();
            try
            {
                IDevVoucherMessageSet dvvms = ServiceFactory.getService<IDevVoucherMessageSet>();
                dvvms.ClearCallBackInfo(id);
            }
            catch (Exception e)
            {
                result.SetCodeType(ResultCode.Error, MsgType.ErrorMsg, e.Message);

            }
            return result;
        }


        /// <summary>
        /// 获取已经被添加的单据基本信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ResultBase GetAll()
        {
            ResultBase result = new ResultBase();
            try
            {
                IDevVoucherMessageSet dvvms = ServiceFactory.getService<IDevVoucherMessageSet>();
                result.Data = dvvms.GetAll();
            }
            catch (Exception e)
            {
                result.SetCodeType(ResultCode.Error, MsgType.ErrorMsg, e.Message);

            }
            return result;
        }

        /// <summary>
        /// 获取“账套”列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ResultBase GetAccount()
        {
            ResultBase result = new ResultBase();
            try
            {
                IDevVoucherMessageSet dvvms = ServiceFactory.getService<IDevVoucherMessageSet>();
                // The explicit cast throws InvalidCastException if the service returns another
                // type; the catch then reports it as an error, while a null result passes through
                // as null.
                result.Data = (List<Object>)dvvms.GetAccount();
            }
            catch (Exception e)
            {
                result.SetCodeType(ResultCode.Error, MsgType.ErrorMsg, e.Message);

            }
            return result;
        }

        /// <summary>
        /// 获取模块
        /// </summary>
        /// <param name="dsName">账套dsName</param>
        /// <returns></returns>
        [HttpGet]
        public ResultBase GetModule(string dsName)
        {
            ResultBase result = new ResultBase();
            try
            {
                IDevVoucherMessageSet dvvms = ServiceFactory.getService<IDevVoucherMessageSet>();
                // Same cast rule as GetAccount; dsName selects the account set whose modules are
                // listed.
                result.Data = (List<Object>)dvvms.GetMoudule(dsName);
            }
            catch (Exception e)
            {
                result.SetCodeType(ResultCode.Error, MsgType.ErrorMsg, e.Message);

            }
            return result;
        }

        /// <summary>
        /// 获取“模块”下的所有单据
        /// </summary>
        /// <param name="dsName">账套dsName</param>
        /// <param name="moduleCode">模块码</param>
        /// <returns></returns>
        [HttpGet]
        public ResultBase GetVoucher(string dsName, string moduleCode)
        {
            ResultBase result = new ResultBase();
            try
            {
                IDevVoucherMessageSet dvvms = ServiceFactory.getService<IDevVoucherMessageSet>();
                result.Data = (List<Object>)dvvms.GetVoucher(dsName, moduleCode);
            }
            catch (Exception e)
            {
                result.SetCodeType(ResultCode.Error, MsgType.ErrorMsg, e.Message);

            }
            return result;
        }

        /// <summary>
        /// 获取“菜单”下的所有单据
        /// </summary>
        /// <param name="dsName">账套dsName</param>
        /// <param name="menuCode">菜单码</param>
        /// <returns></returns>
        [HttpGet]
        public ResultBase GetSendActionByMenu(string dsName, string menuCode)
        {
            ResultBase result = new ResultBase();
            try
            {
                IDevVoucherMessageSet dvvms = ServiceFactory.getService<IDevVoucherMessageSet>();
                // Unlike the module and voucher lookups, this result is stored without a cast.
                result.Data = dvvms.GetSendActionByMenu(dsName, menuCode);
            }
            catch (Exception e)
            {
                result.SetCodeType(ResultCode.Error, MsgType.ErrorMsg, e.Message);

            }
            return result;
        }

        /// <summary>
        /// 获取回调信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ResultBase GetCallbackInfo()
        {
            ResultBase result = new ResultBase();
            try
            {
                IDevVoucherMessageSet dvvms = ServiceFactory.getService<IDevVoucherMessageSet>();
                result.Data= dvvms.GetCallbackInfo();
            }
            catch (Exception e)
            {
                result.SetCodeType(ResultCode.Error, MsgType.ErrorMsg, e.Message);

            }
            return result;
        }

        /// <summary>
        /// Handshake for a subscriber URL; the caller supplies the same four values that Post
        /// checks.
        /// </summary>
        [HttpGet]
        public IHttpActionResult Get(string echostr,string nonce, string timestamp, string token,string signature)
        {
            IHttpActionResult response;

            IDevVoucherMessageSet dvvms = ServiceFactory.getService<IDevVoucherMessageSet>();
            // The signature check is left to the service; this action does not compare the values
            // itself.
            if (dvvms.CheckSignature(nonce, timestamp, token, signature))
            {
                // Echoing echostr unchanged lets the caller confirm that this address shares its
                // token.
                response = Ok(echostr);
            }
            else
            {
                // A failed check still returns HTTP 200 with a readable explanatory text that
                // includes the received signature, so a browser visit shows a message rather than
                // an error.
                response = Ok("failed:" + signature + "。如果你在浏览器中看到这句话，说明此地址可以被做为单据消息订阅二开接入的Url，请注意保持Token一致。");
            }

            return response;

        }


        [HttpPost]
        public IHttpActionResult Post(string nonce, string timestamp, string token,string signature)
        {
            // A bad signature is answered with JSON code "1" over HTTP 200, and the body is never
            // read.
            if (!ServiceFactory.getService<IDevVoucherMessageSet>().CheckSignature(nonce, timestamp, token, signature))
            {
                return Json<object>(new { code = "1", msg = "参数错误" });
            }
            // Blocks on the asynchronous read to get the whole body as one string.
            string dataDevVouMsg = Request.Content.ReadAsStringAsync().Result;
            // The raw body is the only record kept; it is written at Warn level to the file-bound
            // logger.
            logRecDevVouMsg.Warn(dataDevVouMsg);
            return Json<object>(new { code = "0", msg = "成功" });

        }
    }
}
