/*
 * Adapts the shared voucher account-option handling to the distribution voucher, code DI20. It
 * supplies the voucher's metadata key prefixes and overrides the per-option methods that need
 * distribution-specific keys. Most overrides cast the operator argument to BaseOperator and add
 * "Prefix:Field;Field" strings to its visibility, precision and integer-length lists. Each key is
 * built by joining a prefix property to a field list. The workflow override instead reads the
 * current account's settings from BusinessContext and calls MetaDataProcessor directly, leaving
 * its argument unused. The price and project overrides run the base implementation first and then
 * add their own keys, while the other overrides here do not call the base version.
 */
using System;
using System.Collections.Generic;
using Ufida.T.UA.DTOs.Voucher;
using Ufida.T.UA.DI.Common;
using Ufida.T.DI.DTO;
using Ufida.T.BAP.BusinessApplication.Biz.Inventory.InventorySub;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.SM.ColumnSetAndVoucherUpgrade;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base;

namespace Ufida.T.UA.DI.AccountOption.Operator.Voucher
{
    
    
    /// <summary>
    /// Each string property below returns a prefix ending in a colon, so appending a field list
    /// gives a full key. VoucherSearchNameList and VoucherSearchName2 are declared here as new
    /// protected properties rather than overrides.
    /// </summary>
    public class DistributionVoucherOperator: AbstractVoucherOperator
    {
        
        /// <summary>
        /// 分销单单据实体名称后缀
        /// </summary>
        protected override string VoucherName
        {
            get
            {
                // Header-level entity prefix; MultiMarketingOperator turns it into
                // "DistributionVoucher:MarketingOrgan".
                return "DistributionVoucher:";
            }
        }
        
        /// <summary>
        /// 分销单单据编码
        /// </summary>
        protected override string VoucherCode
        {
            get
            {
                // Because of the trailing colon, BarCodeOperator's keys become
                // "DI20:2:BarcodeEntryTool;" and "DI20:2:PrintBarcode;". MultiMarketingOperator
                // writes the bare "DI20" as a literal instead.
                return "DI20:";
            }
        }
        
        /// <summary>
        /// 分销单单据实体明细名称后缀
        /// </summary>
        protected override string VoucherDetailName
        {
            get
            {
                // Ends in a colon, so VoucherDetailName + "InvBarCode;" gives
                // "DistributionDetails:InvBarCode;".
                return "DistributionVoucher:DistributionDetails:";
            }
        }
        /// <summary>
        /// 分销单列表名称后缀
        /// </summary>
        protected override string ColumnSetName
        {
            get
            {
                // Column-set prefix for the list grid, giving keys such as
                // "DistributionList:ChangeRate".
                return "DistributionList:";
            }
        }
        /// <summary>
        /// 分销单过滤方案
        /// </summary>
        protected string VoucherSearchNameList
        {
            get
            {
                // Prefix for the list search scheme. The workflow method writes the same
                // "DistributionListSearch:" prefix out in its literals instead of using this
                // property.
                return "DistributionListSearch:";
            }
        }
        /// <summary>
        /// 分销单过滤方案设置1
        /// </summary>
        protected override string VoucherSearchName
        {
            get
            {
                // Overrides the base filter-scheme prefix. The methods here pair it with
                // VoucherSearchName2, so a field is registered in both selection schemes.
                return "DI_SelectDistributionVoucher1:";
            }
        }
        
        /// <summary>
        /// 分销单过滤方案设置2
        /// </summary>
        protected string VoucherSearchName2
        {
            get
            {
                // Second selection scheme; it is always used alongside VoucherSearchName in this
                // class.
                return "DI_SelectDistributionVoucher2:";
            }
        }
        
