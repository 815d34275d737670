/*
 * Serves an account-set upgrade dialog through AJAX methods in the "VersionUpgrade" namespace.
 * DirectUpgrade upgrades an existing account database in place. RestoreUpgrade restores a backup
 * file and then upgrades the result, and RestoreUpgradeValidate checks that file first. Both paths
 * check the low-end version, package type, product policy and database health, call the upgrade
 * service, stamp the new version number and refresh caches. They return nothing: each outcome is
 * written to the session keys "DATA_Upgrade_Result" and "DATA_Upgraded_DsName", which
 * GetUpgradeMessage reads and then clears. Static properties cache the product, version and
 * host-with-port for every request in the application domain, and a function mutex guards
 * restoring over an existing account code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using AjaxPro;
using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;
using Lanmeria.TP.EAP.Cloud.DTO;
using Lanmeria.TP.EAP.Cloud.Interface;
using Ufida.T.EAP.Account.Interface;
using Ufida.T.EAP.AccountUpdate;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Client;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.DataStruct.Account;
using Ufida.T.EAP.DataStruct.Context;
using static Ufida.T.EAP.DataStruct.Context.TPDeployment;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Print.Interface;
using Ufida.T.EAP.WebController;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.CommonInterface;
using Ufida.T.SM.DTO;
using Ufida.T.SM.DTO.AccountInfo;
using Ufida.T.SM.Interface;
using Ufida.T.SM.Interface.MultiCompany;
using Ufida.T.SM.UIP.Base;
using Ufida.T.SM.Upgrade.Interface;
using Ufida.T.UIP.Base;

namespace Ufida.T.SM.UIP.Upgrade
{
    /// <summary>
    /// Public methods marked AjaxMethod can be called from page script; service fields are not set
    /// in a constructor but fetched from ServiceFactory inside each method, so a field holds
    /// whatever the last method on this instance assigned.
    /// </summary>
    [AjaxNamespace("VersionUpgrade")]
    public class UpgradeControler : DialogPageBase
    {
        #region fields

        /// <summary> 当前产品 </summary>
        private static VersionTypeEnum currentProduct;
        /// <summary> 当前版本 </summary>
        private static TongVersion currentVersion;
        /// <summary> 当前用户 </summary>
        private static UserInfo currentUser = null;

        private IBack backService;
        /// <summary> 账套更新服务 </summary>
        private IAccount accountService;
        /// <summary> 账套选项服务 </summary>
        private IAccountOptionService accountOptionService;
        /// <summary> 账套文件服务 </summary>
        private IVersionUpdate versionUpdateService;
        /// <summary> 刷新服务 </summary>
        private IServerRefresh serverRefreshService;
        /// <summary>
        /// Resolved when the page object is constructed, unlike the other service fields, which are
        /// filled on demand.
        /// </summary>
        private IPrintService printService = ServiceFactory.getService<IPrintService>();
        /// <summary> 账套更新服务 </summary>
        private IUpgrade upgradeService;

        #endregion

        #region properties
        /// <summary>
        /// 当前产品
        /// </summary>
        public static VersionTypeEnum CurrentProduct
        {
            get
            {
                // Not cached in practice: each read takes VersionType from the current user and
                // overwrites the static field, so the value reflects whichever request read it
                // last.
                currentProduct = CurrentUserInfo.VersionType;
                return currentProduct;
            }
        }
        /// <summary>
        /// 当前版本
        /// </summary>
        public static TongVersion CurrentVersion
        {
            get
            {
                // Asks the version service only while the static value equals "0.000.000.0000";
                // once a version is loaded it is kept and shared by every request in the
                // application domain.
                if (currentVersion.Equals(new TongVersion("0.000.000.0000")))
                {
                    string curVersion = ServiceFactory.getService<IVersionUpdate>().GetCurProductVersionNum();
                    currentVersion = new TongVersion(curVersion);
                }
                return currentVersion;
            }
        }
        /// <summary>
        /// 当前用户
        /// </summary>
        public static UserInfo CurrentUserInfo
        {
            get
            {
                // The as cast yields null when the context user is not a UserInfo.
                return TPContext.Current.User as UserInfo;
            }
        }

        /// <summary>
        /// Backing store for HostWithPort; an empty string means the value has not been built yet.
        /// </summary>
        private static string hostWithPort = string.Empty;
        /// <summary>
        /// 主机端口号
        /// </summary>
        public static string HostWithPort
        {
            get
            {
                // Built once: the version type of the first caller picks the port, and every later
                // request reuses that string, whatever its own user's version type.
                if (string.IsNullOrEmpty(hostWithPort))
                {
                    string value = ClientConstants.nowUseHost + ":";
                    // One version type maps to FENRERENPort and three share AppPort, and both
                    // branches also record currentProduct; any other type gets the literal port 83
                    // and leaves currentProduct as it was.
                    switch (CurrentUserInfo.VersionType)
                    {
                        case VersionTypeEnum.UFIDA_T_ONLINE:
                            value += ClientConstants.FENRERENPort.ToString();
                            currentProduct = CurrentUserInfo.VersionType;
                            break;
                        case VersionTypeEnum.UFIDA_T_PLUS:
                        case VersionTypeEnum.UFIDA_T_PLUS_FLOW:
                        case VersionTypeEnum.UFIDA_T_MINI:
                            value += ClientConstants.AppPort.ToString();
                            currentProduct = CurrentUserInfo.VersionType;
                            break;
                        default:
                            value += 83.ToString();
                            break;
                    }
                    hostWithPort = value;
                }
                return hostWithPort;
            }
        }
        #endregion

        #region override


        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // A temporary BasePage is created only to register its control stylesheets onto this
            // page, after the base prerender has run.
            BasePage page = new BasePage();
            page.RegCtlCss(Page);
        }

        /// <summary>
        /// Picks a default backup folder. It returns an empty string when IsDechRds is true;
        /// otherwise the first row of the backup config table decides local or remote. Locally it
        /// prefers the account's database path, then the configured default backup path, then a
        /// DBServer\data folder under the parent of the web root; remotely it asks for the data
        /// path on the configured database server.
        /// </summary>
        [AjaxMethod]
        public string GetDefaultBackupPath(string accountNum)
        {

            string backupPath = string.Empty;
            if (this.IsDechRds()) return backupPath;
            if (this.accountService == null)
            { this.accountService = ServiceFactory.getService<IAccount>(); }
            this.backService = ServiceFactory.getService<IBack>();
            DataTable ConfigTable = new DataTable();
            ConfigTable = this.backService.GetConfigTable();

            bool isLocal = true;
            string serverName = string.Empty;
            // A null or empty config table leaves isLocal true, so the local branch is taken with
            // no server name.
            if (ConfigTable != null && ConfigTable.Rows.Count > 0)
            {
                isLocal = Convert.ToBoolean(ConfigTable.Rows[0]["IsLocal"]);
                if (!isLocal)
                {
                    serverName = Convert.ToString(ConfigTable.Rows[0]["DatabaseServer"]);
                }
            }
            if (isLocal)
            {
                backupPath = this.accountService.GetAccountDBPath(accountNum);
                // The fallback is used only when the account's own database folder does not exist
                // on this machine; the default path is used only if it is non-empty and exists
                // too.
                if (!Directory.Exists(backupPath))
                {
                    DefaultBackUpPathInfo pathInfo = accountService.GetDefaultBackUpPath();
                    if (pathInfo == null || string.IsNullOrEmpty(pathInfo.BackUpPath) || !Directory.Exists(pathInfo.BackUpPath))
                    {
                        // Example: MapPath gives "D:\App\WebSite\", trimming gives
                        // "D:\App\WebSite", the last backslash is at index 6, the substring is
                        // "D:\App", and the result is "D:\App\DBServer\data".
                        backupPath = base.Server.MapPath("~/");
                        int index = backupPath.TrimEnd('\\').LastIndexOf("\\");
                        backupPath = backupPath.Substring(0, index);
                        backupPath += "\\DBServer\\data";
                    }
                    else
                    {
                        backupPath = pathInfo.BackUpPath;
                    }
                }
            }
            else
            {
                backupPath = this.accountService.GetRemoteDBDataPath(serverName);
            }
            return backupPath;
        }

        /// <summary>
        /// Returns an error text when the path is unusable and the checker's result otherwise.
        /// Unlike GetDefaultBackupPath, it reads DatabaseServer whatever IsLocal says, but only the
        /// remote branch uses it.
        /// </summary>
        [AjaxMethod]
        public string CheckBackupPath(string path)
        {
            DataTable ConfigTable = new DataTable();
            this.backService = ServiceFactory.getService<IBack>();
            ConfigTable = this.backService.GetConfigTable();
            string serverName = string.Empty;
            bool isLocal = true;
            if (ConfigTable.Rows.Count > 0)
            {
                isLocal = Convert.ToBoolean(ConfigTable.Rows[0]["IsLocal"]);
                serverName = Convert.ToString(ConfigTable.Rows[0]["DatabaseServer"]);
            }
            if (isLocal)
            {
                // The existence test runs on the web server's own file system, which is why it is
                // done only when the database is local.
                if (Directory.Exists(path) == false)
                {
                    return ResourceHelper.GetResourceValue("Account", "Account1464");//备份路径不存在，请返回修改！
                }
                return this.CheckLocal(path);

            }
            else
            {
                // For a remote server, CheckRemote returns null when the path is accepted and a
                // resource message otherwise.
                return this.CheckRemote(path, serverName);
            }
        }

        /// <summary>
        /// Upgrades an existing account database in place and reports through the session only. The
        /// order is: permission gates, cloud-organisation check, version floor, package check,
        /// optional backup, policy check, database check, upgrade, and then version stamp, license
        /// rule, cache refresh and backup-plan rebuild. Early exits before the try leave the
        /// session keys unchanged; later exits store a message.
        /// </summary>
        [AjaxMethod]
        public void DirectUpgrade(string DSName, string accountNum, string accountName, string backupPath, bool isBackupAccount, string CloudUserName, string CloudPassword, string CloudUserId, bool isOss)
        {
            #region 云应用判断费用
            // Returns silently for the Yifen product line and for users who are not logged-in
            // administrators, before the session keys are reset.
            if (ServerConstants.GetProductlineType() == ProductLine.Yifen)
            {
                return;
            }
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (!userInfo.IsLogin || !userInfo.IsAdmin)
            {
                return;
            }
            #endregion

            // The account name arrives URL-encoded and is decoded before it is used in backup file
            // names and backup plans.
            accountName = Server.UrlDecode(accountName);
            log.Warn("DirectUpgrade begin");
            log.Warn("DirectUpgrade_isBackupAccount" + isBackupAccount);
            log.Warn("DirectUpgrade_isOss" + isOss);
            // Both keys are cleared first, so a result left from an earlier run is not reported
            // for this one.
            TPContext.Current.Session["DATA_Upgraded_DsName"] = string.Empty;
            TPContext.Current.Session["DATA_Upgrade_Result"] = string.Empty;
            // Created before the try so the catch block can always read ErrorMessages; it is
            // replaced only after the upgrade service has run.
            UpgradeProcessState upgradeProcessState = new UpgradeProcessState();
            try
            {
                IAccountOptionService accountOptionService = ServiceFactory.getService<IAccountOptionService>();
                // Without cloud credentials, the YSNCSP and OverseaCloud product lines need
                // CSPOrgState to be "Opened" or "Stopped" (case-insensitive); otherwise the
                // NoDedicatedRestore message is stored and nothing changes.
                if (string.IsNullOrWhiteSpace(CloudUserName))
                {
                    if (ServerConstants.GetProductlineType() == ProductLine.YSNCSP
                        || ServerConstants.GetProductlineType() == ProductLine.OverseaCloud)
                    {
                        AccInformationDTO accInfo = accountOptionService.GetAccountInfoByName(DSName, "CSPOrgState");
                        if (accInfo == null || (accInfo.Value.ToString().ToLower() != "Opened".ToLower() && accInfo.Value.ToString().ToLower() != "Stopped".ToLower()))
                        {
                            TPContext.Current.Session["DATA_Upgrade_Result"] = ResourceHelper.GetResourceValue("Account", "NoDedicatedRestore");
                            return;
                        }
                    }
                }


                // The upgrade service is called through HostWithPort, so it uses the port chosen
                // when that property was first built.
                upgradeService = ServiceFactory.getService<IUpgrade>(new CallParas(HostWithPort));
                // GetProductInfo gives the account's current (low-end) product and version. A
                // low-end version below 12.100.000.0000 stops here with a message; for example,
                // 12.000.000.0000 compares lower and is refused.
                ProductUpgradeInfo upgradeInfo = upgradeService.GetProductInfo(DSName);
                //12及以前账套升级时提示升级到maintain
                if (upgradeInfo.LowEndVersion.CompareTo(new TongVersion("12.100.000.0000")) < 0)
                {
                    log.Warn("T+12.0及以前版本请使用账套维护工具进行升级！");
                    TPContext.Current.Session["DATA_Upgrade_Result"] = "T+12.0及以前版本请使用账套维护工具进行升级！";
                    return;
                }
                // Exceptions from CheckPackageType are rethrown and handled by the outer catch,
                // which turns them into a session error.
                if (upgradeInfo.LowEndVersion.CompareTo(new TongVersion("12.000.000.0000")) >= 0)
                {
                    try
                    {
                        CheckPackageType(DSName);
                    }
                    catch (Exception ex)
                    {
                        throw ex;

                    }
                }


                log.Warn("DirectUpgrade_isBackupAccount" + isBackupAccount);
                // When a backup is requested, it runs before any change. If BackupAccount returns
                // false, it has already written its error to the session, so this method only
                // returns.
                if (isBackupAccount)//是否备份 
                {
                    log.Warn(string.Format("开始备份：{0}", DSName));
                    if (!BackupAccount(backupPath, accountNum, accountName, DSName, isOss))
                    {//数据库备份 backupPath
                        return;
                    }
                    log.Warn(string.Format("备份完毕：{0}", DSName));
                }

                // The context carries the database name, the low-end info from GetProductInfo and,
                // set just below, the running product and version as the high end.
                UpgradeContext context = new UpgradeContext();
                context.CurrentAccDB = DSName;
                log.Warn("HostWithPort：" + HostWithPort);
                log.Warn("开始升级：" + DSName);

                // Stored before the upgrade so that, while the result is still empty,
                // GetUpgradeMessage can compare the account's version stamp with the product's.
                TPContext.Current.Session["DATA_Upgraded_DsName"] = DSName;
                log.Warn("DATA_Upgraded_DsName:" + DSName);
                //此处给属性赋值 
                context.UpgradeInfo = upgradeInfo;
                // The cast from VersionTypeEnum to Product keeps the underlying number, so the two
                // enums must agree on their values.
                context.UpgradeInfo.HighEndProduct = (Product)CurrentProduct;
                context.UpgradeInfo.HighEndVersion = CurrentVersion;
                //检查账套可否升级（是否可在当前版本挂载账套） 
                List<BusinessException> exList = ServiceFactory.getService<IProductPolicy>().CanUpgrade(context);
                TPContext.Current.Session["DATA_Upgrade_Result"] = string.Empty;//恢复票据标准portal端做的修改
                // Any business exception from CanUpgrade blocks the upgrade; StructAlert turns the
                // list into the text shown to the user.
                if (exList.Count > 0)
                {
                    string exListStr = StructAlert(exList);
                    log.Warn("CheckCanUpgrade=false");
                    TPContext.Current.Session["DATA_Upgrade_Result"] = exListStr;
                    return;
                }
                //检查账套对应的数据库是否有损坏 
                if (ServiceFactory.getService<IBack>().CheckDb(context.CurrentAccDB) == false)
                {
                    log.Warn("CheckDb=false");
                    TPContext.Current.Session["DATA_Upgrade_Result"] = "数据库损坏，请尽快联系供应商解决！";
                    return;
                }
                // ProductLine is read before the upgrade. If it is blank, or is neither "Dec" nor
                // "DecH" (case-insensitive), SetUserRule runs after a clean upgrade.
                string productLine = accountOptionService.GetAccountInfoByName(context.CurrentAccDB, "ProductLine").Value;
                log.Warn("call upgradeService.Upgrade");
                string error = string.Empty;

                // When cloud credentials are given, they reach the upgrade in a BusinessInfo.
                // Users is set to 1 when CSPOrgState is "Opened" or "Stopped" and to 0 otherwise,
                // including when the option is missing.
                if (!string.IsNullOrWhiteSpace(CloudUserName))
                {
                    //businfo设置
                    BusinessInfo businfo = new BusinessInfo();
                    //云用户信息组织开启才传
                    businfo.UserName = CloudUserName;
                    businfo.Password = CloudPassword;
                    businfo.CloudUserId = CloudUserId;
                    AccInformationDTO accInfo = accountOptionService.GetAccountInfoByName(context.CurrentAccDB, "CSPOrgState");
                    if (accInfo == null || (accInfo.Value.ToString().ToLower() != "Opened".ToLower() && accInfo.Value.ToString().ToLower() != "Stopped".ToLower()))
                    {
                        businfo.Users = 0;
                    }
                    else
                    {
                        businfo.Users = 1;
                    }
                    context.BusiInfo = businfo;
                }
                // Failures surface in two ways: a non-empty out error is thrown into the outer
                // catch, and messages collected in the upgrade state are read after the call.
                upgradeService.Upgrade(context, out error);//新增云用户id字符串
                if (!string.IsNullOrEmpty(error))
                {
                    throw new Exception(error);
                }
                // B2B is disabled only for upgrades with cloud credentials; StopB2B logs and
                // swallows its own failures, so it cannot stop the upgrade.
                if (!string.IsNullOrWhiteSpace(CloudUserName))
                {
                    //停用供应商端b2b
                    StopB2B(DSName);
                }
                log.Warn("call upgradeService.Upgrade ok");
                // The state is read from the same service instance that ran Upgrade.
                upgradeProcessState = upgradeService.GetUpgradeState();
                log.Warn("call upgradeService.GetUpgradeState ok");
                string errorString = string.Empty;
                // Any collected message counts as failure. For example, "A" and "B" become
                // "A\r\nB\r\n" in the result, and the version stamp, cache refresh and backup-plan
                // steps are skipped.
                if (upgradeProcessState != null && upgradeProcessState.ErrorMessages.Count > 0)
                {
                    log.Warn("升级账套出错： 错误个数：" + upgradeProcessState.ErrorMessages.Count);
                    foreach (string errorList in upgradeProcessState.ErrorMessages)
                    {
                        errorString += errorList + "\r\n";
                    }
                    log.Warn("升级账套出错：" + errorString + "\r\n详细请看日志");
                    TPContext.Current.Session["DATA_Upgrade_Result"] = "升级账套出错:" + errorString + "\r\n详细请看日志";
                    return;
                }
                log.Warn("call accountService.UpdateAccountNo");
                accountService = ServiceFactory.getService<IAccount>();

                // The account is stamped with the running version only after a clean upgrade.
                accountService.UpdateAccountNo(CurrentVersion.ToString(), DSName);
                string hasError = string.Empty;
                // When SetUserRule reports a license note, it is added after the success text.
                if (string.IsNullOrWhiteSpace(productLine) || (!productLine.ToLower().Equals("Dec".ToLower())
                                                              && !productLine.ToLower().Equals("DecH".ToLower())))
                {
                    hasError = SetUserRule(DSName);
                }
                // Marks the account as not uninstalled, then adds it to the default multi-company
                // class and updates its print info.
                accountService.SetAccountIsUninstall(DSName, false);

                AddMultiCompanyClass(DSName);
                //刷新自助应用新增的数据 
                var service = ServiceFactory.getService<IAccountService>();
                service.AccountProcessor(DSName, "upgradeaccount", "operator");
                // Server-wide connections and cache are refreshed first; RefreshCache then clears
                // the caches for this account under its own data source.
                serverRefreshService = ServiceFactory.getService<IServerRefresh>();
                serverRefreshService.RefreshDBConnection();
                serverRefreshService.ClearCache();

                RefreshCache(DSName);

                log.Warn("升级账套过程执行完成");
                log.Warn("DirectUpgrade end");
                // The success text may carry the SetUserRule note, and AfterUpgradeSuccess may
                // append a cloud notice to it.
                TPContext.Current.Session["DATA_Upgrade_Result"] = "升级成功！" + hasError;
                TPContext.Current.Session["DATA_Upgraded_DsName"] = DSName;
                // After success is recorded, the backup plans are updated and rebuilt; accountNum
                // must parse as an integer, and any exception here reaches the catch, which
                // replaces the success text with an error.
                this.AfterUpgradeSuccess(DSName);
                
                //更新备份方案版本号
                ServiceFactory.getService<IBack>().UpdateBackupPlansVersion(Convert.ToInt32(accountNum));

                //重建备份方案（主要是针对商业盘的T3账套升级）
                ServiceFactory.getService<IAccountService>().AutoCreateBackupPlan(Convert.ToInt32(accountNum), accountName);
            }
            catch (Exception err)
            {
                // Joins any messages from the upgrade state with the exception message.
                string errorString = string.Empty;
                if (upgradeProcessState != null && upgradeProcessState.ErrorMessages.Count > 0)
                {
                    foreach (string errorList in upgradeProcessState.ErrorMessages)
                    {
                        errorString += errorList + "\r\n";
                    }
                }
                errorString += "\r\n" + err.Message;
                log.Warn("升级账套出错:" + errorString);
                log.Warn("升级账套出错 StackTrace :" + err.StackTrace);
                // Any error text containing "thread" (case-sensitive) is reported as an upgrade
                // timeout that asks the user to log in again.
                if (errorString.Contains("thread"))
                {
                    TPContext.Current.Session["DATA_Upgrade_Result"] = "升级账套出错:" + "升级超时，线程终止，请重新登录再次升级！";
                }
                else
                {

                    TPContext.Current.Session["DATA_Upgrade_Result"] = "升级账套出错" + ",详细错误：" + errorString;
                }

            }
        }

        #region 停用B2B

        /// <summary>
        /// 停用供应商端B2B
        /// </summary>
        /// <param name="dsName"></param>
        public void StopB2B(string dsName)
        {

            // Looks up the account by database name and asks the B2B service to disable it using
            // the account's cloud organisation ID. The service's out result is logged at error
            // level whatever it says, and exceptions are logged and not rethrown.
            try
            {
                //开启云的账套id
                AccountStruct account = ServiceFactory.getService<IAccount>().GetAccountByDSName(dsName);
                log.Warn("CloudAppService：B2B停用 开始处理");

                B2BMall.Interface.IB2BComm service = ServiceFactory.getService<B2BMall.Interface.IB2BComm>();
                string result = string.Empty;
                log.Warn("CloudAppService：B2B停用");
                service.DisableCorpInB2B(account.DsName, account.CloudOrganizationID, out result);//云的租户id
                log.Error(result);
            }
            catch (Exception ex)//防止停用报错，阻断账套开启
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
            }
        }
        #endregion

        /// <summary>
        /// 账套升级后相关操作 
        /// </summary>
        private void AddMultiCompanyClass(string dsName)
        {
            // Adds the account to the default multi-company class by ID, number and name, then
            // updates print additional info for the database; exceptions propagate to the caller's
            // catch.
            AccountStruct account = ServiceFactory.getService<IAccount>().GetAccountByDSName(dsName);

            ServiceFactory.getService<IMultiCompanyClass>().AddToDefaultClass(account.AccountID.ToString(), account.AccountNum.ToString(), account.AccountName, string.Empty);
            log.Warn("companySrv.AddToDefaultClass 结束");


            ServiceFactory.getService<IBack>().UpdatePrintAdditionalInfoForNewAcount(dsName);
            log.Warn("打印辅助设置结束");
        }

        /// <summary>
        /// 设置用户许可数量
        /// </summary>
        /// <param name="dsName"></param>
        private string SetUserRule(String dsName)
        {
            // Acts only on the YSNCSP and OverseaCloud product lines, and only when the account's
            // version number equals the installed patch version; it then applies the purchased
            // user rule. A non-empty result becomes a note with the account number padded to six
            // digits, for example 12 becoming "000012". In every other case it returns an empty
            // string.
            string returnValue = string.Empty;
            if (ServerConstants.GetProductlineType() != ProductLine.YSNCSP
                && ServerConstants.GetProductlineType() != ProductLine.OverseaCloud)
            {
                return returnValue;
            }
            PatchBuildInfo patchInfo = ServiceFactory.getService<IBuildInfo>().GetPatchBuildInfo();
            AccountStruct account = ServiceFactory.getService<IAccount>().GetAccountByDSName(dsName);
            if (patchInfo.PatchVersion == account.VersionNum)
            {
                string result = ServiceFactory.getService<IUserService>().ApplyBuyingUserRule(account.AccountID.ToString(), string.Empty);
                if (!string.IsNullOrWhiteSpace(result))
                {
                    returnValue = string.Format("账套号：{0}：{1}。", account.AccountNum.ToString().PadLeft(6, '0'), result);
                }
            }
            return returnValue;

        }

        /// <summary>
        /// Switches the current user's data source to the given database to refresh voucher, enum,
        /// account-info and privilege caches. The finally block always sets the context and session
        /// back to "CALVERIXSystem", so later calls in the request run there. Refresh errors are
        /// logged, not thrown.
        /// </summary>
        private void RefreshCache(string dataSource)
        {
            if (accountService == null)
            {
                accountService = ServiceFactory.getService<IAccount>();
            }
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            try
            {
                userInfo.DataSource = dataSource;
                accountService.SetSession(userInfo);
                VoucherHelper.Refresh();
                AjaxEnumService.Refresh();
                ServiceFactory.getService<IAccountOptionService>().ClearAccountInfoCache(dataSource);
                ServiceFactory.getService<IPrivilegeCacheService>().ClearPrivilegeCache(dataSource);
            }
            catch (Exception e)
            {
                log.Error(e.Message); 
            }
            finally
            {
                accountService.SetContext("CALVERIXSystem");
                if (userInfo != null)
                {
                    userInfo.DataSource = "CALVERIXSystem";
                    accountService.SetSession(userInfo);
                }
            }
        }
        /// <summary> 检查账套包类型 </summary>
        /// <param name="dataSource"></param>
        private void CheckPackageType(string dataSource)
        {
            // Gives its result only through exceptions, which both upgrade paths let propagate.
            var service = ServiceFactory.getService<IAccountService>();
            service.CheckAccountPackage(dataSource);
        }

        /// <summary>
        /// Returns the outcome written by the upgrade methods and clears both keys once a non-empty
        /// message is returned, so each result is handed out once. When a database name is pending
        /// but no message exists yet, a match between the product's status key and the account's
        /// stored flag counts as success.
        /// </summary>
        [AjaxMethod]
        public string GetUpgradeMessage()
        {
            string dsName = string.Empty;
            if (TPContext.Current.Session["DATA_Upgraded_DsName"] != null
                && !string.IsNullOrEmpty(TPContext.Current.Session["DATA_Upgraded_DsName"].ToString()))
            {
                dsName = GetUpgradedDsName();
            }
            var message = Convert.ToString(TPContext.Current.Session["DATA_Upgrade_Result"]);
            log.Warn("GetUpgradeMessage dsName:" + dsName);
            log.Warn("GetUpgradeMessage Message1:" + message);
            if (!string.IsNullOrEmpty(dsName) && string.IsNullOrEmpty(message))
            {
                IBuildInfo buildInfoService = ServiceFactory.getService<IBuildInfo>();
                IAccount dataService = ServiceFactory.getService<IAccount>();
                // GenerateAccountStatusKey receives the product flag and the patch version joined
                // by one space; the comparison with the account flag ignores case, and an empty
                // account flag never matches.
                var productLineFlagAndVersion = dataService.GenerateAccountStatusKey(dsName, buildInfoService.GetProductBuildInfo().ProductFlag
                                                                                             + " " + buildInfoService.GetPatchBuildInfo().PatchVersion);
                var accountFlag = dataService.GetProductFlagAndVersionNo(dsName);
                log.Warn("product flag:" + productLineFlagAndVersion);
                log.Warn("account flag:" + accountFlag);
                if (!string.IsNullOrEmpty(accountFlag) && string.Compare(productLineFlagAndVersion, accountFlag, true) == 0)
                {
                    TPContext.Current.Session["DATA_Upgrade_Result"] = "升级成功！";
                    this.AfterUpgradeSuccess(dsName);
                    // The pending name is dropped after success, so later calls do not repeat the
                    // version check.
                    TPContext.Current.Session["DATA_Upgraded_DsName"] = string.Empty;
                    TPContext.Current.Session["DATA_Upgraded_DsName"] = null;
                }
            }
            message = System.Convert.ToString(TPContext.Current.Session["DATA_Upgrade_Result"]);
            log.Warn("GetUpgradeMessage Message2:" + message);
            if (!string.IsNullOrEmpty(message))
            {
                // Both keys are cleared only when a message is returned; an empty result keeps the
                // pending database name for the next call.
                TPContext.Current.Session["DATA_Upgrade_Result"] = string.Empty;
                TPContext.Current.Session["DATA_Upgrade_Result"] = null;
                TPContext.Current.Session["DATA_Upgraded_DsName"] = string.Empty;
                TPContext.Current.Session["DATA_Upgraded_DsName"] = null;
            }
            return message;
        }

        /// <summary>
        /// Gives an empty string when the key is missing, because Convert.ToString of a null object
        /// returns empty.
        /// </summary>
        [AjaxMethod]
        public string GetUpgradedDsName()
        {
            return System.Convert.ToString(TPContext.Current.Session["DATA_Upgraded_DsName"]);
        }
        #endregion

        #region web methods

        /// <summary>
        /// Returns two strings: [0] is "0" to proceed, "1" for a blocking error or "2" for a
        /// warning, and [1] holds the text. The checks run in this order: account-count limit,
        /// missing backup info, version "11", version below 11.300.000.0000, then a duplicate
        /// account code, which only warns. A user who is not logged in gets a SessionException.
        /// </summary>
        [AjaxMethod]
        public string[] RestoreUpgradeValidate(string path)
        {
            if (!(TPContext.Current.User as UserInfo).IsLogin) { throw new SessionException(); }

            this.versionUpdateService = ServiceFactory.getService<IVersionUpdate>(new CallParas(HostWithPort));

            BackupFileAdditionalInfo additionalInfo = this.versionUpdateService.GetBackupFileAdditionalInfo(path, "");

            //验证操作合法性时首先检查当前账套数超限,在客户端弹出不允许升级提示
            string[] result = new string[2];
            result[0] = "0";//表示没有警告等
            // The account-count limit is checked before the backup file's contents, so it blocks
            // even when the file itself is valid.
            if (CheckAccountCount())
            {
                result[0] = "1";//错误提示
                result[1] = this.GetGlobalResourceObject("Account", "Account1476").ToString();//账套授权数已超过系统限制，不能进行升级！
                return result;
            }

            if (additionalInfo != null)
            {
                // The exact string "11" is refused first. For example, "11.200.000.0000" fails the
                // next comparison, while "11.300.000.0000" passes both.
                if (additionalInfo.VersionNum == "11")
                {
                    result[0] = "1";//错误提示
                    result[1] = this.GetGlobalResourceObject("SysManage", "LimitVersionCannotUpgrade").ToString();//T+11版和20家试用账套不能升级，请选择正确的账套
                    return result;
                }
                else if (new TongVersion(additionalInfo.VersionNum).CompareTo(new TongVersion("11.300.000.0000")) < 0)//账套小于11.3
                {
                    result[0] = "1";//错误提示
                    result[1] = this.GetGlobalResourceObject("SysManage", "SysManage6425").ToString();//账套备份版本过低，请选择正确的账套！
                    return result;
                }
            }
            else
            {
                // Missing backup info is reported as a permission or disk-space problem on the
                // given path.
                result[0] = "1";//错误提示
                result[1] = string.Format("此路径【{0}】文件及上级目录没有权限写入或磁盘空间不足，请确认！", path);
                return result;
            }
            ProductUpgradeInfo upgradeInfo = new ProductUpgradeInfo();
            upgradeInfo.LowEndProduct = UpgradeAdvisor.GetProduct(additionalInfo.Version.ToLower());
            upgradeInfo.LowEndVersion = new TongVersion(additionalInfo.VersionNum);
            upgradeInfo.HighEndProduct = (Product)CurrentProduct;
            upgradeInfo.HighEndVersion = CurrentVersion;

            //验证操作合法性时如果账套编码重复也不允许尝试恢复操作，弹出窗口时需要提示一下选中的恢复升级的账套编码 已经存在
            if (this.CheckHasDoubleAccount(additionalInfo))
            {
                // A duplicate code only warns; the number is padded to three digits, so "5" is
                // shown as "005".
                result[0] = "2";//警告提示
                result[1] = string.Format(this.GetGlobalResourceObject("SysManage", "CanOverrideAccCode").ToString(), additionalInfo.AccountNum.PadLeft(3, '0'));//账套编码[{0}]已存在，继续操作将覆盖已存在账套。
                return result;
            }

            return result;
        }

        /// <summary>
        /// True when the account service reports too many accounts; it always passes false as the
        /// only argument.
        /// </summary>
        private bool CheckAccountCount()
        {
            return ServiceFactory.getService<IAccountService>().IsAccountExcessive(false);
        }

        /// <summary>
        /// True only on the YSNCSP or OverseaCloud product lines when the backup's
        /// OpenCloudAppState is anything other than 1; every other product line gets false.
        /// </summary>
        [AjaxMethod]
        public bool CheckOpenCloudAppState(string path)
        {
            this.versionUpdateService = ServiceFactory.getService<IVersionUpdate>(new CallParas(HostWithPort));

            BackupFileAdditionalInfo additionalInfo = this.versionUpdateService.GetBackupFileAdditionalInfo(path, "");

            if ((ServerConstants.GetProductlineType() == ProductLine.YSNCSP
                 || ServerConstants.GetProductlineType() == ProductLine.OverseaCloud)
                && additionalInfo.OpenCloudAppState != 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Restores a backup and then upgrades the resulting database, in two try blocks. The first
        /// restores, either over the existing code (isNewCode false) or as a new account; on
        /// failure it stores the message, releases the mutex if this call registered it, and
        /// returns. The second repeats DirectUpgrade's checks and upgrade, and its finally always
        /// logs out the SYS10004 mutex. Results use the same session keys.
        /// </summary>
        [AjaxMethod]
        public void RestoreUpgrade(string path, bool isNewCode, string CloudUserName, string CloudPassword, string CloudUserId)
        {
            log.Warn("RestoreUpgrade begin");
            TPContext.Current.Session["DATA_Upgrade_Result"] = string.Empty;
            TPContext.Current.Session["DATA_Upgraded_DsName"] = string.Empty;
            UpgradeProcessState upgradeProcessState = new UpgradeProcessState();
            string hasError = string.Empty;
            accountService = ServiceFactory.getService<IAccount>();
            this.versionUpdateService = ServiceFactory.getService<IVersionUpdate>(new CallParas(HostWithPort));
            // The user is set on the service before the backup info is read, and
            // CheckHasDoubleAccount below replaces this service instance with its own.
            versionUpdateService.SetUserInfo(CurrentUserInfo);
            BackupFileAdditionalInfo additionalInfo = this.versionUpdateService.GetBackupFileAdditionalInfo(path, "");

            // A duplicate is decided from the account number stored in the backup; only
            // overwriting an existing code registers the mutex.
            bool hasDoubleAccount = this.CheckHasDoubleAccount(additionalInfo);
            string newDSName = string.Empty;
            bool mutexRegistered = false;
            try
            {
                if (hasDoubleAccount && !isNewCode)
                {
                    // Registration returns a message when it fails, and that message becomes the
                    // restore error.
                    string mutexResult = this.CheckHasMutex(additionalInfo.AccountNum, "SYS10004");
                    if (!string.IsNullOrEmpty(mutexResult))
                    {
                        throw new Exception(mutexResult);
                    }
                    // Set only after registration succeeds, so the catch releases the mutex only
                    // when this call holds it.
                    mutexRegistered = true;
                }

                //恢复账套
                if (!isNewCode)
                {
                    // Overwriting returns the database name directly; a new-code restore returns
                    // an object whose DsName is used.
                    newDSName = this.versionUpdateService.AccountVersionUpdate(path);//升级账套数据库的方式终止,为了恢复备份不能完全生成新库的业务,去掉打开旧账套的功能
                }
                else
                {
                    newDSName = this.versionUpdateService.AccountVersionUpdateCreate(path).DsName;//走标准恢复功能,与账套维护一致
                }

                // Post-restore hooks for the operation-log backup path, the cloud app and the
                // database run before connections and cache are refreshed.
                ServiceFactory.getService<IOperationLogService>().ResetLogBakPathAuto(newDSName);
                ServiceFactory.getService<ICloudAppService>().AfterRestoreAccount(newDSName);
                ServiceFactory.getService<IBack>().AfterRestoreDatabaseForCreateByDsName(newDSName);

                serverRefreshService = ServiceFactory.getService<IServerRefresh>();
                serverRefreshService.RefreshDBConnection();
                serverRefreshService.ClearCache();

                // The new name is published as soon as the restore succeeds, before any upgrade
                // work, so GetUpgradeMessage can check its version stamp.
                TPContext.Current.Session["DATA_Upgraded_DsName"] = newDSName;
                log.Warn("DATA_Upgraded_DsName:" + newDSName);
            }
            catch (Exception ex)
            {
                // A PlatformException is shown as the Account resource text for its ErrorCode; any
                // other exception shows its message.
                PlatformException pex = ex as PlatformException;
                string message = "恢复账套出错:";
                if (pex != null)
                {
                    message += ResourceHelper.GetResourceValue("Account", pex.ErrorCode);
                }
                else
                {
                    message += ex.Message;
                }
                log.Warn(message);
                TPContext.Current.Session["DATA_Upgrade_Result"] = message;
                if (mutexRegistered)
                {
                    this.LogoutMutex(additionalInfo.AccountNum, "SYS10004");
                }
                return;
            }

            try
            {
                // From here on, the finally below calls LogoutMutex on every exit, including early
                // returns, whether or not this call registered the mutex.
                TPContext.Current.Session["DATA_Upgrade_Result"] = string.Empty;
                upgradeService = ServiceFactory.getService<IUpgrade>(new CallParas(HostWithPort));
                UpgradeContext context = new UpgradeContext();
                // Same floor as DirectUpgrade: a restored database below 12.100.000.0000 is kept
                // but not upgraded.
                ProductUpgradeInfo upgradeInfo = upgradeService.GetProductInfo(newDSName);
                //T+12.0及以前版本请使用账套维护工具升级
                if (upgradeInfo.LowEndVersion.CompareTo(new TongVersion("12.100.000.0000")) < 0)
                {
                    log.Warn("T+12.0及以前版本请使用账套维护工具进行升级！");
                    TPContext.Current.Session["DATA_Upgrade_Result"] = "T+12.0及以前版本请使用账套维护工具进行升级！";
                    return;
                }
                if (upgradeInfo.LowEndVersion.CompareTo(new TongVersion("12.000.000.0000")) >= 0)
                {
                    try
                    {
                        CheckPackageType(newDSName);
                    }
                    catch (Exception ex)
                    {
                        throw ex;

                    }
                }

                context.CurrentAccDB = newDSName;
                context.UpgradeInfo = upgradeInfo;
                context.UpgradeInfo.HighEndProduct = (Product)CurrentProduct;
                context.UpgradeInfo.HighEndVersion = CurrentVersion;
                //此处为标准包升级账套数据库的方式,直接update Ia_Account  ISstandardAct=0
                if (context.UpgradeInfo.LowEndProduct == context.UpgradeInfo.HighEndProduct)
                {
                    // When the backup already has the running product and exactly the running
                    // version, the product line is updated and the default multi-company class
                    // added at once; the policy and upgrade steps still follow.
                    if (context.UpgradeInfo.HighEndVersion.CompareTo(context.UpgradeInfo.LowEndVersion) == 0)
                    {
                        accountService.UpdateProductLine(newDSName);
                        ServiceFactory.getService<IMultiCompanyClass>().AddMultiCompanyClass(context.CurrentAccDB); //添加多单位默认单位组、默认多单位
                    }
                }

                // Policy failures are turned into numbered text by StructAlert and stop the
                // upgrade, leaving the restored database in place.
                List<BusinessException> exList = ServiceFactory.getService<IProductPolicy>().CanUpgrade(context);
                if (exList.Count > 0)
                {
                    string exListStr = StructAlert(exList);
                    log.Warn("CheckCanUpgrade=false");
                    TPContext.Current.Session["DATA_Upgrade_Result"] = exListStr;
                    return;
                }

                IBack dbService = ServiceFactory.getService<IBack>();

                if (dbService.CheckDb(context.CurrentAccDB) == false)
                {
                    log.Warn("CheckDb=false");
                    TPContext.Current.Session["DATA_Upgrade_Result"] = "数据库损坏，请尽快联系供应商解决！";
                    return;
                }

                try
                {
                    IAccountOptionService accountOptionService = ServiceFactory.getService<IAccountOptionService>();

                    // Outside the Online product line, the upgrade goes on only if CSPOrgState is
                    // "Opened", or "Stopped" with an admin cloud user. Otherwise the context is
                    // reset to "CALVERIXSystem" and the user is told to upgrade from account
                    // maintenance.
                    if (ServerConstants.GetProductlineType() != ProductLine.Online)
                    {
                        //开启云应用首先判断是否有云用户 
                        bool bIsOpen = true;
                        bool bIsHaveCloudUser = true;
                        // For "opened", bIsHaveCloudUser stays true; for "STOPPED", the user
                        // service decides; for null or any other value, bIsOpen is false.
                        AccInformationDTO accInfo = accountOptionService.GetAccountInfoByName(newDSName, "CSPOrgState");
                        if (accInfo == null || (accInfo.Value.ToString().ToLower() != "Opened".ToLower() && accInfo.Value.ToString().ToLower() != "Stopped".ToLower()))
                        {
                            bIsOpen = false;
                        }
                        else if (accInfo.Value.ToString().ToLower() == "Stopped".ToLower())
                        {
                            bIsHaveCloudUser = ServiceFactory.getService<IUserService>().IsHaveAdminCloudUser(newDSName);
                        }

                        if (!bIsOpen || (bIsOpen && !bIsHaveCloudUser))
                        {
                            log.Warn("恢复完成未启用云，不进行升级");
                            accountService.SetContext("CALVERIXSystem");
                            TPContext.Current.Session["DATA_Upgrade_Result"] = "账套恢复完成，未开启云应用或没有云账号，不能直接升级，请在【账套维护】中进行升级！";
                            return;
                        }
                    }

                    //兼容低版本还原时没有创建ProductLine,缺少ProductLine时报错。
                    string productLine = accountOptionService.GetAccountInfoByName(context.CurrentAccDB, "ProductLine").Value;
                    log.Warn("升级调用Upgrade开始:" + newDSName);
                    // This Upgrade call takes no out error and no cloud business info, so failures
                    // come only from exceptions or from the upgrade state read below.
                    upgradeService.Upgrade(context);
                    // SetUserRule runs before the upgrade state is checked, so it runs even when
                    // that state later reports errors.
                    if (string.IsNullOrWhiteSpace(productLine) || (!productLine.ToLower().Equals("Dec".ToLower()) && !productLine.ToLower().Equals("DecH".ToLower())))
                    {
                        hasError = SetUserRule(newDSName);//设置用户许可数
                    }
                    upgradeProcessState = upgradeService.GetUpgradeState();
                    log.Warn("升级调用Upgrade完成:" + newDSName);
                }
                catch (Exception ex)
                {
                    // Stores the exception text, then rethrows; the outer catch then replaces it
                    // with its own prefixed message.
                    TPContext.Current.Session["DATA_Upgrade_Result"] = ex.Message.ToString();
                    log.Warn(ex.Message.ToString());
                    throw ex;
                }

                string errorString = string.Empty;
                if (upgradeProcessState != null && upgradeProcessState.ErrorMessages.Count > 0)
                {
                    // Messages are joined with CRLF, as in DirectUpgrade, and the version stamp
                    // and backup-plan steps are skipped.
                    foreach (string errorList in upgradeProcessState.ErrorMessages)
                    {
                        errorString = errorString + errorList + "\r\n";
                    }
                    log.Warn("升级账套出错:" + errorString + "\r\n详细请看日志");
                   
                    TPContext.Current.Session["DATA_Upgrade_Result"] = "升级账套出错:" + errorString + "\r\n详细请看日志";
                    return;
                }

                // Stamps the high-end version, marks the account installed and refreshes caches;
                // the backup plans are then updated and rebuilt using the account number and name
                // from the backup file, which must parse as an integer.
                accountService.UpdateAccountNo(context.UpgradeInfo.HighEndVersion.ToString(), newDSName);
                accountService.SetAccountIsUninstall(context.CurrentAccDB, false);
                this.RefreshCache(context.CurrentAccDB);
                serverRefreshService = ServiceFactory.getService<IServerRefresh>();
                serverRefreshService.RefreshDBConnection();
                serverRefreshService.ClearCache();
                log.Warn("升级后缓存信息完成");

                //更新备份方案版本号
                dbService.UpdateBackupPlansVersion(Convert.ToInt32(additionalInfo.AccountNum));

                //重建备份方案（主要是针对商业盘的T3账套升级）
                ServiceFactory.getService<IAccountService>().AutoCreateBackupPlan(Convert.ToInt32(additionalInfo.AccountNum), additionalInfo.AccountName);
            }
            catch (Exception ex)
            {
                log.Warn("升级账套出错:" + ex.Message);
                // The timeout wording needs both "thread" and "time" in the lower-cased message, a
                // stricter test than DirectUpgrade's single case-sensitive "thread".
                if (ex.Message.ToLower().Contains("thread") && ex.Message.ToLower().Contains("time"))
                {
                    TPContext.Current.Session["DATA_Upgrade_Result"] = "升级账套出错:升级超时，线程终止，请重新登录再次升级！";
                }
                else
                {
                    TPContext.Current.Session["DATA_Upgrade_Result"] = "升级账套出错,详细错误：" + ex.Message;
                }
                return;
            }
            finally
            {
                // Runs after every exit from the second block, success, early return or exception,
                // and releases the lock on the backup's account number.
                this.LogoutMutex(additionalInfo.AccountNum, "SYS10004");//退出升级账套锁定状况
            }
            // Reached only when the second block ends without returning; hasError then holds the
            // SetUserRule note or stays empty.
            if (hasError == null) { hasError = string.Empty; }

            log.Warn("DirectUpgrade end");
            TPContext.Current.Session["DATA_Upgraded_DsName"] = newDSName;
            //升级账套时，把错误信息也返回
            TPContext.Current.Session["DATA_Upgrade_Result"] = "升级成功！" + hasError;
            // Runs after the success text is written, because it may append a cloud notice to it.
            this.AfterUpgradeSuccess(newDSName);
        }

        [AjaxMethod]
        public void EndAccVersionUpdate(string serverFilePath)
        {
            // Releases the SYS10004 mutex for the account number read from the backup file, then
            // refreshes connections and cache, without running any restore.
            this.versionUpdateService = ServiceFactory.getService<IVersionUpdate>();
            versionUpdateService.SetUserInfo(CurrentUserInfo);
            BackupFileAdditionalInfo additionalInfo = this.versionUpdateService.GetBackupFileAdditionalInfo(serverFilePath, "");
            this.LogoutMutex(additionalInfo.AccountNum, "SYS10004");
            serverRefreshService = ServiceFactory.getService<IServerRefresh>();
            serverRefreshService.RefreshDBConnection();
            serverRefreshService.ClearCache();
        }
        /// <summary>
        /// 检查T10账套升级文件的合法性
        /// </summary>
        /// <param name="serverFilePath"></param>
        /// <returns></returns>
        [AjaxMethod]
        public int CheckFileIsValidate(string serverFilePath)
        {
            // Sets the current user on a default service instance before validating; the integer
            // code comes straight from the service.
            versionUpdateService = ServiceFactory.getService<IVersionUpdate>();
            versionUpdateService.SetUserInfo(CurrentUserInfo);
            return versionUpdateService.CheckFileIsValidate(serverFilePath);
        }

        #endregion web methods

        #region private

        /// <summary>
        /// Builds one line for each business exception whose ErrorCode has an underscore after
        /// position 0. The text before the first underscore names the global resource file, the
        /// whole code is the key, and OperatingValue fills {0} when both are non-empty. For
        /// example, "Account_X1" is looked up as key "Account_X1" in the file "Account", while "_X"
        /// and "X" are skipped.
        /// </summary>
        private string StructAlert(List<BusinessException> exList)
        {
            StringBuilder messageBuilder = new StringBuilder();
            string errCodeString = string.Empty;
            string errCodeSpit = string.Empty;
            string mess = string.Empty;
            string operatingValue = string.Empty;
            int spitNum = 0;
            int count = 1;
            int exNum = exList.Count;
            foreach (BusinessException ex in exList)
            {
                errCodeString = ex.ErrorCode;
                log.Warn("升级前验证错误Code：" + errCodeString);
                operatingValue = ex.OperatingValue;
                // The assignment inside the condition keeps the underscore position for the
                // Substring below; a position of 0 or -1 skips the exception.
                if ((spitNum = errCodeString.IndexOf("_")) > 0)
                {
                    string errCodeSpitPrefix = errCodeString.Substring(0, spitNum);
                    errCodeSpit = errCodeString;
                    mess = HttpContext.GetGlobalResourceObject(errCodeSpitPrefix, errCodeSpit).ToString();
                    if (!string.IsNullOrEmpty(mess) && !string.IsNullOrEmpty(operatingValue))
                    {
                        mess = string.Format(mess, operatingValue);
                    }
                    // exNum counts every exception, skipped ones included, so with two or more
                    // exceptions the lines are numbered, e.g. "1   text\r\n2   text\r\n".
                    if (exNum > 1)
                    {
                        messageBuilder.Append(count.ToString() + "   " + mess.ToString()).Append("\r\n");
                    }
                    else
                    {
                        messageBuilder.Append(mess.ToString()).Append("\r\n");
                    }
                    count++;
                }

            }
            return messageBuilder.ToString();
        }

        /// <summary>
        /// Registers the upgrade page's function lock for the account number. It returns an empty
        /// string on success or when no mutex service is available, and otherwise the MutexMessage
        /// or the exception message.
        /// </summary>
        private string CheckHasMutex(string accountNum, string functionCode)
        {
            IMutex mutexService = ServiceFactory.getService<IMutex>();
            if (mutexService != null)
            {
                try
                {
                    mutexService.RegisterFunction("WebSite\\SM\\SetupAccount\\VersionUpdate\\VersionUpgrade.aspx", accountNum, functionCode);
                }
                catch (MutexException ex)
                {
                    return ex.MutexMessage;
                }
                catch (Exception otherEx)
                {
                    return otherEx.Message;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Releases the lock under the same page key and function code used by CheckHasMutex; it
        /// does nothing when no mutex service is available.
        /// </summary>
        private void LogoutMutex(string accountNum, string functionCode)
        {
            IMutex mutexService = ServiceFactory.getService<IMutex>();
            if (mutexService != null)
            {
                mutexService.LogoutFunction("WebSite\\SM\\SetupAccount\\VersionUpdate\\VersionUpgrade.aspx", accountNum, functionCode);
            }
        }

        /// <summary>
        /// Replaces versionUpdateService with a default factory instance, not the HostWithPort one,
        /// and sets the current user; RestoreUpgrade's later restore calls use this instance.
        /// </summary>
        private bool CheckHasDoubleAccount(BackupFileAdditionalInfo additionalInfo)
        {
            versionUpdateService = ServiceFactory.getService<IVersionUpdate>();
            versionUpdateService.SetUserInfo(CurrentUserInfo);
            return versionUpdateService.CheckHasDoubleAccount(additionalInfo);
        }

        #endregion private

        #region 本地验证

        /// <summary>
        /// Returns the account service's verdict on the local data path as is.
        /// </summary>
        private string CheckLocal(string path)
        {
            this.accountService = ServiceFactory.getService<IAccount>();
            return this.accountService.CheckDBDataPath(path);
        }
        #endregion

        #region 远程验证

        /// <summary>
        /// A null from CheckRemotePath means the path is accepted and is returned as null; any
        /// other value is replaced by the Account1455 resource text.
        /// </summary>
        private string CheckRemote(string path, string serverName)
        {
            this.accountService = ServiceFactory.getService<IAccount>();
            if (this.accountService.CheckRemotePath(path, serverName) == null)
            { return null; }
            else
            {
                string resourceValue = ResourceHelper.GetResourceValue("Account", "Account1455");
                return resourceValue;
            }
        }
        #endregion

        #region
        /// <summary>
        /// 备份账套并添加备份历史日志
        /// </summary>
        /// <param name="AccountNum"></param>
        /// <param name="AccountName"></param>
        /// <param name="DSName"></param>
        private bool BackupAccount(string backupPath, string AccountNum, string AccountName, string DSName, bool isOss)
        {
            // Backs up the database to backupPath, records it in the backup history with type
            // "Upgrade", and uploads it to the cloud when isOss is set. It returns true on
            // success; on any failure it stores the message in DATA_Upgrade_Result and returns
            // false.
            backService = ServiceFactory.getService<IBack>();
            string backDateKey = DateTime.Now.ToString("yyyyMMddHHmmss");
            string numStr = AccountNum.ToString().PadLeft(6, '0');
            // Account "12" named "Sales" gives "[000012]Sales" followed by the 14-digit
            // yyyyMMddHHmmss timestamp; the full name joins this to backupPath.
            string backFileName = "[" + numStr + "]" + AccountName + backDateKey;
            string backFullName = Path.Combine(backupPath, backFileName);

            // A second DateTime.Now call, so the history time can differ slightly from the
            // timestamp in the file name.
            DateTime backDate = DateTime.Now;
            string errorMess = string.Empty;
            try
            {
                log.Warn("云备份BackupDatabaseWithImpersonation开始");

                string dataId = string.Empty;

                if (isOss)//备份云还是本地
                {
                    // A data ID is requested only for cloud backups; local backups pass an empty
                    // one.
                    dataId = backService.GetDataId(string.Empty);
                }
                List<string> spaceNotEnough = backService.BackupDatabaseWithImpersonation(DSName, backFullName, backFileName, dataId);//数据库备份 backupPath
                log.Warn("云备份BackupDatabaseWithImpersonation完成" + spaceNotEnough.Count);
                // A non-empty list means there is not enough space; its entries are joined with no
                // separator and raised as SpaceNotEnough, whose OperatingValue becomes the user
                // message.
                if (spaceNotEnough != null && spaceNotEnough.Count > 0)
                {
                    string reMess = string.Empty;
                    for (int i = 0; i < spaceNotEnough.Count; i++)
                    {
                        reMess += spaceNotEnough[i];
                    }
                    throw new PlatformException()
                    {
                        ErrorCode = "SpaceNotEnough",
                        OperatingValue = reMess
                    };
                }
                log.Warn("云备份InsertBackup开始");
                backService.InsertBackup(DSName, backDate, AccountName, backFileName, backupPath, "Upgrade", 1);//备份历史  
                log.Warn("云备份" + isOss);
                // A failed cloud upload throws after the local backup and history row already
                // exist, so the method returns false and the upgrade does not run.
                if (isOss)
                {
                    string errorString = string.Empty;
                    CloudBackUpInfo cloudInfo = new CloudBackUpInfo();
                    cloudInfo.databaseName = DSName;
                    cloudInfo.AccNum = AccountNum;
                    cloudInfo.AccName = AccountName;
                    cloudInfo.backDate = backDate;
                    cloudInfo.backPath = backupPath;
                    cloudInfo.backFileName = backFileName;
                    cloudInfo.backType = "admin";
                    cloudInfo.dataId = dataId;
                    if (ServiceFactory.getService<IAccount>().CloudBackUpAndUpload(cloudInfo, ref errorString))
                    {
                        log.Warn("备份到云端成功");
                    }
                    else
                    {
                        log.Warn("备份到本地成功，备份到云端失败：" + errorString);
                        throw new Exception("备份到本地成功，备份到云端失败：" + errorString);
                    }
                }
            }
            catch (PlatformException pex)
            {
                if (pex.ErrorCode.Equals("SpaceNotEnough"))
                {
                    errorMess = pex.OperatingValue;
                }
                else
                {
                    // Other platform errors are shown as the Account resource text for their
                    // ErrorCode.
                    errorMess = ResourceHelper.GetResourceValue("Account", pex.ErrorCode);
                }
            }
            catch (Exception ex)
            {
                // An error containing the AccountServerStr resource text is replaced by the
                // AccountServerStart message, formatted with the service display name below.
                if (ex.Message.Contains(ResourceHelper.GetResourceValue("Account", "AccountServerStr")))
                {
                    string serviceDisplayName = "Ufida_T_Tool_FENRERENServices";
                    errorMess = string.Format(ResourceHelper.GetResourceValue("Account", "AccountServerStart"), serviceDisplayName);//远程备份失败，请先确认【{0}】是否已启动！
                }
                else
                {
                    errorMess = ex.Message;
                }
            }

            if (!string.IsNullOrEmpty(errorMess))
            {
                log.Warn("PlatformException:" + errorMess);
                TPContext.Current.Session["DATA_Upgrade_Result"] = errorMess;
                return false;
            }
            return true;
        }
        #endregion
        private Ufida.T.SM.AccountInfo.DTO.AccInformationDTO GetAccountInfo(string sysId, string name)
        {
            // Fills the service field on first use and reuses it for later calls on this instance.
            if (accountOptionService == null)
            {
                accountOptionService = ServiceFactory.getService<IAccountOptionService>();
            }
            return accountOptionService.GetAccountInfo(sysId, name);
        }

        #region private
        public void AddJsFile(string path)
        { //创建过程脚本 
            HtmlGenericControl jsCtr = new HtmlGenericControl("script");
            jsCtr.Attributes["type"] = "text/javascript";
            // The src is the application path, "/" and the given path; for example, "/App" and
            // "js/x.js" give "/App/js/x.js". The page Form must already exist.
            jsCtr.Attributes["src"] = HttpContext.Current.Request.ApplicationPath + "/" + path;
            Form.Controls.Add(jsCtr);
        }
        #endregion private
        #region

        /// <summary>
        /// 获取当前版本类型
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public string GetCurrentVersion()
        {
            // Returns the enum name of the build's version type, or the exception message on any
            // failure, so callers always get a string and must tell the two apart.
            try
            {
                VersionTypeEnum versionType = ServiceFactory.getService<IBuildInfo>().GetProductBuildInfo().VersionType;
                return versionType.ToString();
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        #endregion

        #region 28.2556 更新系统模板和租户模板
        [AjaxMethod]
        public Hashtable GetPrintNoUpgradeTemplateList(string DsName)
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            // Logs the caller's account, user and argument at error level, then always throws, so
            // this method never returns a table.
            log.Error("GetPrintNoUpgradeTemplateList 被调用了! 当前账套：" + userInfo?.AccountNum + "  当前用户：" + userInfo?.UserID + " 参数DsName = " + DsName);
            throw new Exception("方法已禁止!");
        }
        #endregion

        /// <summary>
        /// 升级完成之后的处理
        /// </summary>
        /// <param name="dsName"></param>
        private void AfterUpgradeSuccess(string dsName)
        {
            // Appends the Cloud_AfterUpgrade text to the current result only when the cloud app
            // state is CloseRestoreStop; a missing result is treated as empty before appending.
            if (ServiceFactory.getService<ICloudAppService>().GetCloudAppState(dsName)
                == CloudAppStateEnum.CloseRestoreStop)
            {
                var session = TPContext.Current.Session;
                session["DATA_Upgrade_Result"] = session["DATA_Upgrade_Result"]?.ToString()
                    + ResourceHelper.GetResourceValue("Cloud", "Cloud_AfterUpgrade");
            }
        }

        [AjaxMethod]
        public bool IsDechRds()
        {
            // Delegates to the account service; GetDefaultBackupPath returns an empty path
            // whenever this is true.
            return ServiceFactory.getService<IAccountService>().IsDechRds();
        }

        /// <summary>
        /// 升级控制器日志
        /// </summary>
        ILog log = LogManager.GetLogger(typeof(UpgradeControler));
    }
}
