/*
 * Base for voucher-specific account options: subclasses supply names, and the default hooks join
 * them with fixed field names into the lists of the AbstractOperator passed in. Change rate, price
 * precision, price integer length, inventory class and multi-marketing hooks add entries by
 * default. The other hooks are empty and virtual, so a voucher overrides only what it needs.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.DI.AccountOption.Operator.Voucher
{
    /// <summary>
    /// 根据控制参数设置单据的Operator
    /// </summary>
    public abstract class AbstractVoucherOperator: IDIAccountOption
    {
        /// <summary>
        /// 单据主表
        /// </summary>
        protected abstract string VoucherName { get; }

        /// <summary>
        /// 单据编码
        /// </summary>
        protected abstract string VoucherCode { get; }

        /// <summary>
        /// 单据子表
        /// </summary>
        protected abstract string VoucherDetailName { get; }

        /// <summary>
        /// 单据子表精度模型名称
        /// </summary>
        protected abstract string ColumnSetName { get; }

        /// <summary>
        /// 单据查询场景
        /// </summary>
        protected abstract string VoucherSearchName { get; }

        public virtual void BarCodeOperator(AbstractOperator o)
        {
            
        }

        public virtual void PurchaseDemandAnalyseOperator(AbstractOperator o) { } 

        /// <summary>
        /// The same field goes to two lists: the detail table's precision list and the precision
        /// model's column list.
        /// </summary>
        public virtual void ChangeRatePrecisionOperator(AbstractOperator o)
        {
            // This entry joins the name and the field directly, as the other hooks do. The name
            // properties therefore need to carry their own
            // separator.
            o.VoucherDetailsDecimalByPrecision.Add(this.VoucherDetailName+"ChangeRate");
            //精度模型添加精度列，此处的ColumnSetName为如PuArrivalVouchers_cmp
            o.ColumnDecimalPropertyByPrecision.Add(this.ColumnSetName + "ChangeRate");
        }

        public virtual void ConcreteSAWorkflowControl(AbstractOperator o)
        {
        }

        public virtual void CurrencyOperator(AbstractOperator o)
        {

        }

        public virtual void ExchangRateOperator(AbstractOperator o)
        {

        }

        public virtual void InventoryClassOperator(AbstractOperator o)
        {
            // Example: a VoucherSearchName of "DI_X:" would give "DI_X:Inventory.Code" here and
            // "DI_X:Inventory.InventoryClass.ID" on the next line.
            o.FilterConditionRefCategoryTreeVisiblityByFieldName.Add(this.VoucherSearchName + "Inventory.Code");
            o.FilterConditionVisibilityByFieldName.Add(this.VoucherSearchName + "Inventory.InventoryClass.ID");
        }

        public virtual void MultiMarketingOperator(AbstractOperator o)
        {
            // Uses the main-table name, not the detail name, so the field is set on the main
            // table.
            o.VouchersAndPropertyByVisibility.Add(this.VoucherName + "MarketingOrgan"); 
        }

        public virtual void MultiUnitOperator(AbstractOperator o)
        {

        }

        public virtual void PartnerClassOperator(AbstractOperator o)
        {

        }

        public virtual void PricePrecisionOperato(AbstractOperator o)
        {
            //单据子表精度类型好像不能使用Brother的类型'Price',故用RetailPrice
            o.VoucherDetailsDecimalByPrecision.Add(this.VoucherDetailName + "RetailPrice");
            //精度模型添加精度列，此处的ColumnSetName为如PuArrivalVouchers_cmp
            o.ColumnDecimalPropertyByPrecision.Add(this.ColumnSetName + "RetailPrice");
        }

        /// <summary>
        /// Only the detail table's integer length list is touched; the precision model list is not.
        /// </summary>
        public virtual void PriceIntegerationOperator(AbstractOperator o)
        {
            o.VoucherDetailsDecimalByIntegerLength.Add(this.VoucherDetailName + "RetailPrice");
        }

        public virtual void ProjectClassOperator(AbstractOperator o)
        {

        }

        /// <summary>
        /// Empty by default, so quantity precision entries come only from overrides or from
        /// implementations such as RunShopOperator.
        /// </summary>
        public virtual void QuantityPrecisionOperator(AbstractOperator o)
        {
            
        }
    }
}
