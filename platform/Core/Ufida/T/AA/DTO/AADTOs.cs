using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DTO
{
    /// <summary>往来单位地址</summary>
    [Serializable]
    public class PartnerAddressDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool IsDefaultAddress { get; set; }
        public string ShipmentAddress { get; set; }
    }

    /// <summary>存货条码</summary>
    [Serializable]
    public class InvBarCodeDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdinventoryDTO { get; set; }
    }

    /// <summary>业务类型</summary>
    [Serializable]
    public class BusiTypeDTO : Ufida.T.EAP.Domains.DTO
    {
    }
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
