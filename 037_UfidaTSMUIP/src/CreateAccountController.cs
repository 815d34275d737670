/*
 * Runs the cloud entry flow for account sets. SimulationAdmin reads the card's version type and
 * purchase string, links an existing cloud user, then takes one of four paths: it returns early
 * for demo cards, restores an existing account set, does a simulated login for "uprestore", or
 * reserves a new account set and logs an admin session into it. The restore, uprestore and create
 * paths store the BusinessInfo in a per-session memory cache. RestoreAccountById later reads it
 * back from that cache, so it must run in the same session after SimulationAdmin. Results go back
 * to the Ajax caller as anonymous objects carrying a numeric code and a message.
 */
namespace Ufida.T.SM.UIP
{
    using AjaxPro;
    using Lanmeria.TP.EAP.Cloud.DTO;
    using Lanmeria.TP.EAP.Cloud.Interface;
    using System;
    using System.Web;
    using Ufida.T.AA.DTO;
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.Aop.Server;
    using Ufida.T.EAP.CloudAuthentication.Interface;
    using Ufida.T.EAP.CommonInterface.SystemManagement;
    using Ufida.T.EAP.DataStruct.Context;
    using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.ErrorInfo;
    using Ufida.T.EAP.Logging;
    using Ufida.T.EAP.Privilege;
    using Ufida.T.EAP.ServiceInterface.Privilege;
    using Ufida.T.EAP.VCache;
    using Ufida.T.SM.DTO;
    using Ufida.T.SM.Interface;
    using Ufida.T.SM.IndustryType.Interface;
    using Ufida.T.SM.Login.Interface;
    using Ufida.T.SM.Login.UIP;

    /// <summary>
    /// 传建账套参数
    /// </summary>
    public partial class CreateAccountController
    {
        /// <summary>
        /// Set in the constructor and fetched again from ServiceFactory on every SimulationAdmin
        /// call.
        /// </summary>
        private IAccountService accountSrv;
        private IIndustryType industryTypeSrv = Ufida.T.EAP.Aop.ServiceFactory.getService<IIndustryType>();

        /// <summary>
        /// Field initializers run before this body, so industryTypeSrv is already resolved when
        /// accountSrv is checked here.
        /// </summary>
        public CreateAccountController()
        {
            if (this.accountSrv == null)
            {
                this.accountSrv = Ufida.T.EAP.Aop.ServiceFactory.getService<IAccountService>();
            }
        }

        /// <summary>
        /// 云账号验证
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="cardNo"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private bool ValidateCloudUserAndCard(string userName, string password, string cardNo, ref string message)
        {
            // Success means only that CheckActiveProduct returned without throwing. Any exception
            // turns the result into false, and its message is logged and handed back through the
            // ref parameter.
            bool flag = true;
            try
            {
                Ufida.T.EAP.Aop.ServiceFactory.getService<IAuthentication>().CheckActiveProduct(userName, password, cardNo);
            }
            catch (Exception ex)
            {
                message = ex.Message;
                log.Error(ex.Message);
                flag = false;
            }
            return flag;
        }

        private UserDTO InitUserDTO(string adminNum, string password, string cloudUserId, bool isOpenCloudApp, int emailOrMobile)
        {
            UserDTO dto = new UserDTO();
            dto.Code = adminNum;
            dto.PersionName = adminNum;
            dto.Password = password;
            dto.IsAdmin = true;
            dto.IsSystem = false;
            dto.ActorType = 0;
            dto.Idgroup = "5";
            dto.IsWeb = true;
            dto.IsMobile = true;
            dto.IdMarketingOrgan = "1";
            dto.CloudUserId = cloudUserId;
            dto.Name = adminNum;
            if (emailOrMobile == 1)
            {
                dto.Mobile = adminNum;
            }
            else if (emailOrMobile == 2)
            {
                dto.Email = adminNum;
            }
            return dto;
        }

