/*
 * Reads account-set and module options and serves them, mostly as booleans, to browser script
 * through AjaxPro under the namespace GetSystemOption. Most option checks go through GetBoolValue,
 * which fetches an AccInformationDTO for a module id and an option name through the Service
 * property and treats only the value "1" as true. Methods that take a sysId match "sa" or "pu"
 * case-insensitively and return false for any other id. The class also reads the first accounting
 * period, the carry-forward state of the session's data source, and whether the current session is
 * logged in.
 */
using System;
using Ufida.T.EAP.CommonInterface.Privilege;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.SM.AccountInfo.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Util;
using Ufida.T.EAP.DataStruct.Context;
using AjaxPro;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Util;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.UIP.Util
{
	/// <summary>
	/// Provide methods of getting initial values of current system settings.
	/// </summary>
	[AjaxNamespace("GetSystemOption")]
	public class GetSystemOption
	{
		/// <summary>
		/// 单据类型是否需要审批流
		/// </summary>
		/// <param name="voucherTypeCode"></param>
		/// <returns></returns>
		[AjaxMethod]
		public static bool HasAuditProcess(string voucherTypeCode)
		{
			IVoucherTypeService service = ServiceFactory.getService<IVoucherTypeService>();
			return service.IsNeedAudit(voucherTypeCode);			
		}
		/// <summary>
		/// 之前单据是否需要合并(合并下推)
		/// </summary>
		/// <returns></returns>
		[AjaxMethod]
		public static bool HasMergeProcess(string sysId)
		{
			// sysId is lowercased, so "SA" and "sa" both match, and a null sysId throws; the
			// result is true when the module's workflow option is off, which is why the value is
			// negated.
			switch (sysId.ToLower())
			{
				case "sa":
					return !GetBoolValue("SA", "SAWorkflow");
				case "pu":
					return !GetBoolValue("PU", "PUWorkflow");
				default:
					return false;
			}	
		}
		/// <summary>
		/// 货位是否启用
		/// </summary>
		/// <returns></returns>
		[AjaxMethod]
		public static bool HasInvLocationManage()
		{			
			return GetBoolValue("UA", "IsInvLocationManage");
		}
		/// <summary>
		/// 是否多币种
		/// </summary>
		/// <returns></returns>
		[AjaxMethod]
		public static bool HasMultiCurrency()
		{			
			return GetBoolValue("UA", "IsMultiCurrency");
		}
		/// <summary>
		/// 物料的过期日期是否启用
		/// </summary>
		[AjaxMethod]
		public static bool HasShelfLifeManage()
		{
			return GetBoolValue("UA", "IsQualityPeriodManage");
		}
		/// <summary>
		/// 物料批次管理是否启用
		/// </summary>
		/// <returns></returns>
		[AjaxMethod]
		public static bool HasBatchCodeManage()
		{
			return GetBoolValue("UA", "IsBatchNumberManage");
		}
		/// <summary>
		/// 往来单位是否分类
		/// </summary>
		/// <returns></returns>
		public static bool HasPartnerClassified()
		{
			// HasPartnerClassified and HasInventoryClassified have no AjaxMethod attribute, so
			// only server code calls them.
			return GetBoolValue("AA","IsPartnerClass") ;
		}
		/// <summary>
		/// 物料是否分类
		/// </summary>
		/// <returns></returns>
		public static bool HasInventoryClassified()
		{
			return GetBoolValue("AA","IsInventoryClass");
		}
		/// <summary>
		/// 现存量超过可用量是否可用
		/// </summary>
		/// <returns></returns>
		[AjaxMethod]
		public static bool HasOverAvailableQuantity()
		{
			return GetBoolValue("ST", "IsExceedingAvilableOutStock");
		}
		/// <summary>
		/// 是否启用高低价控制
		/// </summary>
		/// <returns></returns>
		[AjaxMethod]
		public static bool HasHighLowControl(string sysId)
		{
			switch (sysId.ToLower())
			{
				case "sa":
					return GetBoolValue("SA", "IsLowestSalePriceControl");
				case "pu":
					return GetBoolValue("PU", "IsHighestPurchasePriceControl");
				default:
					return false;
			}			
			
		} 
		/// <summary>
		/// 是否自动生成出入库单
		/// </summary>
		[AjaxMethod]
		public static bool HasAutoGenerate(string sysId)
		{
			switch (sysId.ToLower())
			{
				case "sa":
					return GetBoolValue("SA", "IsDeliveryOrderAutoStockOrder");
				case "pu":
					return GetBoolValue("PU", "IsPurchaseOrderAutoStockOrder");
				default:
					return false;
			}
		}  

        /// <summary>
        /// 账套启用日期
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public static DateTime GetOpenDate()
        {
            // Returns the begin date of the first accounting period; the cast requires the service
            // to return a PeriodDTO.
            PeriodDTO dto = (PeriodDTO)Service.GetFirstPeriodInfo();
            return dto.DBegin;
        }
        /// <summary>
        /// 是否分批次核算单位成本
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public static bool IsBatchWithPriceMode(string sysId, string  name)
        {
            AccountInfo service = ServiceFactory.getService<AccountInfo>();
            // Reads IsBatchNumberWithPriceMode with an empty module id whatever arguments are
            // passed, and returns true only when the value is exactly "1".
            AccountInfoDTO accountInfoDTO = service.GetAccountInfo("", "IsBatchNumberWithPriceMode");
            if ("1" != ((AccInformationDTO)accountInfoDTO).Value)
            {
                return false;
            }
            return true;
        }

        public static AccountInfoDTO GetAccountInfo(string sysId,string name)
        {
            return Service.GetAccountInfo(sysId, name);
        }
		/// <summary>
		/// 当前账是否结转
		/// </summary>
		/// <returns></returns>
		public static bool IsCurrentAccountTransfer()
		{
			IAccount service = ServiceFactory.getService<IAccount>();
			// Carry-forward is checked for the data source held in the session's UserInfo, so a
			// user session must exist.
			UserInfo userInfo = SessionStateManager.GetSession<UserInfo>("UserInfo");
			return service.IsCarryPerioded(userInfo.DataSource);
		}

        private static AccountInfo Service
        {
            get
            {
                // While the field is null, each access asks ServiceFactory again and does not
                // store the result.
                if (service == null)
                {
                    return ServiceFactory.getService<AccountInfo>();
                }
                return service;
            }
        }

        private static AccountInfo service;

		#region 私有方法：取系统会计选项的布尔值
		private static bool GetBoolValue(string sysId, string name)
		{
			// Any value other than the exact string "1", null and "0" included, reads as false;
			// the cast requires the service to return an AccInformationDTO.
			if ("1" != ((AccInformationDTO)Service.GetAccountInfo(sysId, name)).Value)
			{
				return false;
			}
			return true;
		}
		#endregion

		/// <summary>
		/// 取得当前企业的计价方式
		/// </summary>
		/// <param name="sysId">系统id</param>
		/// <param name="name">企业参数下的项目</param>
		/// <returns>企业的计价方式结果</returns>
		[AjaxMethod]
		public static int GetPriceMode(string sysId, string name)
		{
			AccountInfo accountInfo = ServiceFactory.getService<AccountInfo>();
			// Always reads ST PriceMode whatever arguments are passed; Convert.ToInt16 throws on
			// text that is not a number within Int16 range, and a null value gives 0.
			return Convert.ToInt16(((AccInformationDTO)accountInfo.GetAccountInfo("ST", "PriceMode")).Value);
		}

		/// <summary>
		/// 判断session是否超时或者未登录
		/// </summary>
		/// <returns></returns>
		[AjaxMethod]
		public static bool GetSession()
		{
			try
			{
				UserInfo userInfo = SessionStateManager.GetSession("userinfo") as UserInfo;
				return !userInfo.IsLogin;
			}
			catch (SessionException)
			{
				// A SessionException is treated as a timeout, so the method returns true both when
				// the session has expired and when the user is not logged in.
				return true;
			}
		}
	}
}
