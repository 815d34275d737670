/*
 * Maps account options onto the replenishment request voucher (DI15). For each option, the
 * overriding method appends "prefix:field;field" entries to the AbstractOperator's lists, naming
 * the voucher detail fields, list columns, toolbar buttons and search filters the option governs.
 * Prefixes come from the protected properties at the end, each ending in a colon, plus literal
 * keys for selection dialogs and lists tied to this voucher. The price-precision, price-integer
 * and project-class overrides run the base implementation first, then add entries. Multi-unit
 * handling also reads account metadata and sets TotalPurchaseQuantity2 visibility directly through
 * MetaDataProcessor.
 */
using System.Collections.Generic;

using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.DI.AccountOption.Operator.Voucher
{
    /// <summary>
    /// 补货申请单账套选项操作接口类
    /// </summary>
    public class StockRequestOperator : AbstractVoucherOperator
    {
        #region AbstractVoucherOperator抽象类实现
        /// <summary>
        /// Toolbar entries use VoucherCode plus "2:", so the first one becomes
        /// DI15:2:BarcodeEntryTool;. Barcode columns are registered for the voucher body, the
        /// StockRequestDetail and StockRequestList column sets, and the search filters of the
        /// selection dialogs and the list.
        /// </summary>
        public override void BarCodeOperator(AbstractOperator o)
        {
            //是否启用条形码操作权限服务控制
            o.ToolBarButtonVisibility.Add(this.VoucherCode + "2:BarcodeEntryTool;");
            o.ToolBarButtonVisibility.Add(this.VoucherCode + "2:PrintBarcode;");

            //单据体条码显示、隐藏设置
            o.VoucherDetailsPropertyByVisibility.Add(this.VoucherDetailName + "InvBarCode;");

            //数据列表列设置
            o.ColumnSetSolutionsAndColumnByVisibity.Add("StockRequestDetail:InvBarCode");
            o.ColumnSetSolutionsAndColumnByVisibity.Add(this.ColumnSetName + "InvBarCode");

            //下拉选择查询字段过滤
            o.FilterConditionVisibilityByFieldName.Add("DI_SelectStockRequest:StockRequestDetailDTO.InvBarCode");

            //客户化下游单据下拉选择查询字段过滤

            o.FilterConditionVisibilityByFieldName.Add("DI_SelectStockRequestForOtherDispatch:StockRequestDetailDTO.InvBarCode");
            o.FilterConditionVisibilityByFieldName.Add("DI_SelectStockRequestForTrans:StockRequestDetailDTO.InvBarCode");
            o.FilterConditionVisibilityByFieldName.Add("DI_SelectStockRequestForPRA:StockRequestDetailDTO.InvBarCode");
            //数据列表过滤
            o.FilterConditionVisibilityByFieldName.Add(this.VoucherSearchNameList + "StockRequestDetailDTO.InvBarCode");
            
        }
        /// <summary>
        /// The detail entry has no trailing semicolon and becomes
        /// StockRequestVoucher:StockRequestDetails:ChangeRate. The AskGoodsExpire column set is
        /// named by a literal key.
        /// </summary>
        public override void ChangeRatePrecisionOperator(AbstractOperator o)
        {
            //汇率精度设置
            o.VoucherDetailsDecimalByPrecision.Add(this.VoucherDetailName + "ChangeRate");
            o.ColumnDecimalPropertyByPrecision.Add(this.ColumnSetName + "ChangeRate");
            o.ColumnDecimalPropertyByPrecision.Add("AskGoodsExpire:ChangeRate;");
        }
        /// <summary>
        /// Inventory code references get category-tree filters for the four selection dialog keys.
        /// The class ID visibility filters cover three of those keys (not ForPRA), plus the RRA
        /// inventory selector and the list search.
        /// </summary>
        public override void InventoryClassOperator(AbstractOperator o)
        {
            //参照列过滤，存货编码
            //单据表体-存货编码
            o.FilterConditionRefCategoryTreeVisiblityByFieldName.Add("DI_SelectStockRequest:StockRequestDetailDTO.Inventory.Code");
            //客户化下游单据
            o.FilterConditionRefCategoryTreeVisiblityByFieldName.Add("DI_SelectStockRequestForOtherDispatch:StockRequestDetailDTO.Inventory.Code");
            o.FilterConditionRefCategoryTreeVisiblityByFieldName.Add("DI_SelectStockRequestForTrans:StockRequestDetailDTO.Inventory.Code");
            o.FilterConditionRefCategoryTreeVisiblityByFieldName.Add("DI_SelectStockRequestForPRA:StockRequestDetailDTO.Inventory.Code");

            //下拉选择查询字段过滤
            //单据表体-存货编码
            o.FilterConditionVisibilityByFieldName.Add("DI_SelectStockRequest:StockRequestDetailDTO.Inventory.InventoryClass.ID");
            //客户化下游单据
            o.FilterConditionVisibilityByFieldName.Add("DI_SelectStockRequestForOtherDispatch:StockRequestDetailDTO.Inventory.InventoryClass.ID");
            o.FilterConditionVisibilityByFieldName.Add("DI_SelectStockRequestForTrans:StockRequestDetailDTO.Inventory.InventoryClass.ID");

            // The RRA selector filters on Inventory.idInventoryClass rather than a DTO path, and
            // it gets both a tree entry and a visibility entry.
            o.FilterConditionRefCategoryTreeVisiblityByFieldName.Add("DI_SelectInventoryByRRA:Inventory.idInventoryClass");
            o.FilterConditionVisibilityByFieldName.Add("DI_SelectInventoryByRRA:Inventory.idInventoryClass");
            //单据表体-存货编码
            o.FilterConditionVisibilityByFieldName.Add("StockRequestListSearch:StockRequestDetailDTO.Inventory.InventoryClass.ID");
        }
        /// <summary>
        /// Marketing organ entries cover the voucher header, the list column and the list search.
        /// The code DI15 is also registered with the code rule; it is the same as VoucherCode
        /// without its colon.
        /// </summary>
        public override void MultiMarketingOperator(AbstractOperator o)
        {
            //数据列表列设置
            o.VouchersAndPropertyByVisibility.Add(this.VoucherName + "MarketingOrgan");

            //数据列表列设置
            o.ColumnSetSolutionsAndColumnByVisibity.Add(this.ColumnSetName + "StockRequest.MarketingOrgan.Name");

            //下拉选择查询字段过滤
            o.FilterConditionVisibilityByFieldName.Add(this.VoucherSearchNameList + "StockRequest.MarketingOrgan.ID");

            //业务类型参考管控编码
            o.AddMarketingOrganCodeToCodeRule.Add("DI15");
        }
        /// <summary>
        /// The entries appended to o name the multi-unit fields whatever the account state. Only
        /// the TotalPurchaseQuantity2 fields and the distribution block depend on the values read
        /// below.
        /// </summary>
        public override void MultiUnitOperator(AbstractOperator o)
        {
            //多计量单位是否启用
            bool isUnitEnabled = BusinessContext.Current.AccountInfo.IsFunctionEnable("PS");
            //多计量单位是否使用过
            int isUesed = MetaDataProcessor.GetProperty("UA", "HaveUsedMultiUnit") == "1" ? 1 : 0;

            o.VoucherDetailsPropertyByVisibility.Add(this.VoucherDetailName + "Unit2;ChangeRate;Quantity2;OnWayQuantity2;TotalTransQuantity2;TotalStockOutQUantity2;DifferenceQuantity2;TotalStockInQuantity2;ExecQuantity2;CompositionQuantity;");
            bool visibility = false;
            // This is a bitwise AND of two 0/1 values, so visibility is true only when multi-unit
            // was used and PS is enabled. For example, used 1 and PS off gives 1 & 0 = 0, which
            // hides the purchased quantity.
            if ((isUesed & (isUnitEnabled ? 1 : 0)) != 0)
            {
                visibility = true;
            }
            //总已采购数量2
            MetaDataProcessor.SetVoucherDetailsPropertyVisibility(new List<string>() { "StockRequestVoucher:StockRequestDetails:TotalPurchaseQuantity2" }, visibility);

            //总已采购数量2，合计行
            MetaDataProcessor.SetVoucherDetailsPropertyVisibility(new List<string>() { "StockRequestVoucher:StockRequestDetails_Sum:TotalPurchaseQuantity2" }, visibility);


            // The sum-row entry uses the bare key StockRequestDetails_Sum, without the
            // StockRequestVoucher prefix that the MetaDataProcessor calls use.
            o.VoucherDetailsPropertyByVisibility.Add("StockRequestDetails_Sum:Quantity2;TotalStockOutQUantity2;TotalStockInQuantity2;TotalTransQuantity2");

            //数据列表列设置
            o.ColumnSetSolutionsAndColumnByVisibity.Add("StockRequestRelation:Unit2.Name;Quantity2;");
            o.ColumnSetSolutionsAndColumnByVisibity.Add("AskGoodsExpire:Unit2.Name;Quantity2;ChangeRate;TotalArriveQuantity2;TotalUnArriveQuantity2;");
            o.ColumnSetSolutionsAndColumnByVisibity.Add("DI_StockRequestWaitingSendBiz:Unit2.Name;Quantity2;WaitOutQuantity2;WaitDistributionQuantity2;");
            o.ColumnSetSolutionsAndColumnByVisibity.Add("StockRequestDetail:Unit2.Name;Quantity2;TotalStockOutQUantity2;TotalStockInQuantity2;TotalTransQuantity2;ExecQuantity2");

            // 总已采购数量2
            MetaDataProcessor.SetListFieldVisibility(new List<string>() { "StockRequestDetail:TotalPurchaseQuantity2" }, visibility);
            MetaDataProcessor.SetListFieldVisibility(new List<string>() { "StockRequestDetailList:TotalPurchaseQuantity2" }, visibility);

            //列表角度的属性切换
            o.ColumnSetSolutionsAndColumnByVisibity.Add(this.ColumnSetName + "Unit2.Name;Quantity2;TotalStockOutQUantity2;TotalStockInQuantity2;TotalTransQuantity2;ExecQuantity2;DifferenceQuantity2;CompositionQuantity;ChangeRate");
            MetaDataProcessor.SetListFieldVisibility(new List<string>() { this.ColumnSetName + "TotalPurchaseQuantity2" }, visibility);

            //有效数量2
            o.FilterConditionVisibilityByFieldName.Add(this.VoucherSearchNameList + "StockRequestDetailDTO.Quantity2");

            //获取【智能补货】是否启用
            string isEnableReplanish = MetaDataProcessor.GetProperty("APP", "App_lanmeria_SmartReplenish");
            // Distribution quantity 2 depends on multi-unit having been used and on the smart
            // replenishment app flag being "1". PS enablement is not checked here, so used 1, PS
            // off and app 1 still registers these fields.
            if ((isUesed != 0) && isEnableReplanish == "1")
            {
                //分货数量2
                o.VoucherDetailsPropertyByVisibility.Add(this.VoucherDetailName + "TotalDistributionQuantity2");
                o.VoucherDetailsPropertyByVisibility.Add("StockRequestDetails_Sum:TotalDistributionQuantity2");
                o.ColumnSetSolutionsAndColumnByVisibity.Add("StockRequestDetail:TotalDistributionQuantity2");
                o.ColumnSetSolutionsAndColumnByVisibity.Add(this.ColumnSetName + "TotalDistributionQuantity2");
                o.ColumnSetSolutionsAndColumnByVisibity.Add("StockRequestDetailList:TotalDistributionQuantity2");
            }
        }
        /// <summary>
        /// The base entries come first; the retail price columns of three list sets are then added
        /// for price precision.
        /// </summary>
        public override void PricePrecisionOperato(AbstractOperator o)
        {
            base.PricePrecisionOperato(o);

            //零售价由于价格而受影响的字段
            o.ColumnDecimalPropertyByPrecision.Add("StockRequestDetail:RetailPrice");
            o.ColumnDecimalPropertyByPrecision.Add("StockRequestRelation:RetailPrice");
            o.ColumnDecimalPropertyByPrecision.Add("DI_StockRequestWaitingSendBiz:RetailPrice");

        }
        /// <summary>
        /// Mirrors PricePrecisionOperato, but registers the same three retail price columns for
        /// integer length.
        /// </summary>
        public override void PriceIntegerationOperator(AbstractOperator o)
        {
            base.PriceIntegerationOperator(o);

            o.ColumnDecimalPropertyByIntegerLength.Add("StockRequestDetail:RetailPrice");
            o.ColumnDecimalPropertyByIntegerLength.Add("StockRequestRelation:RetailPrice");
            o.ColumnDecimalPropertyByIntegerLength.Add("DI_StockRequestWaitingSendBiz:RetailPrice");
        }
        /// <summary>
        /// After the base entries, the project class filter is added to the four selection dialog
        /// keys.
        /// </summary>
        public override void ProjectClassOperator(AbstractOperator o)
        {
            base.ProjectClassOperator(o);
            o.FilterConditionVisibilityByFieldName.Add("DI_SelectStockRequest:StockRequestDetailDTO.Project.IdClass");
            o.FilterConditionVisibilityByFieldName.Add("DI_SelectStockRequestForOtherDispatch:StockRequestDetailDTO.Project.IdClass");
            o.FilterConditionVisibilityByFieldName.Add("DI_SelectStockRequestForTrans:StockRequestDetailDTO.Project.IdClass");
            o.FilterConditionVisibilityByFieldName.Add("DI_SelectStockRequestForPRA:StockRequestDetailDTO.Project.IdClass");
        }
        /// <summary>
        /// The detail entry covers both the base and unit-2 fields of each quantity family, plus
        /// the availability and existing quantities. The list sets repeat most of them, and the
        /// list search limits precision to Quantity and Quantity2.
        /// </summary>
        public override void QuantityPrecisionOperator(AbstractOperator o)
        {
            o.VoucherDetailsDecimalByPrecision.Add(this.VoucherDetailName + "Quantity;Quantity2;TotalStockInQuantity;TotalStockInQuantity2;TotalTransQuantity;TotalTransQuantity2;TotalStockOutQuantity;TotalStockOutQuantity2;DifferenceQuantity;DifferenceQuantity2;OnWayQuantity;OnWayQuantity2;TotalPurchaseQuantity;TotalPurchaseQuantity2;TotalDistributionQuantity2;TotalDistributionQuantity;AvailableQuantity;InAvailableQuantity;InExistingQuantity;ExistingQuantity;TotalExecutedQuantity;TotalExecutedQuantity2");

            //数据列表
            o.ColumnDecimalPropertyByPrecision.Add("StockRequestDetail:Quantity;Quantity2;TotalStockInQuantity;TotalStockInQuantity2;TotalTransQuantity;TotalTransQuantity2;TotalStockOutQuantity;TotalStockOutQuantity2;TotalPurchaseQuantity;TotalPurchaseQuantity2;ExecQuantity;ExecQuantity2;TotalDistributionQuantity2;TotalDistributionQuantity;");

            o.ColumnDecimalPropertyByPrecision.Add("StockRequestDetailList:Quantity;Quantity2;TotalStockInQuantity;TotalStockInQuantity2;TotalTransQuantity;TotalTransQuantity2;TotalStockOutQuantity;TotalStockOutQuantity2;TotalPurchaseQuantity;TotalPurchaseQuantity2;ExecQuantity;ExecQuantity2;TotalDistributionQuantity2;TotalDistributionQuantity;");

            o.ColumnDecimalPropertyByPrecision.Add("StockRequestRelation:Quantity;Quantity2;");
            o.ColumnDecimalPropertyByPrecision.Add("DI_StockRequestWaitingSendBiz:Quantity;Quantity2;WaitDistributionQuantity;WaitOutQuantity;WaitDistributionQuantity2;WaitOutQuantity2;");
            o.ColumnDecimalPropertyByPrecision.Add("AskGoodsExpire:Quantity;Quantity2;TotalArriveQuantity;TotalUnArriveQuantity;TotalArriveQuantity2;TotalUnArriveQuantity2;");
            o.ColumnDecimalPropertyByPrecision.Add(this.ColumnSetName + "Quantity;Quantity2;TotalStockInQuantity;TotalStockInQuantity2;TotalTransQuantity;TotalTransQuantity2;TotalStockOutQuantity;TotalStockOutQuantity2;DifferenceQuantity;DifferenceQuantity2;OnWayQuantity;OnWayQuantity2;TotalPurchaseQuantity;TotalPurchaseQuantity2;TotalDistributionQuantity2;TotalDistributionQuantity;");

            o.FilterConditionPrecisionByFieldName.Add(this.VoucherSearchNameList + "StockRequestDetailDTO.Quantity;StockRequestDetailDTO.Quantity2;");

            //存货建议配货表
            o.ColumnDecimalPropertyByPrecision.Add("SelectInventoryByRRA:ActualReplenishQuantity;AdviceReplenishQuantity;AvailableQuantity;ExistingQuantity;SaleQuantity;");
        }
        #endregion
        #region 抽象受保护属性实现
        /// <summary>
        /// Each prefix ends with a colon, so that prefix + "Field" yields key:Field.
        /// VoucherDetailName nests the detail collection under the voucher name.
        /// </summary>
        protected override string VoucherName
        {
            get { return "StockRequestVoucher:"; }
        }

        protected override string VoucherCode
        {
            get { return "DI15:"; }
        }

        protected override string VoucherDetailName
        {
            get { return "StockRequestVoucher:StockRequestDetails:"; }
        }

        protected override string ColumnSetName
        {
            get { return "StockRequestList:"; }
        }

        /// <summary>
        /// Its value equals the literal DI_SelectStockRequest: key that the methods above spell out
        /// directly.
        /// </summary>
        protected override string VoucherSearchName
        {
            get { return "DI_SelectStockRequest:"; }
        }
        /// <summary>
        /// This is not an override; it is declared here for the list search key. It returns the
        /// same value as the literal StockRequestListSearch: used in InventoryClassOperator.
        /// </summary>
        protected string VoucherSearchNameList
        {
            get { return "StockRequestListSearch:"; }
        }
        #endregion
    }
}
