/*
 * Adjusts the distribution detail report's metadata when the enabling option changes. It picks one
 * of three reference filters for the source voucher type search field, then shows or hides the
 * source voucher type and code in both the report columns and the search conditions. The inputs
 * are the option value, the "PS" function flag and the SA workflow property, and migration runs
 * are skipped entirely. Operate is the only member with behaviour; the operator hooks are empty.
 */
using System.Collections.Generic;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.Base;


namespace Ufida.T.UA.DI.FunctionEnable.STEnable.Report {
    internal class DistributionDetailRptSTEnable : IDIFunctionEnable {
        /// <summary>
        /// 单据参照
        /// </summary>
        /// <param name="accountInfoDto"></param>
        /// <param name="dataStatus"></param>
        public void Operate(Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accountInfoDto, Ufida.T.BAP.Base.SM.Interface.DataStatus dataStatus) {
            // Migration data leaves the report metadata untouched, so neither the filter nor the
            // visibility is set.
            if (dataStatus == DataStatus.MigrationData) return;

            bool isSell = accountInfoDto.Value == "1";
            // 开通进销存
            bool isProductStock = BusinessContext.Current.AccountInfo.IsFunctionEnable("PS");
            List<string> addedFRIds = new List<string>();
            //开启审批流
            bool isFlow = MetaDataProcessor.GetProperty("SA", "SAWorkflow") == "1";
            // The filter key depends on all three flags. For example, option "1" with workflow on
            // and PS on gives the Stock key, option "0" with the same flags gives noStock, and any
            // case with workflow or PS off gives noSale whatever the option.
            if (isSell && isFlow && isProductStock) {

                addedFRIds.Add("DI_DistributionDetailRpt:DistributionDetailDTO.idsourcevouchertype::Key@Key_DI_DistributionDetailRpt_Stock_VoucherTypeDTO_RefWhere");

            } else if (!isSell && isFlow && isProductStock) {

                addedFRIds.Add("DI_DistributionDetailRpt:DistributionDetailDTO.idsourcevouchertype::Key@Key_DI_DistributionDetailRpt_noStock_VoucherTypeDTO_RefWhere");

            } else {
                addedFRIds.Add("DI_DistributionDetailRpt:DistributionDetailDTO.idsourcevouchertype::Key@Key_DI_DistributionDetailRpt_noSale_VoucherTypeDTO_RefWhere");

            }
           //设置查询条件
            MetaDataProcessor.SetFindConditionEnumRefWhereByFieldName(addedFRIds);
           
            // Hiding happens only when the option isn't "1" and workflow or PS is off, and the
            // early return keeps the show step below from undoing it. For example, option "1" with
            // workflow off still reaches the show step, even though the noSale filter was chosen.
            if (accountInfoDto.Value != "1") {
                if (!isFlow || !isProductStock) {
                    List<string> visibleList = new List<string>();
                    visibleList.Add("DI_DistributionDetailRpt:SourceVoucherType_name;DistributionDetailDTO_sourcevouchercode");
                    MetaDataProcessor.SetReportPropertyVisibility(visibleList, false);

                    List<string> visiblePropList = new List<string>();
                    visiblePropList.Add("DI_DistributionDetailRpt:DistributionDetailDTO.idsourcevouchertype;DistributionDetailDTO.sourcevouchercode");
                    MetaDataProcessor.SetFindConditionVisibilityByFieldName(visiblePropList, false);
                    return;
                }
            }
            // Reached in every other case, this makes the two report columns and the two search
            // fields visible.
            List<string> visibleColumns = new List<string>();
            visibleColumns.Add("DI_DistributionDetailRpt:SourceVoucherType_name;DistributionDetailDTO_sourcevouchercode");
            MetaDataProcessor.SetReportPropertyVisibility(visibleColumns, true);

            List<string> visiblePropColumns = new List<string>();
            visiblePropColumns.Add("DI_DistributionDetailRpt:DistributionDetailDTO.idsourcevouchertype;DistributionDetailDTO.sourcevouchercode");
            MetaDataProcessor.SetFindConditionVisibilityByFieldName(visiblePropColumns, true);
        
        }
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
