/*
 * Shows or hides the store, terminal type and retail unit fields of DI_TerminalSaleAnalysisRpt
 * according to whether SCMOption reports a retail option on, and returns early when the data
 * status is Notcustom. With retail on, it builds the visible column and search-condition strings
 * from fixed store and terminal type fields, plus the store user-defined fields that IStore
 * reports as active. It also adds the retail unit columns when HaveUsedMultiUnit is "1". With
 * retail off, it hides the fixed fields, the retail unit columns and the store's user-defined
 * fields from INewUserDefineFieldsService. Grouping by Header_idstore and TerminalTypeEnumItem_Id
 * follows the same switch.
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
using Ufida.T.SCM.Base;

namespace Ufida.T.UA.DI.FunctionEnable.REEnable.Report
{
    /// <summary>
    /// 终端销售分析表(TerminalSaleAnalysisRpt)
    /// </summary>
    class TerminalSaleAnalysisRptREEnable : AbstractREFunctionEnableForReport
    {
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            if (dataStatus == DataStatus.Notcustom)
            {
                return;
            }

            bool reoption = SCMOption.IsFunctionEnableREorNewRE() || SCMOption.IsOpenBCRetailStatus();

            if (reoption)
            {
                StringBuilder columnNameStr = new StringBuilder("DI_TerminalSaleAnalysisRpt:Store_code;Store_name;TerminalTypeEnumItem_name;");
                StringBuilder findConditionStr = new StringBuilder("DI_TerminalSaleAnalysisRpt:Store.code;Store.name;TerminalTypeEnumItem.id;");

                string strUDF = ServiceFactory.getService<IStore>().GetUserDefineActiveState();
                if (!string.IsNullOrEmpty(strUDF))
                {
                    // Each active field goes into both strings, with "_" for columns and "." for
                    // conditions; example: "f1" appends "Store_f1;" and "Store.f1;".
                    foreach (string s in strUDF.Split(','))
                    {
                        columnNameStr.Append("Store_" + s + ";");
                        findConditionStr.Append("Store." + s + ";");
                    }
                }

                AccInformationDTO accountInfoDTO1 = ServiceFactory.getService<Ufida.T.SM.AccountOption.Interface.IAccountOptionService>().GetAccountInfo("UA", "HaveUsedMultiUnit");
                bool hasuseMuti = (accountInfoDTO1.Value == "1");
                // The retail unit columns are shown only when multi-unit is in use, but the other
                // branch hides them regardless of that option.
                if (hasuseMuti)
                {
                    columnNameStr.Append("UnitByRetail_name;");
                    columnNameStr.Append("UnitByRetailQuantity;");
                }

                //报表属性页前操作:控制无门店档案时行【店铺编码】【店铺名称】可见
                MetaDataProcessor.SetReportPropertyVisibility(new List<string>() { columnNameStr.ToString() }, true);
                //报表查询条件：无门店模块时屏蔽【门店信息］
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>() { findConditionStr.ToString() }, true);
                //报表分组：无门店模块时屏蔽【门店编码】【门店名称】
                MetaDataProcessor.SetReportGroupVisibility(new List<string>() { "DI_TerminalSaleAnalysisRpt:Header_idstore;TerminalTypeEnumItem_Id" }, true);
            }
            else //说明未启用店铺
            {
                string strUDF = ServiceFactory.getService<INewUserDefineFieldsService>().GetUserDefineFields("Store", "StoreDTO", "Store", ".", UserDefineFieldsEnum.NormalField);
                // The leading ";" is added only for a non-empty result, so an empty one joins
                // "Store_name" straight to ";TerminalTypeEnumItem_name;" with no empty entry.
                // Example: "Store.f1" gives
                // "...Store_name;Store_f1;TerminalTypeEnumItem_name;UnitByRetail_name;UnitByRetailQuantity".
                if (!string.IsNullOrEmpty(strUDF))
                {
                    strUDF = ";" + strUDF;
                }
                //报表属性页前操作:控制无门店档案时【店铺编码】【店铺名称】不可见
                MetaDataProcessor.SetReportPropertyVisibility(new List<string>() { "DI_TerminalSaleAnalysisRpt:Store_code;Store_name"
                                                                                       + strUDF.Replace(",", ";").Replace(".", "_") + ";TerminalTypeEnumItem_name;"
                                                                                       + "UnitByRetail_name;UnitByRetailQuantity" }, false);
                //报表查询条件：无门店模块时屏蔽【门店信息］
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>() { "DI_TerminalSaleAnalysisRpt:Store.code;Store.name"
                                                                                                + strUDF.Replace(",", ";") + ";TerminalTypeEnumItem.id" }, false);
                //报表分组：无门店模块时屏蔽【门店编码】【门店名称】
                MetaDataProcessor.SetReportGroupVisibility(new List<string>() { "DI_TerminalSaleAnalysisRpt:Header_idstore;TerminalTypeEnumItem_Id" }, false);
            }

        }
    }
}
