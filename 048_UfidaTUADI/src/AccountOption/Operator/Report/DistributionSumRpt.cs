/*
 * Lists the distribution summary report fields that the multi-unit account option brings into
 * play. MultiUnitOperator is the only method here with a body, and it appends a single entry to
 * the operator's ReportPropertyVisibility list, so every other option leaves this report
 * unchanged.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.DI.DTO.Report;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.Aop;

namespace Ufida.T.UA.DI.AccountOption.Operator.Report
{
    /// <summary>
    /// 配送汇总表
    /// </summary>
    public class DistributionSumRpt : IDIAccountOption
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
        }

        public void MultiMarketingOperator(AbstractOperator o)
        {
        }

        public void MultiUnitOperator(AbstractOperator o)
        {
            // The report key in this entry is DI_DistributionSummaryRpt rather than the class
            // name, and the secondary-unit fields carry the DistributionDetailDTO_ prefix; six
            // field names follow the colon.
            o.ReportPropertyVisibility.Add("DI_DistributionSummaryRpt:SubUnit_name;DistributionDetailDTO_SubQuantity;DistributionDetailDTO_totalstockoutquantity2;DistributionDetailDTO_totaltransquantity2;DistributionDetailDTO_totalstockinquantity2;DistributionDetailDTO_differencequantity2");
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
