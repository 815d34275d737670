using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.WF.Interface;
using Ufida.T.Stubs;

namespace Ufida.T.EAP.Query.Service
{
    /// <summary>
    /// 单据的审核（含审批流）：VoucherControlAudit 以给定的动作、意见、下一节点走审批流（IWFAuditService.Audit），
    /// 审批流不允许时其异常照原样抛出；可选下一节点此处没有，由服务替身回答。
    /// </summary>
    public class VoucherAuditManageExt : IVoucherAuditManageExt
    {
        private readonly IVoucherAuditManageExt standIn = (IVoucherAuditManageExt)ServiceStandIn.Create(typeof(IVoucherAuditManageExt));

        public bool VoucherControlAudit(string voucherId, string bizCode, int action, string opinion, string selNextNodeId, string controlCode)
        {
            ServiceFactory.getService<IWFAuditService>().Audit(bizCode, voucherId, new WFAuditItemInfo { Action = (WFAuditAction)action, Opinion = opinion, SelNextNodeID = selNextNodeId });
            return true;
        }

        public Dictionary<string, IList<WFNextNodeListEntity>> GetNextAvailableNode(string voucherId, int action, string bizCode) { return standIn.GetNextAvailableNode(voucherId, action, bizCode); }
    }
}
