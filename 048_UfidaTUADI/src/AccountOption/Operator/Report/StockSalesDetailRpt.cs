/*
 * Implements IDIAccountOption for the DI_StockSalesDetailRpt report. The class has no access
 * modifier, so it is internal to its assembly. ExchangRateOperator is the only method with a body,
 * so the exchange-rate option is the only one that changes this report.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.DI.DTO.Report;

namespace Ufida.T.UA.DI.AccountOption.Operator.Report
{
    /// <summary>
    /// 销售采购存货明细表报表
    /// </summary>
    class StockSalesDetailRpt :IDIAccountOption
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
            // Adds just the change-rate column of StockSalesReportDetailDTO. Here the column is
            // listed without regard to the multi-unit property.
            o.ReportPropertyVisibility.Add("DI_StockSalesDetailRpt:StockSalesReportDetailDTO_changerate");
        }

        public void InventoryClassOperator(AbstractOperator o)
        {
        }

        public void MultiMarketingOperator(AbstractOperator o)
        {
        }

        public void MultiUnitOperator(AbstractOperator o)
        {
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
