using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable]
    public class IntegralForGiftDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public object Idinventory { get; set; }
        public object Idunit { get; set; }
        public decimal? Price { get; set; }
        public decimal? Amount { get; set; }
        public decimal? Quantity { get; set; }
    }
}
