/*
 * Handles the cloud steps of account creation. It checks a cloud user's password, validates an
 * enterprise card number against the cloud subscription service and builds a product summary for
 * it. It also lists the organisations a cloud user can choose and reads card usage and accounts
 * for a card. Members marked AjaxMethod serve the page and mostly report failures as result
 * objects with success and msg rather than throwing. Other helpers do the following: create a
 * cloud organisation and then disable the corporation in B2B; switch off StdIERP with its
 * prerequisite functions and refresh the affected caches; clear purchase-info caches; and log the
 * session out while carrying SSO session keys across the clear.
 */
using AjaxPro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Text;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Config;
using Ufida.T.EAP.DataStruct.Context;
using static Ufida.T.EAP.DataStruct.Context.TPDeployment;
using Ufida.T.EAP.DataStruct.DataCache;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Excel.Export;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Mutex.DTO;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.Privilege;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.RedisTool.Interface;
using Ufida.T.EAP.VCache;
using Ufida.T.EAP.WebController;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.Bill;
using Ufida.T.SM.DTO;
using Ufida.T.SM.DTO.AccountInfo;
using Ufida.T.SM.DTO.AccountSet;
using Ufida.T.SM.DTO.BankCorrespond;
using Ufida.T.SM.DTO.CorpSendTo;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.Interface;
using Ufida.T.B2BMall.Interface;
using Ufida.T.SM.Upgrade.Interface;
using Ufida.T.SM.Login.Interface;
using Ufida.T.SM.Login.DTO;
using Ufida.T.EAP.Domains.BrudleObjects.Log;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Lanmeria.TP.EAP.Cloud.DTO;
using Lanmeria.TP.EAP.Cloud.Interface;
using System.Linq;

