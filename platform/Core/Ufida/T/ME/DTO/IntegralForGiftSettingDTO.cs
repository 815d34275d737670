using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable]
    public class IntegralForGiftSettingDTO : Ufida.T.EAP.Domains.DTO
    {
        public object Idinventory { get; set; }
        public InventoryDTO Inventory { get; set; }
    }
}
