/*
 * Shows or hides the store code and name columns, the store search conditions and the Store_id
 * grouping of DI_RunShopAnalysisRpt depending on whether the account option value is "1". It
 * returns early when the data status is Notcustom. Only the hiding branch includes the store's
 * user-defined fields, which it takes from INewUserDefineFieldsService; the showing branch does
 * not pass them at all.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.Sql.sqlBuilder;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.AA.DR.Interface;
using Ufida.T.SCM.Base;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Portal.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.SystemObject;

namespace Ufida.T.UA.DI.FunctionEnable.REEnable.Report
{
    public class RunShopAnalysisRptREEnable : AbstractREFunctionEnableForReport
    {
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            // Notcustom leaves this report's metadata untouched.
            if (dataStatus == DataStatus.Notcustom)
            {
                return;
            }

            //说明已启用单店或连锁店模式
            if (accountInfoDTO.Value == "1")
            {
                //报表属性页前操作:控制无门店档案时行【店铺编码】【店铺名称】可见
                MetaDataProcessor.SetReportPropertyVisibility(new List<string>() { "DI_RunShopAnalysisRpt:Store_code;Store_name" }, true);
                //报表查询条件：无门店模块时屏蔽【门店信息］
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>() { "DI_RunShopAnalysisRpt:Store.code;Store.name" }, true);
                //报表分组：无门店模块时屏蔽【门店编码】【门店名称】
                MetaDataProcessor.SetReportGroupVisibility(new List<string>() { "DI_RunShopAnalysisRpt:Store_id" }, true);

            }
            else //说明未启用 单店或连锁店模式
            {
                // Commas become ";" separators, and dots also become "_" for report columns but
                // stay for search conditions. So "Store.f1,Store.f2" yields "Store_f1;Store_f2"
                // and "Store.f1;Store.f2". Replace is called directly, so the result must not be
                // null.
                string strUDF = ServiceFactory.getService<INewUserDefineFieldsService>().GetUserDefineFields("Store", "StoreDTO", "Store", ".", UserDefineFieldsEnum.NormalField);
                //报表属性页前操作:控制无门店档案时【店铺编码】【店铺名称】不可见
                MetaDataProcessor.SetReportPropertyVisibility(new List<string>() { "DI_RunShopAnalysisRpt:Store_code;Store_name"
                                                                                       + ";" + strUDF.Replace(",", ";").Replace(".", "_") }, false);
                //报表查询条件：无门店模块时屏蔽【门店信息］
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>() { "DI_RunShopAnalysisRpt:Store.code;Store.name"
                                                                                                + ";" + strUDF.Replace(",", ";")  }, false);
                //报表分组：无门店模块时屏蔽【门店编码】【门店名称】
                MetaDataProcessor.SetReportGroupVisibility(new List<string>() { "DI_RunShopAnalysisRpt:Store_id" }, false);
            }
        }
    }
}
