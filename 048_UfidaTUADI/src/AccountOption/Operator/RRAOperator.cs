/*
 * Sets up the replenishment-suggestion (RRA) screens for the account options by implementing
 * IDIAccountOption. Only two of its methods do any work; every other method has an empty body.
 * QuantityPrecisionOperator casts the operator to BaseOperator and adds five
 * SetGridColumnFieldPrecisionByNamePara entries to its EditableTableColumnPrecisionList, one per
 * grid, each pairing a table name with its quantity column codes. It also adds the Quantity key
 * for DI_RRASelectHeader and DI_RRASelectDetail to both the voucher-detail and the column decimal
 * precision lists. A column name that appears in two grids, such as AvailableQuantity, is listed
 * under each table, because each entry holds a single table name. ConcreteSAWorkflowControl
 * ignores its argument and calls two static helpers.
 */
using Ufida.T.UA.DTOs.Voucher;
using Ufida.T.BAP.BusinessApplication.Biz.Inventory.InventorySub;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.SM.ColumnSetAndVoucherUpgrade;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.UA.DI.Common;

namespace Ufida.T.UA.DI.AccountOption.Operator
{
    /// <summary>
    /// 补货建议（RRA）会计期维护数量精度
    /// </summary>
    public  class RRAOperator : IDIAccountOption
    {
        /// <summary>
        /// 设置精度
        /// </summary>
        public void QuantityPrecisionOperator(AbstractOperator o)
        {
            //库存能力表格
            string[] table1 =  {"AvailableQuantity",
                                  "ReplenishmentRuleTotalQuantity",
                                  "RequestTotalQuantity"
                              };

            ((BaseOperator)o).EditableTableColumnPrecisionList.Add(new SetGridColumnFieldPrecisionByNamePara().
                setTableName("RRAInventoryTable").
                SetCodes(table1));

            //单店客户表格
            string[] table2 =  {
                                   "RequestQuantity",
                                   "DistributionRqeuareQuantity",
                                   "DistributionQuantity",
                                   "CurrentStock",
                                   "SaleQuantity"
                               };

            ((BaseOperator)o).EditableTableColumnPrecisionList.Add(new SetGridColumnFieldPrecisionByNamePara().
                setTableName("RRAStoreCustomerTable").
                SetCodes(table2));
            //补货结果表格
            string[] table3 =  {
                                   "Quantity"
                               };

            ((BaseOperator)o).EditableTableColumnPrecisionList.Add(new SetGridColumnFieldPrecisionByNamePara().
                setTableName("RRAResultTable").
                SetCodes(table3));
            //补货结果合计表格
            string[] table4 =  {
                                   "AvailableQuantity",
                                   "LeaveAvailableQuantity",
                                   "Quantity",
                                   "PurchaseSuggestQuantity"       
                               };

            ((BaseOperator)o).EditableTableColumnPrecisionList.Add(new SetGridColumnFieldPrecisionByNamePara().
                setTableName("RRAResultSumTable").
                SetCodes(table4));
            //生成采购订单页面
            string[] table5 =  {
                                  "CurrentQuantity"       
                               };
            ((BaseOperator)o).EditableTableColumnPrecisionList.Add(new SetGridColumnFieldPrecisionByNamePara().
                setTableName("RRABulidPurchaseOrder").
                SetCodes(table5));

            ((BaseOperator)o).VoucherDetailsDecimalByPrecision.Add("DI_RRASelectHeader:Quantity");
            ((BaseOperator)o).ColumnDecimalPropertyByPrecision.Add("DI_RRASelectHeader:Quantity");
            ((BaseOperator)o).VoucherDetailsDecimalByPrecision.Add("DI_RRASelectDetail:Quantity");
            ((BaseOperator)o).ColumnDecimalPropertyByPrecision.Add("DI_RRASelectDetail:Quantity");
        }

        /// <summary>
        /// 拣货处理
        /// </summary>
        public void BarCodeOperator(AbstractOperator o)
        { }

        /// <summary>
        /// 采购需求测算
        /// </summary>
        /// <param name="o"></param>
        public void PurchaseDemandAnalyseOperator(AbstractOperator o)
        { }

        /// <summary>
        /// 维护汇率精度
        /// </summary>
        public void ChangeRatePrecisionOperator(AbstractOperator o)
        { }

        /// <summary>
        /// 工作流控制
        /// </summary>
        public void ConcreteSAWorkflowControl(AbstractOperator o)
        {
            // The operator argument is not used here: both steps go through static
            // RRAFunctionEnableHelper methods, menu visibility first and then the control names.
            RRAFunctionEnableHelper.SetRRAMenuVisibility();
            // Nothing is added to the operator's lists, so any effect of this option comes from
            // these two helper calls alone.
            RRAFunctionEnableHelper.SetRRAControlName();
   
        }

        /// <summary>
        /// 币种可见性、精度控制
        /// </summary>
        public void CurrencyOperator(AbstractOperator o)
        { }

        /// <summary>
        /// 汇率可见性控制
        /// </summary>
        public void ExchangRateOperator(AbstractOperator o)
        { }

        /// <summary>
        /// 物料存货分类可见性控制
        /// </summary>
        public void InventoryClassOperator(AbstractOperator o)
        { }

        /// <summary>
        /// 营销管理-多营销组织
        /// </summary>
        /// <param name="o"></param>
        public void MultiMarketingOperator(AbstractOperator o)
        { }

        /// <summary>
        /// 存货双计量可见性操作
        /// </summary>
        /// <param name="o"></param>
        public void MultiUnitOperator(AbstractOperator o)
        { }

        /// <summary>
        /// 往来对象类型可见性控制
        /// </summary>
        public void PartnerClassOperator(AbstractOperator o)
        {
        }

        /// <summary>
        /// 价格精度控制
        /// </summary>
        public void PricePrecisionOperato(AbstractOperator o)
        { }
        
		/// <summary>
		/// 价格整数位控制
		/// </summary>
		public void PriceIntegerationOperator(AbstractOperator o)
		{ }

        /// <summary>
        /// 项目分类可见性控制
        /// </summary>
        public void ProjectClassOperator(AbstractOperator o)
        { }
    }
}
