using System;
using System.Collections.Generic;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class MemberTypeDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
