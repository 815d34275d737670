/*
 * Updates the distribution voucher's metadata for the enabling option. It decides whether the
 * source voucher type and code appear in the list search, the list fields, the voucher header and
 * the detail rows, and which source voucher types the search reference may offer. The choice comes
 * from the option value ("1" or anything else) and from whether sales process merge is on or the
 * "PS" function is off. One branch fills either the visible or the hidden lists, then every list,
 * including those left empty, is handed to MetaDataProcessor in show-then-hide pairs. The data
 * status argument isn't read, so every call applies the same rules.
 */
using System.Collections.Generic;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.Base;

namespace Ufida.T.UA.DI.FunctionEnable.STEnable.Voucher {
    /// <summary>
    /// 配货
    /// </summary>
    internal class DistributionSTEnable : IDIFunctionEnable {

        /// <summary>
        /// 启用上游单据（配货单）的主子表的业务关联关系
        /// </summary>
        /// <param name="accountInfoDTO"></param>
        /// <param name="dataStatus"></param>
        public void Operate(Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accountInfoDTO, Ufida.T.BAP.Base.SM.Interface.DataStatus dataStatus) {


            #region 变量定义

            // 开通进销存
            bool isStockPSSA = Ufida.T.BAP.Base.BusinessContext.Current.AccountInfo.IsFunctionEnable("PS");
            #endregion

            // 来源单据类型参照过滤条件
            List<string> sourceVoucherTypeRefWhere = new List<string>();
            // 显示的查询条件
            List<string> visibleFindConditions = new List<string>();
            // 显示的列表字段
            List<string> visibleListFields = new List<string>();
            // 显示的单据表头属性
            List<string> visibleVoucherProperties = new List<string>();
            // 显示的单据表体属性
            List<string> visibleVoucherDetailsProperties = new List<string>();
            // 隐藏的查询条件
            List<string> hiddenFindConditions = new List<string>();
            // 隐藏的列表字段
            List<string> hiddenListFields = new List<string>();
            // 隐藏的单据表头属性
            List<string> hiddenVoucherProperties = new List<string>();
            // 隐藏的单据表体属性
            List<string> hiddenVoucherDetailsProperties = new List<string>();

            #region 查询条件设置
            // The four conditions cover every case exactly once, because the merge-or-no-PS test
            // and its negation are each paired with option "1" and with its opposite, so only one
            // branch fills lists. With option "1" and merge on (or PS off), all source fields are
            // shown and the reference is limited to DI15.
            if ((accountInfoDTO.Value == "1") && (BusinessContext.Current.AccountInfo.HasSAProcessMerge || !isStockPSSA)) {
                visibleFindConditions.Add("DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code;DistributionDetailDTO.SourceVoucherCode;Distribution.sourcevoucherid");

                visibleListFields.Add("DistributionVoucher:SourceVoucherCode;SourceVoucherType");
                visibleListFields.Add("DistributionVoucherDetail:DistributionSourceRelations.SourceVoucherType.Name");
                visibleListFields.Add("DistributionList:SourceVoucherType.Name;SourceVoucherCode");

                visibleVoucherProperties.Add("DistributionVoucher:SourceVoucherCode;SourceVoucherType");

                visibleVoucherDetailsProperties.Add("DistributionVoucher:DistributionDetails:SourceVoucherCode");
                visibleVoucherDetailsProperties.Add("DistributionVoucher:DistributionDetails:SourceVoucherType");

                sourceVoucherTypeRefWhere.Add("DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code::VoucherTypeDTO.Code in('DI15')");

            } else if ((accountInfoDTO.Value == "1") && (!BusinessContext.Current.AccountInfo.HasSAProcessMerge && isStockPSSA)) {
                // Option "1" with PS on and merge off shows the same fields as the first branch.
                // Only the reference filter below differs, widening to DI15, SA03 and SA04.
                visibleFindConditions.Add("DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code;DistributionDetailDTO.SourceVoucherCode;Distribution.sourcevoucherid");

                visibleListFields.Add("DistributionVoucher:SourceVoucherCode;SourceVoucherType");
                visibleListFields.Add("DistributionVoucherDetail:DistributionSourceRelations.SourceVoucherType.Name");
                visibleListFields.Add("DistributionList:SourceVoucherType.Name;SourceVoucherCode");

                visibleVoucherProperties.Add("DistributionVoucher:SourceVoucherCode;SourceVoucherType");

                visibleVoucherDetailsProperties.Add("DistributionVoucher:DistributionDetails:SourceVoucherCode");
                visibleVoucherDetailsProperties.Add("DistributionVoucher:DistributionDetails:SourceVoucherType");

                sourceVoucherTypeRefWhere.Add("DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code::VoucherTypeDTO.Code in('DI15','SA03','SA04')");

            } else if ((accountInfoDTO.Value != "1") && (BusinessContext.Current.AccountInfo.HasSAProcessMerge || !isStockPSSA)) {
                // Any other option value with merge on or PS off is the only case that hides the
                // fields. No reference filter is added, so sourceVoucherTypeRefWhere stays empty.
                hiddenFindConditions.Add("DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code;DistributionDetailDTO.SourceVoucherCode;Distribution.sourcevoucherid");

                hiddenListFields.Add("DistributionVoucher:SourceVoucherCode;SourceVoucherType");
                hiddenListFields.Add("DistributionVoucherDetail:DistributionSourceRelations.SourceVoucherType.Name");
                hiddenListFields.Add("DistributionList:SourceVoucherType.Name;SourceVoucherCode");

                hiddenVoucherProperties.Add("DistributionVoucher:SourceVoucherCode;SourceVoucherType");

                hiddenVoucherDetailsProperties.Add("DistributionVoucher:DistributionDetails:SourceVoucherCode");
                hiddenVoucherDetailsProperties.Add("DistributionVoucher:DistributionDetails:SourceVoucherType");

            } else if ((accountInfoDTO.Value != "1") && (!BusinessContext.Current.AccountInfo.HasSAProcessMerge && isStockPSSA)) {
                // Any other option value with PS on and merge off shows the fields again, but
                // limits the reference to SA03 and SA04 and leaves DI15 out.
                visibleFindConditions.Add("DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code;DistributionDetailDTO.SourceVoucherCode;Distribution.sourcevoucherid");

                visibleListFields.Add("DistributionVoucher:SourceVoucherCode;SourceVoucherType");
                visibleListFields.Add("DistributionVoucherDetail:DistributionSourceRelations.SourceVoucherType.Name");
                visibleListFields.Add("DistributionList:SourceVoucherType.Name;SourceVoucherCode");

                visibleVoucherProperties.Add("DistributionVoucher:SourceVoucherCode;SourceVoucherType");

                visibleVoucherDetailsProperties.Add("DistributionVoucher:DistributionDetails:SourceVoucherCode");
                visibleVoucherDetailsProperties.Add("DistributionVoucher:DistributionDetails:SourceVoucherType");

                sourceVoucherTypeRefWhere.Add("DistributionListSearch:DistributionDetailDTO.SourceVoucherType.Code::VoucherTypeDTO.Code in('SA03','SA04')");

            }
            #endregion

            //来源单据类型参照过滤条件
            MetaDataProcessor.SetFindConditionEnumRefWhereByFieldName(sourceVoucherTypeRefWhere);

            //列表字段是否展示
            MetaDataProcessor.SetListFieldVisibility(visibleListFields, true);
            // In every branch, one list of each visible/hidden pair is empty, so for a given
            // option only the show call or only the hide call carries entries. For example, option
            // "0" with merge on sends the three list entries here and nothing to the call above.
            MetaDataProcessor.SetListFieldVisibility(hiddenListFields, false);

            //查询条件是否显示
            MetaDataProcessor.SetFindConditionVisibilityByFieldName(visibleFindConditions, true);
            // Search conditions follow the same pairing; the hidden list is filled only in the
            // third branch.
            MetaDataProcessor.SetFindConditionVisibilityByFieldName(hiddenFindConditions, false);

            //单据表头属性是否显示
            MetaDataProcessor.SetVoucherPropertyVisibility(visibleVoucherProperties, true);
            MetaDataProcessor.SetVoucherPropertyVisibility(hiddenVoucherProperties, false);

            //单据表体属性是否显示
            MetaDataProcessor.SetVoucherDetailsPropertyVisibility(visibleVoucherDetailsProperties, true);
            // Detail entries name both the voucher and the DistributionDetails collection before
            // the field, while header entries name only the voucher.
            MetaDataProcessor.SetVoucherDetailsPropertyVisibility(hiddenVoucherDetailsProperties, false);
        }
       
        /// <summary>
        /// The operator hooks are empty, so this enabler adds no toolbar, menu, privilege or print
        /// entries.
        /// </summary>
        public void ToolBarOperator(AbstractOperator o) {
           
        }
        public void ColumnOperator(AbstractOperator o) {
         
        }
        public void MenuOperator(AbstractOperator o) {
            
        }
        public void VoucherOperator(AbstractOperator o) {
           
        }
        public void VoucherDetailsOperator(AbstractOperator o) {
           
        }
        public void VoucherDesignerOperator(AbstractOperator o) {
           
        }
        public void SearchOperator(AbstractOperator o) {
        
        }
        public void PRTOperator(AbstractOperator o) {
          
        }
    }
}
