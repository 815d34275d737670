/*
 * Serves two Ajax calls for a finance page: one records a usage action, and the other gathers the
 * parameters the page needs before a loan request. Each private service field backs a protected
 * property that resolves the service from the factory on first read and caches it; a setter lets a
 * caller inject a replacement before that read. GetParameters checks the network first, then
 * records an action, reads the cloud organization id, binds an external id to it, reads the
 * barcode, patch version and authorization, and folds every failure into the returned object
 * instead of throwing.
 */
using AjaxPro;
using Lanmeria.TP.EAP.Cloud.DTO;
using Lanmeria.TP.EAP.Cloud.Interface;
using System;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.NetJoin.Interface;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.DTO.RunManage;

namespace Ufida.T.SM.UIP
{
    public partial class FinanceController
    {
        /// <summary>
        /// Static, so one logger is shared by all instances and threads of this controller.
        /// </summary>
        private static ILog logSrv = LogManager.GetLogger("FinanceController");
        private Ufida.T.SM.Interface.IStatistic statisticSrv;
        private UserInfo user;
        private ICloudLog operateLogSrv;
        private ICloudService cloudSrv;
        private IAccount accountSrv;
        private Ufida.T.SM.Login.Interface.IDogWrapper dogSrv;
        private Ufida.T.SM.Interface.IBuildInfo build;
        private IHoldFunctionAuthService holdFuncSrv;
        private IHoldRowAuthService rowService;
        private Ufida.T.EAP.NetJoin.Interface.INetJoinIPReporter checkSrv;

        /// <summary>
        /// Looks the service up once and reuses it afterwards; assigning a value first skips the
        /// factory call entirely. The other service properties below follow the same pattern.
        /// </summary>
        protected Ufida.T.SM.Interface.IStatistic StaticSrv
        {
            get
            {
                if (this.statisticSrv == null)
                {
                    this.statisticSrv = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.SM.Interface.IStatistic>();
                }
                return this.statisticSrv;
            }
            set { this.statisticSrv = value; }
        }

        /// <summary>
        /// Takes the user from the current context on first read. If the context user is not a
        /// UserInfo, the cast yields null, nothing is cached, and the next read tries again.
        /// </summary>
        protected UserInfo UserInfo
        {
            get
            {
                if (this.user == null)
                {
                    this.user = TPContext.Current.User as UserInfo;
                }
                return user;
            }
            set { this.user = value; }
        }

        protected ICloudLog GetOperateLogSrv
        {
            get
            {
                if (this.operateLogSrv == null)
                {
                    this.operateLogSrv = Ufida.T.EAP.Aop.ServiceFactory.getService<ICloudLog>();
                }
                return this.operateLogSrv;
            }
            set { this.operateLogSrv = value; }
        }

        protected ICloudService GetCloudService
        {
            get
            {
                if (this.cloudSrv == null)
                {
                    this.cloudSrv = Ufida.T.EAP.Aop.ServiceFactory.getService<ICloudService>();
                }
                return this.cloudSrv;
            }
            set { this.cloudSrv = value; }
        }

        protected IAccount AccountSrv
        {
            get
            {
                if (this.accountSrv == null)
                {
                    this.accountSrv = Ufida.T.EAP.Aop.ServiceFactory.getService<IAccount>();
                }
                return this.accountSrv;
            }
            set { this.accountSrv = value; }
        }

        protected Ufida.T.SM.Login.Interface.IDogWrapper GetDogSrv
        {
            get
            {
                if (this.dogSrv == null)
                {
                    this.dogSrv = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.SM.Login.Interface.IDogWrapper>();
                }
                return this.dogSrv;
            }
            set { this.dogSrv = value; }
        }

        protected Ufida.T.SM.Interface.IBuildInfo BuildService
        {
            get
            {
                if (this.build == null)
                {
                    this.build = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.SM.Interface.IBuildInfo>();
                }
                return this.build;
            }
            set { this.build = value; }
        }

