/*
 * Shows or hides the store columns, store search conditions and store grouping of
 * DI_DistributionSummaryRpt depending on whether the account option value is "1". It also updates
 * the IsSystem flag of the report's Store.code row in eap_reportcarrieditem to match. When the
 * value is "1", store user-defined fields that IStore reports as active are added to the search
 * conditions. Otherwise, the store's user-defined fields from INewUserDefineFieldsService are
 * added to the hidden columns and conditions. Nothing happens when the data status is Notcustom.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.Base;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Sql.sqlBuilder;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.AA.DR.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.SystemObject;

namespace Ufida.T.UA.DI.FunctionEnable.REEnable.Report
{
    /// <summary>
    /// 配送汇总表(DistributionSumRpt)
    /// </summary>
    public class DistributionSumRptREEnable : AbstractREFunctionEnableForReport
    {
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            if (dataStatus == DataStatus.Notcustom)
            {
                return;
            }
            //说明已启用单店或连锁店模式
            if (accountInfoDTO.Value == "1")
            {
                StringBuilder findConditionPreOperator = new StringBuilder("DI_DistributionSummaryRpt:Store.code;Store.name;");
                string strUDF = ServiceFactory.getService<IStore>().GetUserDefineActiveState();
                if (!string.IsNullOrEmpty(strUDF))
                {
                    // Example: an active-state value such as "f1,f2" extends the string to
                    // "DI_DistributionSummaryRpt:Store.code;Store.name;Store.f1;Store.f2;".
                    foreach (string s in strUDF.Split(','))
                    {
                        findConditionPreOperator.Append("Store." + s + ";");
                    }
                }
                //报表属性页前操作:控制无门店档案时行【店铺编码】【店铺名称】可见
                MetaDataProcessor.SetReportPropertyVisibility(new List<string>() { "DI_DistributionSummaryRpt:Store_code;Store_name" }, true);
                //报表查询条件：无门店模块时屏蔽【门店信息］
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>() { findConditionPreOperator.ToString() }, true);
                //报表分组：无门店模块时屏蔽【门店编码】【门店名称】
                MetaDataProcessor.SetReportGroupVisibility(new List<string>() { "DI_DistributionSummaryRpt:Store_id" }, true);

                // IsSystem is set to 0 here and to 1 in the other branch; the session is closed in
                // finally even if the update throws.
                string sql = "UPDATE [eap_reportcarrieditem] SET IsSystem = 0 WHERE [ReportName] in ('DI_DistributionSummaryRpt') and [ColumnName] in ('Store.code')";
                DBSession session = DBSessionFactory.getDBSession();
                try
                {
                    session.executeNonQuery(sql);
                }
                finally
                {
                    session.close();
                }
            }
            else //说明未启用 单店或连锁店模式
            {
                // The result must not be null, since Replace is called on it directly, and an
                // empty result leaves a trailing ";" on both hide strings. Example:
                // "Store.f1,Store.f2" becomes "Store_f1;Store_f2" for report columns and
                // "Store.f1;Store.f2" for search conditions.
                string strUDF = ServiceFactory.getService<INewUserDefineFieldsService>().GetUserDefineFields("Store", "StoreDTO", "Store", ".", UserDefineFieldsEnum.NormalField);
                //报表属性页前操作:控制无门店档案时【店铺编码】【店铺名称】不可见
                MetaDataProcessor.SetReportPropertyVisibility(new List<string>() { "DI_DistributionSummaryRpt:Store_code;Store_name"
                                                                                       + ";" + strUDF.Replace(",", ";").Replace(".", "_") }, false);
                //报表查询条件：无门店模块时屏蔽【门店信息］
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>() { "DI_DistributionSummaryRpt:Store.code;Store.name"
                                                                                                + ";" + strUDF.Replace(",", ";")  }, false);
                //报表分组：无门店模块时屏蔽【门店编码】【门店名称】
                MetaDataProcessor.SetReportGroupVisibility(new List<string>() { "DI_DistributionSummaryRpt:Store_id" }, false);

                string sql = "UPDATE [eap_reportcarrieditem] SET IsSystem = 1 WHERE [ReportName] in ('DI_DistributionSummaryRpt') and [ColumnName] in ('Store.code')";
                DBSession session = DBSessionFactory.getDBSession();
                try
                {
                    session.executeNonQuery(sql);
                }
                finally
                {
                    session.close();
                }
            }
        }
    }
}
