/*
 * Serializable DTO types for voucher-generation rule sets, merge rules and the batch tool.
 */
using System;

namespace Ufida.T.SCM.DTO
{
    /// <summary>生单规则设置与其合并规则；批量生单工具。</summary>
    [Serializable] public class GenVchRuleSetDTO : Ufida.T.EAP.Domains.DTO { }
    [Serializable] public class GenVchRuleSetMergeRuleDTO : Ufida.T.EAP.Domains.DTO { }
    [Serializable] public class BatchGenerateVoucherToolDTO : Ufida.T.EAP.Domains.DTO { }
}
