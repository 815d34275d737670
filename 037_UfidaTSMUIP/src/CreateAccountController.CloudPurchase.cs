/*
 * Page checks used when creating an account. IsOpenCCApp reports, only on the Retail and CloySing
 * product lines, whether any account's data source has the CCApp service open.
 * ValidateCloudUserPurchase chains three checks: the cloud-user check, the card-usage limit and
 * the card subscription check. It then clears two per-card cache entries and returns a tuple-like
 * object to the page. IsGalvorioCloud reads one system option.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.SessionState;
using AjaxPro;
using Ufida.T.EAP.MessageCenter.DTO;
using Newtonsoft.Json;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.CloudAuthentication.Interface;
using Ufida.T.SM.Interface;
using Ufida.T.SM.Login.Interface;
using Ufida.T.EAP.Cache.Interface;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.SM.UIP
{
    public partial class CreateAccountController
    {
        [AjaxMethod]
        /// <summary>
        /// 零售版是否开通了CCAPP服务，如果开通了，创建账套的时候，需要弹出提示框：用户名和密码要和客服在CCAPP使用的保持一致
        /// </summary>
        /// <returns></returns>
        public bool IsOpenCCApp()
        {
            try
            {
                if ((Ufida.T.EAP.Aop.Server.ServerConstants.GetProductlineType() == Ufida.T.EAP.DataStruct.Context.TPDeployment.ProductLine.Retail) || //零售版
                        (Ufida.T.EAP.Aop.Server.ServerConstants.GetProductlineType() == Ufida.T.EAP.DataStruct.Context.TPDeployment.ProductLine.CloySing)) //出纳
                {
                    // Passes an empty card number and key and casts the result with as. The first
                    // account whose DsName has CCApp open returns true; any exception is logged as
                    // a warning and gives false.
                    List<Dictionary<string, object>> accounts = ServiceFactory.getService<Ufida.T.EAP.CommonInterface.SystemManagement.IAccount>().
                        GetAccountsByCardNo(string.Empty, string.Empty) as List<Dictionary<string, object>>;
                    if (accounts.Count > 0)
                    {
                        foreach (Dictionary<string, object> account in accounts)
                        {
                            if (account.ContainsKey("DsName") &&
                                ServiceFactory.getService<ISMRetailService>().IsOpenCCApp(account["DsName"].ToString()))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
                return false;
            }
            catch (Exception ex)
            {
                log.Warn("获取开通CCapp错误:" + ex.Message + ex.StackTrace);
                return false;
            }
        }


        [AjaxMethod]
        /// <summary>
        /// 验证用户云平台购买情况
        /// </summary>
        /// <param name="userName">用户</param>
        ///<param name="password">密码</param>
        ///<param name="cardNo">账套加密卡号</param>
        ///<param name="cardKey">账套加密的密匙</param>
        ///<returns>
        ///Item1:表示是否验证成功（true验证成功，false验证失败）
        ///Item2:表示验证失败的错错误信息
        ///</returns>
        public Object ValidateCloudUserPurchase(string userName, string password, string cardNo, string cardKey)
        {
            int canAdd = 0;
            string errorInfo = string.Empty;
            Object canAddResult = null;
            try
            {
                ILogin loginService = ServiceFactory.getService<ILogin>();
                bool validateResult = true;
                // SSO users skip the password check. Everyone else goes through ValidateCloudUser,
                // which fills errorInfo on failure.
                if (loginService.IsSSO(userName))  //免登录也无需进行再次密码验证
                {
                    validateResult = true;
                }
                else
                {
                    validateResult = ValidateCloudUser(userName, password, ref errorInfo);
                }
                if (validateResult)
                {
                    // 验证用户是否可以创建账套(达到上限)
                    dynamic checkUsedCardResult = InternalCheckCardUsed(cardNo, cardKey);
                    // When Item1 is true the limit is reached: canAdd becomes 1 and the message
                    // shows Item2 as the maximum. Otherwise canAdd is 0. When Item3 is above zero,
                    // errorInfo carries the existing account count, plus the Item5 count when
                    // positive, as information while validation still passes.
                    if (checkUsedCardResult.Item1 == true)  //达到账套创建上线
                    {
                        errorInfo = string.Format("该企业创建的账套已经超过允许的最大数：{0}", checkUsedCardResult.Item2);
                        validateResult = false;
                        canAdd = 1;  //标识不允许创建账套
                    }
                    else
                    {
                        canAdd = 0;  //标识允许创建账套
                        if (checkUsedCardResult.Item3 > 0)
                        {
                            //标识是增加免费账套，需要传递给前台页面情况
                            if (checkUsedCardResult.Item5 > 0)
                            {
                                errorInfo = string.Format("该企业已经创建了{0}套账,{1}套查询版", checkUsedCardResult.Item3, checkUsedCardResult.Item5);
                            }
                            else
                            {
                                errorInfo = string.Format("该企业已经创建了{0}套账", checkUsedCardResult.Item3);
                            }
                        }
                    }
                }
                if (validateResult)
                {
                    // Runs only if the earlier steps passed. It may overwrite errorInfo with its
                    // own error, and on success it fills canAddResult.
                    validateResult = ValidateCardWithCloudUser(cardNo, ref errorInfo, ref canAddResult);
                }
                if (!validateResult)
                {
                    log.Error(errorInfo);
                }

                //清除之前缓存，保证QR是否为多中心验证准确性
                try
                {
                    // Both per-card entries are deleted on every call, whether validation passed
                    // or not; a cache failure is logged and ignored.
                    string cashDomain = cardNo + "_ccdomain";
                    string cashSys = cardNo + "_cloudsys";
                    ICacheService cacheSer = ServiceFactory.getService<Ufida.T.EAP.Cache.Interface.ICacheService>();
                    cacheSer.Delete(cashDomain, Ufida.T.EAP.Cache.Interface.DataType.Domain);
                    cacheSer.Delete(cashSys, Ufida.T.EAP.Cache.Interface.DataType.CloudSys);
                }
                catch (Exception e)
                {
                    log.Error("清除多中心域名报错" + e.Message + "," + e.StackTrace);
                }

                // Item1 reports that the call itself ran and Item2 gives the validation outcome.
                // Item5 is null when the card check produced no product info; otherwise its
                // products member is read at run time.
                return new
                {
                    Item1 = true,  //标识ajax调用过程执行成功
                    Item2 = validateResult,  //标识业务验证是否成功
                    Item3 = canAdd,
                    Item4 = errorInfo,
                    Item5 = canAddResult == null ? null : ((dynamic)canAddResult).products //QR在新增

                };


            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                // On an unexpected error, only Item1 false and the message in Item2 are returned,
                // without Item3 to Item5.
                return new
                {
                    Item1 = false,
                    Item2 = ex.Message
                };
            }
        }

        //判断是否华为云
        public string IsGalvorioCloud()
        {
            // Returns the GalvorioSys system option as stored, with no default applied.
            var iservice = ServiceFactory.getService<ISystemOptionService>();
            return iservice.GetValue("GalvorioSys");
        }
    }
}
