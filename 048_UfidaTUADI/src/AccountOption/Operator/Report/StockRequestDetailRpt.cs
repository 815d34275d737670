/*
 * Declares which fields of the DI_StockRequestDetailRpt report each account option brings into
 * play. Most methods append report-key:field strings to the lists of the AbstractOperator they
 * receive. ExchangRateOperator and the last step of MultiUnitOperator instead set visibility
 * directly through MetaDataProcessor with a computed true or false, reading the UA
 * HaveUsedMultiUnit property on each call. The isPS flag is read from BusinessContext.Current only
 * once, when an instance is constructed, so a context must be current then, and later changes to
 * the PS function are not seen by that instance.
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
    /// 补货明细
    /// </summary>
    public class StockRequestDetailRpt : IDIAccountOption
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
            // The property counts as on only when it equals the string "1". Any other value,
            // including null, gives false and hides the change-rate column.
            bool isUsedMultiUnit = "1".Equals(MetaDataProcessor.GetProperty("UA", "HaveUsedMultiUnit"));
            MetaDataProcessor.SetReportPropertyVisibility(new List<string>() { "DI_StockRequestDetailRpt:StockRequestDetailDTO_changerate" }, isUsedMultiUnit);
        }

        public void InventoryClassOperator(AbstractOperator o)
        {
            o.ReportPropertyVisibility.Add("DI_StockRequestDetailRpt:InventoryClass_name");
            o.FilterConditionVisibilityByFieldName.Add("DI_StockRequestDetailRpt:Inventory.idinventoryclass");
            o.ReportGroupVisibility.Add("DI_StockRequestDetailRpt:InventoryClass_id;");
        }

        public void MultiMarketingOperator(AbstractOperator o)
        {
            o.ReportPropertyVisibility.Add("DI_StockRequestDetailRpt:MarketingOrgan_Name;");
            o.FilterConditionVisibilityByFieldName.Add("DI_StockRequestDetailRpt:StockRequest.idmarketingorgan;");
            o.FilterConditionVisibilityByFieldName.Add("DI_StockRequestDetailRpt:ContainChildrenMarketingOrgan;");
            o.ReportGroupVisibility.Add("DI_StockRequestDetailRpt:MarketingOrgan_id;");
        }

        public void MultiUnitOperator(AbstractOperator o)
        {
            o.ReportPropertyVisibility.Add("DI_StockRequestDetailRpt:StockRequestDetailDTO_changerate;" +
                "Unit2_name;StockRequestDetailDTO_quantity2;" +
                "UnitGroup_name;StockRequestDetailDTO_totalstockoutquantity2;" +
                "StockRequestDetailDTO_totalstockinquantity2;" +
                "StockRequestDetailDTO_differenceQuantity2;" +
                "StockRequestDetailDTO_totaltransquantity2");

            // The APP/App_lanmeria_SmartReplenish account option must read exactly "1" for the
            // distribution quantity column to be added; any other value skips it.
            if (ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("APP", "App_lanmeria_SmartReplenish").Value == "1")
            {
                o.ReportPropertyVisibility.Add("DI_StockRequestDetailRpt:StockRequestDetailDTO_totaldistributionquantity2");
            }

            bool isUsedMultiUnit = "1".Equals(MetaDataProcessor.GetProperty("UA", "HaveUsedMultiUnit"));
            bool showVisible = false;
            // The purchase quantity column is shown only when multi-unit has been used and the PS
            // function is on. For example, multi-unit "1" with PS off gives false, and the column
            // is hidden.
            if(isUsedMultiUnit&&isPS)
            {
                showVisible = true;
            }
            MetaDataProcessor.SetReportPropertyVisibility(new List<string>() { "DI_StockRequestDetailRpt:StockRequestDetailDTO_totalpurchasequantity2" }, showVisible);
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
            o.FilterConditionVisibilityByFieldName.Add("DI_StockRequestDetailRpt:Project.idclass");
        }

        public void QuantityPrecisionOperator(AbstractOperator o)
        {
        }
        /// <summary>
        /// This field initializer runs at construction, before any operator method, so
        /// BusinessContext.Current must already be set when the instance is created.
        /// </summary>
        bool isPS = BusinessContext.Current.AccountInfo.IsFunctionEnable("PS");
    }
}