        /// <summary>
        /// The pwd argument is passed to the UserInfo constructor as the session ID. The year and
        /// month come from the current clock, not from dt, which is used only as the login date.
        /// </summary>
        private UserInfo InitUserInfo(string userName, string pwd, DateTime dt, bool isAdmin, VersionTypeEnum vte, string webIP, string webName, string cloudUserId, string dsName = "CALVERIXSystem")
        {
            string sessionID = pwd;
            DateTime loginDate = dt;
            string languageCode = "000";
            int year = DateTime.Now.Year;
            int month = DateTime.Now.Month;
            UserInfo info = new UserInfo(userName, sessionID, dsName, loginDate, languageCode, year, month) {
                IsAdmin = isAdmin,
                VersionType = vte,
                WebClientIP = webIP,
                MachineName = webName,
                ClientType = "0",
                CloudUserId = cloudUserId,
                DataSource = dsName
            };
            // Admin users get this fixed UserID, whatever userName was passed in.
            if (info.IsAdmin)
            {
                info.UserID = "2147483647";
            }
            return info;
        }

        /// <summary>
        /// 代账账套模拟任务[演示完成和未激活的账套登录]
        /// </summary>
        /// <param name="busiInfo">业务信息</param>
        /// <param name="buyinfos">购买信息加密串</param>
        /// <param name="versionNo">版本号</param>
        /// <returns></returns>
        private int SimulationByUser(BusinessInfo busiInfo, string buyinfos, string versionNo)
        {
            // Returns 1 when the simulated login yields a user and 0 when it yields null. Only on
            // success are the session and the cache updated.
            int num = 0;
            IAccount account = Ufida.T.EAP.Aop.ServiceFactory.getService<IAccount>();
            // Logs in as "Admin" on the system data source with the current request's session ID.
            // SetSession below then installs the resulting user as the current context.
            UserInfo info = Ufida.T.EAP.Aop.ServiceFactory.getService<ILogin>().SimulationLoginByDsName("Admin", string.Empty, "CALVERIXSystem", "0", TPContext.Current.User.SessionID);
            if (info != null)
            {
                // A cloud user is identified by the cloud ID, and the user name and password
                // travel as dynamic fields. Otherwise the plain user name becomes the UserID.
                if (!string.IsNullOrEmpty(busiInfo.CloudUserId))
                {
                    info.UserID = busiInfo.CloudUserId;
                    info.SetDynamicFieldValue("userName", busiInfo.UserName);
                    info.SetDynamicFieldValue("Password", busiInfo.Password);
                }
                else
                {
                    info.UserID = busiInfo.UserName;
                }
                info.VersionNo = versionNo;
                // Registers the login before SetSession, so the registration uses the simulated
                // user's IDs.
                LoginManager.AddUserInfo(info.UserID, info.UserName, info.AccountNum);
                log.Warn("SimulationAdmin SetSession begin.");
                log.Warn("SetSession ing：DsName=" + info.DataSource);
                account.SetSession(info);
                UserInfo user = TPContext.Current.User as UserInfo;
                if (user != null)
                {
                    log.Warn("SetSession after：UserInfo.DataSource=" + user.DataSource);
                    log.Warn("SetSession after：UserInfo.UserID=" + user.UserID);
                }
                busiInfo.BuyInfos = buyinfos;
                // The cache name is the session ID plus "_BusiInfo_Key"; for session "abc" it is
                // "abc_BusiInfo_Key". The explicit ICloneable cast throws at runtime if
                // BusinessInfo does not implement that interface.
                CacheManager.getMemoryCache(TPContext.Current.User.SessionID + "_BusiInfo_Key").Add(global::AccountEnum.BusiInfo.ToString(), (ICloneable) busiInfo);
                num = 1;
            }
            else
            {
                num = 0;
            }
            return num;
        }

        /// <summary>
        /// 判断是否是演示卡
        /// </summary>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        private bool IsDemoCard(string cardNo)
        {
            return Ufida.T.EAP.Aop.ServiceFactory.getService<ISaasAuthentication>().IsDemoCard(cardNo);
        }

