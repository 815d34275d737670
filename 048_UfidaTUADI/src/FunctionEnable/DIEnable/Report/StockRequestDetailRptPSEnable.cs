/*
 * Sets the purchase-quantity columns of DI_StockRequestDetailRpt from the PS switch. The
 * base-quantity column depends on PS alone, while the sub-quantity column needs PS and the
 * multi-unit option together.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.DI.FunctionEnable.DIEnable.Report
{
    public class StockRequestDetailRptPSEnable : AbstractDIFunctionEnableForReport
    {
        public override void VoucherDetailsOperator(AbstractOperator o)
        {
            // This flag holds whether PS is enabled, and it drives both visibility calls below.
            bool unDistribution = BusinessContext.Current.
                    AccountInfo.IsFunctionEnable("PS");

            bool isUsedMultiUnit = StringDefine.String1.Equals
                (MetaDataProcessor.GetProperty("UA",
                "HaveUsedMultiUnit"));


            List<string> propertyNames = new List<string>()
            {
                "DI_StockRequestDetailRpt:StockRequestDetailDTO_totalpurchasequantity" 
            };

            MetaDataProcessor.SetReportPropertyVisibility(propertyNames, unDistribution);
            // The list is cleared and reused so the second call affects only the sub-quantity
            // column.
            propertyNames.Clear();

            bool subQuantityVisible = false;
            if (unDistribution && isUsedMultiUnit)
            {
                subQuantityVisible = true;
            }

            propertyNames.Add("DI_StockRequestDetailRpt:StockRequestDetailDTO_totalpurchasequantity2");
            MetaDataProcessor.SetReportPropertyVisibility(propertyNames, subQuantityVisible);

            // The base hook is empty, so this call adds nothing.
            base.VoucherDetailsOperator(o);
        }

    }
}
