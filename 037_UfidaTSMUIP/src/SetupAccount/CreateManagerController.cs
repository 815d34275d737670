/*
 * Serves the account-set creation page through AjaxPro methods: it loads page data, classifies the
 * administrator identity as mobile, email or SSO, sends and checks mobile codes, lists cloud
 * organisations, validates new organisation names and creates the account set. CreateAccount
 * captures the HTTP context, session id and session, starts CreateAccountWrapper on a pool thread
 * and returns the session id at once. SetResult caches the wrapper's result and message under that
 * id, and the page polls GetResult and GetCreateMessage with it. The wrapper validates step by
 * step, then calls SaveAccount, which reports failures through createAccountMessage. Several
 * methods reload the shared AccountS field, so its content depends on call order.
 */
#pragma warning disable 108
#pragma warning disable 114

namespace Ufida.T.SM.UIP.SetupAccount {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Web;
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.DataStruct.Context;
    
    
    /// <summary>
    /// CreateManagerController
    /// </summary>
    [AjaxPro.AjaxNamespaceAttribute("CreateManagerController")]
    public class CreateManagerController : Ufida.T.EAP.UIP.Base.BasePage {
        
        /// <summary>
        /// Static logger shared by every instance and every background creation run. The numbered
        /// Warn messages (1. through 17) mark the stages of one creation run, so the last number
        /// logged for a session shows where a run stopped.
        /// </summary>
        private static Ufida.T.EAP.Logging.ILog log = Ufida.T.EAP.Logging.LogManager.GetLogger("CreateAccount.log", "AccountManagerPageController");
        
        /// <summary>
        /// Holds the base-model AccountStruct read from AccountValue. GetOpenCloudAppState,
        /// CheckAccountNum, GetJoinedOrgs and CreateAccountWrapper each reassign it. SaveAccount
        /// then mutates it (admin id, tenant, versions, DsName), and the final result JSON reads
        /// AccountNum and AccountAdminName from it. The wrapper writes it on a background thread,
        /// so what a later call on the same instance sees depends on which of these ran last.
        /// </summary>
        public Ufida.T.EAP.DataStruct.Context.AccountStruct AccountS;
        
        /// <summary>
        /// Signature matches CreateAccountWrapper so the wrapper can be started with BeginInvoke.
        /// The returned array has two slots: index 0 is the result JSON text and index 1 is the
        /// user message. ctxData carries the HttpContext, the session id and the session object
        /// from the request thread.
        /// </summary>
        private delegate string[] CreateAccountHandle(string adminNum, string adminName, string password, string idDBInstance, string verifyCode, string cloudUserId, string orgId, string orgName, object[] ctxData, string ykjFlag, string ykjMobile);
        
        [AjaxPro.AjaxMethodAttribute()]
        public System.Collections.Generic.Dictionary<string, object> LoadData() {
            // Each callMethod entry holds the call's return value or, if the call threw, the
            // exception object itself. One failing lookup therefore leaves its key pointing at an
            // exception while the other keys are still filled and the method still returns.
            System.Collections.Generic.Dictionary<string, object> resultMap = new System.Collections.Generic.Dictionary<string, object>();
            
            callMethod("GetDBServers", resultMap, () =>
            {
                return GetDBServers();
            });
            
            callMethod("GetOpenCloudAppState", resultMap, () =>
            {
                return GetOpenCloudAppState();
            });
            
            callMethod("GetDeplymentType", resultMap, () =>
            {
                return OptionsPage.GetDeplymentType();
            });
            
            callMethod("GetSpecialEdition", resultMap, () =>
            {
                return OptionsPage.GetSpecialEditionType();
            });
            
            // GetCIAInfo returns an anonymous object, so it is read through dynamic. Its three
            // strings are empty unless the deployment is AutoRegistration and the cached business
            // info has values. These Adds are outside callMethod, so an exception here fails the
            // whole LoadData call instead of being stored under a key.
            dynamic tmp = GetCIAInfo();
            resultMap.Add("GetUserName", tmp.userName);
            resultMap.Add("GetPassword", tmp.password);
            resultMap.Add("GetOrgId", tmp.orgId);
    
			return resultMap;
        }
        
