/*
 * Declares which fields of the DI_DistributionDetailRpt report each account option brings into
 * play. Each IDIAccountOption method receives an AbstractOperator and appends entries to its
 * ReportPropertyVisibility, FilterConditionVisibilityByFieldName or ReportGroupVisibility lists.
 * Methods with empty bodies add nothing for their option. Every entry is the report key, a colon,
 * then one or more field names separated by semicolons. The class holds no state, so its methods
 * can run in any order and each call only appends.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.DI.DTO.Report;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.Base;

namespace Ufida.T.UA.DI.AccountOption.Operator.Report
{
    /// <summary>
    /// 配送明细表报表
    /// </summary>
    public class DistributionDetailRpt : IDIAccountOption
    {
        public void BarCodeOperator(AbstractOperator o)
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
            // Only the change-rate column is registered here; the same column is also named in
            // MultiUnitOperator's list, so both options refer to it.
            o.ReportPropertyVisibility.Add("DI_DistributionDetailRpt:DistributionDetailDTO_changerate");
        }

        public void InventoryClassOperator(AbstractOperator o)
        {
            o.ReportPropertyVisibility.Add("DI_DistributionDetailRpt:InventoryClass_name");
            // The filter field is addressed by entity path (Inventory.idinventoryclass), while the
            // column and the grouping entry use DTO-style names (InventoryClass_name,
            // InventoryClass_id).
            o.FilterConditionVisibilityByFieldName.Add("DI_DistributionDetailRpt:Inventory.idinventoryclass");
            o.ReportGroupVisibility.Add("DI_DistributionDetailRpt:InventoryClass_id;");
        }

        public void PurchaseDemandAnalyseOperator(AbstractOperator o)
        {
        }

        public void MultiMarketingOperator(AbstractOperator o)
        {
            o.ReportPropertyVisibility.Add("DI_DistributionDetailRpt:MarketingOrgan_Name;");
            o.FilterConditionVisibilityByFieldName.Add("DI_DistributionDetailRpt:Distribution.idmarketingorgan;");
            o.FilterConditionVisibilityByFieldName.Add("DI_DistributionDetailRpt:ContainChildrenMarketingOrgan;");
        }

        public void MultiUnitOperator(AbstractOperator o)
        {
            o.ReportPropertyVisibility.Add("DI_DistributionDetailRpt:Unit2_name;DistributionDetailDTO_quantity2;DistributionDetailDTO_changerate;DistributionDetailDTO_compositionquantity;DistributionDetailDTO_totalstockoutquantity2;DistributionDetailDTO_totaltransquantity2;DistributionDetailDTO_totalstockinquantity2;DistributionDetailDTO_differencequantity2");
        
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
            o.FilterConditionVisibilityByFieldName.Add("DI_DistributionDetailRpt:Project.idclass");
        }

        public void QuantityPrecisionOperator(AbstractOperator o)
        {
        }
    }
}
