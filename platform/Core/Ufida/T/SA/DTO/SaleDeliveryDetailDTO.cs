using System;
using System.Collections.Generic;

namespace Ufida.T.SA.DTO
{
    public class SaleDeliveryDetailDTO : SaDetailDTO
    {
    }
}
