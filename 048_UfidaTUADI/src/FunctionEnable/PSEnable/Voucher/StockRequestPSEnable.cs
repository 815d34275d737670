/*
 * Registers toolbar buttons, list columns, detail properties, filter conditions and a report
 * property for the stock request voucher, its lists and its reports on the operator it receives.
 * It also sets the visibility of the second-unit purchase quantity fields directly. The ToolBar,
 * Column and Voucher hooks only append "target:field" entries to the operator's lists.
 * VoucherDetailsOperator also calls MetaDataProcessor, using a flag built from the multi-unit
 * account property and the "PS" switch. Operate and the remaining hooks do nothing.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.DI.FunctionEnable.PSEnable.Voucher
{
    public class StockRequestPSEnable : IDIFunctionEnable
    {
        public void ToolBarOperator(AbstractOperator o)
        {
            o.ToolBarButtonVisibility.Add("DI15:2:ToPurchaseOrder;AssociatePurchaseOrder");
        }

        public void ColumnOperator(AbstractOperator o)
        {
            // The same TotalPurchaseQuantity field is registered for both list views and for the
            // detail view.
            o.ColumnSetSolutionsAndColumnByVisibity.Add("StockRequestList:TotalPurchaseQuantity");
            o.ColumnSetSolutionsAndColumnByVisibity.Add("StockRequestDetailList:TotalPurchaseQuantity");
            o.ColumnSetSolutionsAndColumnByVisibity.Add("StockRequestDetail:TotalPurchaseQuantity");
        }

        public void MenuOperator(AbstractOperator o)
        {
        }

        /// <summary>
        /// Collects the HasPRA entries for lists, detail rows, selection and report search
        /// conditions and the detail report, together with the two demand-analysis toolbar buttons.
        /// </summary>
        public void VoucherOperator(AbstractOperator o)
        {
            o.ToolBarButtonVisibility.Add("DI15:2:PurchaseDemandAnalysis;AssociatePurchaseRequirement");
            o.ColumnSetSolutionsAndColumnByVisibity.Add("StockRequestList:HasPRA");
            o.ColumnSetSolutionsAndColumnByVisibity.Add("StockRequestDetail:HasPRA");
            o.ColumnSetSolutionsAndColumnByVisibity.Add("StockRequestDetailList:HasPRA");
            o.VoucherDetailsPropertyByVisibility.Add("StockRequestVoucher:StockRequestDetails:HasPRA");
            o.FilterConditionVisibilityByFieldName.Add("StockRequestListSearch:HasPra");
            o.FilterConditionVisibilityByFieldName.Add("DI_SelectStockRequest:HasPra");
            o.FilterConditionVisibilityByFieldName.Add("DI_SelectStockRequestForOtherDispatch:HasPra");
            o.FilterConditionVisibilityByFieldName.Add("DI_SelectStockRequestForTrans:HasPra");
            o.FilterConditionVisibilityByFieldName.Add("DI_SelectStockRequestForPRA:HasPra");
            o.ReportPropertyVisibility.Add("DI_StockRequestDetailRpt:StockRequestDetailDTO_haspra;");
            o.FilterConditionVisibilityByFieldName.Add("DI_StockRequestDetailRpt:StockRequestDetailDTO.haspra;");
            o.FilterConditionVisibilityByFieldName.Add("DI_StockRequestSumRpt:StockRequestDetailDTO.haspra;");
            o.FilterConditionVisibilityByFieldName.Add("DI_StockRequestExecuteRpt:StockRequest_b.HasPRA;");
        }

        public void VoucherDetailsOperator(AbstractOperator o)
        {
            o.VoucherDetailsPropertyByVisibility.Add("StockRequestVoucher:StockRequestDetails:TotalPurchaseQuantity");
            // Example: a property value of "1" with "PS" enabled makes the flag true. Any other
            // value, including null, leaves it false, because Equals is called on the literal and
            // not on the read value.
            string mutiUnitStr = MetaDataProcessor.GetProperty("UA", "HaveUsedMultiUnit");
            bool reoption = BusinessContext.Current.AccountInfo.IsFunctionEnable("PS");
            bool warrantyraoption = false;
            // Both operands are already plain bools, so the non-short-circuit & gives the same
            // result as && would.
            if ("1".Equals(mutiUnitStr) & reoption)
            {
                warrantyraoption = true;
            }
            // Unlike the operator entries above, these four calls take effect at once, showing or
            // hiding TotalPurchaseQuantity2 in the detail rows, the detail sum row and two lists
            // with the same flag.
            MetaDataProcessor.SetVoucherDetailsPropertyVisibility(new List<string>() { "StockRequestVoucher:StockRequestDetails:TotalPurchaseQuantity2" }, warrantyraoption);
            MetaDataProcessor.SetVoucherDetailsPropertyVisibility(new List<string>() { "StockRequestVoucher:StockRequestDetails_Sum::TotalPurchaseQuantity2" }, warrantyraoption);
            MetaDataProcessor.SetListFieldVisibility(new List<string>() { "StockRequestDetail:TotalPurchaseQuantity2" }, warrantyraoption);
            MetaDataProcessor.SetListFieldVisibility(new List<string>() { "StockRequestList:TotalPurchaseQuantity2" }, warrantyraoption);
        }

        public void VoucherDesignerOperator(AbstractOperator o)
        {

        }

        public void SearchOperator(AbstractOperator o)
        {

        }

        public void PRTOperator(AbstractOperator o)
        {
        }

        public void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
        }
    }
}
