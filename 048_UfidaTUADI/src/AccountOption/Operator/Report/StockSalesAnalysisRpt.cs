/*
 * Implements IDIAccountOption for the sales purchase inventory analysis report with every operator
 * method empty. No account option adds columns, filters, groups or precision entries to the
 * AbstractOperator passed in.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.DI.DTO.Report;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.DI.AccountOption.Operator.Report
{
    /// <summary>
    /// 销售采购存货分析表报表
    /// </summary>
    public class StockSalesAnalysisRpt : IDIAccountOption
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

        /// <summary>
        /// Resolves IAccountOptionService from the service factory on each call and returns the
        /// account information record for the given system id and property name as GetAccountInfo
        /// produces it, without checking or caching the result.
        /// </summary>
        private AccInformationDTO GetProperty(string sysId, string property) {
            var service = EAP.Aop.ServiceFactory.getService<IAccountOptionService>();
            return service.GetAccountInfo(sysId, property);
        }
    }
}
