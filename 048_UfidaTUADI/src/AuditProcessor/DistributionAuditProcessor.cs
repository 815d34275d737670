/*
 * Registers, on the audit processor passed in, which Distribution voucher fields, list columns,
 * search and report filter fields and toolbar buttons depend on auditing, together with the
 * voucher-state filters used for audited and unaudited data. GetDTO supplies a DistributionDTO,
 * and Process only appends entries to the parameter's collections, so calling it twice adds each
 * entry twice. Every entry is a colon-separated string that starts with the DI20 code, then names
 * a voucher, list, search or report, then gives one or more fields joined by semicolons.
 */
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.BusinessApplication.AuditProcess;
using Ufida.T.BAP.Base.OperateTable;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.AuditProcess.Interface;
using Ufida.T.BAP.BusinessApplication.OperateTable;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.EAP.Core;
using Ufida.T.EAP.DataEntity;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.Interface;

namespace Ufida.T.UA.DI.AuditProcessor
{
    public class DistributionAuditProcessor : IDIAuditProcessor
    {
        public Ufida.T.EAP.Domains.DTO GetDTO()
        {
            return new Ufida.T.DI.DTO.DistributionDTO();
        }
        /// <summary>
        /// List columns and list search fields go in one field per entry. The voucher, report
        /// property and report filter entries instead join several fields with semicolons in a
        /// single entry.
        /// </summary>
        public void Process(AbstractAuditProcessor parameter, DataStatus dataStatus)
        {
            parameter.VouchersAndPropertyByVisibility.Add("DI20:DistributionVoucher:Auditor;AuditedDate;AuditedTime;");
            parameter.ColumnSetSolutionsAndColumnByVisibity.Add("DI20:DistributionList:Distribution.Auditor");
            parameter.ColumnSetSolutionsAndColumnByVisibity.Add("DI20:DistributionList:Distribution.AuditedDate");
            parameter.ColumnSetSolutionsAndColumnByVisibity.Add("DI20:DistributionList:Distribution.AuditedTime");
            parameter.FilterConditionVisibilityByFieldName.Add("DI20:DistributionListSearch:Distribution.Auditor");
            parameter.FilterConditionVisibilityByFieldName.Add("DI20:DistributionListSearch:Distribution.AuditedDate");
            parameter.FilterConditionVisibilityByFieldName.Add("DI20:DistributionListSearch:Distribution.AuditedTime");
            // Toolbar entries pair the DI20 code with a numeric button identifier rather than a
            // field list.
            parameter.ToolBarButtonByVisibility.Add("DI20:2918");
            parameter.ToolBarButtonByVisibility.Add("DI20:2895");
            parameter.ToolBarButtonByVisibility.Add("DI20:2919");
            //审核
            parameter.FilterConditionHaveAuditByFieldName.Add("DI20:DistributionListSearch:Distribution.VoucherState.Code:Code in ('00','01','02')");
            //未审核
            parameter.FilterConditionHaveNotAuditByFieldName.Add("DI20:DistributionListSearch:Distribution.VoucherState.Code:Code in ('01','02')");

            // The report entries repeat the list-search state pairing: the audited filter accepts
            // codes '00', '01' and '02', and the unaudited filter drops '00'.
            parameter.ReportPropertyVisibility.Add("DI20:DI_DistributionDetailRpt:Distribution_auditor;Distribution_auditeddate;Distribution_auditedtime");
            parameter.FilterConditionVisibilityByFieldName.Add("DI20:DI_DistributionDetailRpt:Distribution.auditor;Distribution.auditeddate;Distribution.auditedtime");
            parameter.FilterConditionHaveAuditByFieldName.Add("DI20:DI_DistributionDetailRpt:Distribution.voucherstate:Code in ('00','01','02')");  //已审核
            parameter.FilterConditionHaveNotAuditByFieldName.Add("DI20:DI_DistributionDetailRpt:Distribution.voucherstate:Code in ('01','02')");   //未审核

            parameter.ReportPropertyVisibility.Add("DI20:DI_DistributionSummaryRpt:Distribution_auditor;Distribution_auditeddate;Distribution_auditedtime");
            parameter.FilterConditionVisibilityByFieldName.Add("DI20:DI_DistributionSummaryRpt:Distribution.auditor;Distribution.auditeddate;Distribution.auditedtime");
            parameter.FilterConditionHaveAuditByFieldName.Add("DI20:DI_DistributionSummaryRpt:Distribution.VoucherState:Code in ('00','01','02')");  //已审核
            parameter.FilterConditionHaveNotAuditByFieldName.Add("DI20:DI_DistributionSummaryRpt:Distribution.VoucherState:Code in ('01','02')");   //未审核

            // The summary analysis report receives only the two state filters, with no visibility
            // entries for its auditor fields.
            parameter.FilterConditionHaveAuditByFieldName.Add("DI20:DI_DistributionSummaryAnalysisRpt:Distribution.voucherstate:Code in ('00','01','02')");  //已审核
            parameter.FilterConditionHaveNotAuditByFieldName.Add("DI20:DI_DistributionSummaryAnalysisRpt:Distribution.voucherstate:Code in ('01','02')");   //未审核
        }
    }
}