        protected IHoldFunctionAuthService FuncAuhtSrv
        {
            get
            {
                if (this.holdFuncSrv == null)
                {
                    this.holdFuncSrv = Ufida.T.EAP.Aop.ServiceFactory.getService<IHoldFunctionAuthService>();
                }
                return holdFuncSrv;
            }
            set { this.holdFuncSrv = value; }
        }

        protected IHoldRowAuthService RowService
        {
            get
            {
                if (this.rowService == null)
                {
                    this.rowService = Ufida.T.EAP.Aop.ServiceFactory.getService<IHoldRowAuthService>();
                }
                return this.rowService;
            }
            set { this.rowService = value; }
        }

        protected INetJoinIPReporter NetCheckSrv
        {
            get
            {
                if (this.checkSrv == null)
                {
                    this.checkSrv = Ufida.T.EAP.Aop.ServiceFactory.getService<INetJoinIPReporter>();
                }
                return this.checkSrv;
            }
            set { this.checkSrv = value; }
        }

        /// <summary>
        /// Returns true once the action id has been recorded for the current user. Any exception,
        /// including one from resolving the service, is logged by message and turned into false, so
        /// the client always gets a boolean.
        /// </summary>
        [AjaxMethod]
        public bool BuryingPoint(string id)
        {
            try
            {
                var userInfo = UserInfo;
                StaticSrv.RecordAction(id, userInfo);
            }
            catch (Exception e)
            {
                logSrv.Error(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取参数
        /// </summary>
        /// <returns>(是否联网,orgID,加密狗号,产品,版本,当前登陆人是否为财务主管或账套主管,错误信息)</returns>
        [AjaxMethod]
        public object GetParameters()
        {
            string orgId = string.Empty;
            string dogNo = string.Empty;
            string product = "tplus";
            string version = string.Empty;
            // Starts as "true", so a result built without a network still reports the user as
            // authorized; only the networked branch can change it to "false".
            string isAuth = "true";
            // Reading the property fills the operateLogSrv field, which the catch block below uses
            // directly; without this read that field could still be unset when an exception
            // occurs.
            var operate = GetOperateLogSrv;
            string message = string.Empty;
            // All lookups below run only when this is true; otherwise the defaults above are
            // returned.
            bool isNetWork = CheckNetWork();
            if (isNetWork)
            {
                try
                {
                    StaticSrv.RecordAction("00580029900122", UserInfo);
                    orgId = GetOrgId();
                    BindTplusEnterpriseUniqueId(orgId);
                    dogNo = DogNo();
                    version = GetBuildInfo().PatchVersion;
                    isAuth = CheckAuth().ToString();
                    // The checks run in order and each later one overwrites message, so a missing
                    // organization id outranks a missing barcode, which outranks missing rights.
                    // For example, an unauthorized user with no barcode gets isAuth "false" and
                    // the purchase message.
                    if (isAuth.ToLower() == "false")
                    {
                        message = "仅拥有财务主管或账套主管权限的人员才能申请贷款!";
                    }
                    if (string.IsNullOrEmpty(dogNo))
                    {
                        isAuth = "false";
                        message = "请先购买T+,只有正式账套才能申请贷款！";
                    }
                    if (string.IsNullOrEmpty(orgId))
                    {
                        isAuth = "false";
                        message = "当前账套还没有开通企业云应用，请在【云应用--云应用管理】中开通!";
                    }
                }
                catch (Exception e)
                {
                    // Any exception in the sequence denies the request and is logged both to the
                    // cloud, under fixed function and module tags, and locally. Values assigned
                    // before the failing step keep their values in the result.
                    isAuth = "false";
                    LogDTO logdto = new LogDTO();
                    logdto.Exception = e.Message;
                    logdto.Function = "RequestLoan";
                    logdto.Module = "finance";
                    logdto.Priority = LogDTO.LogPriority.High;
                    logdto.Product = product;
                    operateLogSrv.SaveLogToCloud(logdto);
                    logSrv.Error(e.Message);
                }
            }
            // These property names form the contract read by the client; isFinanceSupervisor
            // carries the text "true" or "false", not a boolean.
            return new { isNetWork = isNetWork, orgId = orgId, dogNo = dogNo, product = product, version = version, isFinanceSupervisor = isAuth, message = message };
        }

        /// <summary>
        /// Does nothing for an empty orgId. A failing lookup counts as having no external id; in
        /// that case an admin token is fetched and an id is set using the current user's
        /// AccountTrueID. Exceptions on that path are not caught here, so they reach the catch in
        /// GetParameters.
        /// </summary>
        private void BindTplusEnterpriseUniqueId(string orgId)
        {
            if (!string.IsNullOrEmpty(orgId))
            {
                ICloudService cldesvr = this.GetCloudService;
                string cloudUniqueId = string.Empty;
                try
                {
                    cloudUniqueId = cldesvr.GetOrgExternal(orgId);
                }
                catch (Exception)
                {
                    cloudUniqueId = string.Empty;
                }
                if (string.IsNullOrEmpty(cloudUniqueId))
                {
                    // Uses the cloudSrv field directly; it is filled because GetCloudService was
                    // read above.
                    CloudUserTokenDTO dto = cloudSrv.GetCloudAdminUserToken();
                    UserInfo userInfo = TPContext.Current.User as UserInfo;
                    cloudSrv.SetOrgExternal(orgId, dto.AccessToken, userInfo.AccountTrueID);
                    logSrv.Warn("为" + orgId + "绑定唯一ID成功");
                }
                else
                {
                    logSrv.Warn("已有唯一ID:" + cloudUniqueId);
                }
            }
        }

        /// <summary>
        /// Returns the account's cloud organization id only when OpenCloudAppState is 1. Any other
        /// state, or an exception (logged with its stack trace), yields an empty string, which
        /// GetParameters reports as cloud applications not being opened.
        /// </summary>
        private string GetOrgId()
        {
            string orgId = string.Empty;
            try
            {
                IAccount accountSrv = this.AccountSrv;
                UserInfo userInfo = this.UserInfo;
                AccountStruct account = accountSrv.GetAccountByDSName(userInfo.DataSource);
                if (account.OpenCloudAppState == 1)
                {
                    orgId = account.CloudOrganizationID;
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception e)
            {
                logSrv.Error(e.Message);
                logSrv.Error(e.StackTrace);
            }
            return orgId;
        }

        /// <summary>
        /// Returns an empty string when the call throws; GetParameters treats an empty value as
        /// grounds to deny.
        /// </summary>
        private string DogNo()
        {
            string dogNo = string.Empty;
            try
            {
                dogNo = this.GetDogSrv.GetMyDogBarcodeString();
            }
            catch (Exception e)
            {
                logSrv.Error(e.Message);
                logSrv.Error(e.StackTrace);
            }
            return dogNo;
        }

        /// <summary>
        /// On failure, returns a default PatchBuildInfo rather than null, so the caller can read
        /// PatchVersion without a null check.
        /// </summary>
        private PatchBuildInfo GetBuildInfo()
        {
            try
            {
                return this.BuildService.GetPatchBuildInfo();
            }
            catch (Exception e)
            {
                logSrv.Error(e.Message);
                logSrv.Error(e.StackTrace);
            }
            return new PatchBuildInfo();
        }

        /// <summary>
        /// Admins pass at once. Any other user needs read rights on function GL0105 and full row
        /// rights on every listed code. IsFullAuth's count must equal the array length, so a user
        /// with full rights on 10 of the 11 codes gets false.
        /// </summary>
        private bool CheckAuth()
        {
            var user = UserInfo;
            if (user.IsAdmin)
            {
                return true;
            }
            if (FuncAuhtSrv.IsHasHoldFunctionAuth(user.UserID, "GL0105", "read"))
            {
                string[] plantuseAuth = new string[] { "224", "94", "96", "75", "240", "233", "241", "551", "251", "601", "78" };
                var authMenu = RowService.IsFullAuth(plantuseAuth);
                if (authMenu.Count == plantuseAuth.Length)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
