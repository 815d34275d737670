/*
 * Performs the same kind of registration as the distribution processor, here for StockRequest
 * vouchers under the DI15 code. GetDTO returns a StockRequestDTO. Process appends visibility
 * entries for the voucher's Auditor, AuditedDate and AuditedTime, for the list and its search, for
 * three toolbar buttons and for the detail report. It also adds audited and unaudited
 * voucher-state filters for the list search and three reports.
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
    public class StockRequestAuditProcessor : IDIAuditProcessor
    {
        public Ufida.T.EAP.Domains.DTO GetDTO()
        {
            return new Ufida.T.DI.DTO.StockRequestDTO();
        }
        public void Process(AbstractAuditProcessor parameter, DataStatus dataStatus)
        {
            parameter.VouchersAndPropertyByVisibility.Add("DI15:StockRequestVoucher:Auditor;AuditedDate;AuditedTime;");
            // Unlike the distribution list, the three list columns and the three search fields are
            // each passed as one semicolon-joined entry.
            parameter.ColumnSetSolutionsAndColumnByVisibity.Add("DI15:StockRequestList:StockRequest.Auditor;StockRequest.AuditedDate;StockRequest.AuditedTime");
            parameter.FilterConditionVisibilityByFieldName.Add("DI15:StockRequestListSearch:StockRequest.Auditor;StockRequest.AuditedDate;StockRequest.AuditedTime");
            parameter.ToolBarButtonByVisibility.Add("DI15:2829");
            parameter.ToolBarButtonByVisibility.Add("DI15:2832");
            parameter.ToolBarButtonByVisibility.Add("DI15:2830");
            //审核
            parameter.FilterConditionHaveAuditByFieldName.Add("DI15:StockRequestListSearch:StockRequest.VoucherState.Code:Code in ('00','01','02')");
            //未审核
            parameter.FilterConditionHaveNotAuditByFieldName.Add("DI15:StockRequestListSearch:StockRequest.VoucherState.Code:Code in ('01','02')");

            // Only the detail report registers auditor fields for display and filtering; the sum
            // and execute reports below receive state filters alone.
            parameter.ReportPropertyVisibility.Add("DI15:DI_StockRequestDetailRpt:StockRequest_auditor;StockRequest_auditeddate;StockRequest_auditedtime");
            parameter.FilterConditionVisibilityByFieldName.Add("DI15:DI_StockRequestDetailRpt:StockRequest.auditor;StockRequest.auditeddate;StockRequest.auditedtime");
            parameter.FilterConditionHaveAuditByFieldName.Add("DI15:DI_StockRequestDetailRpt:StockRequest.voucherstate:Code in ('00','01','02')");  //已审核
            parameter.FilterConditionHaveNotAuditByFieldName.Add("DI15:DI_StockRequestDetailRpt:StockRequest.voucherstate:Code in ('01','02')");   //未审核

            // As in the list search, the audited filter keeps codes '00', '01' and '02', while the
            // unaudited filter keeps only '01' and '02'.
            parameter.FilterConditionHaveAuditByFieldName.Add("DI15:DI_StockRequestSumRpt:StockRequest.voucherstate:Code in ('00','01','02')");  //已审核
            parameter.FilterConditionHaveNotAuditByFieldName.Add("DI15:DI_StockRequestSumRpt:StockRequest.voucherstate:Code in ('01','02')");   //未审核


            parameter.FilterConditionHaveAuditByFieldName.Add("DI15:DI_StockRequestExecuteRpt:StockRequest.voucherState:Code in ('00','01','02')");  //已审核
            parameter.FilterConditionHaveNotAuditByFieldName.Add("DI15:DI_StockRequestExecuteRpt:StockRequest.voucherState:Code in ('01','02')");   //未审核
        }
    }
}
