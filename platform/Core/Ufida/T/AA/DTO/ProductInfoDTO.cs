using System;
using System.Collections.Generic;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class ProductInfoDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
