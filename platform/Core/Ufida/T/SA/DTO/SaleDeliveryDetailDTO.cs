using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.SA.DTO
{
    [Serializable]
    public class SaleDeliveryDetailDTO : SaDetailDTO
    {
    }
}
