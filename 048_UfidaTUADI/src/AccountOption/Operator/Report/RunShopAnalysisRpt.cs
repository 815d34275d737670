/*
 * Registers the DI_RunShopAnalysisRpt report columns that follow the account's quantity precision
 * setting. Every other IDIAccountOption callback is an empty statement and leaves the passed
 * AbstractOperator untouched.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.DI.AccountOption.Operator.Report
{
    public class RunShopAnalysisRpt : IDIAccountOption
    {
        public void BarCodeOperator(AbstractOperator o)
        {
            ;
        }

        public void ChangeRatePrecisionOperator(AbstractOperator o)
        {
            ;
        }

        public void ConcreteSAWorkflowControl(AbstractOperator o)
        {
            ;
        }

        public void CurrencyOperator(AbstractOperator o)
        {
            ;
        }

        public void ExchangRateOperator(AbstractOperator o)
        {
            ;
        }

        public void InventoryClassOperator(AbstractOperator o)
        {
            ;
        }

        public void PurchaseDemandAnalyseOperator(AbstractOperator o)
        {
            ;
        }

        public void MultiMarketingOperator(AbstractOperator o)
        {
            ;
        }

        public void MultiUnitOperator(AbstractOperator o)
        {
            ;
        }

        public void PartnerClassOperator(AbstractOperator o)
        {
            ;
        }

        public void PricePrecisionOperato(AbstractOperator o)
        {
            ;
        }

        public void PriceIntegerationOperator(AbstractOperator o)
        {
            ;
        }

        public void ProjectClassOperator(AbstractOperator o)
        {
            ;
        }
        /// <summary>
        /// 数量类字段精度控制
        /// </summary>
        /// <param name="o"></param>
        public void QuantityPrecisionOperator(AbstractOperator o)
        {
            // The report key and the field list are joined as key:field;field;, so the entry built
            // is
            // DI_RunShopAnalysisRpt:RunShopRecordDTO_orderQuantity;RunShopRecordDTO_orderQuantitySub;RunShopRecordDTO_saleQuantitySub;RunShopRecordDTO_stockQuantitySub;
            // with a trailing semicolon.
            string reportName_Me = "DI_RunShopAnalysisRpt";
            string property = "RunShopRecordDTO_orderQuantity;RunShopRecordDTO_orderQuantitySub;";
            property += "RunShopRecordDTO_saleQuantitySub;";
            property += "RunShopRecordDTO_stockQuantitySub;";
            // Only orderQuantity appears in its base form; the sale and stock quantities are
            // listed only as their Sub columns.
            o.ReportPropertyPrecision.Add(reportName_Me + ":" + property);
        }
    }
}
