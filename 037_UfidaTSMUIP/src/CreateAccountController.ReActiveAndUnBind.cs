/*
 * Binds and unbinds a purchased card and CD key for a cloud tenant through two AJAX calls.
 * ReActive gets a cloud token, either from a stored SSO access token or from a password login, and
 * binds the card. On CDP or Saas product lines it then records the order organisation, clears
 * buy-info caches, syncs printers and syncs cloud-enabled account sets. On private deployments it
 * holds a system session while it works and clears that session at the end or after an error.
 * UnBindBuyInfo checks its inputs and, on CDP or Saas, unbinds the card and clears the order info
 * and cache. Both methods return a ResponseUtils success or error object, and GetExceptionMsg
 * turns business errors into resource text.
 */
namespace Ufida.T.SM.UIP
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using AjaxPro;
	using Lanmeria.TP.EAP.Cloud.DTO;
	using Lanmeria.TP.SM.Cluster.DTO;
	using Ufida.T.EAP.CloudAuthentication.Interface;
	using Ufida.T.EAP.CommonInterface.SystemManagement;
	using Ufida.T.EAP.DataStruct.Context;
	using Ufida.T.EAP.DTO;
	using Ufida.T.EAP.ErrorInfo;
	using Ufida.T.EAP.Logging;
	using Ufida.T.EAP.Privilege.Interface;
	using Ufida.T.EAP.Privilege.Login;
	using Ufida.T.EAP.Report.Interface;
	using Ufida.T.EAP.Utils.Log;
	using Ufida.T.EAP.Utils.Security;
	using Ufida.T.EAP.Voucher.WebCommon;
	using Ufida.T.EAP.Voucher.WebCommon.Data;
	using Lanmeria.TP.EAP.Cloud.Interface;
	using Ufida.T.SM.Interface.CloudHost;
	using Ufida.T.SM.Login.DTO;
	using Ufida.T.SM.Login.Interface;
	using Ufida.T.SM.Login.Interface.Movement;
	using Newtonsoft.Json;
	using Ufida.T.EAP.Excel;
	using EAPUtils = Ufida.T.EAP.Utils;
	using Ufida.T.EAP.Core;
	using Ufida.T.EAP.Aop;
	using Ufida.T.EAP.Aop.Server;
	using Ufida.T.Tool.InjectAttribute;
	using System.Linq;
	using Ufida.T.SM.Interface;
	using Ufida.T.EAP.Voucher.Printtemplate;
	using Ufida.T.EAP.VoucherExt.DTO;
	using Ufida.T.EAP.VoucherExt.Data;
	using Ufida.T.EAP.OSS.Interface;
	using System.Transactions;

    public partial class CreateAccountController
    {
		#region 手动切租户创建账套
		[AjaxMethod]
		[AliTraceAttribute("cardCdKey")]
		public object ReActive(string cardNo, string cardCdKey, string userName,string orgId, string password)
		{
			try
			{
				var account = ServiceFactory.getService<IAccount>();
				var saasAutheticationer = ServiceFactory.getService<ISaasAuthentication>();
				var serviceCloud = ServiceFactory.getService<ICloudService>();
				var retailService = ServiceFactory.getService<ISMRetailService>();
				var loginService = ServiceFactory.getService<ILogin>();
				CloudUserDTO user = null;
				CloudUserTokenDTO cloudUserToken = null;
				// SSO users have no password to log in with, so their token is read from the JSON
				// held in the accesstoken dynamic field.
				if (loginService.IsSSO(userName, out user))
				{
					string str = user.GetDynamicFieldValue("accesstoken").ToString();
					cloudUserToken = JsonConvert.DeserializeObject<CloudUserTokenDTO>(str);
				}
				else
				{
					cloudUserToken = serviceCloud.GetTokenByPassword(userName, password, true);
				}

				// The bind call receives the token and both card values together in this one
				// dictionary.
				var saasDict = new Dictionary<string, object> { { "userName", userName }, { "token", cloudUserToken.AccessToken }, { "cardNo", cardNo }, { "cardCdKey", cardCdKey } };

				//服务器类型为私有云则触发创建
				if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Private && !(IsGalvorioCloud() == "1"))
				{
					// A system session with ismaster 0 is set so that the account list and binding
					// calls below run against the system data source. It is cleared again after
					// the private-deployment step or in the catch.
					var userInfo = new UserInfo();
					userInfo.DataSource = "CALVERIXSystem";
					userInfo.SetFieldValue("ismaster", 0);
					account.SetSession(userInfo);
				}
				// The list is read once and reused for both the partner check and the cloud app
				// sync below.
				var accounts = ServiceFactory.getService<IAccount>().GetAccountList(string.Empty);
				if(ServerConstants.GetProductlineType() == TPDeployment.ProductLine.CDP || ServerConstants.GetProductlineType() == TPDeployment.ProductLine.Saas)
				{
					foreach (var ds in accounts)
					{
						// The check runs for each set before binding. If any check throws, the
						// catch returns an error and the card is never bound.
						ServiceFactory.getService<IAccount>().CheckPartnerByOrgId(ds.DsName, "active", orgId);//需要检查运营账号的合作商信息；
					}
				}
				saasAutheticationer.BindBuyInfoByCardNo(saasDict);

				if (ServerConstants.GetProductlineType() == TPDeployment.ProductLine.CDP || ServerConstants.GetProductlineType() == TPDeployment.ProductLine.Saas)
				{
					var iCloudHost = ServiceFactory.getService<IDeCloudHost>();
					iCloudHost.SaveOrderOrgInfo(orgId, cardNo, cardCdKey, userName);
					//清理云租户绑定成功缓存
					ClearBuyInfosCache();
					//微信支付以及小程序云下单
					iCloudHost.RegisterTcToolIfRds();
					//激活云端打印机账号
					retailService.BatchSyncPrinter(orgId);

					//激活云端商城账套
					foreach (var ds in accounts)
					{
						// Only sets whose OpenCloudAppState prints as "1" are synced with the
						// cloud enterprise.
						if (ds.OpenCloudAppState.ToString() == "1")
						{
							ServiceFactory.getService<IAccountService>().CheckAndSyncCloudEnterprise(ds.DsName, null, "changeCard");
						}
					}
				}
				if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Private)
				{
					// Rows are looked up by CD key. Null or blank accountId values are dropped, so
					// cache clearing and printer sync cover only the sets linked to that key.
					DataTable dt = saasAutheticationer.GetSaasAuthenticationInfoByCDKey(cardCdKey);
					if (null != dt && dt.Rows.Count >= 1)
					{
						List<string> accountids = new List<string>();
						foreach (DataRow row in dt.Rows)
						{
							string accountid = row["accountId"] == DBNull.Value ? "" : row["accountId"].ToString();
							if (!string.IsNullOrEmpty(accountid))
								accountids.Add(accountid);
						}
						ClearBuyInfosCache(accountids);
						//云端操作已成功，从新初始化打印机相关
						retailService.BatchSyncPrinterById(accountids, orgId);
					}
					// Clears the system session that was set at the start for private deployments.
					account.SetSession(null);
				}
				//清除账套的Domain缓存
				retailService.ClearDomainNameCache();

				return ResponseUtils.Success(true);
			}
			catch (System.Exception e)
			{
				log.Error(e.Message, e);
				if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Private)
				{
					// The session is also cleared on failure, so a private deployment does not
					// keep the system session after an error.
					ServiceFactory.getService<IAccount>().SetSession(null);
				}
				return ResponseUtils.Error<bool>(e.Message);
			}
		}



		#endregion

		#region 云解绑
		[AjaxMethod]
		public object UnBindBuyInfo(string cardNo, string cardCdKey, string userName,string orgId, string password)
		{
			try
			{
				// userName must pass CheckCommonData or be an email, orgId must be numeric, and
				// cardNo and cardCdKey must pass CheckCommonData. Any failure throws before the
				// cloud is contacted.
				if (!RequestInterceptor.CheckCommonData(userName) && !EAPUtils.TDataType.IsEmail(userName)
					|| !EAPUtils.TDataType.IsNumericData(orgId)
					|| !RequestInterceptor.CheckCommonData(cardNo)
					|| !RequestInterceptor.CheckCommonData(cardCdKey))
				{
					throw new LoginedException("解绑失败！(UnBindBuyInfo)");
				}
				// On any other product line nothing is unbound, and success is still returned.
				if (ServerConstants.GetProductlineType() == TPDeployment.ProductLine.CDP || ServerConstants.GetProductlineType() == TPDeployment.ProductLine.Saas)
				{
					var saasAutheticationer = ServiceFactory.getService<ISaasAuthentication>();
					var serviceCloud = ServiceFactory.getService<ICloudService>();

					var cloudUserToken = serviceCloud.GetTokenByPassword(userName, password, true);
					var saasDict = new Dictionary<string, object> { { "userName", userName }, { "token", cloudUserToken.AccessToken }, { "cardNo", cardNo }, { "cardCdKey", cardCdKey } };
					saasAutheticationer.UnBindBuyInfoByCardNo(saasDict);
					var iCloudHost = ServiceFactory.getService<IDeCloudHost>(); 
					// Order organisation info is cleared only when a stored order organisation
					// exists, meaning Item1 is not blank.
					if(!String.IsNullOrWhiteSpace(iCloudHost.GetOrderOrgInfo().Item1)){iCloudHost.ClearOrderOrgInfo(cardNo);}
					//清理云租户绑定成功缓存
					ClearBuyInfosCache();
				}
				return ResponseUtils.Success(true);
			}
			catch (BusinessException e)
			{
				// When the resource lookup gives empty text, the raw error code is logged and
				// returned instead.
				var exceptionMsg = GetExceptionMsg(e, "SysManage");
				if (string.IsNullOrEmpty(exceptionMsg))
				{
					exceptionMsg = e.ErrorCode;
				}
				log.Error(exceptionMsg);
				return ResponseUtils.Error<bool>(exceptionMsg);
			}
			catch (System.Exception ex)
			{
				log.Error(ex.Message, ex);
				return ResponseUtils.Error<bool>(ex.Message);
			}
		}
		#endregion

		#region 日志相关

		/// <summary>
		/// Static logger writing to CreateAccount.log, shared by the bind, unbind and restore
		/// methods of this controller.
		/// </summary>
		private static Ufida.T.EAP.Logging.ILog log = Ufida.T.EAP.Logging.LogManager.GetLogger("CreateAccount.log", "CreateAccountController");

		#endregion

		#region 获取异常信息转化的字串：GetExceptionMsg(Exception ex, string filePreName)
		/// <summary>
		/// 获取异常信息转化的字串；
		/// </summary>
		/// <param name="ex">标准异常</param>
		/// <param name="filePreName">资源文件名称</param>
		/// <returns>资源文件获取的字串</returns>
		private static string GetExceptionMsg(Exception ex, string filePreName)
		{
			// Any exception that is not a BusinessException yields an empty string, so callers
			// supply their own fallback.
			string exceptionMsg = string.Empty;
			if (ex is BusinessException)
			{
				BusinessException be = ex as BusinessException;
				exceptionMsg = ResourceHelper.GetResourceValue(filePreName, be.ErrorCode);
				if (be.Variables != null && be.Variables.Count > 0)
				{
					// The resource text is used as a format string. For example, "{0} exists" with
					// Variables ["A"] gives "A exists".
					exceptionMsg = string.Format(exceptionMsg, be.Variables.ToArray());
				}
			}
			return exceptionMsg;
		}
		#endregion


        #region isGalvoRioCloud
        /// <summary>
		/// 华为云适配
		/// </summary>
        /// <returns></returns>
        [AjaxMethod]
		public bool IsGalvoRioCloud()
		{
			// Returns true only when the product line is GalvoRio.
			if (ServerConstants.GetProductlineType() == TPDeployment.ProductLine.GalvoRio)
			{
				return true;
			}
			return false;
		}
		#endregion
    }
}
