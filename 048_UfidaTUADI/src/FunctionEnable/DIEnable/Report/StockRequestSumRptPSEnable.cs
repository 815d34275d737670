/*
 * Shows the base-quantity purchase column of DI_StockRequestSumRpt when PS is enabled, and its
 * sub-quantity column only when PS and the multi-unit option are both on.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base;

namespace Ufida.T.UA.DI.FunctionEnable.DIEnable.Report
{
    public class StockRequestSumRptPSEnable : AbstractDIFunctionEnableForReport
    {
        /// <summary>
        /// Both flags are computed once by field initializers at construction and then reused by
        /// VoucherDetailsOperator.
        /// </summary>
        bool isPS = BusinessContext.Current.
                    AccountInfo.IsFunctionEnable("PS");

        bool isUsedMultiUnit = StringDefine.String1.Equals
                (MetaDataProcessor.GetProperty("UA",
                "HaveUsedMultiUnit"));

        public override void VoucherDetailsOperator
            (AbstractOperator o)
        {
            MetaDataProcessor.SetReportPropertyVisibility
                (new List<string>()
               {
                   "DI_StockRequestSumRpt:StockRequestDetailDTO_totalpurchasebasequantity"
               },
                isPS);

            // Example: with PS off, both columns are hidden whatever the multi-unit value is.
            bool subQuantityVisible = false;
            if (isPS && isUsedMultiUnit)
            {
                subQuantityVisible = true;
            }

            MetaDataProcessor.SetReportPropertyVisibility
                (new List<string>()
               {
                   "DI_StockRequestSumRpt:StockRequestDetailDTO_totalpurchasesubquantity"
               },
                subQuantityVisible);

            // The base hook is empty, so this call adds nothing after the two visibility updates.
            base.VoucherDetailsOperator(o);
        }

    }
}