        [AjaxMethod]
        public object SimulationAdmin(BusinessInfo busiInfo, string servicemodel, string accountId, string versionNo = "13000")
        {
            // Only the Cloud and ICloud product lines may call this. Any other line throws before
            // the input is touched.
            if ((ServerConstants.GetProductlineType() != TPDeployment.ProductLine.Cloud) && (ServerConstants.GetProductlineType() != TPDeployment.ProductLine.ICloud))
            {
                throw new Exception("无效的方法！");
            }
            // A null UserName throws a NullReferenceException here, before any logging.
            busiInfo.UserName = busiInfo.UserName.Trim();          
            log.Warn("1.0CreateAccountController建账开始，UserName：" + busiInfo.UserName+";CardNo:"+busiInfo.CardNo);
            int num = 0;
            string message = string.Empty;
            string buyinfos = string.Empty;
            //构造卡号密钥
            VersionTypeEnum versionType = Ufida.T.EAP.Aop.ServiceFactory.getService<ISaasAuthentication>().GetVersionType(busiInfo.CardNo, busiInfo.CDKey, out buyinfos);
            // GetVersionType also fills buyinfos through its out parameter. Both values go onto
            // busiInfo so that later branches and the cached copy carry them.
            busiInfo.VersionType = new VersionTypeEnum?(versionType);
            busiInfo.BuyInfos = buyinfos;
            log.Warn(string.Format("2.0CreateAccountController建账开始，Version：{0}", versionType));

            log.Warn("查询是否云账号：" + busiInfo.UserName);
            ICloudService service2 = Ufida.T.EAP.Aop.ServiceFactory.getService<ICloudService>();
            CloudUserDTO user = null;
            this.accountSrv = Ufida.T.EAP.Aop.ServiceFactory.getService<IAccountService>();           
            IAccount account = Ufida.T.EAP.Aop.ServiceFactory.getService<IAccount>();
            // HasCloudUser fills user only when it returns true. Otherwise CloudUserId keeps
            // whatever the caller sent.
            if (service2.HasCloudUser(busiInfo.UserName, ref user, false))
            {
                busiInfo.CloudUserId = user.UserId;
                log.Warn("3.0CreateAccountController是账号：" + busiInfo.UserName);
            }

            //通过云管控台的门户账户配置来赋值入口账号id
            busiInfo.MainOrgId= GetOrgIdByCardNo(busiInfo.CardNo);
            // A card with no OrgId stops the flow with an exception, before any account set is
            // reserved or restored.
            if (string.IsNullOrEmpty(busiInfo.MainOrgId))
            {
                throw new Exception("未发现cardNo对应的OrgId");
            }
            //演示卡再次登录  返回套账卡直接进入
            if (IsDemoCard(busiInfo.CardNo) && !string.IsNullOrEmpty(servicemodel))
            {
                if ((servicemodel == "restore") || (servicemodel == "uprestore"))
                {
                    return new { code = 0, msg = "" };
                }
            }
            //普通用户 再次激活账套
            if (!string.IsNullOrEmpty(servicemodel) && servicemodel == "restore" && !string.IsNullOrEmpty(accountId))
            {
                //美团特供 登录刷新sessionid
                if (Ufida.T.EAP.Aop.ServiceFactory.getService<IAccountService>().IsDalrevikType( busiInfo.CardNo))
                {
                    // Only cards that IsDalrevikType accepts get a fresh simulated login here. A
                    // failed login throws instead of returning a code.
                    if (SimulationByUser(busiInfo, buyinfos, versionNo) != 1)
                    {
                        throw new Exception("登录失败，请重试！");
                    }
                }
                //恢复账套
                CacheManager.getMemoryCache(TPContext.Current.User.SessionID + "_BusiInfo_Key").Add(global::AccountEnum.BusiInfo.ToString(), (ICloneable)busiInfo);
                // busiInfo is cached just before this call, so RestoreAccountById can find it
                // later in the same session.
                return RestoreAccount(busiInfo, accountId, versionType, versionNo);
            }
            //激活恢复账套
            else if (!string.IsNullOrEmpty(servicemodel) && servicemodel == "uprestore")
            {
                // Both outcomes report success = true. The result is carried by code: 3 after a
                // login, 0 with a retry message.
                if (SimulationByUser(busiInfo, buyinfos, versionNo) == 1)
                {
                    return new { success = true, code = 3, msg = string.Empty };
                }
                else
                {
                    return new { success = true, code = 0, msg = "登录失败，请重试！" };
                }
            }

