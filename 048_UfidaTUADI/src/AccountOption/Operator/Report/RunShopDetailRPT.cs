/*
 * Configures the DI_RunShopDetailRpt report for account options. It decides whether the
 * orderQuantitySub column may be displayed, and it registers four quantity columns for quantity
 * precision. Display is decided from three account states read at call time: distribution enabled,
 * retail interface or new retail active, and the HaveUsedMultiUnit flag. The result is handed to
 * the operator as a SQL UPDATE rather than as a list entry. The remaining IDIAccountOption
 * callbacks are empty.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base;
using Ufida.T.SCM.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.DI.AccountOption.Operator.Report
{
    public class RunShopDetailRPT : IDIAccountOption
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
        /// 是否显示“下单件数（基本）”列
        /// </summary>
        /// <param name="o"></param>
        public void MultiUnitOperator(AbstractOperator o)
        {
            // The column shows only when distribution or retail is on and multi-unit has been
            // used. For example, distribution off, retail on and HaveUsedMultiUnit "1" gives
            // canDisplay=1, while the same with "0" gives 0 whatever the other two are.
            bool isDistributionEnabled = BusinessContext.Current.AccountInfo.IsFunctionEnable("Distribution");
            bool isSCREandNewRE = SCMOption.IsFunctionEnableREorNewRE() || SCMOption.IsOpenBCRetailStatus();//当零售接口或新零售
            AccInformationDTO dto = ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("UA", "HaveUsedMultiUnit");
            // The value is compared as a string with ==, so any Value other than exactly "1",
            // including null, counts as not used.
            bool _haveUsedMultiUnit = "1" == dto.Value;
            string sql = string.Empty;
            if ((isDistributionEnabled || isSCREandNewRE) && _haveUsedMultiUnit)
            {
                sql = "UPDATE dbo.eap_reporttablecol SET canDisplay=1 WHERE fieldName='RunShopRecordDTO_orderQuantitySub'";
            }
            else
            {
                sql = "UPDATE dbo.eap_reporttablecol SET canDisplay=0 WHERE fieldName='RunShopRecordDTO_orderQuantitySub'";
            }
            // Both branches assign sql, so the statement passed on is never empty; it is handed to
            // the operator and not executed in this method.
            o.SetOptionOperatorSql(sql);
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
            // Same entry format as the analysis report, keyed DI_RunShopDetailRpt, giving
            // DI_RunShopDetailRpt:RunShopRecordDTO_orderQuantity;... with a trailing semicolon.
            string reportName_Me = "DI_RunShopDetailRpt";
            string property = "RunShopRecordDTO_orderQuantity;RunShopRecordDTO_orderQuantitySub;";
            property += "RunShopRecordDTO_saleQuantitySub;";
            property += "RunShopRecordDTO_stockQuantitySub;";
            o.ReportPropertyPrecision.Add(reportName_Me + ":" + property);
        }
    }
}