namespace Ufida.T.SM.UIP
{
    public partial class CreateAccountController
    {
        /// <summary>
        /// Joins the error codes of all exceptions, each followed by CRLF and logged as a warning;
        /// an empty list gives an empty string.
        /// </summary>
        private string StructAlert(List<BusinessException> exList)
        {
            StringBuilder sb = new StringBuilder();
            string err = string.Empty;
            foreach (var item in exList)
            {
                err = item.ErrorCode;
                log.Warn("导入账套前验证错误Code：" + err);
                sb.Append(err).Append("\r\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// 创建云组织：调用CreateCloudOrg方法
        /// </summary>
        /// <param name="acc2"></param>
        /// <param name="busiInfo"></param>
        /// <param name="admin"></param>
        /// <returns></returns>
        private string CreateNewCloudOrg(AccountStruct acc2, BusinessInfo busiInfo, UserDTO admin)
        {
            Tuple<string, string, CloudUserTokenDTO> tuple = null;
            string accessToken = string.Empty;
            // OpenCloudAppState is set to 1 on the account struct before it is passed to
            // CreateCloudOrg.
            acc2.OpenCloudAppState = 1;
            tuple = accountSrv.CreateCloudOrg(acc2, admin, busiInfo, false, true);
            // The token comes from the third tuple item; a null tuple or a missing token DTO
            // leaves the empty string.
            if (tuple != null && tuple.Item3 != null)
            {
                accessToken = tuple.Item3.AccessToken;
            }
            // Runs whether or not a token was obtained and logs its own exceptions, so a B2B
            // failure never prevents the token from being returned.
            StopB2B(acc2);
            return accessToken;
        }

        private void StopB2B(AccountStruct account)
        {
            try
            {
                log.Warn("CloudAppService：B2B停用 开始处理");
                IB2BComm _b2bSvc = ServiceFactory.getService<Ufida.T.B2BMall.Interface.IB2BComm>();
                string msg = string.Empty;
                log.Warn("CloudAppService：B2B停用");
                // Targets the corporation by the account's data source name and cloud organisation
                // id; the out message is not inspected.
                _b2bSvc.DisableCorpInB2B(account.DsName, account.CloudOrganizationID, out msg);
                log.Warn("調用 b2bSvc.DisableCorpInB2B  停用完成！");
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                log.Error(e.StackTrace);
            }
        }
        /// <summary>
        /// 清除序列号缓存
        /// </summary>
        private void ClearBuyInfosCache(List<string> list)
        {
            // A null or empty list does nothing. Each serial number is lowercased and prefixed, so
            // "AB12" deletes Redis key "BuyInfos:ab12", one delete call per key.
            if (list == null || list.Count == 0) return;
            string cacheDataKey = "BuyInfos";
            var client = ServiceFactory.getService<IRedisAccessor>();
            var keys = list.Select(s => cacheDataKey + ":" + s.ToLower()).ToList();
            keys.ForEach(key => { client.KeyDelete(key); });
        }

        /// <summary>
        /// 清除序列号缓存
        /// </summary>
        private void ClearBuyInfosCache()
        {
            // This overload clears only the CacheManager entry under a fixed key and leaves the
            // Redis keys untouched.
            CacheManager.RemoveCache("_SaaSAuthenticationBuyInfosKey_");
        }

         private void UnEnableStdIERP(string dsName)
        {
            IList<AccInformationDTO> infos = new List<AccInformationDTO>();

            IAccountOptionService accSrv = ServiceFactory.getService<IAccountOptionService>();
            AccInformationDTO stdIERP = accSrv.GetAccountInfo("StdIERP");
            // Work continues only when StdIERP currently reads "1". Any other value returns at
            // once, leaving options and caches unchanged.
            if (stdIERP.Value == "1")
            {
                stdIERP.Value = "0";
                log.Warn(" StdIERP is not Enable ");
            }
            else
            {
                log.Warn(" StdIERP is Enable,UnEnable StdIERP ");
                return;
            }

            infos.Add(stdIERP);
            IFunctionEnable funcEnableSrv = ServiceFactory.getService<IFunctionEnable>();
            // Each prerequisite function is fetched by name. Only those set to "1" are switched to
            // "0" and added, so ones already off stay out of the update.
            IList<string> preFuis = funcEnableSrv.GetStdIERPPreFunction();

            foreach (string fui in preFuis)
            {
                AccInformationDTO info = accSrv.GetAccountInfo(fui);
                if (info.Value == "1")
                {
                    info.Value = "0";
                    infos.Add(info);

                    log.Warn(info.Name + " is not Enable ");
                }
            }
            // The changed options are stored first. Then the option operator runs, then each
            // option's expressions, then the function-level operators, the option operator again,
            // and last the function-level SQL operations.
            funcEnableSrv.UpdateFunctions(dsName, infos);
            IOptExpressionService optExprSrv = ServiceFactory.getService<IOptExpressionService>();
            try
            {
                // Exceptions from ExecuteOptionOperator reach the caller, so none of the later
                // steps or cache clearing run.
                optExprSrv.ExecuteOptionOperator();
            }
            catch (Exception e)
            {

                throw e;
            }
            foreach (AccInformationDTO info in infos)
            {
                optExprSrv.ExcuteOptExpressions(info);
            }
            funcEnableSrv.ExcuteOptionsOperatorByFunction(infos);

            try
            {
                optExprSrv.ExecuteOptionOperator();
            }
            catch (Exception e)
            {

                throw e;
            }
            funcEnableSrv.ExcuteOptionsSqlOperationByFunction(infos);

            // With the options changed, the account-info cache for dsName, the voucher and enum
            // caches, the drop-down column cache and the privilege cache are cleared, and SynCache
            // is called last.
            accSrv.ClearAccountInfoCache(dsName);
            VoucherHelper.Refresh();
            AjaxEnumService.Refresh();
            Ufida.T.EAP.DataStruct.DataCache.DropDownColumnSetCache.dicCacheRefDropDownGridColumns.Clear();

            ServiceFactory.getService<IPrivilegeCacheService>().ClearPrivilegeCache(dsName);

            accSrv.SynCache();
        }


        [AjaxMethod]
        public bool CheckCardUsed(string cardNo, string cardKey)
        {
            // Returns only Item1 of the dynamic result. ValidateCloudUserPurchase treats it as
            // "limit reached" and reads the other items.
            return InternalCheckCardUsed(cardNo, cardKey).Item1;
        }

        /// <summary>
        /// Typed dynamic so callers can read Item1 to Item5 without a declared type; member access
        /// is resolved at run time.
        /// </summary>
        private dynamic InternalCheckCardUsed(string cardNo, string cardKey)
        {
            return accountSrv.CheckCardUsed(cardNo, cardKey);
        }

        /// <summary>
        /// 通过企业卡号获取账套版本号
        /// </summary>
        /// <param name="cardNo">企业卡号</param>
        /// <returns>账套版本号</returns>
        private UFTable GetVersionAndSIDByCardNo(string cardNo, string cardKey)
        {
            IAccount accService = ServiceFactory.getService<IAccount>();
            // Passes card number and key straight to the account service; the returned table holds
            // the version number and SID.
            return accService.GetVersionNoAndSIDByCardNo(cardNo, cardKey);
        }

        /// <summary>
        /// 验证用户名密码的合法性
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        /// <param name="message">出错信息，如果验证通过，没有出错信息</param>
        /// <returns></returns>
        private bool ValidateCloudUser(string userName, string password, ref string message)
        {
            bool bRet = true;
            message = string.Empty;
            var accountLib = ServiceFactory.getService<ICloudService>();
            var loginResult = accountLib.Logined(userName, password, true);
            // Any result other than Success fails. AccountNotExisted maps to the account-missing
            // text and every other failure to the wrong-password text, which is logged and
            // returned through message. On success, message stays empty.
            if (CloudUserCheckResultEnum.Success != loginResult)
            {
                bRet = false;
                message = loginResult == CloudUserCheckResultEnum.AccountNotExisted ? "账号不存在" : "密码错误";
                log.Error(message);
            }
            else
            {
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// 通过企业卡号获取企业ID
        /// </summary>
        /// <param name="cardNo">企业卡号</param>
        /// <returns>企业ID</returns>
        private string GetOrgIdByCardNo(string cardNo)
        {
            var cloudSvr = Ufida.T.EAP.Aop.ServiceFactory.getService<ICloudService>();
            var orgs = cloudSvr.GetOrgSubscribesByCardNo(cardNo);
            // Throws a plain Exception when the card's organisation has no subscribed apps;
            // otherwise returns its orgId.
            if (orgs.entSubApps.Count <= 0) throw new Exception("企业（cardNo）没有购买信息，请联系管理员");

            return orgs.orgId;
        }

        /// <summary>
        /// 验证企业卡号是否合法
        /// </summary>
        /// <param name="cardNo">企业卡号</param>
        /// <returns></returns>
        private bool ValidateCardWithCloudUser(string cardNo, ref string error, ref Object productInfo)
        {
            // On success, fills productInfo with an anonymous object (versionType, orgId, endDate,
            // authItems) and returns true. On any exception it logs, sets error and returns false,
            // so callers never receive the exception.
            OrgSubscribeInfo orgs = null;
            try
            {
                var cloudSvr = ServiceFactory.getService<ICloudService>();
                orgs = cloudSvr.GetOrgSubscribesByCardNo(cardNo);
                // The subscription info is logged before any check. A null result or an empty app
                // list then fails, with the card number in the message.
                var msg = Newtonsoft.Json.JsonConvert.SerializeObject(orgs);
                log.Warn("ValidateCardWithCloudUser:orgs:" + msg);
                if (orgs == null || orgs.entSubApps.Count <= 0)
                {
                    throw new Exception(string.Format("企业{0}没有购买信息，请联系管理员", cardNo));
                }

                // Defaults for the app id and the end-date app code, overridden below by product
                // line and edition. Later checks win, so an iufo line with SN edition ends with
                // app id 32065.
                string zsyfwsjCode = "31906";
                string appid = "30331";
                if (ServerConstants.GetProductlineType() == ProductLine.Ufida_U8CLOUD_V3_0)
                {
                    appid = "31301";
                    zsyfwsjCode = "31095";
                }
                if (ServerConstants.GetProductlineType() == ProductLine.U811)
                {
                    appid = "31094";
                    if (ServerConstants.GetEditionType() == SpecialEditionType.T3 || ServerConstants.GetEditionType() == SpecialEditionType.T3Plus)
                    {
                        appid = "32065";
                    }
                }

                if (ServerConstants.GetProductlineType() == ProductLine.iufo)
                {
                    if (ServerConstants.GetEditionType() == SpecialEditionType.SN)
                    {
                        appid = "32065";
                    }
                }
                var tkAppid = "32224";

                // Looks for the subscription with the chosen app id. If there is none and the
                // product line is not TK, it falls back to tkAppid. If there is still none, it
                // fails naming the app id it looked for.
                var orderItem = orgs.entSubApps.FirstOrDefault(item => appid.Equals(item.appId));
                if (orderItem == null && ServerConstants.GetProductlineType() != ProductLine.TK)
                {
                    orderItem = orgs.entSubApps.FirstOrDefault(item => tkAppid.Equals(item.appId));
                }
                if (orderItem == null)
                {
                    throw new Exception(string.Format("企业{0}没有{1}购买信息，请联系管理员", cardNo, appid));
                }
                // Auth item values are turned into strings to request display info. The entry
                // coded "edition" gives the edition text between the first and second colon, and
                // the version type as an integer: displayInfo "X:Pro" with value "30.0" gives
                // edition "Pro" and versiontype 30.
                var dicAuthItems = orderItem.authItems.ToDictionary(k => k.Key, v => Convert.ToString(v.Value));
                var displayAuthItem = cloudSvr.GetAppAuthDisplayInfos(dicAuthItems).authItems.FirstOrDefault(s => string.CompareOrdinal(s.code, "edition") == 0);
                var edition = string.Empty;
                var versiontype = 0;
                if (displayAuthItem != null && displayAuthItem.displayInfo != null)
                {
                    if (displayAuthItem.displayInfo.Contains(":"))
                    {
                        edition = displayAuthItem.displayInfo.Split(':')[1];
                    }
                    versiontype = (int)Convert.ToDecimal(displayAuthItem.value);
                }
                // Asks the service for display info a second time and turns every item except
                // edition, version and cloudhost into a row. Names get the edition prefix except
                // EMbook, and UPfixedassets is renamed when versiontype is 30. Values are
                // truncated to integers ("5.0" → "5"). EMbook gets index 1 and the others 100.
                var authItemsDisplay = (from m in cloudSvr.GetAppAuthDisplayInfos(dicAuthItems).authItems
                                        where string.CompareOrdinal(m.code, "edition") != 0 && string.CompareOrdinal(m.code, "version") != 0 && string.CompareOrdinal(m.code, "cloudhost") != 0
                                        select new
                                        {
                                            name = (string.CompareOrdinal(m.code, "EMbook") == 0 ? "" : edition) + (versiontype == 30 && string.CompareOrdinal(m.code, "UPfixedassets") == 0 ? "资产管理" : m.name),
                                            value = string.IsNullOrEmpty(m.value) ? "" : ((int)Convert.ToDecimal(m.value)).ToString(),
                                            id = m.id,
                                            index = string.CompareOrdinal(m.code, "EMbook") == 0 ? 1 : 100,
                                            versionType = versiontype.ToString()
                                        }).ToList();
                // A user-count row built from the order's license goes in first with index 2.
                // After the descending sort by index, the order is the index-100 items (their
                // order kept, since the sort is stable), then the user-count row, then EMbook.
                authItemsDisplay.Insert(0, new
                {
                    name = edition + "用户数",
                    value = string.IsNullOrEmpty(orderItem.license) ? "" : ((int)Convert.ToDecimal(orderItem.license)).ToString(),
                    id = displayAuthItem != null ? displayAuthItem.id : null,
                    index = 2,
                    versionType = versiontype.ToString()
                });
                string productLineEndDate = string.Empty;
                // For these three product lines, the end date comes from the EY auth value when
                // present. Otherwise it comes from the endDate of the subscription with app code
                // zsyfwsjCode, or null if there is none. Other lines use the matched order's
                // endDate.
                if (ServerConstants.GetProductlineType() == ProductLine.U811 || ServerConstants.GetProductlineType() == ProductLine.Ufida_U8CLOUD_V3_0 || ServerConstants.GetProductlineType() == ProductLine.Ufida_U8CLOUD_V2_0)
                {
                    if (dicAuthItems.ContainsKey("EY"))
                    {
                        // EY is read as two-digit year then month, and the last day of that month
                        // is taken. "2503" gives year 2025 and month 3; the first of the month
                        // plus one month minus one day gives the 31st.
                        var date = new DateTime(int.Parse("20" + dicAuthItems["EY"].Substring(0, 2)), int.Parse(dicAuthItems["EY"].Substring(2, 2)), 1);
                        productLineEndDate = TPDateTime.ToString(date.AddMonths(1).AddDays(-1), TPDateTime.ToStringStyle.ToDay);
                    }
                    else
                    {
                        productLineEndDate = orgs.entSubApps.FirstOrDefault(item => zsyfwsjCode.Equals(item.appId))?.endDate;
                    }
                }
                else
                {
                    productLineEndDate = orderItem.endDate;
                }

                productInfo = new
                {
                    versionType = versiontype,
                    orgId = orgs.orgId,
                    endDate = productLineEndDate,
                    authItems = authItemsDisplay.OrderByDescending(o => o.index).ToList()
                };

                return true;
            }
            catch (Exception ex)
            {
                // Logs the subscription info if it was fetched. BusinessException codes are mapped
                // to fixed texts through GetExceptionMsg, and other exceptions pass their own
                // message through.
                if (orgs != null)
                {
                    var msg = Newtonsoft.Json.JsonConvert.SerializeObject(orgs);
                    log.Error(msg);
                }
                var be = ex as BusinessException;
                if (be != null)
                {
                    error = GetExceptionMsg(be.ErrorCode);
                }
                else
                {
                    // 暂时将未拦截的错误也直接返回客户端做出处理
                    log.Error(ex);
                    error = ex.Message;
                }

                return false;
            }
        }

        private string GetExceptionMsg(string code)
        {
            // Unknown user, wrong password and the two card codes get specific texts. Any other
            // code, including null, falls through to the generic invalid-card text.
            if (code == "SysManage_Authentication_CIA_20119")
            {
                return "用户名不存在";
            }

            if (code == "SysManage_Authentication_CIA_20129")
            {
                return "密码不正确";
            }
            if (code == "SysManage_Authentication_Cloud_01015")
            {
                return "卡号或CDKey输入错误！";
            }
            if (code == "SysManage_Authentication_Cloud_01014")
            {
                return "卡号或CDKey输入错误！";
            }
            return "CDKEY或卡号不合法！购买的产品不是云产品！";
        }

        [AjaxMethod]
        public object GetAccountsByCardNo(string cardNo, string cardKey)
        {
            try
            {
                // Wraps the accounts for the card as success/msg/data. Any exception gives success
                // false with its message and no data.
                object result = ServiceFactory.getService<IAccount>().GetAccountsByCardNo(cardNo, cardKey);
                string msg = "success";
                return new { success = true, msg = msg, data = result };
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
                string msg = ex.Message;
                return new { success = false, msg = msg };
            }
        }

        /// <summary>
        /// 注销Session
        /// </summary>
        [AjaxMethod]
        public bool UnRegisterPage()
        {
            try
            {
                //需要保留SSO相关信息
                var retainInfos = RetainSSOInfo();
                // SSO keys were copied out just above and are written back after the session is
                // cleared, so a logout keeps single-sign-on state. A failure in the online-user
                // cleanup is only logged and does not stop the logout.
                ISession session = TPContext.Current.Session;
                string sessionID = TPContext.Current.User.SessionID;
                log.Warn("UnRegisterPage，SessionID：" + sessionID);
                try
                {
                    //调用在线人数相关接口清理在线人
                    UserOnlineStatusHelp.DeleteUserOnlineInfBySessionId(sessionID);
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message);
                }

                session["Skin"] = null;
                TPContext.Current.SetUser(null);
                TPContext.Current.Session.Clear();
                // Uses the id read at the start, before SetUser(null) removed the current user.
                Ufida.T.EAP.Aop.Session.SessionManager.ClearSessionByID(sessionID);

                //恢复SSO相关信息
                RecoverySSOInfo(retainInfos);
                return true;
            }
            catch (Exception ex)
            {
                // A failure anywhere in the sequence returns false after logging.
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
                return false;
            }
        }
        private Dictionary<string, object> RetainSSOInfo()
        {
            var infos = new Dictionary<string, object>();
            ISession session = TPContext.Current.Session;
            foreach (string key in session.Keys)
            {
                // Keeps every session entry whose key starts with the SSO prefix, keyed as in the
                // session.
                if (key.StartsWith(LoginEnum.SSOSessionKeyPrefix))
                {
                    infos[key] = session[key];
                }
            }
            return infos;
        }
        private void RecoverySSOInfo(Dictionary<string, object> infos)
        {
            // Nothing is restored for a null or empty map.
            if (infos == null || infos.Count == 0){    return; }
            ISession session = TPContext.Current.Session;
            foreach (var info in infos)
            {
                session[info.Key] = info.Value;
            }
        }

        private string GetConfigCloudsys()
        {
            var cloudsys = ServiceFactory.getService<ISystemOptionService>().GetValue("cloudsys");
            // A missing or blank cloudsys option becomes "0".
            if (string.IsNullOrWhiteSpace(cloudsys))
                cloudsys = "0";
            return cloudsys;
        }

        [AjaxMethod]
        [Ufida.T.Tool.InjectAttribute.AliTrace("password")]
        public object GetOrgInfoList(string userName, string password)
        {
            try
            {
                ProductBuildInfo buildInfo = ServiceFactory.getService<IBuildInfo>().GetProductBuildInfo();
                // Refuses when the build edition and the system product line disagree: Logistics
                // needs Ufida_U8CLOUD_V3_0 and Standard needs U811. The mismatch is only logged,
                // and the page gets an empty message.
                if ((buildInfo.SpecialEdition == SpecialEditionType.Logistics && ServerConstants.GetProductlineType() != ProductLine.Ufida_U8CLOUD_V3_0)
                    || (buildInfo.SpecialEdition == SpecialEditionType.Standard && ServerConstants.GetProductlineType() != ProductLine.U811))
                {
                    log.Error("配置文件中产品线:" + buildInfo.SpecialEdition + ",系统库中产品线:" + ServerConstants.GetProductlineType());
                    return new { success = false, msg = "" };
                }
                CloudUserTokenDTO tokenDTO = null;
                var cloudSvr = ServiceFactory.getService<ICloudService>();
                var loginSrvc = ServiceFactory.getService<Ufida.T.SM.Login.Interface.ILogin>();
                CloudUserDTO cloudUser = null;

                //获取当前登陆系统信息
                string csys = GetConfigCloudsys();

                // The same app-id choice as in ValidateCardWithCloudUser, except that the iufo/SN
                // override is applied after the login step below.
                var appid = "30331";
                if (ServerConstants.GetProductlineType() == ProductLine.Ufida_U8CLOUD_V3_0)
                {
                    appid = "31301";
                }
                if (ServerConstants.GetProductlineType() == ProductLine.U811)
                {
                    appid = "31094";
                    if (ServerConstants.GetEditionType() == SpecialEditionType.T3 || ServerConstants.GetEditionType() == SpecialEditionType.T3Plus)
                    {
                        appid = "32065";
                    }
                }

                // For SSO users, the access token is deserialized from the cloud user's
                // accesstoken field, and csys is replaced by its csys field. Everyone else logs in
                // by password through the cloud service.
                if (loginSrvc.IsSSO(userName, out cloudUser))
                {
                    //SSO方式登陆，直接获取accesstoken
                    tokenDTO = Newtonsoft.Json.JsonConvert.DeserializeObject<CloudUserTokenDTO>(cloudUser.GetDynamicFieldValue("accesstoken").ToString());
                    csys = cloudUser.GetDynamicFieldValue("csys") as string;
                }
                else
                {
                    var result = cloudSvr.GetCloudUserInfoByPassword(userName, password, true);
                    tokenDTO = result.Item2;
                    // A successful password login with a name that is neither eleven digits nor an
                    // email is stopped. The message points to the user's mobile, or to the email
                    // when no mobile is set.
                    if (tokenDTO != null && !string.IsNullOrWhiteSpace(tokenDTO.AccessToken)
                        && !ChkUserNameFormat(userName))
                    {
                        var user = result.Item1;
                        var mobilerOrEmail = string.IsNullOrWhiteSpace(user.Mobile) ? user.Email : user.Mobile;
                        //登录成功，并且不是手机号或邮箱登陆的情况下，需要跳转到激活页去设置新密码
                        return new { success = false, msg = string.Format("请使用手机号或邮箱{0}进行激活或建账", mobilerOrEmail) };
                    }
                }
                if (ServerConstants.GetProductlineType() == ProductLine.iufo)
                {
                    if (ServerConstants.GetEditionType() == SpecialEditionType.SN)
                    {
                        appid = "32065";
                    }
                }

                List<Dictionary<string, string>> orgCdKeyList = new List<Dictionary<string, string>>();
                // TK uses the plain org/CD-key list; other lines use the variant that also
                // includes TK organisations. Without a token, reading AccessToken throws, and the
                // catch returns success false with that message.
                if (ServerConstants.GetProductlineType() == ProductLine.TK)
                {
                    orgCdKeyList = cloudSvr.GetOrgCDKeyInfoList(tokenDTO.AccessToken, appid, csys);
                }
                else
                {
                    orgCdKeyList = cloudSvr.GetContainsTKOrgCDKeyInfoList(tokenDTO.AccessToken, appid, csys);
                }
                // Each entry is reduced to cdkey, cardNo, orgFullName and orgId. An entry lacking
                // one of these keys throws and ends in the catch.
                return new
                {
                    success = true,
                    data = orgCdKeyList.Select(s => new { cdkey = s["cdkey"], cardNo = s["cardNo"], orgFullName = s["orgFullName"], orgId = s["orgId"] }).ToList()
                };
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return new { success = false, msg = ex.Message };
            }
        }
        /// <summary>
        /// 匹配手机号，邮箱格式
        /// </summary>
        /// <param name="userName">登陆账户</param>
        /// <returns></returns>
        private bool ChkUserNameFormat(string userName)
        {
            var phoneRegex = @"^[\d]{11}$";
            var emailRegex = @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";

            return Regex.IsMatch(userName, phoneRegex) || Regex.IsMatch(userName, emailRegex);
        }

    }
}
