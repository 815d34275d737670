/*
 * Shows the purchase-related columns and the IsPurchase search condition of
 * DI_StockRequestExecuteRpt only when PS is enabled. The sub-quantity columns also require the
 * multi-unit option. Both hooks read the two flags captured when the instance is built.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base;

namespace Ufida.T.UA.DI.FunctionEnable.DIEnable.Report
{
    public class StockRequestExecuteRptPSEnable : AbstractDIFunctionEnableForReport
    {
        /// <summary>
        /// Field initializers run at construction, so both flags reflect the account state when the
        /// object is created, not when a hook is later called.
        /// </summary>
        bool isPS = BusinessContext.Current.
                    AccountInfo.IsFunctionEnable("PS");
        bool isUsedMultiUnit = StringDefine.String1.Equals
                (MetaDataProcessor.GetProperty("UA",
                "HaveUsedMultiUnit"));
        public override void VoucherDetailsOperator(AbstractOperator o)
        {
            List<string> propertyNames = new List<string>()
            {
                "DI_StockRequestExecuteRpt:PurchaseOrderCode;",
                "DI_StockRequestExecuteRpt:PurchaseColumn;",
                "DI_StockRequestExecuteRpt:TotalPurchaseBaseQuantity;",
                "DI_StockRequestExecuteRpt:NoPurchaseAmount;",
                "DI_StockRequestExecuteRpt:NoPurchaseBaseQuantity;",
                 "DI_StockRequestExecuteRpt:HasPurchaseAmount;"
            };
            
            MetaDataProcessor.SetReportPropertyVisibility(propertyNames, isPS);
            
            // Clearing the list lets it carry only the two sub-quantity columns into the second
            // call.
            propertyNames.Clear();

            propertyNames.Add("DI_StockRequestExecuteRpt:TotalPurchaseSubQuantity;");
            propertyNames.Add("DI_StockRequestExecuteRpt:NoPurchaseSubQuantity;");

            // Example: PS on but HaveUsedMultiUnit not equal to StringDefine.String1 shows the six
            // purchase columns and hides both sub-quantity ones.
            bool subQuantityVisible = false;
            if (isPS && isUsedMultiUnit)
            {
                subQuantityVisible = true;
            }

            MetaDataProcessor.SetReportPropertyVisibility(propertyNames, subQuantityVisible);
            base.VoucherDetailsOperator(o);
        }

        public override void SearchOperator(AbstractOperator o)
        {
            MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>()
                {
                    "DI_StockRequestExecuteRpt:IsPurchase",
                  }, isPS);
            base.SearchOperator(o);
        }

    }
}