            //创建新账套
            AccountStruct accountInfo = null;
            // Any exception in this block is caught below. If an account set was already obtained,
            // it is deleted again before the error is returned.
            try
            {
                string Regionid = string.Empty;
                // Picks a reserved account set for this version type and card, and returns its
                // region through the out parameter.
                accountInfo = account.GetMinReserveRegionAccount((int)versionType, versionNo, busiInfo.CardNo, out Regionid);
                // An empty DsName or an empty AccountID text counts as "nothing available", giving
                // code 0 with the contact message. A null AccountID, or a null accountInfo, throws
                // here instead and ends in the catch block.
                if (string.IsNullOrEmpty(accountInfo.DsName) || string.IsNullOrEmpty((accountInfo.AccountID).ToString()))
                {
                    message = "当前没有可用的账套进行注册，请联系管理员！<br>联系电话：4000000000";
                    num = 0;
                }
                else
                {
                    num = 1;
                }
                log.Warn(string.Format("CreateAccountController建账开始，DsName：{0}", accountInfo.DsName));
                if (num == 1)
                {
                    // Same simulated admin login as in SimulationByUser. Only the cloud-ID branch
                    // also stores the user name and password as dynamic fields.
                    UserInfo info3 = Ufida.T.EAP.Aop.ServiceFactory.getService<ILogin>().SimulationLoginByDsName("Admin", string.Empty, "CALVERIXSystem", "0", TPContext.Current.User.SessionID);
                    // 代账账套模拟任务[演示完成和未激活的账套登录]                   
                    if (info3 != null)
                    {
                        // The master flag of the chosen data source is stored on the session user
                        // as the "ismaster" field.
                        int num2 = account.IsMaster(accountInfo.DsName);
                        info3.SetFieldValue("ismaster", num2);
                        if (!string.IsNullOrEmpty(busiInfo.CloudUserId))
                        {
                            info3.UserID = busiInfo.CloudUserId;
                        }
                        else
                        {
                            info3.UserID = busiInfo.UserName;
                        }
                        info3.VersionNo = versionNo;
                        LoginManager.AddUserInfo(info3.UserID, info3.UserName, info3.AccountNum);
                        log.Warn("SimulationAdmin SetSession begin.");
                        log.Warn("SetSession pre：UserInfo.DataSource=" + info3.DataSource);
                        log.Warn("SetSession pre：UserInfo.UserID=" + info3.UserID);
                        log.Warn("SetSession ing：DsName=CALVERIXSystem");
                        account.SetSession(info3);
                        UserInfo info4 = TPContext.Current.User as UserInfo;
                        if (info4 != null)
                        {
                            log.Warn("SetSession after：UserInfo.DataSource=" + info4.DataSource);
                            log.Warn("SetSession after：UserInfo.UserID=" + info4.UserID);
                        }
                        busiInfo.VersionType = new VersionTypeEnum?(versionType);
                        busiInfo.BuyInfos = buyinfos;
                        // The reserved account set's ID, data source and region go into the cached
                        // BusinessInfo. Later steps in the same session depend on them.
                        busiInfo.AccountId = accountInfo.AccountID;
                        busiInfo.DsName = accountInfo.DsName;
                        busiInfo.Regionid = Regionid;
                        CacheManager.getMemoryCache(TPContext.Current.User.SessionID + "_BusiInfo_Key").Add(global::AccountEnum.BusiInfo.ToString(), (ICloneable) busiInfo);
                        message = "success";
                        num = 1;
                    }
                    else
                    {
                        message = "登录失败，请重试！";
                        num = 0;
                    }
                }
            }
            catch (Exception exception)
            {
                // Releases the reserved account set on failure. If the failure happened before
                // GetMinReserveRegionAccount returned, accountInfo is still null and nothing is
                // deleted.
                if (accountInfo != null)
                {
                    Ufida.T.EAP.Aop.ServiceFactory.getService<IAccountService>().DeleteAccountInfo(accountInfo, busiInfo, true, true);
                }
                log.Error(exception.Message);
                log.Error(exception.StackTrace);
                message = exception.Message;
                // The error path reports the message under the "error" key, while the normal
                // return below uses "msg".
                return new { success = false, code = 0, error = message };
            }
            // code is 1 after a completed login and 0 when no account set was available or the
            // login returned null.
            return new { success = true, code = num, msg = message };
        }

      

