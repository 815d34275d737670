/*
 * Contract for running an approval step on a voucher and for listing the next nodes an action can
 * reach, grouped under string keys.
 */
using System.Collections.Generic;
using Ufida.T.EAP.WF.DTO;

namespace Ufida.T.EAP.Query.Interface
{
    /// <summary>单据的审核（含审批流）</summary>
    public interface IVoucherAuditManageExt
    {
        bool VoucherControlAudit(string voucherId, string bizCode, int action, string opinion, string selNextNodeId, string controlCode);
        Dictionary<string, IList<WFNextNodeListEntity>> GetNextAvailableNode(string voucherId, int action, string bizCode);
    }
}
