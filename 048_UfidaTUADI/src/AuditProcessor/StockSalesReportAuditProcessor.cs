/*
 * Registers the audit-dependent items for StockSalesReport vouchers under DI25, covering only
 * Auditor and AuditedDate, with no audited time. Process appends to the parameter's collections
 * like the other processors. It also calls MetaDataProcessor directly to set the voucher-state
 * reference filter of two reports, choosing between an audit key and a noAudit key according to
 * dataStatus.
 */
using System.Collections.Generic;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.BusinessApplication.AuditProcess;
using Ufida.T.BAP.Base.OperateTable;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.AuditProcess.Interface;
using Ufida.T.BAP.BusinessApplication.OperateTable;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using DataStatus = Ufida.T.BAP.Base.AuditProcess.Interface.DataStatus;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.EAP.Core;
using Ufida.T.EAP.DataEntity;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.Interface;

namespace Ufida.T.UA.DI.AuditProcessor
{
    internal class StockSalesReportAuditProcessor : IDIAuditProcessor
    {
        #region IDIAuditProcessor 成员

        public Ufida.T.EAP.Domains.DTO GetDTO()
        {
            return new Ufida.T.DI.DTO.StockSalesReportDTO();
        }

        public void Process(AbstractAuditProcessor parameter, DataStatus dataStatus)
        {
            parameter.VouchersAndPropertyByVisibility.Add("DI25:StockSalesReportVoucher:Auditor;AuditedDate;");
            parameter.ColumnSetSolutionsAndColumnByVisibity.Add("DI25:DI_StockSalesReportVoucherList:StockSalesReport.Auditor;StockSalesReport.AuditedDate");
            parameter.FilterConditionVisibilityByFieldName.Add("DI25:DI_StockSalesReportListSearch:StockSalesReport.Auditor;StockSalesReport.AuditedDate");
            // The list search state filters added below accept '00' and '01' when audited and only
            // '01' when not, a narrower set than the other two vouchers use.
            parameter.ToolBarButtonByVisibility.Add("DI25:2970");
            parameter.ToolBarButtonByVisibility.Add("DI25:2973");
            parameter.ToolBarButtonByVisibility.Add("DI25:2971");
            //审核
            parameter.FilterConditionHaveAuditByFieldName.Add("DI25:DI_StockSalesReportListSearch:StockSalesReport.VoucherState.Code:Code in ('00','01')");
            //未审核
            parameter.FilterConditionHaveNotAuditByFieldName.Add("DI25:DI_StockSalesReportListSearch:StockSalesReport.VoucherState.Code:Code in ('01')");

            // Only DataStatus.auditted selects the audit key; every other status falls to the
            // noAudit key. Unlike the parameter entries, these strings carry no DI25 prefix.
            if (dataStatus == DataStatus.auditted)
            {
                MetaDataProcessor.SetFindConditionEnumRefWhereByFieldName(new List<string> { "DI_StockSalesAnalysisRpt:StockSalesReport.voucherstate:Key@Key_StockSalesAnalysisRpt_Voucherstate_Audit_RefWhere#88" });
            }
            else
            {
                MetaDataProcessor.SetFindConditionEnumRefWhereByFieldName(new List<string> { "DI_StockSalesAnalysisRpt:StockSalesReport.voucherstate:Key@Key_StockSalesAnalysisRpt_Voucherstate_noAudit_RefWhere#88" });
            }


            // The detail report gets its auditor visibility entries first. Its own state filter is
            // then chosen by dataStatus in the same way as for the analysis report.
            parameter.FilterConditionVisibilityByFieldName.Add("DI25:DI_StockSalesDetailRpt:StockSalesReport.auditeddate;StockSalesReport.auditor");
            parameter.ReportPropertyVisibility.Add("DI25:DI_StockSalesDetailRpt:StockSalesReport_auditor;StockSalesReport_auditeddate");

            if (dataStatus == DataStatus.auditted)
            {
                MetaDataProcessor.SetFindConditionEnumRefWhereByFieldName(new List<string> { "DI_StockSalesDetailRpt:StockSalesReport.voucherstate:Key@Key_DI_StockSalesDetailRpt_Voucherstate_Audit_RefWhere#88" });
            }
            else
            {
                MetaDataProcessor.SetFindConditionEnumRefWhereByFieldName(new List<string> { "DI_StockSalesDetailRpt:StockSalesReport.voucherstate:Key@Key_DI_StockSalesDetailRpt_Voucherstate_noAudit_RefWhere#88" });
            }
        }

        #endregion
    }
}
