/*
 * Declares which fields of the DI_StockRequestSumRpt report the inventory-class, multi-marketing,
 * multi-unit and project-class account options bring into play, by appending report-key:field
 * strings to the AbstractOperator's lists. In MultiUnitOperator, the distribution sub-quantity
 * column depends on the smart-replenish account option. The purchase sub-quantity visibility is
 * set directly through MetaDataProcessor from two flags cached when the instance is constructed.
 * All other methods are empty.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.DI.DTO.Report;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Base;

namespace Ufida.T.UA.DI.AccountOption.Operator.Report
{
    /// <summary>
    /// 补货汇总表
    /// </summary>
    public class StockRequestSumRpt : IDIAccountOption
    {
        /// <summary>
        /// Both flags are read once at construction. isUsedMultiUnit is true only when the UA
        /// HaveUsedMultiUnit property is exactly "1".
        /// </summary>
        bool isPS = BusinessContext.Current.AccountInfo.IsFunctionEnable("PS");
        bool isUsedMultiUnit = "1".Equals(MetaDataProcessor.GetProperty("UA", "HaveUsedMultiUnit"));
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
            o.ReportPropertyVisibility.Add("DI_StockRequestSumRpt:InventoryClass_name");
            o.FilterConditionVisibilityByFieldName.Add("DI_StockRequestSumRpt:Inventory.idinventoryclass");
            o.ReportGroupVisibility.Add("DI_StockRequestSumRpt:InventoryClass_id;");
        }

        public void MultiMarketingOperator(AbstractOperator o)
        {
            o.ReportPropertyVisibility.Add("DI_StockRequestSumRpt:MarketingOrgan_Name;");
            o.FilterConditionVisibilityByFieldName.Add("DI_StockRequestSumRpt:StockRequest.idmarketingorgan;");
            o.FilterConditionVisibilityByFieldName.Add("DI_StockRequestSumRpt:ContainChildrenMarketingOrgan;");
            o.ReportGroupVisibility.Add("DI_StockRequestSumRpt:MarketingOrgan_id;");
        }

        public void MultiUnitOperator(AbstractOperator o)
        {
            // These sub-unit columns are always added. The distribution sub-quantity is added
            // below only for smart replenish, and the purchase sub-quantity is set through
            // MetaDataProcessor.
            o.ReportPropertyVisibility.Add("DI_StockRequestSumRpt:SubUnit_name;StockRequestDetailDTO_subquantity;" +
                "StockRequestDetailDTO_totalstockoutsubquantity;" +
                "StockRequestDetailDTO_totalstockinsubquantity;StockRequestDetailDTO_differencesubQuantity;StockRequestDetailDTO_totaltranssubquantity");

            // The value must equal "1" exactly; any other value leaves the distribution
            // sub-quantity column out of the list.
            if (ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("APP", "App_lanmeria_SmartReplenish").Value == "1")
            {
                o.ReportPropertyVisibility.Add("DI_StockRequestSumRpt:StockRequestDetailDTO_totaldistributionsubquantity");
            }
            // Visibility is the AND of the cached flags. PS on with multi-unit "1" gives true; any
            // other combination gives false and hides the purchase sub-quantity column.
            MetaDataProcessor.SetReportPropertyVisibility(new List<string>() { "DI_StockRequestSumRpt:StockRequestDetailDTO_totalpurchasesubquantity" }, isPS && isUsedMultiUnit);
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
            o.FilterConditionVisibilityByFieldName.Add("DI_StockRequestSumRpt:Project.idclass");
        }

        public void QuantityPrecisionOperator(AbstractOperator o)
        {
        }
    }
}
