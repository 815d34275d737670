/*
 * Sets store visibility for DI_RunShopDetailRpt in Operate and, in PRTOperator, decides whether
 * the orderQuantitySub column can be displayed. Operate follows the account option value. "1"
 * shows the store code, name and telephone columns, the store search conditions and grouping by
 * Store_name. Any other value hides them together with the store's user-defined fields, and
 * Notcustom returns early. PRTOperator builds an UPDATE statement and hands it to the operator
 * through SetOptionOperatorSql instead of running it itself.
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
    public class RunShopDetailRptREEnable : AbstractREFunctionEnableForReport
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
                //报表属性页前操作:控制无门店档案时行【店铺编码】【店铺名称】可见
                MetaDataProcessor.SetReportPropertyVisibility(new List<string>() { "DI_RunShopDetailRpt:Store_code;Store_name;Store_Telephone" }, true);
                //报表查询条件：无门店模块时屏蔽【门店信息］
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>() { "DI_RunShopDetailRpt:Store.code;Store.name" }, true);
                //报表分组：无门店模块时屏蔽【门店编码】【门店名称】
                MetaDataProcessor.SetReportGroupVisibility(new List<string>() { "DI_RunShopDetailRpt:Store_name" }, true);
            }
            else //说明未启用 单店或连锁店模式
            {
                // Same conversion as in the sibling reports: commas become ";" and, for report
                // columns only, dots become "_".
                string strUDF = ServiceFactory.getService<INewUserDefineFieldsService>().GetUserDefineFields("Store", "StoreDTO", "Store", ".", UserDefineFieldsEnum.NormalField);
                //报表属性页前操作:控制无门店档案时【店铺编码】【店铺名称】不可见
                MetaDataProcessor.SetReportPropertyVisibility(new List<string>() { "DI_RunShopDetailRpt:Store_code;Store_name;Store_Telephone"
                                                                                       + ";" + strUDF.Replace(",", ";").Replace(".", "_") }, false);
                //报表查询条件：无门店模块时屏蔽【门店信息］
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>() { "DI_RunShopDetailRpt:Store.code;Store.name"
                                                                                                + ";" + strUDF.Replace(",", ";")  }, false);
                //报表分组：无门店模块时屏蔽【门店编码】【门店名称】
                MetaDataProcessor.SetReportGroupVisibility(new List<string>() { "DI_RunShopDetailRpt:Store_name" }, false);

            }
        }
        public override void PRTOperator(AbstractOperator o)
        {
            // Display needs the "Distribution" switch or a retail option, and in either case the
            // HaveUsedMultiUnit option must be "1".
            bool distoption = BusinessContext.Current.AccountInfo.IsFunctionEnable("Distribution");
            bool reoption = SCMOption.IsFunctionEnableREorNewRE() || SCMOption.IsOpenBCRetailStatus();
            AccInformationDTO accountInfoDTO1 = ServiceFactory.getService<Ufida.T.SM.AccountOption.Interface.IAccountOptionService>().GetAccountInfo("UA", "HaveUsedMultiUnit");
            bool hasuseMuti = (accountInfoDTO1.Value == "1");
            string sql = string.Empty;
            // Example: Distribution on, retail off and multi-unit "1" give (true | false) & true,
            // so canDisplay=1. With multi-unit "0", the result is canDisplay=0 whatever the other
            // switches are.
            if ((distoption | reoption) & hasuseMuti)
            {
                sql = "UPDATE dbo.eap_reporttablecol SET canDisplay=1 WHERE fieldName='RunShopRecordDTO_orderQuantitySub'";
            }
            else
            {
                sql = "UPDATE dbo.eap_reporttablecol SET canDisplay=0 WHERE fieldName='RunShopRecordDTO_orderQuantitySub'";
            }
            o.SetOptionOperatorSql(sql);
        }
    }
}
