/*
 * Adjusts the DI_DistributionDetailRpt report from the Stock switch, the SA workflow option and
 * the incoming option value. It first picks one of three reference filters for the source voucher
 * type search condition. It then shows or hides the source voucher type and code columns and
 * conditions together.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.UA.DI.FunctionEnable.DIEnable;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.DI.FunctionEnable.PSEnable.Report
{
    class DistributionDetailRptPSEnable : AbstractDIFunctionEnableForReport
    {
         public override void Operate(AccInformationDTO accountInfoDto, DataStatus dataStatus)
           {
            if (dataStatus == DataStatus.UnSetAble)
            {
                return;
            }

            // The incoming option value is the third input, and it must equal "1" for either
            // workflow branch to apply.
            bool saOpen = accountInfoDto.Value == "1";
            bool isStockEnable = Ufida.T.BAP.Base.BusinessContext.Current.AccountInfo.IsFunctionEnable("Stock");
            List<string> propertyNames = new List<string>();

            bool psWorkFlow = MetaDataProcessor.GetProperty("SA",
                    "SAWorkflow") == StringDefine.String1;

            // Example: Stock on, workflow on and value "1" pick the Stock filter, while Stock on
            // with workflow off falls through to the noSale filter.
            if (isStockEnable && psWorkFlow && saOpen)
            {
                propertyNames.Add("DI_DistributionDetailRpt:DistributionDetailDTO.idsourcevouchertype::Key@Key_DistributionDetailRpt_Stock_VoucherTypeDTO_RefWhere");
            }
            else if (!isStockEnable && psWorkFlow && saOpen)
            {
                propertyNames.Add("DI_DistributionDetailRpt:DistributionDetailDTO.idsourcevouchertype::Key@Key_DistributionDetailRpt_noStock_VoucherTypeDTO_RefWhere");
            }
            else
            {
                propertyNames.Add("DI_DistributionDetailRpt:DistributionDetailDTO.idsourcevouchertype::Key@Key_DistributionDetailRpt_noSale_VoucherTypeDTO_RefWhere");
            }

            MetaDataProcessor.SetFindConditionEnumRefWhereByFieldName(propertyNames);

            // The columns are hidden only when Stock is off and either the workflow or the option
            // is off; with Stock on they are always shown.
            if (!isStockEnable && (!psWorkFlow || accountInfoDto.Value != StringDefine.String1))
            {
                MetaDataProcessor.SetReportPropertyVisibility(new List<string>()
            {
              "DI_DistributionDetailRpt:SourceVoucherType_name;DistributionDetailDTO_sourcevouchercode"
            }, false);

                MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>()
            {
              "DI_DistributionDetailRpt:DistributionDetailDTO.idsourcevouchertype;DistributionDetailDTO.sourcevouchercode"
            }, false);
                // The early return keeps the show calls below from undoing the hide.
                return;
            }
            MetaDataProcessor.SetReportPropertyVisibility(new List<string>()
            {
              "DI_DistributionDetailRpt:SourceVoucherType_name;DistributionDetailDTO_sourcevouchercode"
            }, true);
            MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>()
            {
              "DI_DistributionDetailRpt:DistributionDetailDTO.idsourcevouchertype;DistributionDetailDTO.sourcevouchercode"
            }, true);

        }
    }
}
