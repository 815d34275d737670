using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class StoreDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdmarketingOrgan { get; set; }
        public EnumItem StoreType { get; set; }
        public PartnerDTO Customer { get; set; }
        public WarehouseDTO Warehouse { get; set; }
        public List<StorageSettleStyleDetailDTO> StorageSettleStyleDetails { get; set; }
        public bool Disabled { get; set; }
    }
}