        [AjaxPro.AjaxMethodAttribute()]
        public System.Collections.Generic.Dictionary<string, object> VerfiyAccount(string identify, bool isopencloudapp) {
            System.Collections.Generic.Dictionary<string, object> resultMap = new System.Collections.Generic.Dictionary<string, object>();
            
            // An SSO identity skips the mail/phone classification, so no identifyType key is added
            // for it. For any other identity, only type 1 (treated as a mobile number elsewhere in
            // this class) continues to the cloud lookup; every other value returns a map holding
            // only identifyType.
            if (!ServiceFactory.getService<Ufida.T.SM.Login.Interface.ILogin>().IsSSO(identify))
            {
                int identifyType = ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>().IsMailOrPhoneNum(identify);
                resultMap.Add("identifyType", identifyType);
                if (identifyType != 1)
                {
                    return resultMap;
                }
            }
            // The cloud lookup only runs when the caller says the cloud app is open. HasCloudUser
            // fills userInfo by ref. When no user is found, userInfo stays null and neither cloud
            // key is added, which the wrapper's step 4 reads as having no cloud user id.
            if (isopencloudapp)
            {
                var cloudService = ServiceFactory.getService<Lanmeria.TP.EAP.Cloud.Interface.ICloudService>();
                Lanmeria.TP.EAP.Cloud.DTO.CloudUserDTO userInfo = null;
                try
                {
                    cloudService.HasCloudUser(identify, ref userInfo, false);
                    if (userInfo != null)
                    {
                        resultMap.Add("clouduserid", userInfo.UserId);
                        resultMap.Add("cloudusername", userInfo.UserName);
                    }
                }
                catch (Ufida.T.EAP.ErrorInfo.PlatformException e)
                {
                    // HandleCloudException throws only for the network error code. Any other
                    // PlatformException is logged and swallowed here, so the map is returned
                    // without the cloud keys.
                    HandleCloudException(e);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            return resultMap;
        }
        
        [AjaxPro.AjaxMethodAttribute()]
        public System.Collections.Generic.Dictionary<string, object> SendVerfiyCode(string mobile) {
            bool issuccess = false;
            System.Collections.Generic.Dictionary<string, object> resultMap = new System.Collections.Generic.Dictionary<string, object>();
            
            // A negative identifyType returns before any code is sent; zero and positive values
            // all go on to SendMobileRegistCode. If a non-network PlatformException is swallowed
            // below, issuccess keeps its initial false and that is what the page receives.
            int identifyType = ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>().IsMailOrPhoneNum(mobile);
            resultMap.Add("identifyType", identifyType);
            if (identifyType < 0)
            {//判断帐户是手机号或邮箱
                return resultMap;
            }
            try
            {
                issuccess = ServiceFactory.getService<Lanmeria.TP.EAP.Cloud.Interface.ICloudService>().SendMobileRegistCode(mobile);
            }
            catch (Ufida.T.EAP.ErrorInfo.PlatformException e)
            {
                HandleCloudException(e);
            }
            catch (Exception e)
            {
                throw e;
            }
            resultMap.Add("issuccess", issuccess);
            return resultMap;
        }
        
        [AjaxPro.AjaxMethodAttribute(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public string CreateAccount(string adminNum, string adminName, string password, string idDBInstance, string verifyCode, string cloudUserId, string orgId, string orgName, string ykjFlag, string ykjMobile) {
            try
            {
                // The caller must be logged in. The SessionException is caught below and its
                // message is returned in the same string slot as the session id, so the page
                // receives either a session id or an error text.
                if (!userInfo.IsLogin)
                {
                    throw new Ufida.T.EAP.ErrorInfo.SessionException();
                }
                HttpContext context = HttpContext.Current;
                string sessionId = TPContext.Current.User.SessionID;
                // The background thread has no HttpContext or session of its own, so they are
                // captured here and restored by CreateAccountWrapper. The same array is also
                // passed as the AsyncState, where SetResult reads index 1, the session id, as its
                // cache key.
                object[] ctxData = new object[] { context, sessionId, TPContext.Current.Session };
                log.Warn("1. 开始建账：cloudUserId：" + cloudUserId + "adminNum;" + adminNum + "; idDBInstance:" + idDBInstance);
                CreateAccountHandle handle = new CreateAccountHandle(CreateAccountWrapper);
                // BeginInvoke queues the wrapper on the thread pool and returns immediately, and
                // SetResult runs when the wrapper finishes. The session id returned next is the
                // key the page must pass to GetResult and GetCreateMessage; until SetResult has
                // stored values, those find nothing under it.
                handle.BeginInvoke(adminNum, adminName, password, idDBInstance, verifyCode, cloudUserId, orgId, orgName, ctxData, ykjFlag, ykjMobile, new AsyncCallback(SetResult), ctxData);
                return sessionId;
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                log.Error(e.StackTrace);
                return e.Message;
            }
        }
        
        /// <summary>
        /// The callback only receives an IAsyncResult, so the delegate is recovered through the
        /// remoting AsyncResult's AsyncDelegate to call EndInvoke, which returns the wrapper's
        /// array. On success the array's two slots are cached as "result" and "msg" under the
        /// session id. On failure, the exception message is cached in both slots.
        /// </summary>
        private void SetResult(IAsyncResult result)
        {
            object[] resultdata = new object[2];
            string key = string.Empty;
            // The callback is invoked after the asynchronous call has completed, so this check is
            // expected to pass. If it did not, nothing would be cached and polling would keep
            // returning an empty result.
            if (result.IsCompleted)
            {
                try
                {
                    string[] resultArr = ((CreateAccountHandle)(result as System.Runtime.Remoting.Messaging.AsyncResult).AsyncDelegate).EndInvoke(result);
                    resultdata = result.AsyncState as object[];
                    if (resultdata != null && resultdata.Length > 0)
                    {
                        // Index 1 of the AsyncState is the session id placed there by
                        // CreateAccount. This makes the cache key identical to the string
                        // CreateAccount returned to the page.
                        key = resultdata[1].ToString();
                    }
                    // Closes the wait handle after EndInvoke, since no one waits on it.
                    result.AsyncWaitHandle.Close();

                    string dataResult = resultArr[0];
                    string dataMessage = resultArr[1];

                    SetCache(key, "result", dataResult, true);
                    SetCache(key, "msg", dataMessage, true);
                    log.Warn("17 建账result" + dataResult);
                    log.Warn("17 msg" + dataMessage);
                    resultdata = null;
                }
                catch (Exception e)
                {
                    log.Error(e.Message);
                    log.Error(e.StackTrace);
                    // If the exception happened before the key was read, nothing is cached.
                    // GetResult then keeps returning an empty string for that session.
                    if (!string.IsNullOrEmpty(key))
                    {
                        SetCache(key, "result", e.Message, true);
                        SetCache(key, "msg", e.Message, true);
                    }
                }
            }
        }
        
        /// <summary>
        /// A true result switches the wrapper onto the RDS path. On that path a template database
        /// is prepared first, the account-number check and the backup plan are skipped, and
        /// AccountID and DsName are taken from the per-session reserve cache.
        /// </summary>
        private bool IsDechRds()
        {
            return ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>().IsDechRds();
        }

        private void DechRdsCreateBaseDB(string sessionId)
        {
            // Works on the memory-cache entry stored under sessionId + "_ReserveDechAccounts".
            // When that dictionary has no non-blank accountId, it creates the template database
            // for dsName, registers a new AccountStruct for it and writes {accountId, dsName} back
            // under the same key. The wrapper's step 6 reads that entry, and SaveAccount later
            // replaces it with an empty dictionary. The entry must exist, and when accountId is
            // missing it must hold dsName and caccNum.
            string reserveAccountKey = sessionId + "_ReserveDechAccounts";
            var cacheService = ServiceFactory.getService<Ufida.T.EAP.Cache.Interface.ICacheService>();
            log.Warn("1.2DechRdsCreateBaseDB获取缓存的账套编码");
            var accounts = cacheService.Get(reserveAccountKey, Ufida.T.EAP.Cache.Interface.DataType.Memory) as Dictionary<string, string>;
            log.Warn("1.21DechRdsCreateBaseDB获取缓存的账套ID：" + (accounts.ContainsKey("accountId") ? accounts["accountId"] : null));
            // Example: a cached entry {dsName:"D1", caccNum:"5"} has no accountId, so the template
            // for D1 is built with account number 5. An entry whose accountId is already filled is
            // left as it is and nothing is created.
            if (!accounts.ContainsKey("accountId") || string.IsNullOrWhiteSpace(accounts["accountId"]?.ToString()))
            {
                //创建RDS对应的账套模板库
                string dsName = accounts["dsName"];
                string caccNum = accounts["caccNum"];
                log.Warn("1.22DechRdsCreateBaseDB获取缓存的账套编码：" + dsName+",caccNum:"+ caccNum);

                var account = ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>();

                log.Warn("1.23DechRdsCreateBaseDB创建rds模板库开始：" + dsName);
                account.DechRdsCreateBaseDB(dsName);
                log.Warn("1.24DechRdsCreateBaseDB创建rds模板库完成：" + dsName);

                var SysAccount = ServiceFactory.getService<Ufida.T.EAP.CommonInterface.SystemManagement.IAccount>();
                // int.Parse throws a FormatException if the cached caccNum is not a plain integer.
                // The wrapper's outer catch turns that into a failed result.
                var asc = GetNewBaseDBAccount(int.Parse(caccNum), dsName);
                SysAccount.SetAccounts(asc);
                log.Warn("1.25DechRdsCreateBaseDB插入数据表完成：" + dsName);

                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("accountId", asc.AccountID.ToString());
                param.Add("dsName", dsName);
                // The rewritten entry keeps only accountId and dsName, so caccNum is no longer
                // cached after this point.
                cacheService.Set(reserveAccountKey, param, Ufida.T.EAP.Cache.Interface.DataType.Memory);
            }
        }
        
        private AccountStruct GetNewBaseDBAccount(int caccNum,string dsName)
        {
            var version = ServiceFactory.getService<Ufida.T.SM.Interface.IBuildInfo>().GetProductBuildInfo();//版本
            // Each call gets a fresh Guid as AccountID. The account name, company name and
            // abbreviation are all built as ProductVersion + VersionType + the fixed suffix, and
            // the remaining fields are fixed values written as they stand.
            var asc = new AccountStruct
            {
                AccountID = Guid.NewGuid(),//账套编号：开辟个新的账套编号
                AccountNum = caccNum,
            };
            asc.AccountName = version.ProductVersion + version.VersionType.ToString() + "版模板库";
            // Chained conditional: VersionType A定制版 gives 170, B标准版 gives 160, and any other
            // version type gives 150.
            asc.Type = version.VersionType == VersionTypeEnum.A定制版 ? 170 : version.VersionType == VersionTypeEnum.B标准版 ? 160 : 150;
            asc.AccountPath = string.Empty;
            // Year and Duration (the month) come from the server clock, so a run in March gives
            // Duration 3. MadeDate is set empty at first and overwritten further down with
            // DateTime.Now.ToString(), whose format follows the thread culture.
            asc.Year = (short)DateTime.Now.Year;
            asc.Duration = (short)DateTime.Now.Month;
            asc.VersionNum = version.ProductVersion;
            asc.AccountAdminId = new Guid("41739518-67c8-434c-9bf2-6c1d774d67dd");
            asc.CompanyName = version.ProductVersion + version.VersionType.ToString() + "版模板库";
            asc.CompanyAbbre = version.ProductVersion + version.VersionType.ToString() + "版模板库";     
            asc.CompanyAddress = string.Empty;
            asc.CompanyAddress = string.Empty;
            asc.Tel = string.Empty;
            asc.CompanyZip = string.Empty;
            asc.CompanyLawPresent = string.Empty;
            asc.Bank = string.Empty;
            asc.TaxNum = string.Empty;
            asc.Fax = string.Empty;
            asc.TaxCate = 0;
            asc.TaxRate = "13";
            asc.MadeDate = string.Empty;
            asc.CState = AccountState.AccountNormal;
            asc.ImageType = string.Empty;
            asc.AccountAdminName = string.Empty;
            asc.DsName = dsName;
            asc.Version = version.VersionType.ToString();
            asc.IsUninstall = 1;
            asc.CompileVersion = 68;
            asc.BillNo = string.Empty;
            asc.MadeDate = DateTime.Now.ToString();
            asc.IDTenant = "00000000-0000-0000-0000-000000000000";
            asc.IDDBInstance = "1";
            asc.OpenCloudAppState = 0;
            asc.CloudOrganizationID = string.Empty;
            asc.Industry = "F01";
            asc.Region = "110110";
            asc.ProductClass = "P01";
            asc.DuduOrgId = string.Empty;
            return asc;
        }

        /// <summary>
        /// 异步方法的包装器，使CTX能正确地传到 异步线程中
        /// </summary>
        private string[] CreateAccountWrapper(string adminNum, string adminName, string password, string idDBInstance, string verifyCode, string cloudUserId, string orgId, string orgName, object[] ctxData, string ykjFlag, string ykjMobile)
        {
            // Each return hands back this two-element array: result JSON first, message second.
            // Validation failures return early with state 0, and any exception is turned by the
            // final catch into state false with the message plus stack trace.
            string dataResult = string.Empty, dataMessage = string.Empty;
            string[] resultArr = new string[2];
            try
            {
                // IsDechRds is evaluated before the context below is restored, so it runs without
                // HttpContext on this pool thread.
                bool isDechRds = IsDechRds();//是否创建rds账套，云环境的rds账套需要单独处理
                if (ctxData != null)
                {
                    // Restores HttpContext.Current and two CallContext slots: "c_u_i_d" gets the
                    // session id and sessionId + "_session" gets the session object. The RDS
                    // branch, step 6 and SaveAccount read "c_u_i_d" back, so this block must run
                    // before them. If ctxData is null, a later GetData("c_u_i_d").ToString()
                    // throws and the outer catch reports failure.
                    System.Web.HttpContext.Current = ctxData[0] as System.Web.HttpContext;
                    var sessionId = ctxData[1].ToString();
                    System.Runtime.Remoting.Messaging.CallContext.SetData("c_u_i_d", sessionId);
                    System.Runtime.Remoting.Messaging.CallContext.SetData(sessionId + "_session", ctxData[2]);
                }
                if (isDechRds)
                {
                    log.Warn("1.01CreateAccountWrapper:DechRdsCreateBaseDB");
                    string sessionId = string.Empty;
                    // The session id comes from the CallContext when TPContext has no session,
                    // otherwise from the current user. The same choice is repeated in step 6 and
                    // in SaveAccount; all three must yield the same id, or the reserve-cache key
                    // would differ between them.
                    if (TPContext.Current.Session == null)
                    {
                        log.Warn("1.01CreateAccountWrapper:DechRdsCreateBaseDB:TPContext.Current.Session is not null");
                        sessionId = System.Runtime.Remoting.Messaging.CallContext.GetData("c_u_i_d").ToString();
                    }
                    else
                    {
                        log.Warn("1.01CreateAccountWrapper:DechRdsCreateBaseDB:TPContext.Current.Session is null");
                        sessionId = TPContext.Current.User.SessionID;
                    }
                    log.Warn("1.1CreateAccountWrapper:DechRdsCreateBaseDB创建rds模板库开始");
                    DechRdsCreateBaseDB(sessionId);
                    log.Warn("1.1CreateAccountWrapper:DechRdsCreateBaseDB创建rds模板库结束");
                }

                var cloudService = ServiceFactory.getService<Lanmeria.TP.EAP.Cloud.Interface.ICloudService>();
                // Reloads AccountS from the wizard's base model. The next steps read
                // AccountS.OpenCloudAppState directly, so a missing base model ends in the outer
                // catch with state false.
                AccountS = AccountValue.GetAccount(AccountEnum.BaseModel) as AccountStruct;

                // Template placed inside "[{" and "}]". Example: string.Format(formatResult, 0,
                // "", "") gives [{'state':'0','accountnum':'','adminnum':''}] once wrapped.
                // Success uses "true" or "false" in lower case as the state.
                var formatResult = "'state':'{0}',\r\n                'accountnum':'{1}',\r\n                'adminnum':'{2}'";
                /*
                 * 2. 验证输入账号有效性
                 */ 
                log.Warn("2. 验证输入账号有效性");
                int identifyType = ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>().IsMailOrPhoneNum(adminNum);

                var loginSrv = ServiceFactory.getService<Ufida.T.SM.Login.Interface.ILogin>();
                //若adminNum为email形式并且是SSO账号（系统中已存在该用户），取@左边部分
                if (loginSrv.IsSSO(adminNum) && identifyType == -1)
                {
                    // Example: for an SSO email "name@host" with identifyType -1, adminNum becomes
                    // "name". identifyType is not recomputed, so it stays -1 for the later steps:
                    // isMobile is false and InitUserDTO stores the value in Name.
                    adminNum = adminNum.Split('@')[0];
                }

                // With the cloud app open, a non-SSO admin must classify above zero; 0 or a
                // negative value returns the Account2100 message. IsSSO is checked here on the
                // possibly shortened adminNum.
                if (AccountS.OpenCloudAppState == 1 && !loginSrv.IsSSO(adminNum))
                {
                    log.Warn("2.1 验证输入账号有效性OpenCloudAppState=1");
                    if (identifyType <= 0)
                    {   //输入的非email
                        dataResult = "[{" + string.Format(formatResult, 0, "", "") + "}]";
                        dataMessage = ResourceHelper.GetResourceValue("Account", "Account2100");
                        resultArr[0] = dataResult;
                        resultArr[1] = dataMessage;
                        log.Warn("2.2 验证输入账号有效性" + dataMessage);
                        return resultArr;
                    }
                }
                log.Warn("2.3 验证输入账号有效性OpenCloudAppState=0");

                /*
                 *  ！！03私有云授权改造需求！！
                 *  3. 判断部署方式:独占版
                 *  
                 *  独占版不需要判断账套数量许可
                 */
                Ufida.T.EAP.DataStruct.Context.TPDeployment.DeploymentType type = Ufida.T.EAP.Aop.Server.ServerConstants.GetDeploymentType();
                log.Warn("3 部署方式：" + type.ToString());

                // ！！09公有云试用权限改造需求
                // 判断是否为 公有云体验版
                var productBuildInfo = ServiceFactory.getService<Ufida.T.SM.Interface.IBuildInfo>().GetProductBuildInfo();
                // The duplicate-number check runs only outside the 独占 deployment, outside the
                // public-cloud experience edition and off the RDS path. Because of && ordering,
                // CheckAccountNum, which also reloads AccountS, is only called when the first
                // three tests pass. A true result means the number already exists, and the run
                // stops with Account1321.
                if (type != Ufida.T.EAP.DataStruct.Context.TPDeployment.DeploymentType.独占
                    && productBuildInfo.SpecialEdition != Ufida.T.EAP.DataStruct.Context.SpecialEditionType.PublicCloudExperience
                    && !isDechRds
                    && CheckAccountNum())
                {
                    dataResult = "[{" + string.Format(formatResult, 0, "", "") + "}]";
                    dataMessage = ResourceHelper.GetResourceValue("Account", "Account1321");
                    log.Warn("3.1 CheckAccountNum：" + dataMessage);
                    resultArr[0] = dataResult;
                    resultArr[1] = dataMessage;
                    return resultArr;
                }
                /*
                 *  4 验证云账号有效性    
                 */
                if (string.IsNullOrEmpty(cloudUserId) && AccountS.OpenCloudAppState == 1)
                {
                    log.Warn("4 启用云应用,clouduserid为空");
                    // When the page sent no cloud user id, VerfiyAccount is reused to look one up.
                    // It only reaches the cloud lookup for SSO identities or identifyType 1, so
                    // for other identities cloudUserId stays empty here.
                    var dicOfVerify = VerfiyAccount(adminNum, true);
                    if (dicOfVerify.ContainsKey("clouduserid"))
                    {
                        cloudUserId = dicOfVerify["clouduserid"].ToString();
                    }
                }
                if (!string.IsNullOrEmpty(cloudUserId))
                {
                    log.Warn("4 启用云应用,clouduserid为" + cloudUserId);
                    // 若云账号有效，验证账号和密码是否匹配
                    try
                    {
                        Lanmeria.TP.EAP.Cloud.DTO.CloudUserCheckResultEnum result = Lanmeria.TP.EAP.Cloud.DTO.CloudUserCheckResultEnum.Success;
                        // An SSO admin is accepted without a password check; otherwise Logined
                        // checks adminNum and password against the cloud. Any non-success result
                        // returns state 0 with a mapped resource message. An enum value not listed
                        // in the switch leaves the message empty.
                        if (loginSrv.IsSSO(adminNum))
                        {
                            result = Lanmeria.TP.EAP.Cloud.DTO.CloudUserCheckResultEnum.Success;
                        }
                        else
                        {
                            result = cloudService.Logined(adminNum, password, true);
                        }
                        if (result != Lanmeria.TP.EAP.Cloud.DTO.CloudUserCheckResultEnum.Success)
                        {
                            dataResult = "[{" + string.Format(formatResult, 0, "", "") + "}]";
                            var messageType = string.Empty;
                            switch(result)
                            {
                                case Lanmeria.TP.EAP.Cloud.DTO.CloudUserCheckResultEnum.Locked:
                                    messageType = "Cloud_AccountLocked";
                                    messageType = ResourceHelper.GetResourceValue("Cloud", messageType);
                                    break;
                                case Lanmeria.TP.EAP.Cloud.DTO.CloudUserCheckResultEnum.NotExist:
                                    messageType = "Cloud_NoAccount";
                                    messageType = ResourceHelper.GetResourceValue("Cloud", messageType);
                                    break;
                                case Lanmeria.TP.EAP.Cloud.DTO.CloudUserCheckResultEnum.Failed:
                                    messageType = "Account4023";
                                    messageType = ResourceHelper.GetResourceValue("Account", messageType);
                                    break;
                                case Lanmeria.TP.EAP.Cloud.DTO.CloudUserCheckResultEnum.NoActivated:
                                    messageType = "Cloud_NoActivated";
                                    messageType = ResourceHelper.GetResourceValue("Cloud", messageType);
                                    break;
                            }
                            dataMessage = messageType;
                            resultArr[0] = dataResult;
                            resultArr[1] = dataMessage;
                            return resultArr;
                        }
                    }
                    catch (Ufida.T.EAP.ErrorInfo.PlatformException e)
                    {
                        // Unlike VerfiyAccount, every PlatformException is rethrown here after
                        // HandleCloudException. The outer catch then reports state false with the
                        // message and stack trace.
                        HandleCloudException(e);
                        throw;
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                }

                /* 
                 * 5 验证手机验证码
                 */
                if (string.IsNullOrEmpty(cloudUserId) && AccountS.OpenCloudAppState == 1)
                {
                    log.Warn("5 云账号为空,创建云账号");
                    if (identifyType == 1 && !string.IsNullOrEmpty(verifyCode)) //手机帐户
                    {
                        try
                        {
                            if (!cloudService.ValidateMobileRegistCode(adminNum, verifyCode))
                            {//验证码验证失败
                                dataResult = "[{" + string.Format(formatResult, 0, "", "") + "}]";
                                dataMessage = ResourceHelper.GetResourceValue("Account", "Account2104");
                                resultArr[0] = dataResult;
                                resultArr[1] = dataMessage;
                                return resultArr;
                            }
                        }
                        catch (Ufida.T.EAP.ErrorInfo.PlatformException e)
                        {
                            // A non-network PlatformException is swallowed here and the run
                            // continues to step 6.
                            HandleCloudException(e);
                        }
                        catch (Exception e)
                        {
                            throw e;
                        }
                    }
                    //若云账号不存在，则新注册一个云账号
                    else if (identifyType == 2)
                    {
                        // On the email path (type 2) the template changes to two placeholders, and
                        // the method returns right after resolving or registering the cloud user.
                        // The account set is not saved in this call; the result carries the cloud
                        // user id and an empty message.
                        formatResult = "'state':'{0}','clouduserid':'{1}'";
                        try
                        {
                            Lanmeria.TP.EAP.Cloud.DTO.CloudUserDTO userDTO = null; //是否为单点登录账号
                            if (loginSrv.IsSSO(adminNum, out userDTO))
                            {
                                cloudUserId = userDTO.UserId;
                            }
                            else
                            {
                                cloudUserId = cloudService.RegCloudUserByEmail(adminNum, password, adminName,true);
                            }
                        }
                        catch (Ufida.T.EAP.ErrorInfo.PlatformException e)
                        {
                            HandleCloudException(e);
                            throw;
                        }
                        catch (Exception e)
                        {
                            throw e;
                        }
                        // Example: with cloud user id "u1" the result is
                        // [{'state':'1','clouduserid':'u1'}].
                        dataResult = "[{" + string.Format(formatResult, 1, cloudUserId) + "}]";
                        resultArr[0] = dataResult;
                        resultArr[1] = dataMessage;
                        return resultArr;
                    }
                }

                /*
                 * 6 保存账套信息
                 */

                var businfo = new Ufida.T.SM.DTO.BusinessInfo();
                // For AutoRegistration only selected fields are copied from the cached
                // BusinessInfo into the new businfo. An orgId of "entName" together with a
                // non-empty orgName supplies a new organisation name, the same convention
                // CheckOrgName uses; any other non-empty orgId is taken as an existing
                // organisation id.
                if (type == Ufida.T.EAP.DataStruct.Context.TPDeployment.DeploymentType.AutoRegistration)
                {
                    Ufida.T.SM.DTO.BusinessInfo account = AccountValue.GetAccount(AccountEnum.BusiInfo) as Ufida.T.SM.DTO.BusinessInfo;

                    businfo.CDKey = account.CDKey;
                    businfo.CardNo = account.CardNo;
                    businfo.AccountId = account.AccountId;
                    businfo.BuyInfos = account.BuyInfos;
                    businfo.DsName = account.DsName;
                    businfo.ProductName = account.ProductName;
                    businfo.VersionType = account.VersionType;
                    businfo.MainOrgId = account.MainOrgId;
                    log.Warn("企业购买MainOrgId:" + businfo.MainOrgId + "；" + businfo.DsName);
                    if (!string.IsNullOrEmpty(orgId) && orgId == "entName" && !string.IsNullOrEmpty(orgName))
                    {
                        businfo.OrgName = orgName;
                    }
                    else if (!string.IsNullOrEmpty(orgId))
                    {
                        businfo.OrgId = orgId;
                    }

                    // 企业版的账套信息
                    if (businfo != null
                        && !string.IsNullOrEmpty(businfo.DsName)
                        && !string.IsNullOrEmpty(businfo.AccountId.ToString()))
                    {
                        AccountS.AccountID = businfo.AccountId;
                        AccountS.DsName = businfo.DsName;
                    }

                }
                else
                {
                    if (isDechRds)
                    {
                        string sessionId = string.Empty;
                        if (TPContext.Current.Session == null)
                        {
                            sessionId = System.Runtime.Remoting.Messaging.CallContext.GetData("c_u_i_d").ToString();
                        }
                        else
                        {
                            sessionId = TPContext.Current.User.SessionID;
                        }
                        string reserveAccountKey = sessionId + "_ReserveDechAccounts";
                        var cacheService = ServiceFactory.getService<Ufida.T.EAP.Cache.Interface.ICacheService>();
                        var accounts = cacheService.Get(reserveAccountKey, Ufida.T.EAP.Cache.Interface.DataType.Memory) as Dictionary<string, string>;
                        if (accounts.ContainsKey("accountId"))
                        {
                            // On the RDS path, AccountID and DsName come from the reserve entry
                            // that DechRdsCreateBaseDB wrote under this session id.
                            AccountS.AccountID = accounts["accountId"];
                            AccountS.DsName = accounts["dsName"];
                        }
                    }
                    // Outside AutoRegistration, the organisation choice is only applied when the
                    // cloud app is open.
                    if (AccountS.OpenCloudAppState == 1)
                    {
                        if (!string.IsNullOrEmpty(orgId) && orgId == "entName" && !string.IsNullOrEmpty(orgName))
                        {
                            businfo.OrgName = orgName;
                        }
                        else if (!string.IsNullOrEmpty(orgId))
                        {
                            businfo.OrgId = orgId;
                        }
                    }
                }

                log.Warn("6 云企业:" + businfo.OrgId + "；" + businfo.DsName);

                // These businfo fields carry the final admin identity, credentials and code into
                // SaveAccount. isMobile is true only for identifyType 1.
                businfo.CloudUserId = cloudUserId;
                businfo.UserName = adminNum;
                businfo.Password = password;
                businfo.RegistCode = verifyCode;
                businfo.isMobile = (identifyType == 1);
                businfo.YkjFlag = ykjFlag;
                businfo.YKJMobile = ykjMobile;

                // SaveAccount returns false and sets createAccountMessage on its failure paths.
                // The message is then formatted by removing whitespace and escaping backslashes.
                bool isSuccess = SaveAccount(adminNum, adminName, password, idDBInstance, AccountS, businfo, identifyType);
                log.Warn("14 建账是否成功：" + isSuccess.ToString());
                FormartCreateAccountMessage();
                // AccountAdminName was set to adminNum inside SaveAccount. Example: success with
                // account number 3 and admin "a1" gives
                // [{'state':'true','accountnum':'3','adminnum':'a1'}].
                var formatDataResult = "[{" + string.Format(formatResult, isSuccess.ToString().ToLower(), AccountS.AccountNum, AccountS.AccountAdminName) + "}]";
                log.Warn("15 建账Result：" + formatDataResult);
                dataResult = formatDataResult;
                dataMessage = createAccountMessage;
                // The backup plan is created only outside the 独占 deployment and off the RDS path,
                // using the account number and name left in AccountS by SaveAccount.
                if (type != Ufida.T.EAP.DataStruct.Context.TPDeployment.DeploymentType.独占 && !isDechRds)  //创建备份计划
                {
                    log.Warn("15.1 创建备份计划");
                    ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>().AutoCreateBackupPlan(AccountS.AccountNum, AccountS.AccountName);
                    log.Warn("15.1 创建备份计划成功");
                }
                resultArr[0] = dataResult;
                resultArr[1] = dataMessage;
                return resultArr;

            }
            catch (Exception ex)
            {
                log.Warn("16 建账Result2：" + ex.Message + ex.StackTrace);
                // AccountS may be null here, so ?. leaves the account number empty in the text.
                // This message includes the stack trace and is not passed through
                // FormartCreateAccountMessage.
                dataResult = "[{'state':'false','accountnum':'" + AccountS?.AccountNum.ToString() + "', 'adminnum':'" + AccountS?.AccountAdminName + "'}]";
                dataMessage = ex.Message + ex.StackTrace;
                log.Warn("16 建账Result2：dataResult" + dataResult);
                log.Warn("16 建账Result2：dataMessage" + dataMessage);
                resultArr[0] = dataResult;
                resultArr[1] = dataMessage;
                return resultArr;
            }
        }

        private void HandleCloudException(Ufida.T.EAP.ErrorInfo.PlatformException pex)
        {
            // Logs the code and message. It throws only for Cloud_WebNetError, as a plain
            // Exception carrying the localized AccountServerStr text. For any other code it
            // returns normally, and the caller decides whether to rethrow.
            log.Error(pex.ErrorCode);
            log.Error(pex.Message);
            if (pex.ErrorCode == "Cloud_WebNetError")
            {   //判断是否连接云服务器失败
                throw new Exception(ResourceHelper.GetResourceValue("Account", "AccountServerStr"));
            }
        }

        [AjaxPro.AjaxMethodAttribute()]
        public bool ValidateMobileVerifyCode(string mobile, string verifyCode) {
            // Returns false both when the code is rejected and when a non-network
            // PlatformException is swallowed below.
            bool issuccess = false;
            try
            {
                //验证验证码是否有效
                issuccess = ServiceFactory.getService<Lanmeria.TP.EAP.Cloud.Interface.ICloudService>().ValidateMobileRegistCode(mobile, verifyCode);
            }
            catch (Ufida.T.EAP.ErrorInfo.PlatformException e)
            {
                HandleCloudException(e);
            }
            catch (Exception e)
            {
                throw e;
            }
            return issuccess;
        }
        
        [AjaxPro.AjaxMethodAttribute(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public string GetCreateMessage(string key) {
            // Reads and removes the "msg" entry for the key. Any exception, including one from
            // reading an absent entry, is returned as the message text. The finally block clears
            // the current user and the session on every call, so this ends the session that
            // GetResult also reads its session id from.
            string sessionIdTenant = TPContext.Current.User.SessionID;
            try
            {
                string msg = GetCache(key, "msg", true).ToString();
                RemoveCache(key, "msg", true);
                return msg;
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                log.Error(e.StackTrace);
                return e.Message;
            }
            finally
            {
                TPContext.Current.SetUser(null);
                Ufida.T.EAP.Aop.Session.SessionManager.ClearSessionByID(sessionIdTenant);
            }
        }
        
        [AjaxPro.AjaxMethodAttribute(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public string GetResult(string key) {
            string sessionIdTenant = TPContext.Current.User.SessionID;
            try
            {                
                string data = string.Empty;
                // Returns an empty string while nothing is cached, which is what polling sees
                // until SetResult runs. Once read, the entry is removed, so a second call also
                // returns an empty string.
                if (GetCache(key, "result", true) != null)
                { 
                    data = GetCache(key, "result", true).ToString();
                    RemoveCache(key, "result", true);

                    //独占SAAS，由于创建账套页面需要结果，登录的时调用sms-rs的create方法，避免再次登录
                    if (Ufida.T.EAP.Aop.Server.ServerConstants.GetDeploymentType() == Ufida.T.EAP.DataStruct.Context.TPDeployment.DeploymentType.独占 &&
                        data.IndexOf("'true'") > 0)
                    {
                            TPContext.Current.SetUser(null);
                            Ufida.T.EAP.Aop.Session.SessionManager.ClearSessionByID(sessionIdTenant);
                    }
                }
                return data;
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                log.Error(e.StackTrace);
                return e.Message;
            }
        }
        
        [AjaxPro.AjaxMethodAttribute(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public void Logout() {
            // The two try blocks are independent: failing to delete the online status does not
            // stop the logout steps, and errors in either block are only logged. The order is
            // mutex entries, login unregister, session reset, then, for AutoRegistration, the
            // Redis user entry.
            string sessionIdTenant = TPContext.Current.User.SessionID;
            //清除BA的在线状态
            try
            {
                UserOnlineStatusHelp.DeleteUserOnlineInfBySessionId(sessionIdTenant);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }

            try
            {
                var mutex = ServiceFactory.getService<Ufida.T.EAP.Mutex.Interface.IMutex>();
                mutex.ClearApplyAsUserBySession(sessionIdTenant);
                mutex.ClearApplyAsUser();
                ServiceFactory.getService<Ufida.T.SM.Login.Interface.ILogin>().UnRegister();//退出登录     
                account.SetSession(null);//清除session

                if (Ufida.T.EAP.Aop.Server.ServerConstants.GetDeploymentType() == Ufida.T.EAP.DataStruct.Context.TPDeployment.DeploymentType.AutoRegistration)
                {   //删除redis缓存中用户信息
                    // Writes null into the "UserInfo" hash field under the session id key.
                    ServiceFactory.getService<Ufida.T.EAP.RedisTool.Interface.IRedisAccessor>().HashSet(sessionIdTenant, "UserInfo", null, 0, false);
                }
            } 
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }
        
        /// <summary>
        /// 获取独占版 用户名和密码信息
        /// </summary>
        private dynamic GetCIAInfo()
        {
            // Each field stays an empty string unless the deployment is AutoRegistration and the
            // cached business info has a non-empty value. The ?. operators cover a missing
            // business info.
            string userName = string.Empty;
            string password = string.Empty;
            string orgId = string.Empty;
            if (Ufida.T.EAP.Aop.Server.ServerConstants.GetDeploymentType() == Ufida.T.EAP.DataStruct.Context.TPDeployment.DeploymentType.AutoRegistration)
            {
                Ufida.T.SM.DTO.BusinessInfo account = AccountValue.GetAccount(AccountEnum.BusiInfo) as Ufida.T.SM.DTO.BusinessInfo;
                if (!string.IsNullOrEmpty(account?.UserName))
                {
                    userName = account.UserName;
                }
                if (!string.IsNullOrEmpty(account?.Password))
                {
                    password = account.Password;
                }
                if (!string.IsNullOrEmpty(account?.MainOrgId))
                {
                    orgId = account.MainOrgId;
                }
            }
            return new
            {
                userName = userName,
                password = password,
                orgId = orgId
            };
        }

        private List<Ufida.T.EAP.Domains.EnumItem> GetDBServers()
        {
            // Returns a new empty list on every call, so LoadData always reports an empty server
            // list.
            return new List<Ufida.T.EAP.Domains.EnumItem>();
        }
        
        private bool GetOpenCloudAppState()
        {
            // As a side effect this reloads the shared AccountS field. A missing base model gives
            // false, and only OpenCloudAppState 1 gives true.
            AccountS= AccountValue.GetAccount(AccountEnum.BaseModel) as AccountStruct;
            if (AccountS == null)
            {
                return false;
            }
            return AccountS.OpenCloudAppState == 1;
        }
        
        private bool SaveAccount(string adminNum, string adminName, string password, string idDBInstance, AccountStruct AccountS, Ufida.T.SM.DTO.BusinessInfo businfo, int emailOrMobile)
        {
            log.Warn("7 SaveAccount:adminName：" + adminName);
            // UserID, Domain and TenantId are read before any service call so the finally block
            // can write them back onto the current user and reset the session, however the try
            // block ends.
            if (!userInfo.IsLogin)
            {
                throw new Ufida.T.EAP.ErrorInfo.SessionException();
            }
            string UserID = userInfo.UserID;
            string Domain = userInfo.Domain;
            string TenantId = userInfo.TenantId;
            IList<Ufida.T.EAP.ErrorInfo.BusinessException> exceptions = new List<Ufida.T.EAP.ErrorInfo.BusinessException>();

            // This return happens before the try block, so neither the finally block nor
            // AccountValue.RemoveObject runs on this path.
            if (AccountS == null)
            {
                createAccountMessage = "创建账套基本信息不存在，请重新建账。";
                return false;
            }
            // Each save gets a new admin id; the admin name is the admin identity string.
            AccountS.AccountAdminId = Guid.NewGuid();
            AccountS.AccountAdminName = adminNum;

            IList<Ufida.T.SM.PeriodSetting.DTO.PeriodDTO> listAccountDuration = AccountValue.GetAccount(AccountEnum.AccountDurationModel) as IList<Ufida.T.SM.PeriodSetting.DTO.PeriodDTO>;
            IList<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO> functionEnable = AccountValue.GetAccount(AccountEnum.FunctionEnabledSetModel) as IList<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO>;
            IList<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO> listOptions = AccountValue.GetAccount(AccountEnum.OptionsModel) as IList<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO>;
            List<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO> ListaccountOptions = AccountValue.GetAccount(AccountEnum.AccountOptionsModel) as List<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO>;
            var industryType = AccountValue.GetAccount(AccountEnum.IndustryTypeDTO) as Ufida.T.SM.IndustryType.DTO.IndustryTypeDTO;
            List<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO> ListaccBusinessProcessOptions = AccountValue.GetAccount(AccountEnum.BusinessProcessModel) as List<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO>;
            // Money uses a direct cast, so a value of another type throws here, outside the try,
            // and the wrapper's catch reports it. A missing value defaults to code RMB, name 人民币
            // and sign ￥.
            Ufida.T.EAP.DataStruct.Context.CurrencyStruct money = (Ufida.T.EAP.DataStruct.Context.CurrencyStruct)AccountValue.GetAccount(AccountEnum.Money);
            if (money == null)
            {
                money = new Ufida.T.EAP.DataStruct.Context.CurrencyStruct();
                money.Code = "RMB";
                money.Name = "人民币";
                money.currencySign = "￥";
            }
            string StartAccountDay = AccountValue.GetAccount(AccountEnum.StartAccountDay) as string;
            // Gives every function-enable entry an enable period. It throws when no accounting
            // periods exist; that exception is outside the try and reaches the wrapper's catch.
            SetFunctionEnable(ref functionEnable, listAccountDuration);
            log.Warn("8 SetFunctionEnable 完成");
            Ufida.T.EAP.Privilege.UserDTO userDTO = InitUserDTO(adminName, adminNum, password, businfo,AccountS.OpenCloudAppState == 1, emailOrMobile);
            log.Warn("8.1 InitUserDTO 完成");
            try
            {
                if (userInfo != null)
                {
                    TenantId = userInfo.TenantId;
                }
                // TenantId is re-read from the current user before being stored with the account.
                AccountS.IDTenant = TenantId;
                AccountS.IDDBInstance = idDBInstance;

                var buildInfoService = ServiceFactory.getService<Ufida.T.SM.Interface.IBuildInfo>();
                var productBuildInfo = buildInfoService.GetProductBuildInfo();
                var patchBuildInfo = buildInfoService.GetPatchBuildInfo();
                AccountS.CompileVersion = productBuildInfo.ProductBuildVersion;
                AccountS.VersionNum = productBuildInfo.ProductVersion;
                var versionType = productBuildInfo.VersionType;
                var functionEnableSub = new Dictionary<string, string>();
                log.Warn("8.2 functionEnableSub.Add 开始");
                // Only entries whose Value is "1" are added, keyed by Name, with the formatted
                // begin date of their enable period as the value. A duplicate Name makes
                // Dictionary.Add throw, and the catch below then deletes the account info.
                foreach (Ufida.T.SM.AccountInfo.DTO.AccInformationDTO one in functionEnable)
                {
                    if (string.Equals(one.Value, "1"))
                    {
                        log.Warn("8.3 functionEnableSub.Add :"+one.Name);
                        functionEnableSub.Add(one.Name, Ufida.T.EAP.DataStruct.TPDateTime.ToString(one.EnablePeriod.BeginDate));
                    }
                }
                log.Warn("8.4 functionEnableSub.Add 完成");

                // Options are merged in a fixed order: general options, account options, then
                // business-process options. Null lists are skipped.
                IList<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO> accountOption = new List<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO>();
                if (listOptions != null)
                {
                    foreach (Ufida.T.SM.AccountInfo.DTO.AccInformationDTO one in listOptions)
                    {
                        accountOption.Add(one);
                    }
                }
                log.Warn("8.5 选项完成");
                if (ListaccountOptions != null)
                {
                    foreach (Ufida.T.SM.AccountInfo.DTO.AccInformationDTO one in ListaccountOptions)
                    {
                        accountOption.Add(one);
                    }
                }

                log.Warn("8.6 财务选项完成");

                if (ListaccBusinessProcessOptions != null)
                {
                    foreach (Ufida.T.SM.AccountInfo.DTO.AccInformationDTO one in ListaccBusinessProcessOptions)
                    {                        
                        accountOption.Add(one);
                    }
                }
                log.Warn("8.7 业务流程完成");
                // The StartAccountDay option is added as hidden and disabled only when IsTPlusPop
                // is true and a start day was set.
                if (OptionsPage.IsTPlusPop == true && !string.IsNullOrEmpty(StartAccountDay))
                {
                    Ufida.T.SM.AccountInfo.DTO.AccInformationDTO sostd = new Ufida.T.SM.AccountInfo.DTO.AccInformationDTO();
                    sostd.SysID = "SM";
                    sostd.Name = "StartAccountDay";
                    sostd.Value = StartAccountDay;
                    sostd.IsVisible = false;
                    sostd.IsEnable = false;
                    accountOption.Add(sostd);
                }

                log.Warn("9 begin accountService.CreateAccount");
                // The returned list holds business exceptions; a non-empty list counts as failure
                // further down.
                exceptions = accountService.CreateAccount(AccountS, functionEnableSub, accountOption, money, userDTO, versionType,
                    listAccountDuration, businfo);

                string sessionId = System.Runtime.Remoting.Messaging.CallContext.GetData("c_u_i_d").ToString();
                string busiInfoKey = sessionId + "_BusiInfo_Key";
                // The BusiInfo cached under sessionId + "_BusiInfo_Key" is read and then removed.
                // It may be null, which is logged below, and it is what DeleteAccountInfo receives
                // on the failure paths that use it.
                Ufida.T.SM.DTO.BusinessInfo saasRegistBusiInfo = Ufida.T.EAP.VCache.CacheManager.getMemoryCache(busiInfoKey)["BusiInfo"] as Ufida.T.SM.DTO.BusinessInfo;
                Ufida.T.EAP.VCache.CacheManager.RemoveCache(busiInfoKey);
                // On the RDS path the reserve entry is replaced with an empty dictionary before
                // success is checked. The next DechRdsCreateBaseDB for this session therefore
                // builds a new template database whether this save succeeds or fails.
                if (IsDechRds())
                {
                    if (TPContext.Current.Session == null)
                    {
                        sessionId = System.Runtime.Remoting.Messaging.CallContext.GetData("c_u_i_d").ToString();
                    }
                    else
                    {
                        sessionId = TPContext.Current.User.SessionID;
                    }
                    string reserveAccountKey = sessionId + "_ReserveDechAccounts";
                    ServiceFactory.getService<Ufida.T.EAP.Cache.Interface.ICacheService>().Set(reserveAccountKey, new Dictionary<string, string>(), Ufida.T.EAP.Cache.Interface.DataType.Memory);
                }
                // On failure the partly created account info is deleted, and the message is
                // assembled from the business exceptions.
                if (exceptions.Count > 0)
                {
                    log.Warn("10 建账失败");
                    accountService.DeleteAccountInfo(AccountS, saasRegistBusiInfo, false, false);
                    createAccountMessage = GetExceptionMessage(exceptions);
                    log.Warn("10.1 建账失败： msg：" + createAccountMessage);
                    return false;
                }
                log.Warn("10 建账后置成功");

                // After a successful create, users and then options are synchronised to the system
                // database for this DsName.
                account.SyncAccountUserToSysDB(AccountS.DsName);
                log.Warn("11 同步用户数据完成");
                ServiceFactory.getService<Ufida.T.SM.Interface.AccountOption.ISYSAccInformationService>().AccInformationToSysDb(AccountS.DsName, true);
                log.Warn("11.1 同步选项数据完成");
                Ufida.T.EAP.DataStruct.Context.TPDeployment.DeploymentType deployment = OptionsPage.GetDeployment();
                log.Warn("12 deployment is null? " + deployment.ToString());
                log.Warn("12 saasRegistBusiInfo is null? " + (saasRegistBusiInfo == null).ToString());
                //若为独占SAAS，4.2.3遗留代码逻辑无法执行激活逻辑，所以修改条件为为免费版·注册·激活逻辑一起执行
                var cloudService = ServiceFactory.getService<Lanmeria.TP.EAP.Cloud.Interface.ICloudService>();
                // AutoRegistration requires activation with an access token. For an SSO admin the
                // token is parsed from the user's "accesstoken" dynamic field; otherwise it comes
                // from a password grant. A missing token throws, and the outer catch deletes the
                // account info.
                if (deployment == Ufida.T.EAP.DataStruct.Context.TPDeployment.DeploymentType.AutoRegistration)
                {
                    log.Warn("12.0 激活 username:" + saasRegistBusiInfo.UserName);
                    Lanmeria.TP.EAP.Cloud.DTO.CloudUserTokenDTO cloudUserToken = null;
                    Lanmeria.TP.EAP.Cloud.DTO.CloudUserDTO userDto = null;
                    if (ServiceFactory.getService<Ufida.T.SM.Login.Interface.ILogin>().IsSSO(adminNum, out userDto))
                    {
                        cloudUserToken = Newtonsoft.Json.JsonConvert.DeserializeObject<Lanmeria.TP.EAP.Cloud.DTO.CloudUserTokenDTO>(userDto.GetDynamicFieldValue("accesstoken").ToString());
                    }else
                    {
                        cloudUserToken = cloudService.GetTokenByPassword(adminNum, password, true);
                    }
                    if (cloudUserToken == null || string.IsNullOrEmpty(cloudUserToken.AccessToken))
                    {
                        log.Warn("12.0.1 激活失败，AccessToken为空");
                        throw new Exception("AccessToken为空，激活失败！");
                    }
                    try
                    {
                        log.Warn("12.1 激活");
                        accountService.ActivateCloudAuthentication(AccountS, saasRegistBusiInfo, cloudUserToken.AccessToken);
                        log.Warn("12.2 激活成功");
                    }
                    catch (Ufida.T.EAP.ErrorInfo.BusinessException e)
                    {
                        // Only error code SysManage_Authentication_Cloud_01006 gets one retry. If
                        // the retry throws, the bare catch deletes the account info and fails with
                        // the localized first error. Any other code deletes the account info and
                        // fails at once.
                        try
                        {
                            //遗留代码导致激活时账套创建完成，还没有登录成功，下面的激活失败(报失败无效性错误)，返回错误
                            if (e.ErrorCode == "SysManage_Authentication_Cloud_01006")
                            {
                                log.Warn("12.1.2 激活");
                                accountService.ActivateCloudAuthentication(AccountS, saasRegistBusiInfo, cloudUserToken.AccessToken);
                                log.Warn("12.2.2 激活成功");
                            }
                            else
                            {
                                accountService.DeleteAccountInfo(AccountS, saasRegistBusiInfo, false, false);
                                log.Error("12.3.1 激活 BusinessException:" + e.ErrorCode);
                                log.Error("12.3.2 激活 StackTrace:" + e.StackTrace);
                                string error = ResourceHelper.GetResourceValue("SysManage", e.ErrorCode);
                                log.Error("12.3.3 激活 error:" + error);
                                createAccountMessage = "激活失败！" + error;
                                return false;
                            }
                        }
                        catch
                        {
                            accountService.DeleteAccountInfo(AccountS, saasRegistBusiInfo, false, false);
                            log.Error("12.3.1 激活 BusinessException:" + e.ErrorCode);
                            log.Error("12.3.2 激活 StackTrace:" + e.StackTrace);
                            string error = ResourceHelper.GetResourceValue("SysManage", e.ErrorCode);
                            log.Error("12.3.3 激活 error:" + error);
                            createAccountMessage = "激活失败！" + error;
                            return false;
                        }
                    }
                    catch (Exception e)
                    {
                        accountService.DeleteAccountInfo(AccountS, saasRegistBusiInfo, false, false);
                        log.Error("12.4 激活 Exception:" + e.Message);
                        log.Error("12.4 激活 Exception StackTrace:" + e.StackTrace);
                        createAccountMessage = "激活失败！" + e.Message;
                        return false;
                    }
                }
                log.Warn("13 account.SetAccounts 开始");
                // VersionNum was set to the product version earlier and is overwritten with the
                // patch version just before the account is registered.
                AccountS.VersionNum = patchBuildInfo.PatchVersion;
                // The default image is index.jpg under SM\SetupAccount\images; a session ImageName
                // replaces the file name. MapPath relies on the HttpContext that the wrapper
                // restored on this thread.
                string imgUrl = System.Web.HttpContext.Current.Server.MapPath("~") + "\\SM\\SetupAccount\\images\\index.jpg";
                if (TPContext.Current.Session["ImageName"] != null)
                {
                    log.Warn("13.1 account.SetAccounts:TPContext.Current.Session['ImageName']值:" + TPContext.Current.Session["ImageName"].ToString());
                    imgUrl = System.Web.HttpContext.Current.Server.MapPath("~") + "\\SM\\SetupAccount\\images\\" + TPContext.Current.Session["ImageName"].ToString();
                }
                else
                {
                    log.Warn("13.11 account.SetAccounts:TPContext.Current.Session['ImageName']值为null");
                }
                account.SetAccounts(AccountS, imgUrl);
                log.Warn("13.2 account.SetAccounts 结束");
                // 对美团专版菜单进行处理
                if (ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>().IsDalrevikType(businfo.CardNo))
                {
                    var menuService = ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IMenuService>();
                    menuService.SetMenuVisibility(AccountS.DsName, "JDWMS;ES;DSTTWO;DSTNEW;CVS;B2B", false);
                    log.Warn("美团专版更新菜单成功！：dsName=" + AccountS.DsName);
                    // 判断是否需要开启美团的连接器功能
                    try
                    {
                        var accountOptionService = ServiceFactory.getService<Ufida.T.SM.AccountOption.Interface.IAccountOptionService>();
                        var cloudParam = new Lanmeria.TP.EAP.Cloud.DTO.LinkCommonParam
                        {
                            OrgId = businfo.OrgId,
                            CloudUserId = businfo.CloudUserId,
                            DataSource = AccountS.DsName,
                            AccNum = AccountS.AccountNum.ToString(),
                        };
                        log.Warn("判断连接器是否开通，orgId:" + cloudParam.OrgId + ",accNum:" + cloudParam.AccNum + ",dataSource:" + cloudParam.DataSource + ",cloudUserId:" + cloudParam.CloudUserId);
                        var isOpenDalrevikLink = cloudService.CheckLinkInitStatus(cloudParam);
                        log.Warn(string.Format("建账时检查新的云企业是否开通连接器！：dsName={0}, orgId={1}, cloudUserId={2}, isOpenDalrevikLink={3}", AccountS.DsName, businfo.OrgId, businfo.CloudUserId, isOpenDalrevikLink));
                        // When the connector is open, the two options are set to "1" and the cloud
                        // user id and the menu is shown. If the user has also joined and is
                        // linked, a linker user row is added for the creator with read and edit
                        // rights. When it is closed, the options are reset to "0" and empty and
                        // the menu is hidden.
                        if (isOpenDalrevikLink)
                        {
                            // 更新帐套选项 enableExtLink = 1
                            var item1 = accountOptionService.GetAccountInfoByName(AccountS.DsName, "OpenMTDataConfigStatus");
                            item1.Value = "1";
                            accountOptionService.UpdateForCreateAccount(item1, AccountS.DsName);

                            // 创建云帐套删除时的处理
                            var item2 = accountOptionService.GetAccountInfoByName(AccountS.DsName, "OpenMTDataConfigUser");
                            item2.Value = businfo.CloudUserId;
                            accountOptionService.UpdateForCreateAccount(item2, AccountS.DsName);

                            menuService.SetMenuVisibility(AccountS.DsName, "MTDataConfigAccountManage", true);
                            menuService.SetMenuTreeRelationVisibility(AccountS.DsName, "MTDataConfigAccountManage", true);

                            bool isJoined;
                            var isLink = cloudService.IsJoinedLinker(businfo.CloudUserId, businfo.OrgId, out isJoined);
                            if (isJoined && isLink)
                            {
                                // 给当前用户添加账套主管权限
                                var userService = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IUserService>();
                                // 创建新账套用到的用户信息表查询同步后的用户信息
                                var user = userService.FindByCloudUserId(AccountS.DsName, businfo.CloudUserId);
                                log.Warn("当前用户,id:" + user.ID.ToString() + ",clouduserId:" + user.CloudUserId);
                                var linkerUserDTO = new Ufida.T.EAP.Linker.DTO.LinkerUserDTO
                                {
                                    IdUser = user.ID.ToString(),
                                    Code = "0000",
                                    LinkerCode = "mttcloud",
                                    HasReadAuth = true,
                                    HasEditAuth = true,
                                    GroupName = "账套主管组",
                                };
                                var manageservice = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.LinkerExt.Interface.ILinkerUserManageService>();
                                manageservice.CreateRow(linkerUserDTO);
                            }

                        }
                        else
                        {
                            var item1 = accountOptionService.GetAccountInfoByName(AccountS.DsName, "OpenMTDataConfigStatus");
                            item1.Value = "0";
                            accountOptionService.UpdateForCreateAccount(item1, AccountS.DsName);

                            // 创建云帐套删除时的处理
                            var item2 = accountOptionService.GetAccountInfoByName(AccountS.DsName, "OpenMTDataConfigUser");
                            item2.Value = "";
                            accountOptionService.UpdateForCreateAccount(item2, AccountS.DsName);
                            menuService.SetMenuVisibility(AccountS.DsName, "MTDataConfigAccountManage", false);
                            menuService.SetMenuTreeRelationVisibility(AccountS.DsName, "MTDataConfigAccountManage", false);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("检查新建账套云企业连接器是否开通异常,msg:" + ex.Message);

                    }
                }

                // Adds the new account set to the default multi-company class, using its id,
                // number, name and the card number.
                ServiceFactory.getService<Ufida.T.SM.Interface.MultiCompany.IMultiCompanyClass>().AddToDefaultClass(AccountS.AccountID.ToString(), AccountS.AccountNum.ToString(), AccountS.AccountName, businfo.CardNo);
                log.Warn("13.3 companySrv.AddToDefaultClass 结束");
                //确保键值存在
                TPContext.Current.Session.Remove("ImageName");
                TPContext.Current.Session["ImageName"] = null;
                //恢复成XML
                buildInfoService.InitProductBuildInfo();
                log.Warn("14 建账完成恢复成xml版本信息");
                log.Warn("14.9 end accountService.CreateAccount,CloudOrganizationID:"+ AccountS.CloudOrganizationID);
                // Workspace sync runs only when the account has a cloud organisation id. Flag "1"
                // syncs the organisation and marks both external completion flags as "1".
                // Otherwise the app version is updated only when the organisation already has a
                // workspace tenant id.
                if (!string.IsNullOrWhiteSpace(AccountS.CloudOrganizationID))
                {
                    if (businfo.YkjFlag == "1")
                    {
                        log.Warn("14.91 begin 同步友空间 ");
                        cloudService.SyncOrgToYKJ(AccountS.CloudOrganizationID, businfo.CloudUserId, businfo.YKJMobile);
                        log.Warn("14.92 end 同步友空间 ");
                        log.Warn("14.93 begin 更新工作圈oa和业务数据同步标记 ");
                        bool bResult= cloudService.SetOrgExternals(AccountS.CloudOrganizationID, new Dictionary<string, object>() { { "ykjoacomplete","1"},{"ykjbusinesscomplete","1" } });
                        log.Warn("14.94 end 更新工作圈oa和业务数据同步标记 "+ bResult);
                    }else
                    {
                        if(!string.IsNullOrWhiteSpace(cloudService.GetYKJTenantId(AccountS.CloudOrganizationID)))
                        {
                            ServiceFactory.getService<Ufida.T.MB.Interface.IMBManagerService>().UpdateYKJAppVersion(AccountS.DsName, AccountS.CloudOrganizationID, "");
                        }
                    }
                }
                var optionService = ServiceFactory.getService<Ufida.T.SM.AccountOption.Interface.IAccountOptionService>();
                // The mbmessagechannel option always takes YkjFlag exactly as the page sent it.
                var mbmessagechannelOption = optionService.GetAccountInfoByName(AccountS.DsName, "mbmessagechannel");
                mbmessagechannelOption.Value = businfo.YkjFlag;
                optionService.UpdateAccInformation(AccountS.DsName, mbmessagechannelOption, false);

                ServiceFactory.getService<Ufida.T.SM.CommonInterface.IOperationLogService>().AddLogInf(Ufida.T.EAP.CommonDTO.BringType.BA, "SYS", "SYS100020", "新建账套", Ufida.T.EAP.CommonDTO.Status.Success, "", string.Format("新建账套：账套编码:{0}，账套名称:{1}", AccountS.AccountNum.ToString(), AccountS.AccountName));
            }
            catch (Exception e)
            {
                log.Warn("15 建账异常：" + e.Message);
                log.Warn("15 建账异常：" + e.StackTrace);
                // Cleanup here uses businfo, not the cached saasRegistBusiInfo. For the message, a
                // SessionException keeps its own text, a PlatformException is looked up by its
                // code in the resource set named by the code's prefix, and anything else uses its
                // message.
                accountService.DeleteAccountInfo(AccountS, businfo, false, false);
                if (e is Ufida.T.EAP.ErrorInfo.SessionException)
                {
                    createAccountMessage = e.Message;
                }
                else if (e is Ufida.T.EAP.ErrorInfo.PlatformException)
                {
                    Ufida.T.EAP.ErrorInfo.PlatformException pe = e as Ufida.T.EAP.ErrorInfo.PlatformException;
                    createAccountMessage = ResourceHelper.GetResourceValue(GetResourceName(pe.ErrorCode), pe.ErrorCode);
                }
                else
                {
                    createAccountMessage = e.Message;
                }
                return false;
            }
            finally
            {
                // Runs after every return inside the try and catch. It restores the saved user
                // fields, resets the session, and switches the context and the user's data source
                // to "CALVERIXSystem".
                Ufida.T.EAP.DataStruct.Context.UserInfo user = userInfo;
                if (user != null)
                {
                    user.UserID = UserID;
                    user.Domain = Domain;
                    user.TenantId = TenantId;
                    account.SetSession(user);
                }
                account.SetContext("CALVERIXSystem");
                if (userInfo != null)
                {
                    userInfo.DataSource = "CALVERIXSystem";
                }
            }
            // Reached only on success, because every failure path returns before this point, so
            // the wizard state in AccountValue is kept after a failure.
            AccountValue.RemoveObject();
            return true;
        }


        /// <summary>
        /// 同步友空间前检查账号是否已绑定手机号
        /// </summary>
        private bool CheckMobileBeforeSyncYKJ(string cloudUserId,out string msg)
        {
            // Returns true only when the service returns a non-blank Item1 for this id. A blank
            // id, an empty result or any exception gives false with msg filled; a result lacking
            // this id throws inside the try and also gives false.
            msg = string.Empty;
            if(string.IsNullOrWhiteSpace(cloudUserId))
            {
                msg = "当前账号非示例云账号";
                return false;
            }
            try
            {
                var dic = ServiceFactory.getService<Lanmeria.TP.EAP.Cloud.Interface.ICollaborationAppService>().GetIdentifysByCloudUserIds(new List<string>() { cloudUserId });
                if (dic.Count == 0)
                {
                    msg = "不存在的示例云账号" + cloudUserId;
                    return false;
                }
                else
                {
                    return !string.IsNullOrWhiteSpace(dic[cloudUserId].Item1);
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 验证手机号是否为云账户
        /// 调用场景，提示手机用户是否需要绑定，导入
        /// </summary>
        [AjaxPro.AjaxMethodAttribute()]
        public object CheckMobileIsLanmeria(string mobile)
        {
            // A blank input returns Status 1 with Value 0 without a service call. Otherwise Value
            // is the boolean lookup result, and a failure returns Status 0 with the message. The
            // type of Value therefore depends on the path taken.
            if(string.IsNullOrWhiteSpace(mobile))
            {
                return new { Status = 1, Value = 0 };
            }
            try
            {
                var bResult = ServiceFactory.getService<Lanmeria.TP.EAP.Cloud.Interface.ICloudService>().HasCloudUser(mobile);//true 云账号，false 非云账号
                return new { Status = 1, Value = bResult };
            }
            catch (Exception ex)
            {
                return new { Status = 0, Value = ex.Message };
            }
        }

        private void FormartCreateAccountMessage()
        {
            // Removes CRLF pairs and every space, then any remaining LF, then doubles each
            // backslash. Example: "Err 1\r\nat C:\x" becomes "Err1atC:\\x".
            createAccountMessage = createAccountMessage.Replace("\r\n", string.Empty).Replace(" ", string.Empty);
            createAccountMessage = createAccountMessage.Replace("\n", string.Empty);
            createAccountMessage = createAccountMessage.Replace(@"\", @"\\");
        }

        /// <summary>
        /// Resolved once per controller instance when it is constructed, and shared by SaveAccount,
        /// Logout, CheckAccountNum and the RDS template step.
        /// </summary>
        private Ufida.T.EAP.CommonInterface.SystemManagement.IAccount account = ServiceFactory.getService<Ufida.T.EAP.CommonInterface.SystemManagement.IAccount>();

        private Ufida.T.SM.Interface.IAccountService accountService = ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>();

        /// <summary>
        /// Re-reads TPContext.Current.User on every access. On the background thread it therefore
        /// depends on the context the wrapper restored, and it yields null when the user is not a
        /// UserInfo.
        /// </summary>
        private Ufida.T.EAP.DataStruct.Context.UserInfo userInfo { get { return TPContext.Current.User as Ufida.T.EAP.DataStruct.Context.UserInfo; } }

        /// <summary>
        /// Written by SaveAccount on its failure paths and read by the wrapper after
        /// FormartCreateAccountMessage.
        /// </summary>
        private string createAccountMessage = string.Empty;

        private Ufida.T.EAP.Privilege.UserDTO InitUserDTO(string adminName, string adminNum, string password, Ufida.T.SM.DTO.BusinessInfo businfo, bool isOpenCloudApp, int emailOrMobile)
        {
            // Code and PersionName take adminName. Mobile or Email takes adminNum for types 1 and
            // 2. Name ends up as adminNum in every case, because the final if/else assigns it on
            // both branches.
            Ufida.T.EAP.Privilege.UserDTO userDTO = new Ufida.T.EAP.Privilege.UserDTO();
            userDTO.ID = "2147483647";
            userDTO.Code = adminName;
            userDTO.PersionName = adminName;
            userDTO.Password = password;
            userDTO.IsAdmin = true;
            userDTO.IsSystem = false;
            userDTO.ActorType = 0;
            userDTO.Idgroup = 1;
            userDTO.IdMarketingOrgan = "1";
            userDTO.CloudUserId = businfo.CloudUserId;
            if (emailOrMobile == 1)
            {
                userDTO.Mobile = adminNum;
            }
            else if (emailOrMobile == 2)
            {
                userDTO.Email = adminNum;
            } 
            else
            {
                userDTO.Name = adminNum;
            }
            if (!isOpenCloudApp)
            {
                userDTO.Name = adminNum;
            }
            else
            {
                userDTO.Name = adminNum;
            }
            userDTO.IsWeb = true;
            return userDTO;
        }

        private string GetResourceName(string errorCode)
        {
            // Returns the error-code prefix before the first character in the range '0' to ':'.
            // Example: "SysManage_Auth01" gives "SysManage_Auth". A code with no such character is
            // returned whole, and a code starting with a digit gives an empty string.
            string resourceName = string.Empty;
            foreach (char ch in errorCode)
            {
                if (ch >= '0' && ch <= ':')
                {
                    break;
                }
                resourceName += ch;
            }
            return resourceName;
        }

        private void SetFunctionEnable(ref IList<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO> functionEnable, IList<Ufida.T.SM.PeriodSetting.DTO.PeriodDTO> PDs)
        {
            // Serialising the two lists for the log is wrapped separately, so a logging failure
            // cannot stop the period assignment.
            try{
                if(functionEnable == null){
                    log.Warn("functionEnable为null");
                }else{
                    log.Warn("functionEnable的值为："+ Newtonsoft.Json.JsonConvert.SerializeObject(functionEnable));
                }
            }catch(Exception ex){
                log.Warn("functionEnable打日志异常", ex);
            }
            try
            {
                if (PDs == null)
                {
                    log.Warn("PDs为null");
                }
                else
                {
                    log.Warn("PDs的值为：" + Newtonsoft.Json.JsonConvert.SerializeObject(PDs));
                }
            }
            catch (Exception ex)
            {
                log.Warn("PDs打日志异常", ex);
            }
            if (PDs == null)
            {
                // PDs is a plain parameter, so reloading it here does not change the caller's
                // list; only functionEnable is passed by ref. With no periods at all, the method
                // throws.
                PDs = AccountValue.GetAccount(AccountEnum.AccountDurationModel) as IList<Ufida.T.SM.PeriodSetting.DTO.PeriodDTO>;
            }
    
            if (PDs == null)
            {
                log.Warn("会计期间内容为空");
                throw new Exception("会计期间不能为空，请重新设置！");
            }
            AccountStruct baseModel = AccountValue.GetAccount(AccountEnum.BaseModel) as AccountStruct;
            Ufida.T.SM.PeriodSetting.DTO.PeriodDTO defaultBizPeriod = new Ufida.T.SM.PeriodSetting.DTO.PeriodDTO();
            // Picks the period whose CurrentPeriod equals the base model's Duration. With Duration
            // 3 and periods 1 to 12, period 3 is chosen. If none matches, a new empty PeriodDTO is
            // used. Every function entry then gets that period and its ID.
            foreach (Ufida.T.SM.PeriodSetting.DTO.PeriodDTO pd in PDs)
            {
                if (pd.CurrentPeriod == baseModel.Duration)
                {
                    defaultBizPeriod = pd;
                    break;
                }
            }
    
            for (int ii = 0; ii < functionEnable.Count; ii++)
            {
                functionEnable[ii].EnablePeriod = defaultBizPeriod;
                functionEnable[ii].idEnablePeriod = defaultBizPeriod.ID;
            }
        }

        private string GetExceptionMessage(IList<Ufida.T.EAP.ErrorInfo.BusinessException> bes)
        {
            // Numbers each entry with "、" and no separator between entries. Variables take
            // precedence over DetailMessage, and null entries are skipped. Example: one exception
            // with variables ["a","b"] and one with detail "c" give "1、a2、b3、c".
            string exceptionList = string.Empty;
            int errorIndex = 1;
            foreach (Ufida.T.EAP.ErrorInfo.BusinessException be in bes)
            {
                if (be != null && be.Variables != null)
                {
                    foreach (string variable in be.Variables)
                    {
                        exceptionList += errorIndex.ToString() + "、" + variable;
                        errorIndex++;
                    }
                }
                else if (be != null && !string.IsNullOrEmpty(be.DetailMessage))
                {
                    exceptionList += errorIndex.ToString() + "、" + be.DetailMessage;
                    errorIndex++;
                }
            }
            return exceptionList;
        }

        private bool CheckAccountNum()
        {
            // Reloads AccountS and checks whether its account number already exists for the setup
            // version; the wrapper stops the run when this returns true. A missing base model
            // throws before the try, and service errors are rethrown with the stack trace added to
            // the message.
            AccountS = AccountValue.GetAccount(AccountEnum.BaseModel) as AccountStruct;
            string caccNum = AccountS.AccountNum.ToString();
            try
            {
                string sVer = System.Convert.ToString(Ufida.T.EAP.Login.AccountManager.GetSetupVersion());
                return account.CheckIfExistAccount(caccNum, sVer);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + ex.StackTrace);
            }
        }

        private void callMethod(string name, Dictionary<string, object> dic, Func<object> method)
        {
            try
            {
                // Dictionary.Add throws on a duplicate name, in the try and in the catch alike, so
                // each name may be used only once per map.
                object value = method();
                dic.Add(name, value);
            }
            catch(Exception e)
            {
                dic.Add(name, e);
            }
        }

        /// <summary>
        /// 根据手机号或邮箱地址查询该用户加入了哪些云服务企业
        /// </summary>
        /// <param name="identify">邮箱账号或手机号</param>
        /// <param name="password">云账号密码</param>
        [AjaxPro.AjaxMethodAttribute()]
        public object GetJoinedOrgs(string identify, string password)
        {
            // A null identify or password throws here before the try; empty strings return null.
            if (identify.Length == 0 || password.Length == 0)
            {
                return null;
            }
            //判断是否加入到云服务企业中
            Dictionary<string, string> mantchingList = new Dictionary<string,string>();
            string errorMessage = string.Empty;
            string stackTrace = string.Empty;
            bool hasMobileBinding = false;
            try
            {
                var cloudService = ServiceFactory.getService<Lanmeria.TP.EAP.Cloud.Interface.ICloudService>();
                Ufida.T.SM.Login.Interface.ILogin loginSrv = ServiceFactory.getService<Ufida.T.SM.Login.Interface.ILogin>();
                Lanmeria.TP.EAP.Cloud.DTO.CloudUserCheckResultEnum result = Lanmeria.TP.EAP.Cloud.DTO.CloudUserCheckResultEnum.Success;
                Lanmeria.TP.EAP.Cloud.DTO.CloudUserDTO userDTO = null;
                Lanmeria.TP.EAP.Cloud.DTO.CloudUserTokenDTO token = null; //是否为单点登录账号
                // An SSO identity takes its token from the "accesstoken" dynamic field; any other
                // identity uses a password grant. Failed and Locked produce fixed messages.
                // Success with a token loads the joined organisations and checks the mobile
                // binding. Any other result leaves the list empty with no message.
                if (loginSrv.IsSSO(identify, out userDTO))
                {
                    token = Newtonsoft.Json.JsonConvert.DeserializeObject<Lanmeria.TP.EAP.Cloud.DTO.CloudUserTokenDTO>(userDTO.GetDynamicFieldValue("accesstoken").ToString());
                    result = Lanmeria.TP.EAP.Cloud.DTO.CloudUserCheckResultEnum.Success;
                }else
                {
                    result = cloudService.GetCloudUserToken(identify, password, ref token, true);
                }
                if (result == Lanmeria.TP.EAP.Cloud.DTO.CloudUserCheckResultEnum.Failed)
                {
                    errorMessage = "示例云账号密码错误，请重新输入。";
                }
                else if (result == Lanmeria.TP.EAP.Cloud.DTO.CloudUserCheckResultEnum.Locked)
                {
                    errorMessage = "抱歉，您的登录错误次数超过限制，请1小时后再登录";
                }
                else if (token != null && result == Lanmeria.TP.EAP.Cloud.DTO.CloudUserCheckResultEnum.Success)
                {
                    Lanmeria.TP.EAP.Cloud.DTO.CloudUserDTO userInfo = cloudService.GetCloudUserInfoByToken(token.AccessToken);
                    if (userInfo == null)
                    {
                        mantchingList = new Dictionary<string, string>();
                    }
                    else
                    {
                        mantchingList = filterOrgs(userInfo.JoinedOrgIdDic);
                    }
                    
                    //若加入企业列表为有效数据，验证手机号是否已经绑定
                    string msg = string.Empty;
                    hasMobileBinding = CheckMobileBeforeSyncYKJ(token.CloudUserId,out msg);
                    log.Warn("建账前验证账号是否已经绑定手机号，hasBindingMobile：" + hasMobileBinding.ToString() +",msg:"+msg);
                }
            }
            catch (Ufida.T.EAP.ErrorInfo.PlatformException pex)
            {
                // Every PlatformException is reported as a network problem whatever its code; the
                // details go into stackTrace for the page.
                stackTrace = "PlatformException: ErrorCode:" + pex.ErrorCode + "Message:" + pex.Message + "StackTrace:" + pex.StackTrace;
                errorMessage = "当前网络不可用，请检查网络设置。";
            }
            catch (Exception ex)
            {
                stackTrace = "Exception: Message:" + ex.Message + "StackTrace:" + ex.StackTrace;
                errorMessage = "内部异常，请联系支持人员。";
            }
            
            string accountName = string.Empty;
            // Also reloads the shared AccountS so the company name from the wizard can be shown.
            AccountS = AccountValue.GetAccount(AccountEnum.BaseModel) as AccountStruct;
            if (AccountS != null)
            {
                accountName = AccountS.CompanyName;
            }
    
            // status is 1 when at least one organisation survives filtering. value is the JSON
            // text built below.
            return new
            {
                status = mantchingList.Count > 0 ? 1 : 0,
                value = OrgDicToJSONStr(mantchingList), 
                accountName=accountName,
                errorMessage = errorMessage,
                stackTrace = stackTrace,
                hasBindingMobile = hasMobileBinding,
            };
        }

        private string OrgDicToJSONStr(Dictionary<string, string> dic)
        {
            // Builds a JSON array of {id, val}; val is HTML-encoded and id is written as it
            // stands. The trailing comma is removed only when an entry was appended. Example:
            // {"o1":"A&B"} gives [{"id":"o1","val":"A&amp;B"}], and an empty dictionary gives [].
            StringBuilder builder = new StringBuilder(1024);
            builder.Append("[");
            foreach (string key in dic.Keys)
            {
                builder.Append("{");
                builder.AppendFormat("\"id\":\"{0}\",\"val\":\"{1}\"", key, System.Web.HttpUtility.HtmlEncode(dic[key]));
                builder.Append("},");
            }
            if (builder.Length > 1)
            {
                builder.Remove(builder.Length - 1, 1);
            }
            builder.Append("]");
            return builder.ToString();
        }
        
        /// <summary>
        /// 从键值对中去掉不能创建账套的企业
        /// </summary>
        private Dictionary<string, string> filterOrgs(Dictionary<string, string> dic)
        {
            // Mutates and returns the caller's dictionary. The id list returned by the service is
            // used as the removal list, and ids whose name is empty are added to it. Example:
            // {a:"X", b:""} with an empty service list leaves {a:"X"}.
            if (dic.Count == 0)
            {
                return dic;
            }

            //获取云服务企业中安装了T+的企业
            var cloudService = ServiceFactory.getService<Lanmeria.TP.EAP.Cloud.Interface.ICloudService>();
            List<string> userOrgList = cloudService.GetTPlusCloudOrgList(dic.Keys.ToList());
            
            //获取不能创建账套的企业
            foreach (string cloudId in dic.Keys)
            {
                if (string.IsNullOrEmpty(dic[cloudId]) && !userOrgList.Contains(cloudId))
                {
                    userOrgList.Add(cloudId);
                }
            }

            //去掉无用的 
            foreach (string item in userOrgList)
            {
                dic.Remove(item);
            }

            return dic;
        }

        private bool CheckHasNotAllowedChar(string str)
        {
            // Returns true at the first character from the fixed set: backslash @ # $ % ^ & * ! ?
            // quote and full stop. An empty string gives false.
            foreach (char c in str)
            {
                if (c == '\\' || c == '@' || c == '#' || c == '$' || c == '%' || c == '^' || c == '&' || c == '*' || c == '!' || c == '?' || c == '\"' || c == '.')
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 检查企业名称是否存在
        /// </summary>
        [AjaxPro.AjaxMethodAttribute()]
        public string CheckOrgName(string radioValue, string entName)
        {
            // An empty result means the name is acceptable; validation messages carry the
            // "orgError_" prefix, while exception messages are returned without it. Any radioValue
            // other than "entName" passes without checks. A new name must be 50 characters or
            // fewer and must not already resolve to a cloud organisation id.
            string result = string.Empty;
            if (string.IsNullOrEmpty(radioValue))
            {
                return "orgError_请选择企业";
            }
            if (radioValue == "entName")
            {
                if (string.IsNullOrEmpty(entName))
                {
                    return "orgError_请填写企业名称";
                }
                if (CheckHasNotAllowedChar(entName))
                {
                    return "orgError_企业名称不能包含非法字符：" + @"\" + "@#$%^&*!?.\"";
                }
            }
            
            try
            {
                if (radioValue == "entName")
                {
                    if (entName.Length > 50)
                    {
                        return "orgError_企业名称不能超过50个汉字。";
                    }
                    var cloudService = ServiceFactory.getService<Lanmeria.TP.EAP.Cloud.Interface.ICloudService>();
                    if (!string.IsNullOrEmpty(cloudService.GetCloudOrgIdyFullName(entName)))
                    {
                        return "orgError_该企业已存在，请修改企业名称。";
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
