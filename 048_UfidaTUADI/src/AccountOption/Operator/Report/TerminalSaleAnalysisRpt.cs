/*
 * Declares the account-option behaviour of the DI_TerminalSaleAnalysisRpt report. Only the
 * multi-unit callback acts, registering two columns whose visibility follows the multi-unit
 * option. Every other IDIAccountOption callback, quantity precision included, is an empty
 * statement.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.DI.AccountOption.Operator.Report
{
    public class TerminalSaleAnalysisRpt : IDIAccountOption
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
        /// <summary>
        /// 是否显示【下单单位】和【下单单位换算率】两列
        /// </summary>
        /// <param name="o"></param>
        public void MultiUnitOperator(AbstractOperator o)
        {
            // One entry names the report and both properties separated by a semicolon, with no
            // trailing semicolon. No account state is read here, so the same entry is added in
            // every account.
            o.ReportPropertyVisibility.Add("DI_TerminalSaleAnalysisRpt:InventorySubUnitName;UnitByInventorySubUnit");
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
            ;
        }
    }
}
