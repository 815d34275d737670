/*
 * Delivery detail line; it adds nothing to SaDetailDTO's fields.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.SA.DTO
{
    [Serializable]
    public class SaleDeliveryDetailDTO : SaDetailDTO
    {
    }
}