        /// <summary>
        /// 恢复帐套[目前支持在用云服务统一入口的恢复账套，入口登录扫码]
        /// </summary>
        /// <param name="busiInfo">恢复账套所需的卡和cdkey</param>
        /// <param name="accountId">未激活的云服务对应的账套ID</param>
        /// <returns></returns>
        /// <exception cref="T:System.Exception"></exception>
        /// <exception cref="T:System.Exception"></exception>
        private object RestoreAccount(BusinessInfo busiInfo, string accountId, VersionTypeEnum saasVersion, string versionNo)
        {
            // Looks up the account set by ID and delegates to the five-argument overload in
            // "restore" mode.
            var accountInfo = Ufida.T.EAP.Aop.ServiceFactory.getService<IAccount>().GetAccountById(accountId);
            return this.RestoreAccount(busiInfo, accountInfo, saasVersion, versionNo,"restore");
        }

        /// <summary>
        /// 恢复账套根据账套新 相关卡和密钥调用方DsName
        /// </summary>
        /// <param name="accountId"></param>
        /// <returns></returns>
        /// <exception cref="T:System.Exception"></exception>
        public object RestoreAccountById(string accountId)
        {
            // Reads the BusinessInfo that SimulationAdmin cached for this session and restores the
            // given account set in "uprestore" mode. Failures come back as code 0 objects rather
            // than exceptions.
            try
            {
                log.Warn("1.0开始激活账套：" + accountId);
                 
                var accountInfo = Ufida.T.EAP.Aop.ServiceFactory.getService<IAccount>().GetAccountById(accountId);

                // A missing or expired cache entry, or an entry of another type, yields null and
                // the session-timeout reply below.
                BusinessInfo busiInfo =CacheManager.getMemoryCache(TPContext.Current.User.SessionID.ToString() + "_BusiInfo_Key")[global::AccountEnum.BusiInfo.ToString()] as BusinessInfo;
                if (busiInfo == null)
                {
                    return new { code = 0, msg = "账套恢复错误：会话超时，请重新登录" };
                }

                try
                {
                    log.Warn("2.0busiInfo：" + (busiInfo == null));
                    log.Warn("2.0busiInfo.VersionType：" + busiInfo.VersionType.ToString());
                    // Casting a null VersionType throws an InvalidOperationException. That lands
                    // in the inner catch, which deletes the failed restore.
                    var saasVersion = (VersionTypeEnum)busiInfo.VersionType;
                    busiInfo.AccountId = accountId;
                    string version = "12300";//创建账套用，激活不需要由于修改xeserver源代码用
                    log.Warn("2.0激活账套数据库：" + accountInfo.DsName);
                    return  RestoreAccount(busiInfo, accountInfo, saasVersion, version,"uprestore");                        
                                     
                }
                catch (Exception ex2)
                {
                    log.Warn("2.1激活账套数据库：" + ex2.Message + ex2.StackTrace);
                    // Cleans up the partially restored account set before replying. The reply's
                    // detail echoes the user name, card number, CDKey and account ID.
                    Ufida.T.EAP.Aop.ServiceFactory.getService<IAccountService>().DeleteRestoreErrorAccount(accountInfo, busiInfo);
                    return new { code = 0, msg = "账套恢复错误：" + ex2.Message, detail = "用户名：" + busiInfo.UserName + ",cardno :" + busiInfo.CardNo + ",cdkey:" + busiInfo.CDKey + ",账套ID:" + busiInfo.AccountId };
                }
            }
            catch (Exception ex)
            {
                // Reached when the account lookup or the cache read throws. No cleanup runs on
                // this path.
                log.Warn("2.2激活账套数据库：" + ex.Message + ex.StackTrace);
                return new { code = 0, msg = "账套恢复错误：" + ex.Message };
            }
        }
    }
}
