/*
 * Runs one approval-flow step for a voucher through IWFAuditService. When the flow completes or
 * the step is an abandon, it writes the voucher's audit fields itself through a DTOPersister on
 * the default session. The next-node lookup is forwarded unchanged.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.WF.Interface;
using Ufida.T.Stubs;

namespace Ufida.T.EAP.Query.Service
{
    /// <summary>
    /// 单据的审核（含审批流）：VoucherControlAudit 以给定的动作、意见、下一节点走审批流（IWFAuditService.Audit），
    /// 审批流不允许时其异常照原样抛出；审批流走完（最后一个节点审批通过）时单据审核，如平台的单据审核（BusinessVoucherTemplate.Audit）：
    /// 单据类型（SM_VoucherType.DtoName）的 DTO，状态 189（已审核），审核人与审核日期，另记审核人ID（平台的单据审核不记）；
    /// 弃审（审批引擎记下弃审）时单据弃审，如平台的单据弃审（BusinessVoucherTemplate.Unaudit）：状态 181（未审核），审核人与审核日期清空，审核人ID也清空。可选下一节点此处没有，由服务替身回答。
    /// </summary>
    public class VoucherAuditManageExt : IVoucherAuditManageExt
    {
        /// <summary>
        /// Created once per instance from the interface type; only GetNextAvailableNode uses it.
        /// </summary>
        private readonly IVoucherAuditManageExt standIn = (IVoucherAuditManageExt)ServiceStandIn.Create(typeof(IVoucherAuditManageExt));

        public bool VoucherControlAudit(string voucherId, string bizCode, int action, string opinion, string selNextNodeId, string controlCode)
        {
            WFProcessStatus status = ServiceFactory.getService<IWFAuditService>().Audit(bizCode, voucherId, new WFAuditItemInfo { Action = (WFAuditAction)action, Opinion = opinion, SelNextNodeID = selNextNodeId });
            // An abandon triggers the voucher write whatever status Audit returns.
            bool giveUp = (WFAuditAction)action == WFAuditAction.Abandon;
            if (status == WFProcessStatus.Completed || giveUp)
            {
                // The voucher type code selects the DTO name in SM_VoucherType, and that name
                // selects the template DTOObjectPool hands back for the ID search.
                string dtoName = System.Convert.ToString(DBSessionFactory.getDBSession().findValue("select DtoName from SM_VoucherType where code=@code", new SqlParameter("@code", bizCode)));
                DTOPersister persister = new DTOPersister();
                DTO dto = persister.SearchByID(DTOObjectPool.getDTOByName(dtoName), voucherId);
                Ufida.T.EAP.DataStruct.Context.UserInfo user = Ufida.T.EAP.DataStruct.Context.TPContext.Current.User;
                // Abandon writes state 181 with code 00 and clears the auditor name, ID and date.
                // Otherwise the state is 189 with code 01, plus the context user's name and ID and
                // the current local time. With no context user, the name and ID become null.
                dto.SetFieldValue("VoucherState", giveUp ? new EnumItem { Id = "181", Code = "00" } : new EnumItem { Id = "189", Code = "01" });
                dto.SetFieldValue("Auditor", giveUp ? null : user?.UserName);
                dto.SetFieldValue("AuditorId", giveUp ? null : user?.UserID);
                dto.SetFieldValue("AuditedDate", giveUp ? (System.DateTime?)null : System.DateTime.Now);
                persister.Update(dto);
            }
            // Returns true whenever Audit returns without throwing, whether or not the voucher was
            // written.
            return true;
        }

        public Dictionary<string, IList<WFNextNodeListEntity>> GetNextAvailableNode(string voucherId, int action, string bizCode) { return standIn.GetNextAvailableNode(voucherId, action, bizCode); }
    }
}
