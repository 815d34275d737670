/*
 * Restores and activates a backed-up account set for a business card, and returns an anonymous
 * object whose status is 2 on success and 0 on every rejection or failure. RestoreAccount first
 * reads two cached upload values from Redis and, for Dalrevik-type cards, runs a product-policy
 * check through GetDalreVikBusinessException. It then checks the enterprise identity through
 * GetCheckAndSyncCloudEnterprise, checks the version, optionally upgrades, registers cloud
 * authorization, sets up the admin user and cloud organization, and runs a long series of sync and
 * setup calls. The account service session is shared state: it is pointed at the account set's
 * data source before the setup calls and cleared with SetSession(null) only on the success path.
 * Several rejections delete the restored account set through DeleteRestoreErrorAccount when model
 * is "uprestore", and any uncaught exception deletes it whatever the model.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.MessageCenter.Interface;
using Ufida.T.SM.Interface;
using Ufida.T.SM.Interface.AccountOption;
using Ufida.T.SM.Interface.MultiCompany;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.NetJoin.Interface;
using Ufida.T.EAP.MessageCenter.DTO;
using Ufida.T.AA.FrontDAO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.LinkerExt.Interface;
using Ufida.T.EAP.Account.Interface;
using Ufida.T.SM.Login.Web;
using System.Data;
using Ufida.T.EAP.Cache.Interface;
using Ufida.T.EAP.VCache;
using Ufida.T.EAP.Xml.Helper;
using System.Xml.Linq;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.CommonInterface.Contracts.DataContracts;
using Ufida.T.SM.Login.Interface;
using System.IO;
using Lanmeria.TP.Billing.DTO;
using Ufida.T.EAP.Print.DTO;
using Lanmeria.TP.YS.Commercial.DRDAO;
using Lanmeria.TP.EAP.YDAM.Impl;

namespace Ufida.T.SM.UIP
{
    public partial class CreateAccountController
    {
        /// <summary>
        /// Only the values "uprestore" and "restore" are tested for model; anything else skips both
        /// the upgrade step and the small-version check. Failure results carry a content string
        /// built from user name, card number, CDKey and account ID, and the success result carries
        /// only status and msg.
        /// </summary>
        private object RestoreAccount(BusinessInfo busiInfo, AccountStruct acc2, VersionTypeEnum saasVersion, string versionNo, string model)
        {
            #region 减压零售生成设置数据上传恢复
            ICacheService cacheService = ServiceFactory.getService<ICacheService>();
            // Each cache key is the card number, then the current user's AccountID, then a fixed
            // suffix. For example, card "C1" with account "5" gives "C15_UploadRdataFile". Both
            // reads happen before any session switch, so they use the AccountID the caller arrived
            // with.
            string cacheKey = busiInfo.CardNo + TPContext.Current.User.AccountID + "_UploadRdataFile";
            // The null-conditional ToString leaves the value null when the key is missing; only
            // this value is tested later to choose between the upload restore and
            // UpdateUnOpenBCRetail.
            string _UploadRdataFile = cacheService.Get(cacheKey, DataType.String, CacheLevel.Redis)?.ToString();
            string cacheKey1 = busiInfo.CardNo + TPContext.Current.User.AccountID + "_UploadRdataCCBackupId";
            string _UploadRdataCCBackupId = cacheService.Get(cacheKey1, DataType.String, CacheLevel.Redis)?.ToString();
            #endregion

            // iAccountSrv (IAccount) carries the session and most account-set updates, while
            // IAccountService, held in IAccountSrv, is a separate service; the two names differ
            // only in letter case.
            IAccount iAccountSrv = ServiceFactory.getService<IAccount>();

            // status stays 0 on every early return and is set to 2 only just before the success
            // return.
            int status = 0;
            string msg = string.Empty;
            IAccountService IAccountSrv = ServiceFactory.getService<IAccountService>();

            #region 美团外卖激活前账套企业判断
            bool isDalrevik = IAccountSrv.IsDalrevikType(busiInfo.CardNo);
            log.Warn($"IsDalrevik账套acc2:{JsonConvert.SerializeObject(acc2)},busiInfo:{BusiInfoForLog(busiInfo)},IsDalrevik:{isDalrevik}");
            if (isDalrevik)
            {
                // GetDalreVikBusinessException switches the session to the restored set's data
                // source. The original data source is kept here so it can be put back once the
                // check passes.
                UserInfo session = TPContext.Current.User as UserInfo; //备份session
                string oriDatasource = session.DataSource;
                // Any non-empty list from the policy check rejects the activation before the try
                // block, so no account set is deleted on this path.
                List<BusinessException> businessExceptionList = GetDalreVikBusinessException(busiInfo, acc2, saasVersion, iAccountSrv, session);
                if (businessExceptionList.Count > 0)
                {
                    // StructAlert turns the exception list into the single message text returned
                    // to the caller.
                    string exception = StructAlert(businessExceptionList);
                    log.Warn($"exList账套acc2:{JsonConvert.SerializeObject(acc2)},busiInfo:{BusiInfoForLog(busiInfo)},exception:{exception}");
                    // This return happens before the original data source is written back below,
                    // so the session still points at the restored set's data source.
                    return new { status, msg = exception, content = "用户名：" + busiInfo.UserName + ",cardno :" + busiInfo.CardNo + ",cdkey:" + busiInfo.CDKey + ",账套ID:" + busiInfo.AccountId };
                }
                session.DataSource = oriDatasource; //还原session
                // SetSession pushes the restored UserInfo back to the account service, so later
                // calls run under the caller's own data source again.
                iAccountSrv.SetSession(session);

            }
            #endregion

            // Logged before the null check on acc2 below.
            log.Warn(string.Format("3.0 CreateAccountController激活开始，恢复账套 AccountId：{0}", acc2.AccountID.ToString()));

            // Exceptions that escape the local handlers inside this block reach the final catch,
            // which deletes the restored account set.
            try
            {

                IBuildInfo buildInfo = ServiceFactory.getService<IBuildInfo>();
                // Without a data source name nothing can be set up, and control goes to the else
                // branch, which reports an invalid account ID.
                if (acc2 != null && !string.IsNullOrEmpty(acc2.DsName))
                {
                    #region 产品线校验

                    string tab01_uniqId = string.Empty;
                    // GetCheckAndSyncCloudEnterprise returns the enterprise check result and also
                    // hands back, through the out parameter, the value stored under "tab101_stock"
                    // in the account set. A result of "exist" rejects; "cia-error" or an empty
                    // stock value sends control to the card-number lookup below.
                    string cloudid = GetCheckAndSyncCloudEnterprise(busiInfo, acc2, out tab01_uniqId);
                    if (!string.IsNullOrWhiteSpace(cloudid) && cloudid == "exist")
                    {
                        // Unlike the later rejections, this one does not delete the account set,
                        // even under "uprestore".
                        return new { status, msg = "账套的激活企业和原企业服务商不同，不能激活！请联系服务支持人员！", content = "用户名：" + busiInfo.UserName + ",cardno :" + busiInfo.CardNo + ",cdkey:" + busiInfo.CDKey + ",账套ID:" + busiInfo.AccountId };
                    }
                    #endregion

                    #region 是否是原企业的账套
                    IAccountOptionService accOptionSvc = ServiceFactory.getService<IAccountOptionService>();

                    // enterpriseUniqueId is read from the account set's database and is used in
                    // both branches below, both for the card match and for the stored identifiers.
                    string enterpriseUniqueId = accOptionSvc.GetEnterpriseDbUniqueId(acc2);
                    log.Warn("RestoreAccount:enterpriseUniqueId:" + enterpriseUniqueId);
                    //有说明是启用，当前企业、没有说明非启用企业
                    if (cloudid == "cia-error" || string.IsNullOrWhiteSpace(tab01_uniqId))
                    {
                        //获取uniqId,根据uniqid 获取账套、判断。
                        string uniqId = accOptionSvc.GetEnterpriseUniqueId(acc2);
                        // uniqId comes from a second lookup on the account set and, together with
                        // enterpriseUniqueId, selects the card numbers that activated this set
                        // before.
                        log.Warn("RestoreAccount:uniqId:" + uniqId);
                        // If no card numbers come back, the set counts as never activated
                        // elsewhere, and both identifiers are written to it in the else branch.
                        DataTable dtCardNos = iAccountSrv.GetCardNoByUniqId(uniqId, enterpriseUniqueId);
                        if (dtCardNos != null && dtCardNos.Rows.Count > 0)
                        {
                            bool isCurrent = false;
                            // Matching ignores case and skips null or blank cells. For example, a
                            // row holding "AB12" matches busiInfo.CardNo "ab12", and the loop
                            // stops at the first match.
                            for (int i = 0; i < dtCardNos.Rows.Count; i++)
                            {
                                var cardNo = dtCardNos.Rows[i]["cardno"];
                                if (cardNo != null && !string.IsNullOrWhiteSpace(cardNo.ToString()) && cardNo.ToString().ToLower() == busiInfo.CardNo.ToLower())
                                {
                                    isCurrent = true;
                                    break;
                                }
                            }
                            // Activation goes on only when the current card is listed and
                            // enterpriseUniqueId is not blank; a matching card with a blank
                            // identifier is still rejected.
                            if (isCurrent && (!string.IsNullOrWhiteSpace(enterpriseUniqueId)))
                            {
                                //账套符合当前企业来激活的条件、判断存在当前cardNo
                            }
                            else
                            {
                                //通过存量账套的企业标识，判断之前这个账套是否在其他企业激活过，就不允许更新企业标识，用户需要联系服务支持人员；
                                status = 0;
                                // The format string has no placeholder, so the account ID argument
                                // does not appear in the message.
                                msg = string.Format("该账套在其他企业激活过，不能更换企业激活！请联系服务支持人员。", acc2.AccountID);
                                log.Warn("4.0 该账套在其他企业激活过：用户名：" + busiInfo.UserName + ",cardno :" + busiInfo.CardNo + ",cdkey:" + busiInfo.CDKey + ",账套ID:" + busiInfo.AccountId);
                                // The restored set is removed only in "uprestore" mode; in other
                                // modes it stays in place after this rejection.
                                if (model == "uprestore")
                                {
                                    log.Warn($"1.1删除账套acc2:{JsonConvert.SerializeObject(acc2)},busiInfo:{BusiInfoForLog(busiInfo)}");
                                    ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>().DeleteRestoreErrorAccount(acc2, busiInfo);
                                }
                                return new { status, msg = msg, content = "用户名：" + busiInfo.UserName + ",cardno :" + busiInfo.CardNo + ",cdkey:" + busiInfo.CDKey + ",账套ID:" + busiInfo.AccountId };
                            }
                        }
                        else
                        {
                            //更新旧标识
                            iAccountSrv.UpdateAccountEnterpriseUniqId(uniqId, busiInfo.CardNo, acc2.DsName);
                            //更新新标识
                            iAccountSrv.UpdateAccountEnterpriseUniqId(enterpriseUniqueId, busiInfo.CardNo, acc2.DsName);
                        }
                    }
                    else
                    {
                        //是新激活的企业、存储到账套上
                        iAccountSrv.UpdateAccountEnterpriseUniqId(tab01_uniqId, busiInfo.CardNo, acc2.DsName);
                        //更新新标识
                        iAccountSrv.UpdateAccountEnterpriseUniqId(enterpriseUniqueId, busiInfo.CardNo, acc2.DsName);
                    }

                    #endregion

                    #region 检查版本升级
                    //创建账套之前，检查版本
                    string dbVersionNo = iAccountSrv.GetCloudProductVersionNoByMainVersion(versionNo);
                    // The account set's version number must equal the product version mapped from
                    // versionNo exactly as text, so any difference, however small, stops the
                    // restore before users or cloud data are touched.
                    if (acc2.VersionNum != dbVersionNo)
                    {
                        status = 0;
                        msg = string.Format("产品版本号是{0}，账套版本号是{1}；需要先进行升级再做恢复。", dbVersionNo, acc2.VersionNum);
                        log.Warn(string.Format("5.0 产品版本号是{0}，账套版本号是{1}；需要先进行升级再做恢复。", dbVersionNo, acc2.VersionNum));
                        if (model == "uprestore")
                        {
                            log.Warn($"1.2删除账套acc2:{JsonConvert.SerializeObject(acc2)},busiInfo:{BusiInfoForLog(busiInfo)}");
                            ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>().DeleteRestoreErrorAccount(acc2, busiInfo);
                        }
                        return new { status, msg = msg, content = "用户名：" + busiInfo.UserName + ",cardno :" + busiInfo.CardNo + ",cdkey:" + busiInfo.CDKey + ",账套ID:" + busiInfo.AccountId };
                    }

                    #endregion

                    int userType = 1;
                    if (busiInfo.UserName.Contains("@"))
                    {
                        userType = 2;
                    }
                    EAP.Privilege.UserDTO user = InitUserDTO(busiInfo.UserName, busiInfo.Password, busiInfo.CloudUserId, true, userType);
                    // The UserInfo built here targets acc2.DsName, and the ismaster flag is
                    // attached as a dynamic field before it becomes the session.
                    UserInfo userInfo = InitUserInfo(busiInfo.UserName, string.Empty, DateTime.Now, true, saasVersion, string.Empty, string.Empty, user.CloudUserId, acc2.DsName);
                    int isMaster = iAccountSrv.IsMaster(acc2.DsName);

                    userInfo.SetFieldValue("ismaster", isMaster);
                    userInfo.OpenCloudAppState = 1;
                    userInfo.AccountTrueID = acc2.AccountID.ToString();
                    userInfo.DataSource = acc2.DsName;
                    // From here on, service calls run against the restored account set's data
                    // source; the session is cleared again only on the success path.
                    iAccountSrv.SetSession(userInfo);

                    #region 版本升级
                    // The upgrade runs only in "uprestore" mode, and only when the set's version
                    // name differs from saasVersion ignoring case. For example, "Std" against a
                    // saasVersion named "STD" does not trigger it.
                    if (model == "uprestore" && acc2.Version.ToLower() != saasVersion.ToString().ToLower())
                    {
                        //执行升级
                        try
                        {
                            log.Warn("6.0 开始进行版本升级后置：" + acc2.AccountID.ToString());
                            var upgradeSrc = ServiceFactory.getService<Ufida.T.SM.Upgrade.Interface.IUpgrade>();
                            Ufida.T.SM.AccountInfo.DTO.UpgradeContext upgradeContext = new Ufida.T.SM.AccountInfo.DTO.UpgradeContext();
                            upgradeContext.CurrentAccDB = acc2.DsName;
                            upgradeContext.UpgradeInfo = upgradeSrc.GetProductInfo(upgradeContext.CurrentAccDB);
                            Ufida.T.EAP.DataStruct.Context.PatchBuildInfo patchBuildInfo = buildInfo.GetPatchBuildInfo();
                            // The target version comes from the installed patch build, and the
                            // target product is the numeric value of busiInfo.VersionType cast to
                            // the upgrade product type.
                            upgradeContext.UpgradeInfo.HighEndVersion = new Ufida.T.SM.AccountInfo.DTO.TongVersion(patchBuildInfo.PatchVersion);
                            upgradeContext.UpgradeInfo.HighEndProduct = (Ufida.T.SM.AccountInfo.DTO.Product)busiInfo.VersionType.Value;
                            upgradeSrc.UpgradeOperator(upgradeContext);
                            log.Warn("6.1版本升级后置完成：" + acc2.AccountID.ToString());

                        }
                        catch (Exception ex)
                        {
                            // This catch belongs to the "uprestore"-only branch, so the condition
                            // always holds here and the set is always deleted on an upgrade
                            // failure.
                            if (model == "uprestore")
                            {
                                log.Warn($"1.3删除账套acc2:{JsonConvert.SerializeObject(acc2)},busiInfo:{BusiInfoForLog(busiInfo)}");
                                ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>().DeleteRestoreErrorAccount(acc2, busiInfo);
                            }
                            // The result carries the exception text with a fixed prefix; the
                            // session set above is left in place on this return.
                            return new { status = 0, msg = "执行后置出错：" + ex.Message, content = "用户名：" + busiInfo.UserName + ",cardno :" + busiInfo.CardNo + ",cdkey:" + busiInfo.CDKey + ",账套ID:" + busiInfo.AccountId };

                        }

                    }
                    #endregion
                    #region 记录区域   DB-intance
                    log.Warn("6.2 账套所在实例为：" + acc2.IDDBInstance);
                    // The region is stored on busiInfo, so later calls that receive busiInfo, such
                    // as CreateCloudAuthInfo, see it.
                    busiInfo.Regionid = iAccountSrv.GetRegionByDbinstance(acc2.IDDBInstance);
                    log.Warn("6.3 账套所在区域为：" + busiInfo.Regionid);
                    #endregion
                    // The state is saved before CreateCloudAuthInfo and written back after it, so
                    // the cloud-organization branch below decides from the restored set's own
                    // OpenCloudAppState whatever that call does to acc2.
                    int memoryState = acc2.OpenCloudAppState; //恢复账套 memoryState
                    log.Warn("busiInfo.VersionType：" + busiInfo.VersionType.ToString());
                    VersionTypeEnum authVersion = accountSrv.CreateCloudAuthInfo(acc2, user, busiInfo);
                    acc2.OpenCloudAppState = memoryState;
                    log.Warn("7.0 注册卡号和CDKey：" + acc2.AccountID.ToString());
                    // Only "restore" mode compares the authorized version's name with
                    // acc2.Version, case-sensitively and as text. A mismatch always deletes the
                    // set here, not just in "uprestore" mode.
                    if (model == "restore" && authVersion.ToString().CompareTo(acc2.Version) != 0) // 正常重装需要检查小版本是否一致（restore 方式不会调用deployment方法）
                    {
                        status = 0;
                        msg = string.Format("产品版本是{0}，账套版本是{1}；需要购买对应版本的卡号和CDKey。", authVersion, acc2.Version);
                        log.Warn($"1.4删除账套acc2:{JsonConvert.SerializeObject(acc2)},busiInfo:{BusiInfoForLog(busiInfo)}");
                        ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>().DeleteRestoreErrorAccount(acc2, busiInfo);
                        return new { status, msg = msg, content = "用户名：" + busiInfo.UserName + ",cardno :" + busiInfo.CardNo + ",cdkey:" + busiInfo.CDKey + ",账套ID:" + busiInfo.AccountId };
                    }
                    IUserService userService = ServiceFactory.getService<IUserService>();
                    // Looks for an existing user in the account set matching the login by name,
                    // mobile or email, so the admin below is either promoted or newly created.
                    EAP.Privilege.UserDTO userDtoExt = userService.FindByNameMobileEmail(acc2.DsName, busiInfo.UserName);
                    //密码加密存储
                    string pw = busiInfo.Password;
                    // The password is encrypted in place through ref into a local copy;
                    // busiInfo.Password stays plain and is used later to request a cloud token.
                    iAccountSrv.EncryptPass(ref pw);

                    //创建云账号主管
                    log.Warn("8.0 创建第一个云账号主管：" + acc2.AccountID.ToString());
                    // The mobile number is preferred, with the email as the fallback, as the
                    // identity registered for the enterprise admin.
                    string userIdentity = !string.IsNullOrEmpty(user.Mobile) ? user.Mobile : user.Email;
                    log.Warn("8.1 user Create Enterprise Admin");
                    userService.SaveEnterpriseAdmin(busiInfo.CDKey, user.CloudUserId, userIdentity);
                    log.Warn("9.0 增加企业管理员：" + acc2.AccountID.ToString());

                    // An existing user with at least one of name, mobile or email is updated into
                    // an enabled web admin, and its ID is copied to user. A missing or fully blank
                    // record leads to a new user created with the encrypted password.
                    if (userDtoExt != null)
                    {
                        if (!string.IsNullOrEmpty(userDtoExt.Name) || !string.IsNullOrEmpty(userDtoExt.Mobile) || !string.IsNullOrEmpty(userDtoExt.Email))
                        {
                            userDtoExt.Password = pw;
                            userDtoExt.CloudUserId = user.CloudUserId;
                            userDtoExt.Status = EAP.Domains.DTOStatus.Updated;
                            userDtoExt.IsWeb = true; //WEB用户 5.3加
                            userDtoExt.Idgroup = 5; //WEB用户 5.3加
                            userDtoExt.IsAdmin = true;
                            userDtoExt.IsStoped = false;
                            userService.Update(acc2.DsName, userDtoExt);
                            user.ID = userDtoExt.ID;
                        }
                        else
                        {
                            user.Password = pw;
                            userService.Create(acc2.DsName, user);
                        }
                    }
                    else
                    {
                        user.Password = pw;
                        userService.Create(acc2.DsName, user);
                    }
                    log.Warn("9.1 增加账套管理员：" + acc2.AccountID.ToString());


                    // This step runs only for the TYHYC version type.
                    if (busiInfo.VersionType == VersionTypeEnum.TYHYC)
                    {
                        log.Warn("10.0 UnEnable StdIERP Start " + acc2.AccountID.ToString());
                        UnEnableStdIERP(acc2.DsName);
                        log.Warn("10.1 UnEnable StdIERP End " + acc2.AccountID.ToString());
                    }


                    string token = string.Empty;
                    // A new cloud organization is created when the set was never opened in the
                    // cloud (state 0) or has no organization ID. In that case the token returned
                    // by CreateNewCloudOrg is the one used for authentication.
                    if (acc2.OpenCloudAppState == 0 || string.IsNullOrEmpty(acc2.CloudOrganizationID))
                    {
                        token = CreateNewCloudOrg(acc2, busiInfo, user);
                        log.Warn("11.0 启用新的云应用：" + acc2.AccountID.ToString());
                    }
                    else
                    {
                        #region 启用新的云应用 原来云应用不存在
                        Lanmeria.TP.EAP.Cloud.Interface.ICloudService cloudService = ServiceFactory.getService<Lanmeria.TP.EAP.Cloud.Interface.ICloudService>();
                        Lanmeria.TP.EAP.Cloud.Interface.ICloudAppService cloudAppService = ServiceFactory.getService<Lanmeria.TP.EAP.Cloud.Interface.ICloudAppService>();

                        Lanmeria.TP.EAP.Cloud.DTO.CloudUserTokenDTO cloudToken = null;


                        // When the check reports the organization ID as already existing, a new
                        // cloud organization is created instead of reusing the old one.
                        if (iAccountSrv.IsExistCloudOrganizationID(acc2.AccountID.ToString(), acc2.CloudOrganizationID))
                        {
                            //cloud已有此企业，启用新的
                            token = CreateNewCloudOrg(acc2, busiInfo, user);
                            log.Warn("11.11 cloud已有此企业，启用新的云企业" + acc2.AccountID.ToString());
                        }
                        else
                        {
                            // The existing cloud app is tried first; if it fails, a new
                            // organization is created, and a second failure is only logged, so
                            // activation continues either way.
                            try
                            {
                                cloudAppService.StartCloudAppByDataSource(acc2.DsName);
                                log.Warn("11.12 使用原有云企业" + acc2.AccountID.ToString());
                            }
                            catch (Exception exp)
                            {
                                log.Warn("11.1 使用原有云应用出错：" + exp.Message + exp.StackTrace);
                                //使用原有云应用出错时尝试启用新的
                                try
                                {
                                    token = CreateNewCloudOrg(acc2, busiInfo, user);
                                    log.Warn("11.12 启用原有云企业失败，启用新的云企业：" + acc2.AccountID.ToString());
                                }
                                catch (Exception exp2)
                                {
                                    log.Warn("11.1 使用原有云应用出错：" + exp2.Message + exp2.StackTrace);
                                }
                            }
                        }

                        Lanmeria.TP.EAP.Cloud.DTO.CloudUserDTO cloudUserDTO = null;
                        // A token is fetched in this branch whichever path ran above, and its
                        // AccessToken replaces any token returned by CreateNewCloudOrg.
                        if (IsSSO(busiInfo.UserName, out cloudUserDTO))
                        {
                            log.Warn("单点登录获取token");
                            // For single sign-on users, the token is stored as JSON in the
                            // "accesstoken" dynamic field of the cloud user and is deserialized
                            // here.
                            cloudToken = JsonConvert.DeserializeObject<Lanmeria.TP.EAP.Cloud.DTO.CloudUserTokenDTO>((cloudUserDTO.GetDynamicFieldValue("accesstoken")).ToString());
                        }
                        else
                        {
                            log.Warn("非单点登录获取token");
                            // Non-SSO users get a token from the plain user name and password,
                            // filled in through the ref argument.
                            cloudService.GetCloudUserToken(busiInfo.UserName, busiInfo.Password, ref cloudToken, true);
                        }
                        token = cloudToken.AccessToken;
                        #endregion
                        log.Warn("11.1 使用原有云应用：" + acc2.AccountID.ToString());
                    }
                    #region 美团专享隐藏美团配置菜单 清除缓存
                    // The Dalrevik configuration menu is hidden and linker data is cleared. Errors
                    // are logged and do not stop activation.
                    if (isDalrevik)
                    {
                        try
                        {
                            IMenuService menuService = ServiceFactory.getService<IMenuService>();
                            menuService.SetMenuVisibility("MTDataConfigAccountManage", false);
                            ILinkerUserManageService linkerService = ServiceFactory.getService<ILinkerUserManageService>();
                            linkerService.ClearData();
                        }
                        catch (Exception ex)
                        {
                            log.Error("RestoreAccount.MTDataConfigAccountManage:" + ex.Message);
                        }

                    }
                    #endregion

                    #region 停用U会员等标记
                    // A failure to stop these flags is logged as a warning and does not stop
                    // activation.
                    try
                    {
                        log.Warn("11.2 CloudAppService：停用U会员等标记 开始处理");
                        ServiceFactory.getService<Lanmeria.TP.EAP.YXY.Interface.IYXYUPCService>().StopYXAlnoRo(acc2.DsName);
                        log.Warn($"11.3 CloudAppService：停用U会员等标记 结束");
                    }
                    catch (Exception ex)
                    {
                        log.Warn($"11.4 CloudAppService：停用U会员等标记 异常,error:{ex.Message}");
                    }
                    #endregion
                    // The following sync steps run against the session set earlier and have no
                    // local handler, so a failure in any of them reaches the final catch and
                    // deletes the set.
                    iAccountSrv.SyncAccountUserToSysDB(acc2.DsName);//增加账套同步用户到系统库
                    log.Warn("12.0 同步系统库User：" + acc2.AccountID.ToString());
                    //同步选项数据
                    ISYSAccInformationService accOptionSrv = ServiceFactory.getService<ISYSAccInformationService>();
                    accOptionSrv.AccInformationToSysDb(acc2.DsName, true);
                    log.Warn("12.1 同步选项数据完成");

                    //激活中加入默认账套
                    IMultiCompanyClass companySrv = ServiceFactory.getService<IMultiCompanyClass>();
                    companySrv.AddToDefaultClass(acc2.AccountID.ToString(), acc2.AccountNum.ToString(), acc2.AccountName, busiInfo.CardNo);
                    log.Warn("13.0 激活 companySrv.AddToDefaultClass 结束");

                    //打印辅助设置
                    ServiceFactory.getService<IBack>().UpdatePrintAdditionalInfoForNewAcount(acc2.DsName);
                    log.Warn("14.0 打印辅助设置结束");

                    //生成默认字典，同步默认模板
                    IAccountSrv.AccountProcessor(acc2.DsName, "restoreaccount", "operator");
                    // ActivateCloudAuthentication receives the token chosen in the
                    // cloud-organization branch; that token is empty only if CreateNewCloudOrg
                    // returned nothing.
                    accountSrv.ActivateCloudAuthentication(acc2, busiInfo, token);
                    log.Warn("15.0 激活 并且清空缓存:" + acc2.AccountID.ToString());
                    iAccountSrv.UpdateAccountManager(busiInfo.UserName, acc2.DsName);
                    log.Warn("16.0 设置账套主管:" + acc2.AccountID.ToString());
                    iAccountSrv.UpdateProductLine(acc2.DsName, busiInfo.CardNo);
                    log.Warn("16.1 设置产品线标识:" + acc2.AccountID.ToString());
                    // The state is set to 1 before the buy-info cache for this account is cleared,
                    // so later reads rebuild from the new state.
                    iAccountSrv.UpdateAccountState(acc2.AccountID.ToString(), 1);
                    //激活账套，清除账套缓存

                    ClearBuyInfosCache(new List<string> { acc2.AccountID.ToString() });
                    log.Warn("17.0 设置账套状态:" + acc2.AccountID.ToString());
                    //云化回收数据支持重新购买
                    log.Warn("17.1 停用用户:" + acc2.AccountID.ToString());
                    var userService1 = ServiceFactory.getService<IUserService>();
                    // A non-empty msgInfo from the buying-user rule is later appended to the
                    // success message.
                    string msgInfo = userService1.ApplyBuyingUserRule(acc2.AccountID?.ToString(), busiInfo.UserName);
                    log.Warn("17.1 停用用户完成:" + msgInfo);
                    #region 移动端处理
                    //移动端启用后购买码需要处理：（1）移动端是否已启用（2）是否二级云账套，决定是否修改版本
                    ServiceFactory.getService<Ufida.T.MB.Interface.IMBManagerService>().CheckYKJAndUpdateAppVersion(acc2.DsName, acc2.CloudOrganizationID, string.Empty, string.Empty);
                    #endregion

                    #region 清除无主管填写企业邮箱的提示
                    ServiceFactory.getService<Ufida.T.AA.DR.Interface.IMember>().ClearTokenWhenRestoreAccount(acc2.DsName);
                    #endregion

                    #region 处理新零售
                    //激活账套设置人脸识别费率
                    log.Warn("19.0开始处理新零售数据！");
                    // Runs without a local handler, so a failure here takes the final catch path.
                    ServiceFactory.getService<Ufida.T.AA.DR.Interface.IPriritro>().EnableFaceRecognition(acc2.DsName);
                    log.Warn("19.1处理新零售数据完成！");

                    //减压零售生成的设置数据项在账套激活之后，同步设置数据项到新账套

                    log.Warn("19.1.1 减压零售数据上传恢复 开始");
                    // The upload restore runs only when the cache held a file path; without one,
                    // UpdateUnOpenBCRetail is called instead.
                    if (!string.IsNullOrWhiteSpace(_UploadRdataFile))
                    {
                        Dictionary<string, string> dicCCBackupInfo = new Dictionary<string, string>();
                        try
                        {
                            // On failure the dictionary stays empty, so no account information is
                            // overwritten below.
                            dicCCBackupInfo = ServiceFactory.getService<ISMRetailAccountService>().CCAccountCloudUploadRestore(_UploadRdataFile, _UploadRdataCCBackupId, acc2.DsName, acc2.AccountName, acc2.TaxCate.ToString());
                        }
                        catch (Exception ex)
                        {
                            log.Error("19.1.1 减压零售数据上传报错:" + ex.Message);
                        }
                        finally
                        {
                            //清除配置文件
                            if (File.Exists(_UploadRdataFile))
                            {
                                // The uploaded file and the folder named by the path without
                                // ".zip" are removed whether or not the restore succeeded. For
                                // example, "x/data.zip" also removes the folder "x/data" with its
                                // contents.
                                File.Delete(_UploadRdataFile);
                            }
                            DirectoryInfo thumbdir = new DirectoryInfo(_UploadRdataFile.Replace(".zip", ""));
                            if (thumbdir.Exists)
                            {
                                thumbdir.Delete(recursive: true);
                            }
                        }


                        // Each returned key names an account-information entry in the new set, and
                        // its stored value is replaced by the backed-up value.
                        if (dicCCBackupInfo != null && dicCCBackupInfo.Count > 0)
                        {
                            foreach (var key in dicCCBackupInfo.Keys)
                            {
                                IAccountOptionService SrvAcc = ServiceFactory.getService<IAccountOptionService>();
                                Ufida.T.SM.AccountInfo.DTO.AccInformationDTO dtoAccInformation = SrvAcc.GetAccountInfoByName(acc2.DsName, key);
                                dtoAccInformation.Value = dicCCBackupInfo[key];
                                SrvAcc.UpdateAccInformation(acc2.DsName, dtoAccInformation, true);
                            }
                        }
                    }
                    else
                    {
                        IAccountSrv.UpdateUnOpenBCRetail(acc2.DsName);
                    }
                    #endregion
                    log.Warn($"19.1.1 减压零售数据上传恢复 结束");

                    #region 调用计算指标和待办方法
                    log.Warn("19.2开始计算指标和待办！");
                    try
                    {
                        var accountService = ServiceFactory.getService<Ufida.T.EAP.CommonInterface.SystemManagement.IAccount>();
                        string Upgradelowversion = accountService.GetUpgradeLowVersion(acc2.DsName);
                        // The versions are compared as text. For example, "15.000.000.0000" sorts
                        // before "16.000.000.0000" and triggers the calculation, while a blank
                        // value skips it.
                        if (!string.IsNullOrWhiteSpace(Upgradelowversion) && Upgradelowversion.CompareTo("16.000.000.0000") < 0)
                        {
                            log.Warn("19.3计算指标和待办开始！");
                            // The service is resolved by name and cast with as; any failure here
                            // or in the run is logged and does not affect the result.
                            var indicatorCalcSrv = ServiceFactory.getService("Ufida.T.EAP.Portal.Service.IndicatorScheduling") as Ufida.T.EAP.Portal.Interface.IPortalIndicatorCalc;
                            indicatorCalcSrv.BeginRunAcctIndicators(acc2.AccountNum.ToString(), 0);
                            log.Warn("19.4计算指标和待办完成！");
                        }
                        log.Warn("19.5计算指标和待办完成！");
                    }
                    catch (Exception eeee)
                    {
                        log.Warn("计算指标和待办错误：" + eeee.Message + "，" + eeee.StackTrace);
                    }
                    #endregion

                    // Clears the session that was pointed at the restored account set before
                    // reporting success.
                    iAccountSrv.SetSession(null);
                    status = 2;
                    // The account number is padded to six digits, so 7 becomes "000007".
                    msg = string.Format("账套号是：{0}，恢复和激活成功，请登录测试。", acc2.AccountNum.ToString().PadLeft(6, '0'));
                    log.Warn("19.0 恢复和激活成功:" + acc2.AccountID.ToString());
                    #region 返回数据支持重新购买提示

                    if (!string.IsNullOrWhiteSpace(msgInfo))
                    {
                        msg = string.Format("账套号是：{0}，恢复和激活成功，{1}", acc2.AccountNum.ToString().PadLeft(6, '0'),msgInfo);
                    }
                    #endregion
                    // The success result has no content field, unlike every failure result.
                    return new { status, msg = msg };
                }
                else
                {
                    status = 0;
                    // This branch does not return; the method falls through to the final return
                    // with status 0.
                    msg = string.Format("输入账套ID：{0}，不是有效的账套ID，请确认。", acc2.AccountID);
                    if (model == "uprestore")
                    {
                        log.Warn($"1.5删除账套acc2:{JsonConvert.SerializeObject(acc2)},busiInfo:{BusiInfoForLog(busiInfo)}");
                        ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>().DeleteRestoreErrorAccount(acc2, busiInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                // Deletion here ignores model, so any escaped exception removes the restored set
                // in every mode.
                log.Warn($"1.6删除账套acc2:{JsonConvert.SerializeObject(acc2)},busiInfo:{BusiInfoForLog(busiInfo)}");
                // 临时支持异常删除账套避免死账套
                ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>().DeleteRestoreErrorAccount(acc2, busiInfo);
                status = 0;
                msg = ex.Message;
                log.Error(ex.StackTrace);
                log.Error(ex.Message);
                return new { status, msg = msg, content = "用户名：" + busiInfo.UserName + ",cardno :" + busiInfo.CardNo + ",cdkey:" + busiInfo.CDKey + ",账套ID:" + busiInfo.AccountId };

            }
            // Reached only after the invalid-account branch, which sets status 0 and an
            // explanatory message.
            return new { status, msg = msg, content = "用户名：" + busiInfo.UserName + ",cardno :" + busiInfo.CardNo + ",cdkey:" + busiInfo.CDKey + ",账套ID:" + busiInfo.AccountId };
        }

        /// <summary>
        /// 序列化业务信息用于日志（不含密码）
        /// </summary>
        private static string BusiInfoForLog(BusinessInfo busiInfo)
        {
            if (busiInfo == null)
            {
                // A null argument serializes to the JSON text "null".
                return JsonConvert.SerializeObject(busiInfo);
            }
            JObject json = JObject.FromObject(busiInfo);
            // The JSON form drops the Password property before compact serialization; Remove does
            // nothing if the property is absent.
            json.Remove("Password");
            return json.ToString(Formatting.None);
        }

        /// <summary>
        /// 判断用户是否单点登录
        /// </summary>
        /// <param name="identity">手机号或邮箱</param>
        /// <param name="cloudUserDto">返回的CloudUserDTO</param>
        /// <returns></returns>
        bool IsSSO(string identity, out Lanmeria.TP.EAP.Cloud.DTO.CloudUserDTO cloudUserDto)
        {
            // The out value stays null, and false is returned, when the login service throws.
            cloudUserDto = null;
            try
            {
                var LoginSrv = ServiceFactory.getService<ILogin>();
                return LoginSrv.IsSSO(identity, out cloudUserDto);
            }
            catch (Exception ex)
            {
                log.Warn("获取单点登录状态报错：" + ex.Message + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Switches the account service session to a copy of the caller's user bound to
        /// acc2.DsName, then asks the product policy whether this account set may be created. The
        /// caller restores the data source only when the list comes back empty.
        /// </summary>
        private List<BusinessException> GetDalreVikBusinessException(BusinessInfo busiInfo, AccountStruct acc2, VersionTypeEnum saasVersion, IAccount accountSysSvc, UserInfo userInfo)
        {
            #region 账套创建校验
            //登录到账套,切库用到

            UserInfo userInfo2 = new UserInfo(userInfo.UserName, userInfo.Password, acc2.DsName, DateTime.Now, userInfo.AccountNum, userInfo.AccEnableYear, userInfo.AccEnablePeriod, string.Empty);
            accountSysSvc.SetSession(userInfo2);

            Ufida.T.SM.DTO.AccountInfo.AccountContext context = new Ufida.T.SM.DTO.AccountInfo.AccountContext();
            context.busiInfo = busiInfo;
            context.accountStruct = acc2;
            context.versionTypeEnum = saasVersion;
            List<BusinessException> businessExceptionList = ServiceFactory.getService<IProductPolicy>().CanCreateAccount(context);
            return businessExceptionList;
            #endregion
        }

        //获取企业标识（新旧版本都适用）
        private string GetCheckAndSyncCloudEnterprise(BusinessInfo busiInfo, AccountStruct acc2, out string tab01_uniqId)
        {
            IAccountOptionService accOptionSvc = ServiceFactory.getService<IAccountOptionService>();

            //正式从账套查询 tab101_stock 服务锁状态表
            var tabStock = accOptionSvc.GetAccountInfoByName(acc2.DsName, "tab101_stock");
            // The stored value of the "tab101_stock" entry is returned through the out parameter,
            // for the caller to choose between the two identity paths.
            tab01_uniqId = tabStock.Value;
            log.Warn("RestoreAccount.tab101_stock:uniqId:" + tab01_uniqId + "," + acc2.DsName + "," + "");
            // The "Restore" argument identifies the calling operation to the check, whose result
            // the caller tests for "exist" and "cia-error".
            return ServiceFactory.getService<IAccountService>().CheckAndSyncCloudEnterprise(acc2.DsName, busiInfo, "Restore");
        }



    }
}
