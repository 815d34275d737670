using System;
using System.Collections.Generic;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class StoreDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
