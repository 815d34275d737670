using System;
using System.Collections.Generic;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class MemberIntegralDetailsDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
