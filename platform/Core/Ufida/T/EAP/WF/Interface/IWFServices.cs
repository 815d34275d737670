/*
 * Declares, as interfaces with no bodies, the workflow operations callers use: submitting and
 * auditing a document, reading its tasks, logs and progress, node options, performers, calls keyed
 * by voucher code, solution definitions stored as XML, and batch audit queries. Many calls take a
 * business code plus an entity id, though that id is typed object in some and string in others, so
 * callers convert as each signature needs.
 */
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.WF.DTO;

namespace Ufida.T.EAP.WF.Interface
{
    /// <summary>审批流服务：单据的提交、审批、待办与审批日志，及组织变动的影响</summary>
    public interface IWFAuditService
    {
        bool Submit(string bizCode, object entityID, object selNextNodeID);
        WFProcessStatus Audit(string bizCode, object entityID, WFAuditItemInfo auditInfo);
        /// <summary>
        /// Unlike Audit, this reports its result only through the out flag isEnd and takes all its
        /// inputs bundled in one WFParameter.
        /// </summary>
        void WFAudit(WFParameter paramObj, out bool isEnd);
        void WFSubmit(WFParameter paramObj);
        bool IsEnableWF(string bizCode);
        /// <summary>
        /// Takes entityID as a string, whereas Submit and Audit take object.
        /// </summary>
        bool ChecHasInProcess(string bizCode, string entityID);
        string GetInprocessVoucher(string bizCode);
        IList<WFTask> GetUnHandledWFTasks(string bizCode, object entityID);
        IList<WFAuditLog> GetWFAuditLogs_All(string bizCode, object entityID);
        bool SetAuditLogsAbandon(string bizCode, object entityID);
        List<DepPositionUsers> GetDepPositionUsers(List<WFAuditor> models);
        void WFCreditControlOperate(List<string> bizCodes, bool isControl);
        string DeletePosition(string positionId);
        string DeletePerson(int personId);
        string DeleteOrStopUser(string userId);
        string BeforeDeleteDepartment(int departmentId);
        bool DeleteTaskAndAuditLogs(string bizCode, object entityID);
        /// <summary>
        /// This overload works on many rows at once and returns a list of strings rather than a
        /// single bool.
        /// </summary>
        List<string> DeleteTaskAndAuditLogs(List<DataRow> rowList, Dictionary<string, int> sqlDict);
        bool ClearVoucherTaskAndSubmitLogs(string bizCode, Dictionary<string, List<string>> clearId);
        bool WFForwardProcessor(string dataSource);
        void SendMsgAsync(string oldPersonId, string userId);
    }

    public interface IWFDataService
    {
        DataTable GetAuditProgressData(string bizCode, string entityID);
        string GetStatus(int action);
        string GetAction(int action);
    }

    public interface IWFOptionSettingService
    {
        /// <summary>
        /// Callers that omit nodeId pass "0", a default the compiler writes into each call site.
        /// </summary>
        bool CanUpdateVoucher(string bizCode, string nodeId = "0");
        bool Updata(string bizCode, string name, string value, string nodeId);
    }

    public interface IWFPerformerService
    {
        bool UpdatePerformer(int userID, int newUserID);
    }

    public interface IWFRestService
    {
        List<WFAuditInfo> GetWFAuditInfosByCode(string voucherCode, string bizCode);
        bool VoucherControlAuditByCode(string voucherCode, string bizCode, int action, string opinion, string selNextNodeId, string controlCode);
        bool HasAudited(string voucherCode, string bizCode);
    }

    public interface IWFSolutionService
    {
        WFSolution GetWFSolutionByBizCode(string bizCode);
        bool SaveWFSolution(string bizCode, string solutionXML);
        string GetWFSolutionXMLByBizCode(string bizCode);
        void RemoveWFSolutionCache(string bizCode);
    }

    /// <summary>
    /// Declares no members, so a reference of this type exposes nothing beyond object.
    /// </summary>
    public interface IWFTaskService { }

    public interface IWFVoucherQueryService
    {
        Dictionary<string, Dictionary<string, List<string>>> GetVoucherAuditInfo(Dictionary<string, List<string>> entityIDList);
    }
}