        /// <summary>
        /// 维护条码可见性
        /// </summary>
        public override void BarCodeOperator(AbstractOperator o)
        {
            // The cast throws InvalidCastException if o is not a BaseOperator; a null o passes the
            // cast and fails at the first member access. The other overrides use the same cast.
            BaseOperator baseOperator = ((BaseOperator)(o));
            baseOperator.ToolBarButtonVisibility.Add((VoucherCode + "2:BarcodeEntryTool;"));
            baseOperator.ToolBarButtonVisibility.Add((VoucherCode + "2:PrintBarcode;"));
            // Resolves to "DistributionVoucher:DistributionDetails:InvBarCode;".
            baseOperator.VoucherDetailsPropertyByVisibility.Add((VoucherDetailName + "InvBarCode;"));
            // The summary rows use the _Sum collection name, which the detail prefix cannot
            // produce, so this key is written out in full.
            baseOperator.VoucherDetailsPropertyByVisibility.Add("DistributionVoucher:DistributionDetails_Sum:InvBarCode");
            // Detail grid column, named by its entity rather than by a prefix property.
            baseOperator.ColumnSetSolutionsAndColumnByVisibity.Add("DistributionVoucherDetail:InvBarCode");
            // Resolves to "DistributionList:InvBarCode" for the list grid.
            baseOperator.ColumnSetSolutionsAndColumnByVisibity.Add((ColumnSetName + "InvBarCode"));
            // The barcode field is registered in all three filter schemes: the two selection
            // schemes and the list search.
            baseOperator.FilterConditionVisibilityByFieldName.Add((VoucherSearchName + "DistributionDetailDTO.InvBarCode"));
            baseOperator.FilterConditionVisibilityByFieldName.Add((VoucherSearchName2 + "DistributionDetailDTO.InvBarCode"));
            baseOperator.FilterConditionVisibilityByFieldName.Add((VoucherSearchNameList + "DistributionDetailDTO.InvBarCode"));
        }

		/// <summary>
		/// 维护汇率精度
		/// </summary>
		public override void ChangeRatePrecisionOperator(AbstractOperator o)
		{
		    // Only the detail field and the list column get exchange-rate precision; the base
		    // version is not called.
		    BaseOperator baseOperator = ((BaseOperator)(o));
            // The prefix already ends in a colon, so this key contains ":ChangeRate".
            baseOperator.VoucherDetailsDecimalByPrecision.Add(VoucherDetailName + "ChangeRate");
            // Resolves to "DistributionList:ChangeRate".
            baseOperator.ColumnDecimalPropertyByPrecision.Add((ColumnSetName + "ChangeRate"));
		}
        
