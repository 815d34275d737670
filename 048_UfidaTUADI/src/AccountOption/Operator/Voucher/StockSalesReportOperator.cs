/*
 * Maps account options onto the stock sales report voucher. Each override appends "prefix:field"
 * entries, built from the protected prefix properties, to the AbstractOperator's lists. The
 * overrides cover exchange-rate and quantity precision, inventory class and customer filters,
 * marketing organ and multi-unit; any other callback is inherited from AbstractVoucherOperator.
 * VoucherCode is empty, and this class appends nothing keyed by it.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM;

namespace Ufida.T.UA.DI.AccountOption.Operator.Voucher
{
    public class StockSalesReportOperator : AbstractVoucherOperator
    {
        #region AbstractVoucherOperator抽象类实现
        protected override string VoucherName
        {
            get { return "StockSalesReportVoucher:"; }
        }

        protected override string VoucherCode
        {
            // Empty, unlike the DI25 code that MultiMarketingOperator registers with the code
            // rule.
            get { return string.Empty; }
        }

        protected override string VoucherDetailName
        {
            get { return "StockSalesReportVoucher:StockSalesReportDetails:"; }
        }

        protected override string ColumnSetName
        {
            get { return "DI_StockSalesReportVoucherList:"; }
        }

        protected override string VoucherSearchName
        {
            get { return "DI_StockSalesReportListSearch:"; }
        }

        public override void ChangeRatePrecisionOperator(AbstractOperator o)
        {
            //汇率精度设置
            o.VoucherDetailsDecimalByPrecision.Add(VoucherDetailName + "ChangeRate");
            o.ColumnDecimalPropertyByPrecision.Add(ColumnSetName + "ChangeRate");
        }
        /// <summary>
        /// The detail and the list get four quantity fields. The search filter gets only Quantity
        /// and StockQuantity, giving DI_StockSalesReportListSearch:Quantity;StockQuantity.
        /// </summary>
        public override void QuantityPrecisionOperator(AbstractOperator o)
        {
            //数量精度设置
            o.VoucherDetailsDecimalByPrecision.Add(VoucherDetailName + "Quantity;DailyAverageSalesQuantity;StockQuantity;ReplenishQuantity");
            o.ColumnDecimalPropertyByPrecision.Add(ColumnSetName + "Quantity;DailyAverageSalesQuantity;StockQuantity;ReplenishQuantity");
            o.FilterConditionPrecisionByFieldName.Add(this.VoucherSearchName + "Quantity;StockQuantity");
        }

        /// <summary>
        /// Both entries use the list search prefix; for example,
        /// DI_StockSalesReportListSearch:Inventory.Code is the category-tree reference filter.
        /// </summary>
        public override void InventoryClassOperator(AbstractOperator o)
        {
            //参照列过滤，存货编码
            o.FilterConditionRefCategoryTreeVisiblityByFieldName.Add(this.VoucherSearchName + "Inventory.Code");
            //下拉选择列过滤，存货分类
            o.FilterConditionVisibilityByFieldName.Add(this.VoucherSearchName + "Inventory.InventoryClass.ID");
        }

        public override void MultiMarketingOperator(AbstractOperator o)
        {
            //数据列表列设置
            o.VouchersAndPropertyByVisibility.Add(this.VoucherName + "MarketingOrgan");
            //数据列表列设置
            o.ColumnSetSolutionsAndColumnByVisibity.Add(this.ColumnSetName + "StockSalesReport.MarketingOrgan.Name");
            //添加业务类型编码到编码规则参照“管控编码”。“一级管控编码“参照过滤框需显示此编码，否则需隐藏此编码
            o.AddMarketingOrganCodeToCodeRule.Add("DI25");
        }

        /// <summary>
        /// The customer code on the report header path gets a category-tree reference filter in the
        /// list search.
        /// </summary>
        public override void PartnerClassOperator(AbstractOperator o)
        {
            //参照列过滤，客户
            o.FilterConditionRefCategoryTreeVisiblityByFieldName.Add(this.VoucherSearchName + "StockSalesReport.Customer.Code");
        }
        /// <summary>
        /// Only ChangeRate is toggled for multi-unit, in the voucher body and the list; no
        /// quantity-2 fields are registered.
        /// </summary>
        public override void MultiUnitOperator(AbstractOperator o)
        {
            //单据体可见性，未被封装
            o.VoucherDetailsPropertyByVisibility.Add(VoucherDetailName + "ChangeRate");

            //数据列表列设置
            o.ColumnSetSolutionsAndColumnByVisibity.Add(this.ColumnSetName + "ChangeRate");
        }
        #endregion

    }
}
