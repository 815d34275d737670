/*
 * Declares serializable price-strategy DTOs for customer and vendor inventory prices; only the
 * vendor one adds a field, its inventory code.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DTO
{
}

namespace Ufida.T.AA.DTO.PriceStrategy
{
    /// <summary>客户存货价格</summary>
    [Serializable]
    public class CustomerInventoryPriceDTO : Ufida.T.EAP.Domains.DTO
    {
    }

    /// <summary>供应商存货价格</summary>
    [Serializable]
    public class VendorInventoryPriceDTO : Ufida.T.EAP.Domains.DTO
    {
        public string InventoryCode { get; set; }
    }
}