        /// <summary>
        /// 工作流控制
        /// </summary>
        public override void ConcreteSAWorkflowControl(AbstractOperator o)
        {
            // Read once and reused by all four branch conditions. Together, the branches cover
            // every combination of HasSAProcessMerge and the Stock function.
            bool StockFunctionEnabled = BusinessContext.Current.AccountInfo.IsFunctionEnable("Stock");
            //启用了SA核转订单且启用了库存
            if (BusinessContext.Current.AccountInfo.HasSAProcessMerge && StockFunctionEnabled)
            {
                // Each entry has the form "Entity:Field;Field". The same three entries with the
                // true flag recur in every branch except the one with merge on and stock off.
                MetaDataProcessor.SetListFieldVisibility(new List<String> { "DistributionVoucher:SourceVoucherCode;SourceVoucherType", 
                                                                            "DistributionVoucherDetail:DistributionSourceRelations.SourceVoucherType.Name",
                                                                            "DistributionList:SourceVoucherType.Name;SourceVoucherCode"}, true);
                // Shows the source voucher code and type on the voucher header.
                MetaDataProcessor.SetVoucherPropertyVisibility(new List<String> { "DistributionVoucher:SourceVoucherCode;SourceVoucherType" }, true);
                // Detail-level source fields, one key per field.
                MetaDataProcessor.SetVoucherDetailsPropertyVisibility(new List<String> { "DistributionVoucher:DistributionDetails:SourceVoucherCode", 
                                                                                        "DistributionVoucher:DistributionDetails:SourceVoucherType"}, true);
                // One key lists three fields of the list search, separated by semicolons.
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<String> { "DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code;DistributionDetailDTO.SourceVoucherCode;Distribution.sourcevoucherid" }, true);
                // The text after "::" is a where clause on the reference list. With merge and
                // stock both on, the source type choice is narrowed to DI15 only.
                MetaDataProcessor.SetFindConditionEnumRefWhereByFieldName(new List<String> { "DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code::VoucherTypeDTO.Code in('DI15')" });
            }
            //未启用SA核转订单但启用了库存
            else if (!BusinessContext.Current.AccountInfo.HasSAProcessMerge && StockFunctionEnabled)
            {
                // These visibility calls match the first branch; only the where clause at the end
                // differs.
                MetaDataProcessor.SetListFieldVisibility(new List<String> { "DistributionVoucher:SourceVoucherCode;SourceVoucherType", 
                                                                            "DistributionVoucherDetail:DistributionSourceRelations.SourceVoucherType.Name",
                                                                            "DistributionList:SourceVoucherType.Name;SourceVoucherCode"}, true);
                MetaDataProcessor.SetVoucherPropertyVisibility(new List<String> { "DistributionVoucher:SourceVoucherCode;SourceVoucherType" }, true);
                MetaDataProcessor.SetVoucherDetailsPropertyVisibility(new List<String> { "DistributionVoucher:DistributionDetails:SourceVoucherCode", 
                                                                                        "DistributionVoucher:DistributionDetails:SourceVoucherType"}, true);
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<String> { "DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code;DistributionDetailDTO.SourceVoucherCode;Distribution.sourcevoucherid" }, true);
                // Without merge but with stock, DI15, SA03 and SA04 are all allowed as source
                // types.
                MetaDataProcessor.SetFindConditionEnumRefWhereByFieldName(new List<String> { "DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code::VoucherTypeDTO.Code in('DI15','SA03','SA04')" });
            }
            //启用了SA核转订单但未启用库存
            else if (BusinessContext.Current.AccountInfo.HasSAProcessMerge && !StockFunctionEnabled)
            {
                // This is the only branch that passes false. It hides the source voucher code and
                // type in the lists, the voucher header, the details and the list search.
                MetaDataProcessor.SetListFieldVisibility(new List<String> { "DistributionVoucher:SourceVoucherCode;SourceVoucherType", 
                                                                            "DistributionVoucherDetail:DistributionSourceRelations.SourceVoucherType.Name",
                                                                            "DistributionList:SourceVoucherType.Name;SourceVoucherCode"}, false);
                MetaDataProcessor.SetVoucherPropertyVisibility(new List<String> { "DistributionVoucher:SourceVoucherCode;SourceVoucherType" }, false);
                MetaDataProcessor.SetVoucherDetailsPropertyVisibility(new List<String> { "DistributionVoucher:DistributionDetails:SourceVoucherCode", 
                                                                                        "DistributionVoucher:DistributionDetails:SourceVoucherType"}, false);
                // This branch sets no where clause for the source type filter.
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<String> { "DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code;DistributionDetailDTO.SourceVoucherCode;Distribution.sourcevoucherid" }, false);
            }
            //未启用SA核转订单且没启用库存
            else
            {
                // With neither merge nor stock, the fields stay visible, as in the stock branches.
                MetaDataProcessor.SetListFieldVisibility(new List<String> { "DistributionVoucher:SourceVoucherCode;SourceVoucherType", 
                                                                            "DistributionVoucherDetail:DistributionSourceRelations.SourceVoucherType.Name",
                                                                            "DistributionList:SourceVoucherType.Name;SourceVoucherCode"}, true);
                MetaDataProcessor.SetVoucherPropertyVisibility(new List<String> { "DistributionVoucher:SourceVoucherCode;SourceVoucherType" }, true);
                MetaDataProcessor.SetVoucherDetailsPropertyVisibility(new List<String> { "DistributionVoucher:DistributionDetails:SourceVoucherCode", 
                                                                                        "DistributionVoucher:DistributionDetails:SourceVoucherType"}, true);
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<String> { "DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code;DistributionDetailDTO.SourceVoucherCode;Distribution.sourcevoucherid" }, true);
                // Allows SA03 and SA04 but not DI15, the reverse of the merge-and-stock branch.
                MetaDataProcessor.SetFindConditionEnumRefWhereByFieldName(new List<String> { "DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code::VoucherTypeDTO.Code in('SA03','SA04')" });
            }
        }
        
        /// <summary>
        /// 物料存货分类可见性控制
        /// </summary>
        public override void InventoryClassOperator(AbstractOperator o)
        {
            BaseOperator baseOperator = ((BaseOperator)(o));
            // The category tree on the inventory code reference is turned on for the two selection
            // schemes only.
            baseOperator.FilterConditionRefCategoryTreeVisiblityByFieldName.Add((VoucherSearchName + "DistributionDetailDTO.Inventory.Code"));
            baseOperator.FilterConditionRefCategoryTreeVisiblityByFieldName.Add((VoucherSearchName2 + "DistributionDetailDTO.Inventory.Code"));
            // The inventory class ID filter covers both selection schemes and, two lines down, the
            // list search.
            baseOperator.FilterConditionVisibilityByFieldName.Add((VoucherSearchName + "DistributionDetailDTO.Inventory.InventoryClass.ID"));
            baseOperator.FilterConditionVisibilityByFieldName.Add((VoucherSearchName2 + "DistributionDetailDTO.Inventory.InventoryClass.ID"));
            baseOperator.FilterConditionVisibilityByFieldName.Add((VoucherSearchNameList + "DistributionDetailDTO.Inventory.InventoryClass.ID"));
        }
        
        /// <summary>
        /// 营销管理-多营销组织
        /// </summary>
        public override void MultiMarketingOperator(AbstractOperator o)
        {
            BaseOperator baseOperator = ((BaseOperator)(o));
            // Resolves to "DistributionVoucher:MarketingOrgan", a header property rather than a
            // detail one.
            baseOperator.VouchersAndPropertyByVisibility.Add((VoucherName + "MarketingOrgan"));
            // List column for the organisation name, resolving to
            // "DistributionList:Distribution.MarketingOrgan.Name".
            baseOperator.ColumnSetSolutionsAndColumnByVisibity.Add((ColumnSetName + "Distribution.MarketingOrgan.Name"));
            // Only the list search gets the organisation filter; the selection schemes do not.
            baseOperator.FilterConditionVisibilityByFieldName.Add((VoucherSearchNameList + "Distribution.MarketingOrgan.ID"));
            // The voucher code without the colon that VoucherCode carries, so it is given as a
            // literal.
            baseOperator.AddMarketingOrganCodeToCodeRule.Add("DI20");
        }
        
        /// <summary>
        /// 存货双计量可见性操作
        /// </summary>
        public override void MultiUnitOperator(AbstractOperator o)
        {
            BaseOperator baseOperator = ((BaseOperator)(o));
            // A single key lists eight second-unit detail fields, separated by semicolons and
            // ending with one.
            baseOperator.VoucherDetailsPropertyByVisibility.Add((VoucherDetailName + "Unit2;ChangeRate;Quantity2;CompositionQuantity;DifferenceQuantity2;TotalStockInQuantity2;TotalTransQuantity2;TotalStockOutQuantity2;"));
            // The same eight fields for the summary rows, spelled out with the _Sum collection
            // name.
            baseOperator.VoucherDetailsPropertyByVisibility.Add("DistributionVoucher:DistributionDetails_Sum:Unit2;ChangeRate;Quantity2;CompositionQuantity;DifferenceQuantity2;TotalStockInQuantity2;TotalTransQuantity2;TotalStockOutQuantity2;");
            // Each other grid gets its own entity-prefixed key; these names match no prefix
            // property, so they are literals.
            baseOperator.ColumnSetSolutionsAndColumnByVisibity.Add("DistributionRelation:Unit2.Name;Quantity2;");
            baseOperator.ColumnSetSolutionsAndColumnByVisibity.Add("DistributionVoucherDetail:Unit2.Name;Quantity2;TotalStockOutQuantity2;TotalTransQuantity2;TotalStockInQuantity2;ExecQuantity2;");
            // List grid columns; this list has DifferenceQuantity2 where the detail grid above has
            // ExecQuantity2.
            baseOperator.ColumnSetSolutionsAndColumnByVisibity.Add((ColumnSetName + "Unit2.Name;Quantity2;TotalStockOutQuantity2;TotalTransQuantity2;TotalStockInQuantity2;DifferenceQuantity2;"));
            // The waiting-out listing has its own WaitOutQuantity2 column.
            baseOperator.ColumnSetSolutionsAndColumnByVisibity.Add("DI_DistributionWairingOutBiz:Unit2.Name;Quantity2;WaitOutQuantity2;");
            // Quantity2 is the only second-unit field that becomes a list-search filter.
            baseOperator.FilterConditionVisibilityByFieldName.Add((VoucherSearchNameList + "DistributionDetailDTO.Quantity2"));
        }
        
        /// <summary>
        /// 多计价单位类型价格精度控制
        /// </summary>
        public override void PricePrecisionOperato(AbstractOperator o)
        {
            // Base keys are added first, then the RetailPrice columns of the detail grid and the
            // waiting-out listing.
            base.PricePrecisionOperato(o);
            BaseOperator baseOperator = ((BaseOperator)(o));
            baseOperator.ColumnDecimalPropertyByPrecision.Add(("DistributionVoucherDetail:RetailPrice"));
            baseOperator.ColumnDecimalPropertyByPrecision.Add(("DI_DistributionWairingOutBiz:RetailPrice"));
        }
		
		/// <summary>
		/// 多计价单位类型价格整数位操作
		/// </summary>
		public override void PriceIntegerationOperator(AbstractOperator o)
		{
		    // Same order as PricePrecisionOperato, but it fills the integer-length list for the
		    // same two columns.
		    base.PriceIntegerationOperator(o);
		    BaseOperator baseOperator = ((BaseOperator)(o));
            baseOperator.ColumnDecimalPropertyByIntegerLength.Add(("DistributionVoucherDetail:RetailPrice"));
            baseOperator.ColumnDecimalPropertyByIntegerLength.Add(("DI_DistributionWairingOutBiz:RetailPrice"));
		}
		
        /// <summary>
        /// 项目分类可见性控制
        /// </summary>
        public override void ProjectClassOperator(AbstractOperator o)
        {
            // Keeps the base project-class keys and adds the Project.IdClass filter to both
            // selection schemes, but not to the list search.
            base.ProjectClassOperator(o);
            BaseOperator baseOperator = ((BaseOperator)(o));
            baseOperator.FilterConditionVisibilityByFieldName.Add((VoucherSearchName + "DistributionDetailDTO.Project.IdClass"));
            baseOperator.FilterConditionVisibilityByFieldName.Add((VoucherSearchName2 + "DistributionDetailDTO.Project.IdClass"));
        }
        
        /// <summary>
        /// 数量精度控制
        /// </summary>
        public override void QuantityPrecisionOperator(AbstractOperator o)
        {
            // Voucher fields are matched through the detail prefix and grid columns through entity
            // names. The voucher key lists DifferenceQuantity where the detail grid lists
            // ExecQuantity.
            BaseOperator baseOperator = ((BaseOperator)(o));
            // The prefix's trailing colon gives
            // "DistributionDetails:Quantity;...".
            baseOperator.VoucherDetailsDecimalByPrecision.Add((VoucherDetailName + "Quantity;Quantity2;TotalStockInQuantity;TotalStockInQuantity2;TotalTransQuantity;TotalTransQuantity2;TotalStockOutQuantity;TotalStockOutQuantity2;DifferenceQuantity;DifferenceQuantity2;"));
            // Detail grid columns that get quantity precision, including both units of each total.
            baseOperator.ColumnDecimalPropertyByPrecision.Add("DistributionVoucherDetail:Quantity;Quantity2;TotalStockInQuantity;TotalStockInQuantity2;TotalTransQuantity;TotalTransQuantity2;TotalStockOutQuantity;TotalStockOutQuantity2;ExecQuantity;ExecQuantity2;");
            // The relation grid only carries the two base quantities.
            baseOperator.ColumnDecimalPropertyByPrecision.Add("DistributionRelation:Quantity;Quantity2;");
            baseOperator.ColumnDecimalPropertyByPrecision.Add((ColumnSetName + "Quantity;Quantity2;TotalStockInQuantity;TotalStockInQuantity2;TotalTransQuantity;TotalTransQuantity2;TotalStockOutQuantity;TotalStockOutQuantity2;DifferenceQuantity;DifferenceQuantity2;"));
            // The waiting-out listing also gets precision on its WaitOutQuantity pair.
            baseOperator.ColumnDecimalPropertyByPrecision.Add("DI_DistributionWairingOutBiz:Quantity;Quantity2;WaitOutQuantity;WaitOutQuantity2");
            // Quantity and Quantity2 get filter precision only in the list search scheme.
            baseOperator.FilterConditionPrecisionByFieldName.Add("DistributionListSearch:DistributionDetailDTO.Quantity;DistributionDetailDTO.Quantity2;");
            // Existing and available quantity are added as separate single-field keys after the
            // combined list.
            baseOperator.VoucherDetailsDecimalByPrecision.Add((VoucherDetailName + "ExistingQuantity"));
            baseOperator.VoucherDetailsDecimalByPrecision.Add((VoucherDetailName + "AvailableQuantity"));
            // This key begins with the value of the ColumnSetName property.
            baseOperator.ColumnDecimalPropertyByPrecision.Add((ColumnSetName + "Retailprice;Price;TaxPrice"));
        }
    }
}
