/*
 * Extends GenVchRuleSetDTO only to override Clone, which returns base.Clone() cast to this type.
 */
using System;
using Ufida.T.SCM.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.PW.DTO
{
    [Serializable]
    public class PWGenVchRuleSetDTO : GenVchRuleSetDTO
    {
        public override object Clone()
        {
            PWGenVchRuleSetDTO dto = new PWGenVchRuleSetDTO();
            return (PWGenVchRuleSetDTO)base.Clone();
        }
    }
}
