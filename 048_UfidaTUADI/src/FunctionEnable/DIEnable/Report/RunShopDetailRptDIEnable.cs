/*
 * Controls the DI_RunShopDetailRpt report. Operate uses an account option value to show or hide
 * the sales and stock columns together with the matching search conditions. PRTOperator uses the
 * Distribution and retail switches and the multi-unit option to decide whether the
 * orderQuantitySub column may be displayed. The two hooks share no state.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.SCM.Base;

namespace Ufida.T.UA.DI.FunctionEnable.DIEnable.Report
{
    /// <summary>
    /// 门店巡检汇总表_DI
    /// </summary>
    public class RunShopDetailRptDIEnable : AbstractDIFunctionEnableForReport
    {
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            // Returning on UnSetAble leaves both the columns and the search conditions unchanged.
            if (dataStatus == DataStatus.UnSetAble)
            {
                return;
            }
            else
            {
                SetDefinedCarriedItemIsSystemByNamePara para = new SetDefinedCarriedItemIsSystemByNamePara();
                para.SetEnumItems(new string[] { "Partner.code"});
                para.setTableName("DI_RunShopDetailRpt");

                if (accountInfoDTO.Value == StringDefine.String1)
                {
                    MetaDataProcessor.SetReportPropertyVisibility(new List<string>() { "DI_RunShopDetailRpt:RunShopRecordDTO_saleQuantity;RunShopRecordDTO_stockQuantity;RunShopRecordDTO_stockAmount;RunShopRecordDTO_saleAmount;RunShopLineDetail_isReportSalesQuantity;RunShopLineDetail_isReportStockQuantity" }, true);
                    // Search conditions use dotted names such as RunShopRecordDTO.saleQuantity,
                    // whereas columns use underscores, and the condition list covers only the four
                    // quantity and amount fields, not the isReport flags.
                    MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>() { "DI_RunShopDetailRpt:RunShopRecordDTO.saleQuantity;RunShopRecordDTO.stockQuantity;RunShopRecordDTO.saleAmount;RunShopRecordDTO.stockAmount" }, true);
                }
                else
                {
                    MetaDataProcessor.SetReportPropertyVisibility(new List<string>() { "DI_RunShopDetailRpt:RunShopRecordDTO_saleQuantity;RunShopRecordDTO_stockQuantity;RunShopRecordDTO_stockAmount;RunShopRecordDTO_saleAmount;RunShopLineDetail_isReportSalesQuantity;RunShopLineDetail_isReportStockQuantity" }, false);
                    MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>() { "DI_RunShopDetailRpt:RunShopRecordDTO.saleQuantity;RunShopRecordDTO.stockQuantity;RunShopRecordDTO.saleAmount;RunShopRecordDTO.stockAmount" }, false);
                }
            }
        }

        /// <summary>
        /// Example: Distribution enabled but HaveUsedMultiUnit not equal to StringDefine.String1
        /// queues canDisplay=0, because multi-unit use is required alongside either switch.
        /// </summary>
        public override void PRTOperator(AbstractOperator o)
        {
            bool isDIEbale = BusinessContext.Current.AccountInfo.IsFunctionEnable("Distribution");
            bool isREEnable = SCMOption.IsFunctionEnableREorNewRE() || SCMOption.IsOpenBCRetailStatus();
            // The multi-unit flag is read through the account option service under the UA group,
            // not through MetaDataProcessor.
            AccInformationDTO accDto = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.SM.AccountOption.Interface.IAccountOptionService>().GetAccountInfo("UA", "HaveUsedMultiUnit");
            bool isUsedMultiUnit = StringDefine.String1 == accDto.Value;

            string strSql = string.Empty;

            if ((isDIEbale || isREEnable) && isUsedMultiUnit)
            {
                strSql = "UPDATE dbo.eap_reporttablecol SET canDisplay=1 WHERE fieldName='RunShopRecordDTO_orderQuantitySub'";
            }
            else
            {
                strSql = "UPDATE dbo.eap_reporttablecol SET canDisplay=0 WHERE fieldName='RunShopRecordDTO_orderQuantitySub'";
            }

            // Exactly one of the two updates is queued, and it sets the flag on every row with
            // that fieldName.
            o.SetOptionOperatorSql(strSql);
        }
    }
}
