/*
 * Declares which fields of the DI_StockRequestExecuteRpt report the inventory-class,
 * multi-marketing, multi-unit and quantity-precision account options bring into play. These
 * methods append report-key:field strings to the AbstractOperator's lists. The exception is the
 * purchase sub-quantities, whose visibility is set directly through MetaDataProcessor from two
 * flags cached at construction. Field names in this report use their own spelling, such as
 * IDInventoryClass and SubQuantity, rather than the DTO_-prefixed names of the other reports.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.DI.DTO.Report;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.BAP.Base;

namespace Ufida.T.UA.DI.AccountOption.Operator.Report
{
    /// <summary>
    /// 补货执行表报表
    /// </summary>
    public class StockRequestExecuteRpt : IDIAccountOption
    {
        /// <summary>
        /// Both flags are read once when the instance is constructed, so BusinessContext.Current
        /// and the UA metadata must be available then. MultiUnitOperator uses these cached values,
        /// not fresh reads.
        /// </summary>
        private bool isPS = BusinessContext.Current.AccountInfo.IsFunctionEnable("PS");
        private bool isUsedMultiUnit = "1".Equals(MetaDataProcessor.GetProperty("UA", "HaveUsedMultiUnit"));
        public void BarCodeOperator(AbstractOperator o)
        {
        }

        public void PurchaseDemandAnalyseOperator(AbstractOperator o)
        {
        }

        public void ChangeRatePrecisionOperator(AbstractOperator o)
        {
        }

        public void ConcreteSAWorkflowControl(AbstractOperator o)
        {
        }

        public void CurrencyOperator(AbstractOperator o)
        {
        }

        public void ExchangRateOperator(AbstractOperator o)
        {
        }

        public void InventoryClassOperator(AbstractOperator o)
        {
            o.ReportPropertyVisibility.Add("DI_StockRequestExecuteRpt:InventoryClass");
            o.FilterConditionVisibilityByFieldName.Add("DI_StockRequestExecuteRpt:Inventory.IDInventoryClass");
            o.ReportGroupVisibility.Add("DI_StockRequestExecuteRpt:IDInventoryClass;");
            // The inventory-class filter field is registered twice: as a plain filter condition
            // and in the category-tree reference list.
            o.FilterConditionRefCategoryTreeVisiblityByFieldName.Add("DI_StockRequestExecuteRpt:Inventory.IDInventoryClass");
        }

        public void MultiMarketingOperator(AbstractOperator o)
        {
            o.ReportPropertyVisibility.Add("DI_StockRequestExecuteRpt:MarketingOrgan;");
            o.FilterConditionVisibilityByFieldName.Add("DI_StockRequestExecuteRpt:StockRequest.IdmarketingOrgan;");
            o.FilterConditionVisibilityByFieldName.Add("DI_StockRequestExecuteRpt:ContainChild;");
            o.ReportGroupVisibility.Add("DI_StockRequestExecuteRpt:IDMarketingOrgan;");
        }

        public void MultiUnitOperator(AbstractOperator o)
        {
            o.ReportPropertyVisibility.Add("DI_StockRequestExecuteRpt:SubName;SubQuantity;TotalDistributionSubQuantity;NoDistributionSubQuantity;TotalStockOutSubQuantity;NoStockOutSubQuantity;TotalStockInSubQuantity;NoStockInSubQuantity");
            List<string> fields = new List<string>();
            fields.Clear();
            // Each purchase field is a separate entry carrying the report key prefix, and both
            // receive the same visibility value. PS on with multi-unit "1" shows them; any other
            // combination hides them.
            fields.Add("DI_StockRequestExecuteRpt:TotalPurchaseSubQuantity;");
            fields.Add("DI_StockRequestExecuteRpt:NoPurchaseSubQuantity;");
            bool showVisible = false;
            if (isPS && isUsedMultiUnit) {
                showVisible = true;
            }
            MetaDataProcessor.SetReportPropertyVisibility(fields, showVisible);
        }

        public void PartnerClassOperator(AbstractOperator o)
        {
        }

        public void PriceIntegerationOperator(AbstractOperator o)
        {
        }

        public void PricePrecisionOperato(AbstractOperator o)
        {
        }

        public void ProjectClassOperator(AbstractOperator o)
        {
        }

        public void QuantityPrecisionOperator(AbstractOperator o)
        {
            // Precision is applied to each base and sub-quantity pair of this report: totals and
            // remaining amounts for purchase, distribution, stock out and stock in, plus
            // BaseQuantity and SubQuantity.
            o.ReportPropertyPrecision.Add("DI_StockRequestExecuteRpt:TotalPurchaseBaseQuantity;TotalPurchaseSubQuantity;NoPurchaseBaseQuantity;NoPurchaseSubQuantity;TotalDistributionBaseQuantity;TotalDistributionSubQuantity;NoDistributionBaseQuantity;NoDistributionSubQuantity;TotalStockOutBaseQuantity;TotalStockOutSubQuantity;NoStockOutBaseQuantity;NoStockOutSubQuantity;TotalStockInBaseQuantity;TotalStockInSubQuantity;NoStockInBaseQuantity;NoStockInSubQuantity;BaseQuantity;SubQuantity;"); 
        }
    }
}
