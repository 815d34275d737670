/*
 * Extends GenVchRuleSetMergeRuleDTO only to override Clone. The cast of base.Clone() throws
 * InvalidCastException unless it returns this type.
 */
using System;
using Ufida.T.EAP.Domains;
using Ufida.T.SCM.DTO;

namespace Ufida.T.PW.DTO
{
    /// <summary>
    /// 生成规则规则DTO
    /// </summary>
    [Serializable]
    public class PWGenVchRuleSetMergeRuleDTO : GenVchRuleSetMergeRuleDTO
    {
        public override object Clone()
        {
            PWGenVchRuleSetMergeRuleDTO dto = new PWGenVchRuleSetMergeRuleDTO();
            return (PWGenVchRuleSetMergeRuleDTO)base.Clone();
        }
    }
}
