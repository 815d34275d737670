/*
 * Reconfigures distribution searches, lists and reports when the sales workflow account option
 * changes. Operate first runs the base operation and then fills lists of "scene:field;field"
 * entries. It reads the SA workflow and Stock properties and builds up to three SQL updates that
 * pick drop-down filter keys and a system flag. The workflow property sets the flag passed to
 * every visibility call and chooses the SQL text; Stock only adds the third update. The lists then
 * go to MetaDataProcessor, followed by the partner and RRA helpers.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.Base.SM.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ufida.T.UA.DI.AccountOption
{
    public class ConcreteSAWorkflowControl : AbstractOperator
    {
        public override void Operate(Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);

            // Each entry is a scene or report code, a colon, then field names joined by
            // semicolons; the "AI" lists and the "NoAI" list all receive the same IsAI flag below.
            List<String> SetForeGroundColorListAI = new List<String>();
            List<String> SetForeGroundColorListNoAI = new List<String>();
            List<String> SetVisibleByFieldNameListAI = new List<String>(); 
            List<String> SetReportGroupListAI = new List<String>();


            //根据参数设置枚举参照WHERE条件
            List<String> SetFindConditionEnumRefWhereByFieldNameListAI = new List<String>();  

            // Starts as true but is overwritten on both branches below, so its final value always
            // equals isOpenNewSaWorkflow.
            bool IsAI = true;
            // These two entries only affect search conditions, through
            // SetFindConditionVisibilityByFieldName.
            SetVisibleByFieldNameListAI.Add("DistributionListSearch:Distribution.Customer.Code");
            SetVisibleByFieldNameListAI.Add("DI_SelectDistributionVoucher2:Distribution.Customer.ID");

            // Voucher and list columns for customer fields; passed to SetListFieldVisibility.
            SetForeGroundColorListAI.Add("DistributionVoucher:Customer.Code;Customer.Name");
            SetForeGroundColorListAI.Add("DistributionList:Distribution.Customer.Code;Distribution.Customer.Name;Distribution.Customer.PartnerAbbName");
            SetForeGroundColorListAI.Add("DistributionRelation:Distribution.Customer.Name");
            SetForeGroundColorListAI.Add("DI_DistributionWairingOutBiz:Distribution.Customer.Code;Distribution.Customer.Name");


            //记账方式:购销 
            SetForeGroundColorListNoAI.Add("DI_DistributionDetailRpt:SourceVoucherType_name;DistributionDetailDTO_sourcevouchercode");
            // Report entries are split over three lists: search-condition fields here, report
            // grouping keys below, and report column names written with underscores instead of
            // dots in the "NoAI" list.
            SetVisibleByFieldNameListAI.Add("DI_DistributionDetailRpt:DistributionDetailDTO.idsourcevouchertype;DistributionDetailDTO.sourcevouchercode");
            SetVisibleByFieldNameListAI.Add("DI_DistributionDetailRpt:Customer.code;Customer.name;Distribution.idbusitype");
            SetVisibleByFieldNameListAI.Add("DI_DistributionSummaryRpt:Customer.code;Customer.name;BusiType.Code");
            SetVisibleByFieldNameListAI.Add("DI_DistributionSummaryAnalysisRpt:Customer.code;Customer.name;Distribution.idbusitype");
            // Grouping keys differ per report, e.g. the analysis report groups by
            // Distribution_idcustomer rather than Customer_id.
            SetReportGroupListAI.Add("DI_DistributionDetailRpt:Customer_id");
            SetReportGroupListAI.Add("DI_DistributionSummaryRpt:Customer_id;BusiType_name");
            SetReportGroupListAI.Add("DI_DistributionSummaryAnalysisRpt:Distribution_idcustomer;BusiType_name");
            SetForeGroundColorListNoAI.Add("DI_DistributionDetailRpt:Customer_code;Customer_name;BusiType_name");
            SetForeGroundColorListNoAI.Add("DI_DistributionSummaryRpt:Customer_code;Customer_name;BusiType_name");
            SetForeGroundColorListNoAI.Add("DI_DistributionSummaryAnalysisRpt:Customer_code;Customer_name;PartnerDTO_PartnerAbbName;BusiType_name");


            //根据记账参数设置，是否启用购销业务流程参数决定可见性
            bool isOpenNewSaWorkflow = MetaDataProcessor.GetProperty("SA", "SAWorkflow") == "1";  

            //RowData语义层配置
            if (isOpenNewSaWorkflow)//国外
            {
                // Workflow property "1": the three distribution search scenes allow business type
                // codes 73 and 74 in their drop-down.
                IsAI = true;
                // Find-condition entries have three colon-separated parts: scene, field, and a
                // WHERE fragment on BusiTypeDTO.Code.
                SetFindConditionEnumRefWhereByFieldNameListAI.Add("DistributionListSearch:Distribution.BusiType.Code:BusiTypeDTO.Code in ('73','74')");
                SetFindConditionEnumRefWhereByFieldNameListAI.Add("DI_SelectDistributionVoucher1:Distribution.BusiType.Code:BusiTypeDTO.Code in ('73','74')");
                SetFindConditionEnumRefWhereByFieldNameListAI.Add("DI_SelectDistributionVoucher2:Distribution.BusiType.Code:BusiTypeDTO.Code in ('73','74')");
            }
            else //国内
            { 
                // Any value other than "1" narrows the same three scenes to code 73 only.
                IsAI = false;
                SetFindConditionEnumRefWhereByFieldNameListAI.Add("DistributionListSearch:Distribution.BusiType.Code:BusiTypeDTO.Code in ('73')");
                SetFindConditionEnumRefWhereByFieldNameListAI.Add("DI_SelectDistributionVoucher1:Distribution.BusiType.Code:BusiTypeDTO.Code in ('73')");
                SetFindConditionEnumRefWhereByFieldNameListAI.Add("DI_SelectDistributionVoucher2:Distribution.BusiType.Code:BusiTypeDTO.Code in ('73')"); 
            }


            // True only when the Stock property reads "1" and GetAccVisible also reports it
            // visible; both must hold.
            bool IsStockForeign = MetaDataProcessor.GetProperty(string.Empty, "Stock") == "1" && MetaDataProcessor.GetAccVisible(string.Empty, "Stock");
            // Stays empty unless IsStockForeign is true, and an empty value is skipped further
            // down.
            string sql = string.Empty;
            //购销拆分过，当会计政策-->购销流程 = 启用 且 进销存控制参数,启用国际化 时，根据业务类型取科目时业务类型需要过滤 国内 、国外业务。
            if (IsStockForeign == true && isOpenNewSaWorkflow == true) 
            {
                // Workflow on and Stock on: the detail report's source voucher type field gets the
                // Divide drop-down key.
                sql = @"UPDATE [EAP_SearchItemCtrlInfo_Ext] SET [DropDownWhere] = 'Key@Key_SAWorkflow_Stock_Divide_DDWhere'
                    WHERE  [ItemId] in 
                        (
                            select ID from EAP_SearchItem_Ext where 
                                                                    SearchId in (select ID from EAP_SearchInfo_Ext where Code='DI_DistributionDetailRpt')
                                                                and FieldName='DistributionDetailDTO.idsourcevouchertype'
                        )";
            }
            //购销未拆分过，当会计政策-->购销流程 != 启用 且 进销存控制参数,启用国际化 时，根据业务类型取科目时业务类型 无需过滤 国内  国外业务。
            else if (IsStockForeign == true)
            {
                // Stock on but workflow off: same report and field, with the notDivide key
                // instead; Stock off leaves sql empty whatever the workflow value.
                sql = @"UPDATE [EAP_SearchItemCtrlInfo_Ext] SET [DropDownWhere] = 'Key@Key_SAWorkflow_Stock_notDivide_DDWhere'
                      WHERE  [ItemId] in 
                       (
                            select ID from EAP_SearchItem_Ext where 
                                                                    SearchId in (select ID from EAP_SearchInfo_Ext where Code='DI_DistributionDetailRpt')
                                                                and FieldName='DistributionDetailDTO.idsourcevouchertype'
                       )";
            }

            // Unlike sql, this update is always built: the workflow flag picks the Divide or
            // notDivide key for the business type field in all three distribution reports. The
            // appended WHERE text begins with a space, so it joins either prefix.
            string language = isOpenNewSaWorkflow == true ?
                    @"UPDATE [EAP_SearchItemCtrlInfo_Ext] SET [DropDownWhere] = 'Key@Key_SAWorkflow_BusiTypeDTO_Divide_DDWhere'" :
                    @"UPDATE [EAP_SearchItemCtrlInfo_Ext] SET [DropDownWhere] = 'Key@Key_SAWorkflow_BusiTypeDTO_notDivide_DDWhere' "; 
            //当会计政策-->购销流程 = 启用，根据业务类型取科目时业务类型需要过滤 国内、国外业务
            language = language + @" where [ItemId] in
                       (
                            select ID from EAP_SearchItem_Ext where 
                                                                    SearchId in (select ID from EAP_SearchInfo_Ext where Code in ('DI_DistributionSummaryAnalysisRpt','DI_DistributionDetailRpt','DI_DistributionSummaryRpt'))
                                                                and FieldName='Distribution.idbusitype'
                       )";

            // Also always built: Customer.code in the three reports gets IsSystem 0 when the
            // workflow is on and 1 when it is off.
            string carisenual = isOpenNewSaWorkflow == true ? 
                            @"UPDATE [eap_reportcarrieditem] SET IsSystem = 0 WHERE [ReportName] in ('DI_DistributionSummaryRpt','DI_DistributionDetailRpt','DI_DistributionSummaryAnalysisRpt') and [ColumnName] in ('Customer.code')"
                            : @"UPDATE [eap_reportcarrieditem] SET IsSystem = 1 WHERE [ReportName] in ('DI_DistributionSummaryRpt','DI_DistributionDetailRpt','DI_DistributionSummaryAnalysisRpt') and [ColumnName] in ('Customer.code')";

            // Statements are passed in this order: business type key, IsSystem flag, then the
            // optional source voucher type update. Example: SAWorkflow "1" with Stock "0" passes
            // only the first two.
            SetOptionOperatorSql(language);
            SetOptionOperatorSql(carisenual);
            //当进销存记账 与国际化控制参数都不启用 业务类型无需过滤 国内 国外业务
            if (!string.IsNullOrEmpty(sql))
            {
                SetOptionOperatorSql(sql); 
            }

            // The find-condition list is the only one applied without IsAI; each entry carries its
            // own WHERE fragment instead.
            MetaDataProcessor.SetFindConditionEnumRefWhereByFieldName(SetFindConditionEnumRefWhereByFieldNameListAI);  
            // From here on every call receives IsAI, so one workflow value drives list, search,
            // report column and grouping visibility together.
            MetaDataProcessor.SetListFieldVisibility(SetForeGroundColorListAI, IsAI);  //AI字段
            MetaDataProcessor.SetFindConditionVisibilityByFieldName(SetVisibleByFieldNameListAI, IsAI); //查询字段与列表字段
            MetaDataProcessor.SetReportPropertyVisibility(SetForeGroundColorListNoAI, IsAI); //非AI字段
            MetaDataProcessor.SetReportGroupVisibility(SetReportGroupListAI, IsAI);

            //伙伴组织双方隐私保护控制参数
            PartnerHelp.SetPartnerPriuserdefVisibility();
            // The partner and RRA helpers run on every Operate call, whatever the workflow or
            // Stock values.
            RRAFunctionEnableHelper.SetRRAMenuVisibility();
            RRAFunctionEnableHelper.SetRRAControlName();
        }

        /// <summary>
        /// AbstractVoucherOperator and RunShopOperator both leave the ConcreteSAWorkflowControl
        /// hook empty, so their instances add nothing here.
        /// </summary>
        public ConcreteSAWorkflowControl()
        {
            UaUtil.AccountOptionInstanceList.ForEach(v =>
            {
                v.ConcreteSAWorkflowControl(this);
            });
        }
    }
}
