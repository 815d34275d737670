/*
 * Validates a card number and key for the activation page and returns an anonymous result object
 * to the AjaxPro client. The card's Dalrevik type must match whether the request host contains
 * "dalrevikt". Account counts from the account service then choose between a purchase response
 * (needbuy = 1), when the limit is reached, and the normal response (needbuy = 0). The normal path
 * needs ValidateCardWithCloudUser to succeed, which also fills the dynamic card data used for the
 * buy link, the product type and the expiry date, and it stores the card number in the session.
 * Any exception is caught and reported as success = false with its message.
 */
using AjaxPro;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.XPath;
using Ufida.T.EAP.CloudAuthentication.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.AopBase;
using Ufida.T.EAP.Auth.DatabaseInterface;
using Ufida.T.EAP.Config;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Database.DataAccess;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.TSystem;
using Ufida.T.EAP.TSystem.Web.Util;
using Ufida.T.EAP.TSystem.Web;
using Ufida.T.SM.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.SM.UIP;
using Ufida.T.SM.Login.DTO;
using Ufida.T.SM.Login.Interface;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.MessageCenter.Interface;
using Ufida.T.SM.EAPSMImpl.Implements;
using Ufida.T.BAP.Web.UIP.Controllers;
using Ufida.T.EAP.DataStruct.Context;
using System.Web;
using System.Web.Http;
using Ufida.T.EAP.Voucher.WebController;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.SM.Interface.MSPMore;
using Ufida.T.SM.DTO.MSPMorePoll;
using Ufida.T.EAP.MetaData;
using Ufida.T.EAP.MetaData.Cache;
using Ufida.T.EAP.Privilege.DTO.Search;
using Ufida.T.EAP.MetaData.DataDict;
using Ufida.T.EAP.DTO.Interface.Message;
using System.Net.Http;
using Ufida.T.EAP.TPTask.Interface;
using Ufida.T.EAP.Cache.Interface;
using Lanmeria.TP.EAP.Cloud.Interface;
using Lanmeria.TP.EAP.Cloud.DTO;
using Ufida.T.EAP.Data.Exceptions;
using Ufida.T.EAP.Data.Query;
using System.Security;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Utils;
using SaasAuthentication.Contracts.Models;
using Ufida.T.BAP.Base.Aop;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.AppCrypto.Interface;
using Lanmeria.TP.SM.Cluster.Utils;
using Ufida.T.EAP.Tool.InjectAttribute;
using System.Linq.Expressions;
using SaaSWebClient.Utils;

