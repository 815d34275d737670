/*
 * Declares which fields of the DI_DistributionSummaryAnalysisRpt report the inventory-class,
 * multi-marketing and multi-unit account options bring into play. Each of these methods appends
 * report-key:field strings to the visibility lists of the AbstractOperator it receives. The
 * remaining methods are empty, so their options leave the report unchanged. No state is kept
 * between calls.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.DI.DTO.Report;

namespace Ufida.T.UA.DI.AccountOption.Operator.Report
{
    /// <summary>
    /// 配送占比分析表报表
    /// </summary>
    public class DistributionSummaryAnalysisRpt : IDIAccountOption
    {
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
            o.ReportPropertyVisibility.Add("DI_DistributionSummaryAnalysisRpt:InventoryClass_name");
            o.FilterConditionVisibilityByFieldName.Add("DI_DistributionSummaryAnalysisRpt:Inventory.idinventoryclass");
            o.ReportGroupVisibility.Add("DI_DistributionSummaryAnalysisRpt:InventoryClass_id;");
        }

        public void MultiMarketingOperator(AbstractOperator o)
        {
            // The multi-marketing option contributes four entries: the organ name column, two
            // filter conditions (the organ field and the ContainChildrenMarketingOrgan switch),
            // and grouping by MarketingOrganDTO_id.
            o.ReportPropertyVisibility.Add("DI_DistributionSummaryAnalysisRpt:MarketingOrgan_Name;");
            o.FilterConditionVisibilityByFieldName.Add("DI_DistributionSummaryAnalysisRpt:Distribution.idmarketingorgan;");
            o.FilterConditionVisibilityByFieldName.Add("DI_DistributionSummaryAnalysisRpt:ContainChildrenMarketingOrgan;");
            o.ReportGroupVisibility.Add("DI_DistributionSummaryAnalysisRpt:MarketingOrganDTO_id;");
        }

        public void MultiUnitOperator(AbstractOperator o)
        {
            // Seven fields in one entry: the SubUnit_Name label, sub-quantities named after sale
            // order, stock request, distribution, dispatch voucher and other receive voucher, and
            // DifferenceSubQuantity.
            o.ReportPropertyVisibility.Add("DI_DistributionSummaryAnalysisRpt:SaleOrderSubQuantity;SubUnit_Name;StockRequestSubQuantity;DistributionSubQuantity;DispatchVoucherSubQuantity;OtherReceiveVoucherSubQuantity;DifferenceSubQuantity");
        }

        public void PartnerClassOperator(AbstractOperator o)
        {
        }

        public void PricePrecisionOperato(AbstractOperator o)
        {
        }

        public void PriceIntegerationOperator(AbstractOperator o)
        {
        }

        public void ProjectClassOperator(AbstractOperator o)
        {
        }

        public void QuantityPrecisionOperator(AbstractOperator o)
        {
        }
    }
}
