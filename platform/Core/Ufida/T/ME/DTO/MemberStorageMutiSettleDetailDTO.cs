using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable]
    public class MemberStorageMutiSettleDetailDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