namespace Ufida.T.SM.UIP
{
    public partial class CreateAccountController
    {
        //激活页面校验
        [AjaxPro.AjaxMethod]
        [AliTrace("cardKey")]
        public object ValidateSelectCard(string cardNo, string cardKey, string t = "0")
        {
            // Every failure below, returned or thrown, ends as an object with success = false;
            // thrown exceptions reach the catch at the end, which also logs them.
            try
            {
                #region MSP防串货，美团租户类型校验
                // Only the host name is checked, with a substring test, so any host containing
                // "dalrevikt" counts as that site.
                string url = HttpContext.Current.Request.Url.Host;
                log.Warn($"url:{url}");
                var accountService = ServiceFactory.getService<IAccountService>();
                // The card's type is checked before any account or cloud lookup, so a mismatched
                // card is rejected without further service calls.
                var IsDalrevik = accountService.IsDalrevikType(cardNo);
                log.Warn($"IsDalrevik:{IsDalrevik.ToString()}");
                // Both mismatches (that host with a card that is not Dalrevik, or another host
                // with a Dalrevik card) return the same empty-message failure, so the client
                // cannot tell them apart.
                if (url.Contains("dalrevikt") && !IsDalrevik)
                {
                    return new { success = false, message = "" };
                }
                else if (!url.Contains("dalrevikt") && IsDalrevik)
                {
                    return new { success = false, message = "" };
                }
                #endregion

                // Defaults returned when GetVersionAndSIDByCardNo finds no row; the purchase
                // branch always returns these defaults because it exits before that lookup.
                string maxVersion = "13.000.000.0000";
                int sid = 0;
                string errorMsg = string.Empty;
                dynamic cardData = null;


                // The tuple fields are used only by position here: Item1 acts as a maximum (0
                // turns the limit check off), and Item2, Item3 and Item4 feed the count below.
                var accountData = accountSrv.GetAccountHasData(cardNo, cardKey);
                // Item2 minus the smaller of Item3 and Item4. Example: Item2 = 5, Item3 = 2, Item4
                // = 1 gives 5 - 1 = 4; Item2 = 5, Item3 = 1, Item4 = 3 gives 5 - 1 = 4.
                int mspSoftLicenseCount = (accountData.Item4 <= accountData.Item3) ? accountData.Item2 - accountData.Item4 : accountData.Item2 - accountData.Item3;
                // The limit branch runs only when t is "0" (the default), so a caller passing any
                // other t skips it and falls through to the normal validation.
                if (accountData.Item1 != 0 && mspSoftLicenseCount >= accountData.Item1 && t == "0")
                {
                    // Although named errorMsg, this text goes back with success = true; the client
                    // tells this case apart by needbuy = 1.
                    errorMsg = string.Format("该企业创建的账套已经超过允许的最大数：{0}", mspSoftLicenseCount);

                    // The purchase details come from the SaaS authentication service rather than
                    // from ValidateCardWithCloudUser, which this branch never calls.
                    ISaasAuthentication saasService = ServiceFactory.getService<ISaasAuthentication>();
                    var dtSaasInfo = saasService.GetSaasAuthenticationInfo(cardNo, cardKey);
                    var saasOrgId = saasService.GetOrderOrgIdByCardNo(cardNo).Item1;
                    var productFlag = ServiceFactory.getService<IBuildInfo>().GetProductBuildInfo().ProductFlag.ToLower();
                    var saasProductId = string.Empty;
                    // Maps the lower-cased product flag to a store product id; an unmatched flag
                    // leaves saasProductId empty, but the URL below is still built because only
                    // saasOrgId and productFlag are tested.
                    switch (productFlag.ToLower())
                    {
                        case "tplusstd":
                            saasProductId = "4278";
                            break;
                        case "tpluspro":
                            saasProductId = "4279";
                            break;
                        case "tplusprop":
                            saasProductId = "4277";
                            break;
                    }


                    log.Warn($"购买buyURL参数：versionType={productFlag},productId={saasProductId},orgId={saasOrgId}");
                    var saasBuyURL = "https://store.example/?a=&c=tcp57zd#buy-tcloud-div";
                    // The generic store address stays in place unless both the order's org id and
                    // the product flag are non-blank.
                    if (!string.IsNullOrWhiteSpace(saasOrgId) && !string.IsNullOrWhiteSpace(productFlag))
                    {
                        saasBuyURL = $"{EAP.Config.CloudInterface.domains.newstore.url}?orgId={saasOrgId}&buyAgain=1&csparam=&agentCode=&productId={saasProductId}&gId=885ac3ed9e774dc5&adAfterPay=true&channel=Tcloudweb&callback={HttpUtility.UrlEncode("https://app.example/tplus/view/login.html")}";
                    }
                    // dtSaasInfo must hold at least one row: the data block reads only row 0, and
                    // the status is "正常" while Expirydate is on or after today's date (time of day
                    // removed), otherwise "已过期".
                    return new
                    {
                        success = true,
                        showVert = false,
                        buyURL = saasBuyURL,
                        needbuy = 1,
                        version = maxVersion,
                        sid = sid,
                        message = errorMsg,
                        data = new
                        {
                            product = dtSaasInfo.Rows[0]["Productname"].ToString(),
                            users = dtSaasInfo.Rows[0]["Users"].ToString(),
                            duration = dtSaasInfo.Rows[0]["ValidityLength"].ToString(),
                            startDate = Convert.ToDateTime(dtSaasInfo.Rows[0]["Startdate"].ToString()).ToShortDateString(),
                            endDate = Convert.ToDateTime(dtSaasInfo.Rows[0]["Expirydate"].ToString()).ToShortDateString(),
                            status = Convert.ToDateTime(dtSaasInfo.Rows[0]["Expirydate"]) >= Convert.ToDateTime(DateTime.Now.ToShortDateString()) ? "正常" : "已过期"
                        }
                    };
                }
                else if (accountData.Item2 > 0)
                {
                    // When the limit is not reached but Item2 is positive, a count summary is
                    // built; it is returned as the message of the normal response unless
                    // ValidateCardWithCloudUser replaces it.
                    if (accountData.Item3 > 0)
                    {
                        // The second number is the smaller of Item3 and Item4. Example: Item3 = 2,
                        // Item4 = 5 shows 2; Item3 = 4, Item4 = 1 shows 1.
                        if (accountData.Item4 >= accountData.Item3)
                        {
                            errorMsg = string.Format("该企业已创建{0}个使用账套，{1}个查询账套", mspSoftLicenseCount, accountData.Item3);
                        }
                        else
                        {
                            errorMsg = string.Format("该企业已创建{0}个使用账套，{1}个查询账套", mspSoftLicenseCount, accountData.Item4);
                        }
                    }
                    else
                    {
                        errorMsg = string.Format("该企业已创建{0}个使用账套", mspSoftLicenseCount);
                    }
                }

                // Passes errorMsg and cardData by reference: on failure its message becomes the
                // thrown text, and on success cardData must be filled, because versionType, orgId,
                // expireDate and products are read from it below.
                if (!ValidateCardWithCloudUser(cardNo, ref errorMsg, ref cardData))
                {
                    throw new Exception(errorMsg);
                }

                // Only the first row is used, giving FullVersion and sid; an empty or null table
                // keeps the defaults set earlier.
                UFTable version = GetVersionAndSIDByCardNo(cardNo, cardKey);


                if (version != null && version.Count > 0)
                {
                    maxVersion = version.DataTable.Rows[0]["FullVersion"].ToString();
                    sid = Convert.ToInt32(version.DataTable.Rows[0]["sid"]);
                }

          


                var session = TPContext.Current.Session;
                // The card number is kept in the session after validation succeeds, for use by
                // later requests in the same session.
                session["cardno"] = cardNo;

                string productId = string.Empty;
                // versionType is read dynamically; if cardData lacks it, the runtime binder throws
                // and the catch turns that into a failure response.
                string versionType = cardData.versionType.ToString() as string;

                // Maps the card's version type to a store product id; any code other than "25",
                // "30" or "20" leaves productId empty, so the generic buy link is kept.
                switch (versionType)
                {
                    case "25":
                        productId = "4278";
                        break;
                    case "30":
                        productId = "4279";
                        break;
                    case "20":
                        productId = "4277";
                        break;
                    default:
                        break;
                }

                var orgId = cardData.orgId;
                log.Warn($"购买buyURL参数：versionType={versionType},productId={productId},orgId={orgId}");
                var buyURL = "https://store.example/?a=&c=tcp57zd#buy-tcloud-div";
                // orgId is dynamic, so this null or blank check is resolved at run time against
                // whatever value the card data holds.
                if (!string.IsNullOrWhiteSpace(orgId) && !string.IsNullOrWhiteSpace(productId))
                {
                    buyURL = $"{EAP.Config.CloudInterface.domains.newstore.url}?orgId={cardData.orgId}&buyAgain=1&csparam=&agentCode=&productId={productId}&gId=885ac3ed9e774dc5&adAfterPay=true&channel=Tcloudweb&callback={HttpUtility.UrlEncode("https://app.example/tplus/view/login.html")}";
                }
                var cardServer = ServiceFactory.getService<IAccount>();
                string versionTypes = string.Empty;
                // The same version-type codes mapped to the name passed to UpdateMSPLog; an
                // unknown code passes an empty string.
                switch (versionType)
                {
                    case "25":
                        versionTypes = "TPlusStd";
                        break;
                    case "30":
                        versionTypes = "TPlusPro";
                        break;
                    case "20":
                        versionTypes = "TPlusPop";
                        break;
                    default:
                        break;
                }
                // The service result is cast straight to a list of dictionaries; each entry must
                // hold "opencloudappstate" and "DsName", or the indexers throw and the catch
                // reports the failure.
                var accounts = (List<Dictionary<string, object>>)cardServer.GetAccountsByCardNo(cardNo, cardKey);
                //判断激活信息中的某个企业的激活信息在文件中发现轻云未同步，等轻云的同步任务执行之后再来激活
                List<string> dsNameList = new List<string>();
                //判断账套的激活企业和原企业服务商相同的激活
                foreach (var item in accounts)
                {
                    // Only data sets marked "1" are checked against the cloud enterprise, with the
                    // "changeCard" mode; a result of exactly "exist" records the data-set name.
                    if (item["opencloudappstate"].ToString() == "1")
                    {
                        //轻云已同步
                        string result = accountService.CheckAndSyncCloudEnterprise(item["DsName"].ToString(), null, "changeCard");
                        if (!string.IsNullOrWhiteSpace(result) && result == "exist")
                        {
                            dsNameList.Add(item["DsName"].ToString());
                        }

                    }
                }
                // 标志是否为MSP服务器
                var serverFlag = ServerConstants.GetDeploymentType();
                if (serverFlag != TPDeployment.DeploymentType.TPlusMSPSvr)
                {
                    // On any deployment other than the MSP server, the activation is logged as
                    // "running" with the resolved version and product name before the result is
                    // returned.
                    accountService.UpdateMSPLog(cardNo, (string)cardData.orgId, maxVersion, versionTypes, "running");
                }
                // The collected data-set names block activation only on the MSP server; on other
                // deployments they are logged and activation continues.
                if (dsNameList.Count > 0 && serverFlag == TPDeployment.DeploymentType.TPlusMSPSvr)
                {
                    //msp中心服务器，账套被更改过企业，不能激活
                    return new { success = false, message = "" };

                }
                log.Warn("账套的激活企业和原企业服务商不同，不能激活！请联系服务支持人员! " + string.Join(",", dsNameList.ToArray()));
                // needbuy = 0 and showVert = true mark the normal path; used is the count computed
                // above and left is taken directly from Item4.
                return new
                {
                    success = true,
                    showVert = true,
                    buyURL = buyURL,
                    needbuy = 0,
                    used = mspSoftLicenseCount,
                    left = accountData.Item4,
                    message = errorMsg,
                    version = maxVersion,
                    sid = sid,
                    endDate = cardData.expireDate,
                    products = cardData.products
                };
            }
            catch (Exception ex)
            {
                log.Error(ex);
                // The exception message, including one raised from ValidateCardWithCloudUser's
                // errorMsg, goes back to the client as the failure message.
                return new { success = false, message = ex.Message };
            }
        }
    }
}
