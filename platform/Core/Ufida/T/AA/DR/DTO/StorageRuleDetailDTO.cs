/*
 * A detail type for MemberTypeDTO.StorageRuleDetails that declares no members of its own.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class StorageRuleDetailDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
